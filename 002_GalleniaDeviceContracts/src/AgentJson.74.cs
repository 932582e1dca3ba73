/*
 * Turns disk descriptions into JSON and back without reflection-based serialization.
 * DiskInfoSerializeHandler writes a DiskInfo as one JSON object, with its fields in a fixed order,
 * and hands nested values to their own handlers. DiskInfoCtorParamInit tells the deserializer
 * which constructor argument each JSON property fills and what to use when one is missing.
 * Create_DiskJobStatus builds the metadata object for DiskJobStatus. The DiskJobStatus property
 * asks Options for that metadata once and keeps it in _DiskJobStatus for later calls.
 */
namespace Gallenia.Device.Contracts;

public sealed partial class AgentJson : System.Text.Json.Serialization.JsonSerializerContext, System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    /// <summary>
    /// Writes the properties in this exact order on every call, so the JSON key order never
    /// changes. Nested volume, contents and health values go through their own handlers rather than
    /// the general serializer.
    /// </summary>
    private void DiskInfoSerializeHandler(System.Text.Json.Utf8JsonWriter writer, DiskInfo? value)
    {
        // A null DiskInfo becomes the JSON literal null, not an empty object, and nothing else is
        // written.
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // WriteString writes JSON null when the string is null, so nullable fields such as Model
        // or Serial still keep their key.
        writer.WriteString(PropName_path, value.Path);
        writer.WriteString(PropName_model, value.Model);
        writer.WriteString(PropName_serial, value.Serial);
        // SizeBytes is a long, so a 2 TB disk is written as the exact integer 2000000000000, not
        // in exponent form.
        writer.WriteNumber(PropName_sizeBytes, value.SizeBytes);
        writer.WriteString(PropName_transport, value.Transport);
        writer.WriteBoolean(PropName_rotational, value.Rotational);
        writer.WriteBoolean(PropName_isSystemDisk, value.IsSystemDisk);
        writer.WriteString(PropName_smartHealth, value.SmartHealth);
        // The nullable temperature goes through the NullableInt32 metadata, so a missing reading
        // becomes null and 41 becomes 41.
        writer.WritePropertyName(PropName_temperatureC);
        System.Text.Json.JsonSerializer.Serialize(writer, value.TemperatureC, NullableInt32);
        // The property name must be written before the handler call, because the handler writes
        // only a value.
        writer.WritePropertyName(PropName_galleniaVolume);
        GalleniaVolumeInfoSerializeHandler(writer, value.GalleniaVolume);
        writer.WriteBoolean(PropName_hasData, value.HasData);
        writer.WritePropertyName(PropName_contents);
        // Contents defaults to null on the way in, so the list handler has to be able to write a
        // null list.
        IReadOnlyListStringSerializeHandler(writer, value.Contents);
        writer.WriteBoolean(PropName_isRemovable, value.IsRemovable);
        writer.WriteBoolean(PropName_isUsb, value.IsUsb);
        writer.WriteBoolean(PropName_isLicenseDongle, value.IsLicenseDongle);
        writer.WriteBoolean(PropName_isMounted, value.IsMounted);
        writer.WriteBoolean(PropName_isThisDeviceVolume, value.IsThisDeviceVolume);
        // Health is written last, matching the last position in the constructor metadata below.
        writer.WritePropertyName(PropName_health);
        DiskHealthInfoSerializeHandler(writer, value.Health);

        writer.WriteEndObject();
    }

    /// <summary>
    /// Builds one entry per constructor argument, positions 0 through 17. These positions must
    /// match the order the object creator reads its argument array. Entries marked HasDefaultValue
    /// supply their value when the JSON omits the key: a payload without "isUsb" gets false at
    /// position 13. Path and Transport are marked non-nullable, while Model, Serial and others may
    /// be null.
    /// </summary>
    private static System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] DiskInfoCtorParamInit() => new System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            // Name is the constructor parameter name that JSON properties are matched to.
            Name = "Path",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Model",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true,
        },
        new()
        {
            Name = "Serial",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true,
        },
        new()
        {
            Name = "SizeBytes",
            ParameterType = typeof(long),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Transport",
            ParameterType = typeof(string),
            Position = 4,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Rotational",
            ParameterType = typeof(bool),
            Position = 5,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "IsSystemDisk",
            ParameterType = typeof(bool),
            Position = 6,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "SmartHealth",
            ParameterType = typeof(string),
            Position = 7,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true,
        },
        new()
        {
            Name = "TemperatureC",
            ParameterType = typeof(int?),
            Position = 8,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true,
        },
        new()
        {
            Name = "GalleniaVolume",
            ParameterType = typeof(GalleniaVolumeInfo),
            Position = 9,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true,
        },
        new()
        {
            Name = "HasData",
            ParameterType = typeof(bool),
            Position = 10,
            HasDefaultValue = true,
            DefaultValue = false,
            IsNullable = false,
        },
        new()
        {
            Name = "Contents",
            ParameterType = typeof(System.Collections.Generic.IReadOnlyList<string>),
            Position = 11,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true,
        },
        new()
        {
            Name = "IsRemovable",
            ParameterType = typeof(bool),
            Position = 12,
            HasDefaultValue = true,
            DefaultValue = false,
            IsNullable = false,
        },
        new()
        {
            Name = "IsUsb",
            ParameterType = typeof(bool),
            Position = 13,
            HasDefaultValue = true,
            DefaultValue = false,
            IsNullable = false,
        },
        new()
        {
            Name = "IsLicenseDongle",
            ParameterType = typeof(bool),
            Position = 14,
            HasDefaultValue = true,
            DefaultValue = false,
            IsNullable = false,
        },
        new()
        {
            Name = "IsMounted",
            ParameterType = typeof(bool),
            Position = 15,
            HasDefaultValue = true,
            DefaultValue = false,
            IsNullable = false,
        },
        new()
        {
            Name = "IsThisDeviceVolume",
            ParameterType = typeof(bool),
            Position = 16,
            HasDefaultValue = true,
            DefaultValue = false,
            IsNullable = false,
        },
        new()
        {
            Name = "Health",
            ParameterType = typeof(DiskHealthInfo),
            Position = 17,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true,
            IsMemberInitializer = true,
        },
    };

    /// <summary>
    /// The cached <see cref="System.Text.Json.Serialization.Metadata.JsonTypeInfo{T}"/> for <see cref="DiskJobStatus"/>.
    /// </summary>
    public System.Text.Json.Serialization.Metadata.JsonTypeInfo<DiskJobStatus> DiskJobStatus => _DiskJobStatus ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<DiskJobStatus>)Options.GetTypeInfo(typeof(DiskJobStatus));

    /// <summary>
    /// Runs once for each options instance, reached through Options.GetTypeInfo from the cached
    /// DiskJobStatus property. It either takes a runtime converter's metadata or builds object
    /// metadata from the parts below.
    /// </summary>
    private System.Text.Json.Serialization.Metadata.JsonTypeInfo<DiskJobStatus> Create_DiskJobStatus(System.Text.Json.JsonSerializerOptions options)
    {
        // If the options hold a custom converter for DiskJobStatus, that converter's metadata wins
        // and the block below is skipped.
        if (!TryGetTypeInfoForRuntimeCustomConverter<DiskJobStatus>(options, out System.Text.Json.Serialization.Metadata.JsonTypeInfo<DiskJobStatus> jsonTypeInfo))
        {
            // ObjectCreator is null, so deserialization must use the five-argument constructor.
            // The casts expect string, string, int, string, string in argument order, and the
            // reflection lookup searches for that same signature. Property metadata is built
            // lazily and captures these options.
            var objectInfo = new System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<DiskJobStatus>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new DiskJobStatus((string)args[0], (string)args[1], (int)args[2], (string)args[3], (string)args[4]),
                PropertyMetadataInitializer = _ => DiskJobStatusPropInit(options),
                ConstructorParameterMetadataInitializer = DiskJobStatusCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(DiskJobStatus).GetConstructor(
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                    binder: null,
                    new[] { typeof(string), typeof(string), typeof(int), typeof(string), typeof(string) },
                    modifiers: null),
                SerializeHandler = DiskJobStatusSerializeHandler,
            };

            // Combines the creator, handlers and parameter metadata into the final JsonTypeInfo
            // for these options.
            jsonTypeInfo = System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<DiskJobStatus>(options, objectInfo);
            // A null NumberHandling leaves number parsing to whatever the options specify.
            jsonTypeInfo.NumberHandling = null;
        }

        // This runs in both branches, so the returned metadata always records this context as its
        // resolver, even when it came from a converter.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
