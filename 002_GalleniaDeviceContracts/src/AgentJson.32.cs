/*
 * Supplies System.Text.Json contract metadata and direct writers for the camera group and camera
 * info contract types inside the AgentJson serializer context. Each public type-info property
 * caches what Options.GetTypeInfo returns, and that lookup reaches the matching Create_ method.
 * That method either takes the type info of a custom converter registered on the options, or
 * builds object metadata from constructor parameter lists, property lists and a serialize handler.
 * These types set ObjectCreator to null, so reading JSON builds them through the parameterized
 * constructor. Property names come from shared PropName_ fields, and Guid? values are written
 * through the NullableGuid type info.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Gallenia.Device.Contracts
{
    public sealed partial class AgentJson : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Writes a CameraGroupAssignment as an object with one member, the group id; a null
        /// instance becomes the JSON null literal instead of an object.
        /// </summary>
        private void CameraGroupAssignmentSerializeHandler(Utf8JsonWriter writer, global::Gallenia.Device.Contracts.CameraGroupAssignment? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WritePropertyName(PropName_groupId);
            // Passing the NullableGuid metadata lets the serializer write either JSON null or the
            // Guid, so the member is always present even when GroupId has no value.
            JsonSerializer.Serialize(writer, value.GroupId, NullableGuid);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the single constructor argument so a payload can be bound to it;
        /// HasDefaultValue is false, so no fallback value is declared for a missing GroupId.
        /// </summary>
        private static JsonParameterInfoValues[] CameraGroupAssignmentCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                // The name is matched against the property of the same name, which ties the
                // incoming JSON member to this constructor slot.
                Name = "GroupId",
                ParameterType = typeof(global::System.Nullable<global::System.Guid>),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true,
            }
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::Gallenia.Device.Contracts.CameraGroupRequest> CameraGroupRequest
        {
            // The ??= caches the result, so only the first read goes through Options.GetTypeInfo,
            // which resolves back into this context and runs Create_CameraGroupRequest.
            get => _CameraGroupRequest ??= (JsonTypeInfo<global::Gallenia.Device.Contracts.CameraGroupRequest>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.CameraGroupRequest));
        }

        private JsonTypeInfo<global::Gallenia.Device.Contracts.CameraGroupRequest> Create_CameraGroupRequest(JsonSerializerOptions options)
        {
            // When the options carry a custom converter for this type, its type info is used as is
            // and the object metadata below is never built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.CameraGroupRequest>(options, out JsonTypeInfo<global::Gallenia.Device.Contracts.CameraGroupRequest> jsonTypeInfo))
            {
                // ObjectCreator is null, so deserialization can only create the object through the
                // three-argument constructor; arg indexes 0 to 2 must follow the Position values
                // in CameraGroupRequestCtorParamInit.
                JsonObjectInfoValues<global::Gallenia.Device.Contracts.CameraGroupRequest> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.CameraGroupRequest((global::System.String)args[0], (global::System.Nullable<global::System.Guid>)args[1], (global::System.Int32)args[2]),
                    PropertyMetadataInitializer = _ => CameraGroupRequestPropInit(options),
                    ConstructorParameterMetadataInitializer = CameraGroupRequestCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraGroupRequest).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(global::System.String), typeof(global::System.Nullable<global::System.Guid>), typeof(global::System.Int32)}, null),
                    SerializeHandler = CameraGroupRequestSerializeHandler
                };

                // NumberHandling null leaves number handling to whatever the options specify.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            // Runs on both branches, so even a converter-backed type info is recorded as coming
            // from this resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds metadata for Name, ParentId and Order in that order; every setter throws, so
        /// values reach the object only through the constructor.
        /// </summary>
        private static JsonPropertyInfo[] CameraGroupRequestPropInit(JsonSerializerOptions options)
        {
            JsonPropertyInfo[] properties = new JsonPropertyInfo[3];

            JsonPropertyInfoValues<global::System.String?> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraGroupRequest),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.CameraGroupRequest)obj).Name,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraGroupRequest).GetProperty("Name", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(global::System.String), global::System.Array.Empty<global::System.Type>(), null)
            };

            // Name is flagged non-nullable on both get and set, letting the serializer reject null
            // for it when nullable annotations are enforced; ParentId and Order get no such flag.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            JsonPropertyInfoValues<global::System.Nullable<global::System.Guid>> info1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraGroupRequest),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.CameraGroupRequest)obj).ParentId,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ParentId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraGroupRequest).GetProperty("ParentId", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(global::System.Nullable<global::System.Guid>), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

            JsonPropertyInfoValues<global::System.Int32> info2 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraGroupRequest),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.CameraGroupRequest)obj).Order,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Order",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraGroupRequest).GetProperty("Order", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(global::System.Int32), global::System.Array.Empty<global::System.Type>(), null)
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

            return properties;
        }

        /// <summary>
        /// Writes members in a fixed order, name, parentId, then order, using the precomputed
        /// PropName_ encodings instead of looking names up at run time.
        /// </summary>
        private void CameraGroupRequestSerializeHandler(Utf8JsonWriter writer, global::Gallenia.Device.Contracts.CameraGroupRequest? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // WriteString writes the JSON null literal when Name is null; nothing here stops a
            // null name from being emitted.
            writer.WriteString(PropName_name, value.Name);
            writer.WritePropertyName(PropName_parentId);
            // ParentId goes through NullableGuid, so a missing parent is written as null rather
            // than dropped.
            JsonSerializer.Serialize(writer, value.ParentId, NullableGuid);
            // Order is a plain Int32, so it always appears as a JSON number, 0 when never set.
            writer.WriteNumber(PropName_order, value.Order);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Only Name lacks a default; ParentId defaults to null and Order to 0, so a payload
        /// carrying just the name, say "Lobby", yields a request with no parent and Order 0.
        /// </summary>
        private static JsonParameterInfoValues[] CameraGroupRequestCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Name",
                ParameterType = typeof(global::System.String),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "ParentId",
                ParameterType = typeof(global::System.Nullable<global::System.Guid>),
                Position = 1,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true,
            },
            new()
            {
                Name = "Order",
                ParameterType = typeof(global::System.Int32),
                Position = 2,
                HasDefaultValue = true,
                DefaultValue = default(global::System.Int32),
                IsNullable = false,
            }
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public JsonTypeInfo<global::Gallenia.Device.Contracts.CameraInfo> CameraInfo
        {
            // Same lazy caching as CameraGroupRequest: the first read resolves through
            // Options.GetTypeInfo into Create_CameraInfo, and later reads reuse the stored
            // instance.
            get => _CameraInfo ??= (JsonTypeInfo<global::Gallenia.Device.Contracts.CameraInfo>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.CameraInfo));
        }

        private JsonTypeInfo<global::Gallenia.Device.Contracts.CameraInfo> Create_CameraInfo(JsonSerializerOptions options)
        {
            // A custom converter registered on the options takes precedence, skipping the
            // constructor and property metadata below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.CameraInfo>(options, out JsonTypeInfo<global::Gallenia.Device.Contracts.CameraInfo> jsonTypeInfo))
            {
                JsonObjectInfoValues<global::Gallenia.Device.Contracts.CameraInfo> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.CameraInfo((global::System.Int32)args[0], (global::System.String?)args[1], (global::System.String?)args[2], (global::System.String?)args[3], (global::System.Boolean)args[4], (global::System.Boolean)args[5], (global::System.Boolean)args[6], (global::System.String?)args[7], (global::System.String?)args[8], (global::System.String?)args[9], (global::System.String?)args[10], (global::System.Int32)args[11], (global::System.Boolean)args[12], (global::System.Boolean)args[13], (global::System.Guid)args[14], (global::System.Guid?)args[15], (global::System.Boolean)args[16], (global::System.Boolean)args[17], (global::Gallenia.Device.Contracts.UserFeatures?)args[18]) { MacAddress = (global::System.String?)args[19], Active = (global::System.Boolean)args[20], ManufacturerSource = (global::System.String?)args[21], ModelSource = (global::System.String?)args[22], BrandKey = (global::System.String)args[23], BrandAuto = (global::System.Boolean)args[24], BrandState = (global::System.String)args[25], BrandStateReason = (global::System.String)args[26], Recording = (global::Gallenia.Device.Contracts.CameraRecordingPolicy)args[27], NetworkPlace = (global::Gallenia.Device.Contracts.CameraNetworkPlace)args[28] },
                    PropertyMetadataInitializer = _ => CameraInfoPropInit(options),
                    ConstructorParameterMetadataInitializer = CameraInfoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraInfo).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(global::System.Int32), typeof(global::System.String), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Boolean), typeof(global::System.Boolean), typeof(global::System.Boolean), typeof(global::System.String), typeof(global::System.String), typeof(global::System.String), typeof(global::System.String), typeof(global::System.Int32), typeof(global::System.Boolean), typeof(global::System.Boolean), typeof(global::System.Guid), typeof(global::System.Guid?), typeof(global::System.Boolean), typeof(global::System.Boolean), typeof(global::Gallenia.Device.Contracts.UserFeatures)}, null),
                    SerializeHandler = CameraInfoSerializeHandler
                };

                // The object info combines the constructor creator, the lazily run property
                // initializer and CameraInfoSerializeHandler into one contract.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // Null number handling again defers to the options, so CameraInfo has no per-type
                // number rule.
                jsonTypeInfo.NumberHandling = null;
            }

            // Marks the result as belonging to this context whichever branch produced it, matching
            // Create_CameraGroupRequest.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
