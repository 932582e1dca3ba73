namespace Gallenia.Device.Contracts
{
    public sealed partial class ReportJson : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TamperReport> Create_TamperReport(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.TamperReport>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TamperReport> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.TamperReport> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.TamperReport>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.TamperReport((global::System.DateTimeOffset)args[0], (int)args[1], (global::Gallenia.Device.Contracts.TamperCamera[])args[2], (global::Gallenia.Device.Contracts.TamperEvent[])args[3]),
                    PropertyMetadataInitializer = _ => TamperReportPropInit(options),
                    ConstructorParameterMetadataInitializer = TamperReportCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.TamperReport).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[]{typeof(global::System.DateTimeOffset), typeof(int), typeof(global::Gallenia.Device.Contracts.TamperCamera[]), typeof(global::Gallenia.Device.Contracts.TamperEvent[])}, null),
                    SerializeHandler = TamperReportSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.TamperReport>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] TamperReportPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.DateTimeOffset> info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.DateTimeOffset>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.TamperReport),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.TamperReport)obj).At,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "At",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.TamperReport).GetProperty("At", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::System.DateTimeOffset), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.DateTimeOffset>(options, info0);

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int> info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.TamperReport),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.TamperReport)obj).IntervalSeconds,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "IntervalSeconds",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.TamperReport).GetProperty("IntervalSeconds", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info1);

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Gallenia.Device.Contracts.TamperCamera[]> info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Gallenia.Device.Contracts.TamperCamera[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.TamperReport),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.TamperReport)obj).Cameras,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Cameras",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.TamperReport).GetProperty("Cameras", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::Gallenia.Device.Contracts.TamperCamera[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Gallenia.Device.Contracts.TamperCamera[]>(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Gallenia.Device.Contracts.TamperEvent[]> info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Gallenia.Device.Contracts.TamperEvent[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.TamperReport),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.TamperReport)obj).Events,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Events",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.TamperReport).GetProperty("Events", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(global::Gallenia.Device.Contracts.TamperEvent[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Gallenia.Device.Contracts.TamperEvent[]>(options, info3);
            properties[3].IsGetNullable = false;
            properties[3].IsSetNullable = false;

            return properties;
        }

        private void TamperReportSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.TamperReport value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_at, value.At);
            writer.WriteNumber(PropName_intervalSeconds, value.IntervalSeconds);
            writer.WritePropertyName(PropName_cameras);
            TamperCameraArraySerializeHandler(writer, value.Cameras);
            writer.WritePropertyName(PropName_events);
            TamperEventArraySerializeHandler(writer, value.Events);
            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] TamperReportCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "At",
                ParameterType = typeof(global::System.DateTimeOffset),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "IntervalSeconds",
                ParameterType = typeof(int),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Cameras",
                ParameterType = typeof(global::Gallenia.Device.Contracts.TamperCamera[]),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Events",
                ParameterType = typeof(global::Gallenia.Device.Contracts.TamperEvent[]),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologyCamera> TopologyCamera
        {
            get => _TopologyCamera ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologyCamera>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.TopologyCamera));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologyCamera> Create_TopologyCamera(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.TopologyCamera>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.TopologyCamera> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.TopologyCamera> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.TopologyCamera>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.TopologyCamera((int)args[0], (global::System.Guid)args[1], (string)args[2], (string)args[3], (string)args[4], (string)args[5], (string)args[6], (string)args[7], (string)args[8], (int?)args[9], (int?)args[10], (bool?)args[11], (double?)args[12]),
                    PropertyMetadataInitializer = _ => TopologyCameraPropInit(options),
                    ConstructorParameterMetadataInitializer = TopologyCameraCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.TopologyCamera).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[]{typeof(int), typeof(global::System.Guid), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(int?), typeof(int?), typeof(bool?), typeof(double?)}, null),
                    SerializeHandler = TopologyCameraSerializeHandler
                };
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.TopologyCamera>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
