#nullable enable
#pragma warning disable CS0162, CS0219, CS8601, CS8602, CS8604, CS8618, CS8625, CS8631, IL2026, IL2111, SYSLIB1223
namespace Gallenia.Device.Contracts
{
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.TopologyReport))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.TopologySwitchSetting))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.TopologySwitchSetting[]))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraKindRequest))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.TamperReport))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.QualityReport))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Gallenia.Device.Contracts.QualityDetail))]
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptions(PropertyNamingPolicy = global::System.Text.Json.Serialization.JsonKnownNamingPolicy.CamelCase)]
    [global::System.CodeDom.Compiler.GeneratedCode("System.Text.Json.SourceGeneration", "10.0.15.3008")]
    public sealed partial class ReportJson : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> _Boolean;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool?> _NullableBoolean;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double> _Double;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?> _NullableDouble;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?[]> _NullableDoubleArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double[]> _DoubleArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraKindRequest> _CameraKindRequest;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.QualityCamera> _QualityCamera;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.QualityCamera[]> _QualityCameraArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.QualityDetail> _QualityDetail;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.QualityOutage> _QualityOutage;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.QualityOutage[]> _QualityOutageArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.QualityReport> _QualityReport;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TamperCamera> _TamperCamera;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TamperCamera[]> _TamperCameraArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TamperEvent> _TamperEvent;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TamperEvent[]> _TamperEventArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TamperReport> _TamperReport;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologyCamera> _TopologyCamera;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologyCamera[]> _TopologyCameraArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologyLink> _TopologyLink;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologyLink[]> _TopologyLinkArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologyPort> _TopologyPort;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologyPort[]> _TopologyPortArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologyReport> _TopologyReport;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologySwitch> _TopologySwitch;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologySwitch[]> _TopologySwitchArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologySwitchSetting> _TopologySwitchSetting;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologySwitchSetting[]> _TopologySwitchSettingArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTimeOffset> _DateTimeOffset;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTimeOffset?> _NullableDateTimeOffset;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Guid> _Guid;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> _Int32;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int?> _NullableInt32;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long> _Int64;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> _String;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string[]> _StringArray;
        private const global::System.Reflection.BindingFlags InstanceMemberBindingFlags = global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic;

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Boolean =>
            _Boolean ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(bool));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Create_Boolean(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<bool>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.BooleanConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool?> NullableBoolean =>
            _NullableBoolean ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool?>)Options.GetTypeInfo(typeof(bool?));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool?> Create_NullableBoolean(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool?>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool?> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.JsonConverter? converter = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetNullableConverter<bool>(options);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<bool?>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double> Double =>
            _Double ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double>)Options.GetTypeInfo(typeof(double));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double> Create_Double(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<double>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<double>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.DoubleConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?> NullableDouble =>
            _NullableDouble ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?>)Options.GetTypeInfo(typeof(double?));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?> Create_NullableDouble(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<double?>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.JsonConverter? converter = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetNullableConverter<double>(options);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<double?>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?[]> NullableDoubleArray =>
            _NullableDoubleArray ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?[]>)Options.GetTypeInfo(typeof(double?[]));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?[]> Create_NullableDoubleArray(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<double?[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?[]> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<double?[]> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<double?[]>
                {
                    ObjectCreator = null,
                    SerializeHandler = NullableDoubleArraySerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private void NullableDoubleArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, double?[]? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Length; i++)
            {
                global::System.Text.Json.JsonSerializer.Serialize(writer, value[i], NullableDouble);
            }

            writer.WriteEndArray();
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double[]> DoubleArray =>
            _DoubleArray ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double[]>)Options.GetTypeInfo(typeof(double[]));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double[]> Create_DoubleArray(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<double[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double[]> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<double[]> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<double[]>
                {
                    ObjectCreator = null,
                    SerializeHandler = DoubleArraySerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private void DoubleArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, double[]? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Length; i++)
            {
                writer.WriteNumberValue(value[i]);
            }

            writer.WriteEndArray();
        }

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraKindRequest> CameraKindRequest =>
            _CameraKindRequest ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraKindRequest>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.CameraKindRequest));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraKindRequest> Create_CameraKindRequest(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.CameraKindRequest>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.CameraKindRequest> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.CameraKindRequest> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.CameraKindRequest>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = args => new global::Gallenia.Device.Contracts.CameraKindRequest(
                        (string)args[0]),
                    PropertyMetadataInitializer = _ => CameraKindRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = CameraKindRequestCtorParamInit,
                    ConstructorAttributeProviderFactory = () => typeof(global::Gallenia.Device.Contracts.CameraKindRequest).GetConstructor(InstanceMemberBindingFlags, new[] { typeof(string) }),
                    SerializeHandler = CameraKindRequestSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.CameraKindRequest>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] CameraKindRequestPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraKindRequest),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.CameraKindRequest)obj).Kind,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Kind",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraKindRequest).GetProperty("Kind", InstanceMemberBindingFlags, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            return properties;
        }
        private void CameraKindRequestSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.CameraKindRequest? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WriteString(PropName_kind, value.Kind);

            writer.WriteEndObject();
        }
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] CameraKindRequestCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                Name = "Kind",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
        };

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.QualityCamera> QualityCamera =>
            _QualityCamera ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.QualityCamera>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.QualityCamera));

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.QualityCamera> Create_QualityCamera(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.QualityCamera>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.QualityCamera> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.QualityCamera> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.QualityCamera>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = args => new global::Gallenia.Device.Contracts.QualityCamera(
                        (int)args[0],
                        (global::System.Guid)args[1],
                        (string)args[2],
                        (string)args[3],
                        (string)args[4],
                        (bool)args[5],
                        (global::System.Nullable<double>)args[6],
                        (global::System.Nullable<double>)args[7],
                        (global::System.Nullable<double>)args[8],
                        (double)args[9],
                        (int)args[10],
                        (double)args[11],
                        (double)args[12],
                        (long)args[13],
                        (global::System.Nullable<double>[])args[14]),
                    PropertyMetadataInitializer = _ => QualityCameraPropInit(options),
                    ConstructorParameterMetadataInitializer = QualityCameraCtorParamInit,
                    ConstructorAttributeProviderFactory = () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetConstructor(InstanceMemberBindingFlags, [typeof(int), typeof(global::System.Guid), typeof(string), typeof(string), typeof(string), typeof(bool), typeof(global::System.Nullable<double>), typeof(global::System.Nullable<double>), typeof(global::System.Nullable<double>), typeof(double), typeof(int), typeof(double), typeof(double), typeof(long), typeof(global::System.Nullable<double>[])]),
                    SerializeHandler = QualityCameraSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.QualityCamera>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
#pragma warning restore CS0162, CS0219, CS8601, CS8602, CS8604, CS8618, CS8625, CS8631, IL2026, IL2111, SYSLIB1223
