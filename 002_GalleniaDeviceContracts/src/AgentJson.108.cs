/*
 * Supplies System.Text.Json metadata and direct write handlers for Wi-Fi contract types: an array
 * of networks, a single Wi-Fi profile, and an accessor for the scan response. Each public property
 * fetches its type info from Options on first read and keeps it in a backing field. The Create_
 * methods build that metadata, but only when the options carry no runtime custom converter for the
 * type. The profile is read back through its three-argument constructor, with defaults taken from
 * the constructor parameter descriptors. The array writer hands each element to
 * NetworkWifiNetworkSerializeHandler.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Gallenia.Device.Contracts
{
    public sealed partial class AgentJson : JsonSerializerContext
    {
        /// <summary>
        /// The ??= stores the cast result in _NetworkWifiNetworkArray, so only the first read asks
        /// Options for the metadata and later reads return the stored instance.
        /// </summary>
        public JsonTypeInfo<NetworkWifiNetwork[]> NetworkWifiNetworkArray => _NetworkWifiNetworkArray ??= (JsonTypeInfo<NetworkWifiNetwork[]>)Options.GetTypeInfo(typeof(NetworkWifiNetwork[]));

        private JsonTypeInfo<NetworkWifiNetwork[]> Create_NetworkWifiNetworkArray(JsonSerializerOptions options)
        {
            // If the options register a custom converter for the array type, the converter-based
            // info is used and none of the collection metadata below is built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<NetworkWifiNetwork[]>(options, out JsonTypeInfo<NetworkWifiNetwork[]> jsonTypeInfo))
            {
                // No object creator is supplied; SerializeHandler gives the writer a direct path
                // that calls the element handler itself.
                JsonCollectionInfoValues<NetworkWifiNetwork[]> objectInfo = new JsonCollectionInfoValues<NetworkWifiNetwork[]>
                {
                    ObjectCreator = null,
                    SerializeHandler = NetworkWifiNetworkArraySerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateArrayInfo(options, objectInfo);
                // A null NumberHandling sets no type-level override, so the options' number
                // handling applies.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set on both branches, so converter-based info is marked as coming from this context
            // as well.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void NetworkWifiNetworkArraySerializeHandler(Utf8JsonWriter writer, NetworkWifiNetwork[]? value)
        {
            // A null array becomes a JSON null, not an empty array.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();
            // Elements are written in index order; a zero-length array produces [].
            for (int i = 0; i < value.Length; i++)
            {
                NetworkWifiNetworkSerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        public JsonTypeInfo<NetworkWifiProfile> NetworkWifiProfile => _NetworkWifiProfile ??= (JsonTypeInfo<NetworkWifiProfile>)Options.GetTypeInfo(typeof(NetworkWifiProfile));

        /// <summary>
        /// Follows the same converter check and ownership marking as the array, but builds object
        /// metadata instead.
        /// </summary>
        private JsonTypeInfo<NetworkWifiProfile> Create_NetworkWifiProfile(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<NetworkWifiProfile>(options, out JsonTypeInfo<NetworkWifiProfile> jsonTypeInfo))
            {
                // With ObjectCreator null, reading builds the profile only through the
                // parameterized creator, whose args indexes 0, 1 and 2 must match the Position
                // values in NetworkWifiProfileCtorParamInit (Ssid, Hidden, Security).
                JsonObjectInfoValues<NetworkWifiProfile> objectInfo = new JsonObjectInfoValues<NetworkWifiProfile>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new NetworkWifiProfile((string)args[0], (bool)args[1], (string)args[2]),
                    PropertyMetadataInitializer = _ => NetworkWifiProfilePropInit(options),
                    ConstructorParameterMetadataInitializer = NetworkWifiProfileCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(NetworkWifiProfile).GetConstructor(
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                        binder: null,
                        [typeof(string), typeof(bool), typeof(string)],
                        modifiers: null),
                    SerializeHandler = NetworkWifiProfileSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private static JsonPropertyInfo[] NetworkWifiProfilePropInit(JsonSerializerOptions options)
        {
            // The array holds exactly the three members; entries 0 to 2 are filled in the same
            // order the write handler emits them.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[3];

            JsonPropertyInfoValues<string> info0 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NetworkWifiProfile),
                Converter = null,
                Getter = static obj => ((NetworkWifiProfile)obj).Ssid,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Ssid",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(NetworkWifiProfile).GetProperty("Ssid", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, binder: null, typeof(string), types: [], modifiers: null),
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            // Ssid is marked non-nullable for reading and writing; under options that respect
            // nullable annotations, a null Ssid is rejected.
            properties[0].IsGetNullable = false;

            properties[0].IsSetNullable = false;

            JsonPropertyInfoValues<bool> info1 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NetworkWifiProfile),
                Converter = null,
                Getter = static obj => ((NetworkWifiProfile)obj).Hidden,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Hidden",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(NetworkWifiProfile).GetProperty("Hidden", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, binder: null, typeof(bool), types: [], modifiers: null),
            };

            // Hidden is a bool, so no nullability flags are set for it.
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            JsonPropertyInfoValues<string> info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(NetworkWifiProfile),
                Converter = null,
                Getter = static obj => ((NetworkWifiProfile)obj).Security,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Security",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(NetworkWifiProfile).GetProperty("Security", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, binder: null, typeof(string), types: [], modifiers: null),
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
            // Security gets the same non-nullable marking as Ssid.
            properties[2].IsGetNullable = false;

            properties[2].IsSetNullable = false;
            return properties;
        }

        /// <summary>
        /// Writes the profile straight to the writer without going through the property metadata.
        /// </summary>
        private void NetworkWifiProfileSerializeHandler(Utf8JsonWriter writer, NetworkWifiProfile? value)
        {
            if (value == null)
            {
                // A null profile is written as JSON null.
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // Members are always written in the order Ssid, Hidden, Security, under the names held
            // in the PropName_ fields; a null string value comes out as JSON null.
            writer.WriteString(PropName_ssid, value.Ssid);
            writer.WriteBoolean(PropName_hidden, value.Hidden);
            writer.WriteString(PropName_security, value.Security);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the three constructor parameters; a member missing from the input takes the
        /// listed default. For example, {"ssid":"home"} yields Ssid "home", Hidden false and
        /// Security "auto".
        /// </summary>
        private static JsonParameterInfoValues[] NetworkWifiProfileCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                // These descriptor names are matched against the property metadata names, and
                // Position gives the index into the creator's args array.
                Name = "Ssid",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = true,
                DefaultValue = "",
                IsNullable = false,
            },
            new()
            {
                Name = "Hidden",
                ParameterType = typeof(bool),
                Position = 1,
                HasDefaultValue = true,
                DefaultValue = false,
                IsNullable = false,
            },
            new()
            {
                Name = "Security",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = true,
                DefaultValue = "auto",
                IsNullable = false,
            }
        };

        /// <summary>
        /// Describes the seven constructor parameters of NetworkWifiNetwork in positional order;
        /// absent members fall back to the listed defaults. A network read with only an ssid gets
        /// Bssid "", SignalDbm -100, Quality 0, FrequencyMhz 0, Security "open" and Known false.
        /// </summary>
        private static JsonParameterInfoValues[] NetworkWifiNetworkCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                // Positions 0 to 6 must follow the constructor's parameter order, since the
                // creator reads its args by these indexes.
                Name = "Ssid",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = true,
                DefaultValue = "",
                IsNullable = false,
            },
            new()
            {
                Name = "Bssid",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = true,
                DefaultValue = "",
                IsNullable = false,
            },
            new()
            {
                Name = "SignalDbm",
                ParameterType = typeof(int),
                Position = 2,
                HasDefaultValue = true,
                DefaultValue = -100,
                IsNullable = false,
            },
            new()
            {
                Name = "Quality",
                ParameterType = typeof(int),
                Position = 3,
                HasDefaultValue = true,
                DefaultValue = 0,
                IsNullable = false,
            },
            new()
            {
                Name = "FrequencyMhz",
                ParameterType = typeof(int),
                Position = 4,
                HasDefaultValue = true,
                DefaultValue = 0,
                IsNullable = false,
            },
            new()
            {
                Name = "Security",
                ParameterType = typeof(string),
                Position = 5,
                HasDefaultValue = true,
                DefaultValue = "open",
                IsNullable = false,
            },
            new()
            {
                Name = "Known",
                ParameterType = typeof(bool),
                Position = 6,
                HasDefaultValue = true,
                DefaultValue = false,
                IsNullable = false,
            }
        };

        /// <summary>
        /// Uses the same lazy lookup and backing-field storage as the other accessors, here for the
        /// scan response type.
        /// </summary>
        public JsonTypeInfo<NetworkWifiScanResponse> NetworkWifiScanResponse => _NetworkWifiScanResponse ??= (JsonTypeInfo<NetworkWifiScanResponse>)Options.GetTypeInfo(typeof(NetworkWifiScanResponse));
    }
}
