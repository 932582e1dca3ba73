namespace Gallenia.Device.Contracts;

/// <summary>
/// AOT-safe source generated System.Text.Json serializer context.
/// </summary>
public sealed partial class AgentJson : global::System.Text.Json.Serialization.JsonSerializerContext
{
    /// <inheritdoc/>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecordingDisk[]> RecordingDiskArray
    {
        get => _RecordingDiskArray ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecordingDisk[]>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.RecordingDisk[]));
    }

    /// <inheritdoc/>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecordingPolicy> RecordingPolicy
    {
        get => _RecordingPolicy ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecordingPolicy>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.RecordingPolicy));
    }

    /// <inheritdoc/>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecoveryChallengeResponse> RecoveryChallengeResponse
    {
        get => _RecoveryChallengeResponse ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecoveryChallengeResponse>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.RecoveryChallengeResponse));
    }

    private void RecordingDiskSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.RecordingDisk? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WriteString(PropName_volumeId, value.VolumeId);
        writer.WriteString(PropName_model, value.Model);
        writer.WriteString(PropName_serial, value.Serial);
        writer.WriteNumber(PropName_size, value.Size);
        writer.WriteNumber(PropName_free, value.Free);
        writer.WriteBoolean(PropName_healthy, value.Healthy);
        writer.WriteString(PropName_reason, value.Reason);
        writer.WriteString(PropName_deviceSerial, value.DeviceSerial);
        writer.WriteEndObject();
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] RecordingDiskCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "VolumeId",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "Model",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "Serial",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "Size",
            ParameterType = typeof(long),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "Free",
            ParameterType = typeof(long),
            Position = 4,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "Healthy",
            ParameterType = typeof(bool),
            Position = 5,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "Reason",
            ParameterType = typeof(string),
            Position = 6,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "DeviceSerial",
            ParameterType = typeof(string),
            Position = 7,
            IsNullable = true,
            IsMemberInitializer = true
        }
    };

    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecordingDisk[]> Create_RecordingDiskArray(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.RecordingDisk[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecordingDisk[]> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::Gallenia.Device.Contracts.RecordingDisk[]> collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::Gallenia.Device.Contracts.RecordingDisk[]>
            {
                ObjectCreator = null,
                SerializeHandler = RecordingDiskArraySerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::Gallenia.Device.Contracts.RecordingDisk>(options, collectionInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private void RecordingDiskArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.RecordingDisk[]? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartArray();

        for (int i = 0; i < value.Length; i++)
        {
            RecordingDiskSerializeHandler(writer, value[i]);
        }

        writer.WriteEndArray();
    }

    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecordingPolicy> Create_RecordingPolicy(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.RecordingPolicy>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecordingPolicy> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.RecordingPolicy> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.RecordingPolicy>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.RecordingPolicy((string)args[0], (int?)args[1]),
                PropertyMetadataInitializer = _ => RecordingPolicyPropInit(options),
                ConstructorParameterMetadataInitializer = RecordingPolicyCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.RecordingPolicy).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(string), typeof(int?)}, null),
                SerializeHandler = RecordingPolicySerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.RecordingPolicy>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] RecordingPolicyPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gallenia.Device.Contracts.RecordingPolicy),
            Converter = null,
            Getter = static obj => ((global::Gallenia.Device.Contracts.RecordingPolicy)obj).WhenFull,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "WhenFull",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.RecordingPolicy).GetProperty("WhenFull", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Nullable<int>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gallenia.Device.Contracts.RecordingPolicy),
            Converter = null,
            Getter = static obj => ((global::Gallenia.Device.Contracts.RecordingPolicy)obj).MaxDays,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "MaxDays",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.RecordingPolicy).GetProperty("MaxDays", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Nullable<int>), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

        return properties;
    }

    private void RecordingPolicySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.RecordingPolicy? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WriteString(PropName_whenFull, value.WhenFull);
        writer.WritePropertyName(PropName_maxDays);
        global::System.Text.Json.JsonSerializer.Serialize(writer, value.MaxDays, NullableInt32);
        writer.WriteEndObject();
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] RecordingPolicyCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "WhenFull",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "MaxDays",
            ParameterType = typeof(global::System.Nullable<int>),
            Position = 1,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true
        }
    };

    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecoveryChallengeResponse> Create_RecoveryChallengeResponse(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.RecoveryChallengeResponse>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.RecoveryChallengeResponse> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.RecoveryChallengeResponse> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.RecoveryChallengeResponse>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.RecoveryChallengeResponse((string)args[0], (string)args[1], (global::System.DateTimeOffset)args[2]),
                PropertyMetadataInitializer = _ => RecoveryChallengeResponsePropInit(options),
                ConstructorParameterMetadataInitializer = RecoveryChallengeResponseCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.RecoveryChallengeResponse).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(string), typeof(string), typeof(global::System.DateTimeOffset)}, null),
                SerializeHandler = RecoveryChallengeResponseSerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.RecoveryChallengeResponse>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
