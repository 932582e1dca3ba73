/*
 * Describes how TopologyPort, TopologyPort[] and TopologyReport are turned into JSON and rebuilt
 * from it. Each public type-info property fetches its metadata once through Options.GetTypeInfo
 * and caches it in a field. The matching Create_ method builds that metadata unless the options
 * carry a custom converter for the type. The serialize handlers write each object straight to a
 * Utf8JsonWriter in a fixed property order, calling one another for nested arrays and elements.
 * Reading goes through the constructor parameter tables and a parameterized-constructor delegate,
 * because every property setter throws.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Gallenia.Device.Contracts
{
    public sealed partial class ReportJson
        : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Writes a port as a JSON object with nine properties in a fixed order, using the encoded
        /// names held in the PropName_ fields. Integers and booleans use the writer's typed
        /// overloads. Strings go through WriteString, so a null Name or Neighbor comes out as JSON
        /// null. A null port becomes a bare null and no object is started.
        /// </summary>
        private void TopologyPortSerializeHandler(Utf8JsonWriter writer, TopologyPort? value)
        {
            // This check makes a null entry inside a TopologyPort[] come out as null in the array,
            // because TopologyPortArraySerializeHandler calls this method for every element
            // without filtering.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteNumber(PropName_index, value.Index);
            writer.WriteString(PropName_name, value.Name);
            writer.WriteNumber(PropName_number, value.Number);
            writer.WriteNumber(PropName_speedMbps, value.SpeedMbps);
            writer.WriteBoolean(PropName_up, value.Up);
            // WriteNumber has no overload for double?, so the property name is written first and
            // the value is passed to JsonSerializer with the NullableDouble metadata. A missing
            // value then becomes null, and 12.5 becomes the number 12.5.
            writer.WritePropertyName(PropName_powerWatts);
            JsonSerializer.Serialize(writer, value.PowerWatts, NullableDouble);
            writer.WriteNumber(PropName_devices, value.Devices);
            writer.WriteBoolean(PropName_uplink, value.Uplink);
            writer.WriteString(PropName_neighbor, value.Neighbor);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Lists the nine constructor parameters of TopologyPort in order. It has the same shape as
        /// TopologyReportCtorParamInit, which Create_TopologyReport passes as
        /// ConstructorParameterMetadataInitializer. Only PowerWatts and Neighbor are marked
        /// nullable, and no parameter declares a default value.
        /// </summary>
        private static JsonParameterInfoValues[] TopologyPortCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                // Name is matched against incoming JSON property names, and Position is the slot
                // in the argument array a creator delegate reads. Index therefore lands in slot 0
                // and Neighbor in slot 8, and reordering entries without changing Position would
                // pass values to the wrong arguments.
                Name = "Index",
                ParameterType = typeof(int),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Number",
                ParameterType = typeof(int),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "SpeedMbps",
                ParameterType = typeof(int),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Up",
                ParameterType = typeof(bool),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "PowerWatts",
                ParameterType = typeof(double?),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
            new()
            {
                Name = "Devices",
                ParameterType = typeof(int),
                Position = 6,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Uplink",
                ParameterType = typeof(bool),
                Position = 7,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Neighbor",
                ParameterType = typeof(string),
                Position = 8,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
        };

        /// <summary>
        /// The first read asks Options.GetTypeInfo, which resolves through this context, and later
        /// reads return the cached field. The ??= is not atomic, so two threads reading at the same
        /// moment can each call GetTypeInfo before one result is kept. The cast assumes the
        /// resolver returns the generic JsonTypeInfo&lt;TopologyPort[]&gt;.
        /// </summary>
        public JsonTypeInfo<TopologyPort[]> TopologyPortArray
            => this._TopologyPortArray ??= (JsonTypeInfo<TopologyPort[]>)Options.GetTypeInfo(typeof(TopologyPort[]));

        /// <summary>
        /// Builds the metadata for TopologyPort[]. When the options hold a custom converter for
        /// this type, the helper returns type info built around that converter, and only the
        /// resolver link is added.
        /// </summary>
        private JsonTypeInfo<TopologyPort[]> Create_TopologyPortArray(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<TopologyPort[]>(options, out JsonTypeInfo<TopologyPort[]>? jsonTypeInfo))
            {
                // No object creator is supplied for the array. The serialize handler gives the
                // serializer a direct write path that does not look up metadata for each element.
                JsonCollectionInfoValues<TopologyPort[]> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = TopologyPortArraySerializeHandler,
                };

                jsonTypeInfo = JsonMetadataServices.CreateArrayInfo(options, objectInfo);
                // A null NumberHandling sets no type-level override, so whatever number handling
                // the options or properties specify still applies.
                jsonTypeInfo.NumberHandling = null;
            }

            // Both paths reach this line, so converter-based and built metadata alike record this
            // context as the resolver they came from.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes a TopologyPort[] as a JSON array. Each element is passed through
        /// TopologyPortSerializeHandler. A null array becomes null, and an empty array becomes [].
        /// </summary>
        private void TopologyPortArraySerializeHandler(Utf8JsonWriter writer, TopologyPort[]? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            for (int i = 0; i < value.Length; ++i)
            {
                TopologyPortSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Lazily cached in the same way as TopologyPortArray, with the same non-atomic first read.
        /// </summary>
        public JsonTypeInfo<TopologyReport> TopologyReport
            => this._TopologyReport ??= (JsonTypeInfo<TopologyReport>)Options.GetTypeInfo(typeof(TopologyReport));

        /// <summary>
        /// Builds the metadata for TopologyReport. The object can only be created through its
        /// ten-argument constructor, so ObjectCreator stays null. The argument array is filled in
        /// the order that TopologyReportCtorParamInit declares.
        /// </summary>
        private JsonTypeInfo<TopologyReport> Create_TopologyReport(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<TopologyReport>(options, out JsonTypeInfo<TopologyReport>? jsonTypeInfo))
            {
                JsonObjectInfoValues<TopologyReport> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = args => new TopologyReport(
                        (DateTimeOffset)args[0],
                        (DateTimeOffset?)args[1],
                        (bool)args[2],
                        (TopologySwitch[])args[3],
                        (TopologyCamera[])args[4],
                        (TopologyLink[])args[5],
                        (string?)args[6],
                        (string?)args[7],
                        (int?)args[8],
                        (string[]?)args[9]),
                    PropertyMetadataInitializer = _ => TopologyReportPropInit(options),
                    ConstructorParameterMetadataInitializer = TopologyReportCtorParamInit,
                    ConstructorAttributeProviderFactory = () => typeof(TopologyReport)
                        .GetConstructor(
                            bindingAttr: System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                            binder: null,
                            types: new global::System.Type[] { typeof(System.DateTimeOffset), typeof(System.DateTimeOffset?), typeof(bool), typeof(TopologySwitch[]), typeof(TopologyCamera[]), typeof(TopologyLink[]), typeof(string), typeof(string), typeof(int?), typeof(string[]) },
                            modifiers: null),
                    SerializeHandler = TopologyReportSerializeHandler,
                };

                // The factory merges the creator delegates, the property initializer, the
                // constructor parameter table and the serialize handler into one object type info.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Returns one descriptor for each of the ten TopologyReport properties, in the same order
        /// as the serialize handler and the constructor. Each getter casts the boxed object back to
        /// TopologyReport. Each setter throws InvalidOperationException, so deserialized values can
        /// only reach a report through the constructor delegate in Create_TopologyReport.
        /// JsonPropertyName is null throughout, so the JSON name comes from PropertyName and the
        /// naming policy in the options.
        /// </summary>
        private static JsonPropertyInfo[] TopologyReportPropInit(JsonSerializerOptions options)
        {
            // The length must equal the number of descriptors filled in below, indexes 0 through
            // 9. Adding a property without enlarging the array would throw
            // IndexOutOfRangeException.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[10];

            // At is a non-nullable DateTimeOffset, and it is the first constructor argument.
            JsonPropertyInfoValues<DateTimeOffset> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TopologyReport),
                Converter = null,
                Getter = static obj => ((TopologyReport)obj).At,
                Setter = static (_, __) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "At",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TopologyReport).GetProperty("At", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(DateTimeOffset), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Each descriptor is turned into a JsonPropertyInfo bound to the same options that the
            // type info uses.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

            // ScannedAt is a DateTimeOffset?, matching constructor slot 1, which is marked
            // nullable.
            JsonPropertyInfoValues<DateTimeOffset?> info1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TopologyReport),
                Converter = null,
                Getter = static obj => ((TopologyReport)obj).ScannedAt,
                Setter = static (_, __) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ScannedAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TopologyReport).GetProperty("ScannedAt", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(DateTimeOffset?), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            // Scanning is a plain bool, matching constructor slot 2.
            JsonPropertyInfoValues<bool> info2 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TopologyReport),
                Converter = null,
                Getter = static obj => ((TopologyReport)obj).Scanning,
                Setter = static (_, __) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Scanning",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TopologyReport).GetProperty("Scanning", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            // Switches holds TopologySwitch[], matching constructor slot 3, which is marked
            // non-nullable.
            JsonPropertyInfoValues<TopologySwitch[]> info3 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TopologyReport),
                Converter = null,
                Getter = static obj => ((TopologyReport)obj).Switches,
                Setter = static (_, __) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Switches",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TopologyReport).GetProperty("Switches", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(TopologySwitch[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
            // Marking Switches as non-nullable on both read and write lets the serializer reject a
            // null value in either direction when the options enforce nullable annotations.
            // Cameras and Links get the same marking. DeviceSwitch, DevicePort and DeviceAddresses
            // keep their nullable default.
            properties[3].IsGetNullable = false;
            properties[3].IsSetNullable = false;

            // Cameras holds TopologyCamera[], matching constructor slot 4.
            JsonPropertyInfoValues<TopologyCamera[]> info4 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TopologyReport),
                Converter = null,
                Getter = static obj => ((TopologyReport)obj).Cameras,
                Setter = static (_, __) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Cameras",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TopologyReport).GetProperty("Cameras", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(TopologyCamera[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);
            // Same non-nullable marking as Switches, for the Cameras array.
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;

            // Links holds TopologyLink[], matching constructor slot 5.
            JsonPropertyInfoValues<TopologyLink[]> info5 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TopologyReport),
                Converter = null,
                Getter = static obj => ((TopologyReport)obj).Links,
                Setter = static (_, __) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Links",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TopologyReport).GetProperty("Links", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(TopologyLink[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[5] = JsonMetadataServices.CreatePropertyInfo(options, info5);
            // Same non-nullable marking as Switches, for the Links array.
            properties[5].IsGetNullable = false;
            properties[5].IsSetNullable = false;

            // DeviceSwitch is declared string?, so it is left nullable. The type passed to the
            // reflection lookup is still plain string, because nullable reference annotations are
            // not separate runtime types.
            JsonPropertyInfoValues<string?> info6 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TopologyReport),
                Converter = null,
                Getter = static obj => ((TopologyReport)obj).DeviceSwitch,
                Setter = static (_, __) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DeviceSwitch",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TopologyReport).GetProperty("DeviceSwitch", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[6] = JsonMetadataServices.CreatePropertyInfo(options, info6);

            // DevicePort is nullable in the same way as DeviceSwitch and fills constructor slot 7.
            JsonPropertyInfoValues<string?> info7 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TopologyReport),
                Converter = null,
                Getter = static obj => ((TopologyReport)obj).DevicePort,
                Setter = static (_, __) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DevicePort",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TopologyReport).GetProperty("DevicePort", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[7] = JsonMetadataServices.CreatePropertyInfo(options, info7);

            // DevicePortNumber is an int?, matching constructor slot 8, which is marked nullable.
            JsonPropertyInfoValues<int?> info8 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TopologyReport),
                Converter = null,
                Getter = static obj => ((TopologyReport)obj).DevicePortNumber,
                Setter = static (_, __) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DevicePortNumber",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TopologyReport).GetProperty("DevicePortNumber", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(int?), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[8] = JsonMetadataServices.CreatePropertyInfo(options, info8);

            // DeviceAddresses is a string[]?. It is the last descriptor and fills constructor slot
            // 9.
            JsonPropertyInfoValues<string[]?> info9 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(TopologyReport),
                Converter = null,
                Getter = static obj => ((TopologyReport)obj).DeviceAddresses,
                Setter = static (_, __) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "DeviceAddresses",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(TopologyReport).GetProperty("DeviceAddresses", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            properties[9] = JsonMetadataServices.CreatePropertyInfo(options, info9);

            return properties;
        }

        /// <summary>
        /// Writes a report as a JSON object with ten properties, in the same order as
        /// TopologyReportPropInit. Nested arrays go straight to their own handlers rather than
        /// through JsonSerializer, so no metadata lookup happens for them. A null report becomes a
        /// bare null.
        /// </summary>
        private void TopologyReportSerializeHandler(Utf8JsonWriter writer, TopologyReport? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // The DateTimeOffset overload of WriteString writes At in the writer's ISO 8601 form,
            // offset included.
            writer.WriteString(PropName_at, value.At);
            writer.WritePropertyName(PropName_scannedAt);
            // ScannedAt and DevicePortNumber are nullable value types, so they are written through
            // their nullable metadata. An empty value becomes null rather than a default date or
            // zero.
            JsonSerializer.Serialize(writer, value.ScannedAt, NullableDateTimeOffset);
            writer.WriteBoolean(PropName_scanning, value.Scanning);
            writer.WritePropertyName(PropName_switches);
            // If Switches, Cameras or Links holds null, the called array handler writes null in
            // its place, even though those properties are marked non-nullable.
            TopologySwitchArraySerializeHandler(writer, value.Switches);
            writer.WritePropertyName(PropName_cameras);
            TopologyCameraArraySerializeHandler(writer, value.Cameras);
            writer.WritePropertyName(PropName_links);
            TopologyLinkArraySerializeHandler(writer, value.Links);
            // WriteString writes a null DeviceSwitch or DevicePort as JSON null.
            writer.WriteString(PropName_deviceSwitch, value.DeviceSwitch);
            writer.WriteString(PropName_devicePort, value.DevicePort);
            writer.WritePropertyName(PropName_devicePortNumber);
            JsonSerializer.Serialize(writer, value.DevicePortNumber, NullableInt32);
            writer.WritePropertyName(PropName_deviceAddresses);
            // StringArraySerializeHandler receives DeviceAddresses unchanged, including when it is
            // null.
            StringArraySerializeHandler(writer, value.DeviceAddresses);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Lists the ten TopologyReport constructor parameters. Each Position matches the args
        /// index cast in the constructor delegate in Create_TopologyReport, so At is args[0] and
        /// DeviceAddresses is args[9]. DeviceAddresses is the only parameter that declares a
        /// default value. That default is a null array, so a report whose JSON leaves it out is
        /// built with DeviceAddresses set to null.
        /// </summary>
        private static JsonParameterInfoValues[] TopologyReportCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "At",
                ParameterType = typeof(DateTimeOffset),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "ScannedAt",
                ParameterType = typeof(DateTimeOffset?),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
            new()
            {
                Name = "Scanning",
                ParameterType = typeof(bool),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Switches",
                ParameterType = typeof(TopologySwitch[]),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Cameras",
                ParameterType = typeof(TopologyCamera[]),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Links",
                ParameterType = typeof(TopologyLink[]),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "DeviceSwitch",
                ParameterType = typeof(string),
                Position = 6,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
            new()
            {
                Name = "DevicePort",
                ParameterType = typeof(string),
                Position = 7,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
            new()
            {
                Name = "DevicePortNumber",
                ParameterType = typeof(int?),
                Position = 8,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            },
            new()
            {
                Name = "DeviceAddresses",
                ParameterType = typeof(string[]),
                Position = 9,
                HasDefaultValue = true,
                DefaultValue = default(string?[]),
                IsNullable = true,
            },
        };

        /// <summary>
        /// Lazily resolved and cached in the same way as the TopologyPortArray and TopologyReport
        /// properties.
        /// </summary>
        public JsonTypeInfo<TopologySwitch> TopologySwitch
            => this._TopologySwitch ??= (JsonTypeInfo<TopologySwitch>)Options.GetTypeInfo(typeof(TopologySwitch));
    }
}
