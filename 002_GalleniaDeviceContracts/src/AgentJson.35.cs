/*
 * Supplies System.Text.Json source-generated metadata and fast-path writers for the camera order
 * request and camera orientation contracts, as one part of the AgentJson serializer context. Each
 * type gets a property initializer that describes its getters, a constructor parameter table, and
 * a serialize handler that writes the object straight to a Utf8JsonWriter. Every property setter
 * here throws, so deserialization can fill these types only through their parameterized
 * constructors, with arguments placed by the Position values in the parameter tables. The public
 * type info properties resolve through Options on first use and cache the result in a backing
 * field.
 */
#nullable enable
#pragma warning disable CS0162, CS0219, CS8669

namespace Gallenia.Device.Contracts
{
    using global::System;
    using global::System.Buffers;
    using global::System.Buffers.Text;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Reflection;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Converters;
    using global::System.Text.Json.Serialization.Metadata;

    public sealed partial class AgentJson : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        /// <summary>
        /// Builds the two property descriptors for CameraOrderRequest. Both are read through
        /// getters only; on read, their values reach the object through the constructor described
        /// by CameraOrderRequestCtorParamInit.
        /// </summary>
        private static JsonPropertyInfo[] CameraOrderRequestPropInit(JsonSerializerOptions options)
        {
            // The array length must equal the number of descriptors filled below, or a slot would
            // be left null.
            var properties = new JsonPropertyInfo[2];

            // Describes Positions. Its Converter is null, so the converter for
            // IReadOnlyList<CameraPosition> is taken from the options when the property info is
            // created.
            var info0 = new JsonPropertyInfoValues<System.Collections.Generic.IReadOnlyList<global::Gallenia.Device.Contracts.CameraPosition>>
            {
                // The setter throws on purpose: the property is init-only. Input is therefore
                // bound through the constructor argument named Positions, never assigned after
                // construction.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraOrderRequest),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.CameraOrderRequest)obj).Positions,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Positions",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraOrderRequest).GetProperty("Positions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, typeof(System.Collections.Generic.IReadOnlyList<global::Gallenia.Device.Contracts.CameraPosition>), System.Array.Empty<global::System.Type>(), null)
            };

            // CreatePropertyInfo merges these values with the options, for example the naming
            // policy and converters, into the runtime descriptor.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<System.Collections.Generic.IReadOnlyList<global::Gallenia.Device.Contracts.CameraPosition>>(options, info0);
            // Marks Positions as non-nullable on both read and write. When the options respect
            // nullable annotations, writing a null Positions or reading a JSON null into it is
            // rejected. ExpectedPositions keeps the default flags, so null stays allowed there.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;

            // Describes ExpectedPositions with the same list type and the same throwing init-only
            // setter as Positions.
            var info1 = new JsonPropertyInfoValues<System.Collections.Generic.IReadOnlyList<global::Gallenia.Device.Contracts.CameraPosition>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraOrderRequest),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.CameraOrderRequest)obj).ExpectedPositions,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "ExpectedPositions",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraOrderRequest).GetProperty("ExpectedPositions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, typeof(System.Collections.Generic.IReadOnlyList<global::Gallenia.Device.Contracts.CameraPosition>), System.Array.Empty<global::System.Type>(), null)
            };

            // No nullability flags are set for this slot, which matches the nullable constructor
            // parameter for ExpectedPositions.
            properties[1] = JsonMetadataServices.CreatePropertyInfo<System.Collections.Generic.IReadOnlyList<global::Gallenia.Device.Contracts.CameraPosition>>(options, info1);

            return properties;
        }

        /// <summary>
        /// Fast-path writer for CameraOrderRequest. A null request becomes the JSON literal null.
        /// Otherwise the writer emits an object that always contains both keys, Positions first,
        /// with each list handed to the shared list handler.
        /// </summary>
        private void CameraOrderRequestSerializeHandler(Utf8JsonWriter writer, global::Gallenia.Device.Contracts.CameraOrderRequest? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            // The key comes from a precomputed name field, not from the naming policy at call
            // time, so changing a property's JSON name means changing that field.
            writer.WritePropertyName(PropName_positions);
            // Delegates to the list handler, so the elements are written by the same code as any
            // other IReadOnlyList<CameraPosition> in this context.
            IReadOnlyListCameraPositionSerializeHandler(writer, value.Positions);
            writer.WritePropertyName(PropName_expectedPositions);
            IReadOnlyListCameraPositionSerializeHandler(writer, value.ExpectedPositions);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Metadata for type <see cref="global::Gallenia.Device.Contracts.CameraOrientation"/>.
        /// </summary>
        public JsonTypeInfo<global::Gallenia.Device.Contracts.CameraOrientation> CameraOrientation
        {
            // Resolves lazily: the first call asks Options for the type info, which may come from
            // this context or from a runtime converter, casts it, and stores it in
            // _CameraOrientation. Later calls return the cached instance.
            get => _CameraOrientation ?? (_CameraOrientation = (JsonTypeInfo<global::Gallenia.Device.Contracts.CameraOrientation>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.CameraOrientation)));
        }

        /// <summary>
        /// Builds metadata for CameraOrientation. If the options already carry a custom converter
        /// for the type, the serializer uses the type info for that converter and skips the
        /// generated description.
        /// </summary>
        private JsonTypeInfo<global::Gallenia.Device.Contracts.CameraOrientation> Create_CameraOrientation(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.CameraOrientation>(options, out JsonTypeInfo<global::Gallenia.Device.Contracts.CameraOrientation> jsonTypeInfo))
            {
                var objectInfo = new JsonObjectInfoValues<global::Gallenia.Device.Contracts.CameraOrientation>
                {
                    // ObjectCreator is null because the type has no parameterless constructor.
                    // Reads go through the three-argument constructor, with args indexed by
                    // Position in CameraOrientationCtorParamInit. For example, input that sets
                    // only Mirror to true yields args [0, true, false], which becomes new
                    // CameraOrientation(0, true, false).
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.CameraOrientation((int)args[0], (bool)args[1], (bool)args[2]),
                    PropertyMetadataInitializer = _ => CameraOrientationPropInit(options),
                    ConstructorParameterMetadataInitializer = CameraOrientationCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraOrientation).GetConstructor(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, new System.Type[]{typeof(int), typeof(bool), typeof(bool)}, null),
                    SerializeHandler = CameraOrientationSerializeHandler
                };

                // CreateObjectInfo combines the creator, the lazily run property and parameter
                // initializers, and the fast-path handler into one JsonTypeInfo bound to these
                // options.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.CameraOrientation>(options, objectInfo);
                // A null NumberHandling leaves number handling to the options-wide setting.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set on both branches, so even a converter-backed type info records this context as
            // the resolver that produced it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds the three getter-only descriptors for CameraOrientation, in the order Rotation,
        /// Mirror, Flip. Their values are read back through constructor arguments with the same
        /// names.
        /// </summary>
        private static JsonPropertyInfo[] CameraOrientationPropInit(JsonSerializerOptions options)
        {
            var properties = new JsonPropertyInfo[3];

            var info0 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraOrientation),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.CameraOrientation)obj).Rotation,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Rotation",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraOrientation).GetProperty("Rotation", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, typeof(int), System.Array.Empty<global::System.Type>(), null)
            };

            properties[0] = JsonMetadataServices.CreatePropertyInfo<int>(options, info0);

            var info1 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraOrientation),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.CameraOrientation)obj).Mirror,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Mirror",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraOrientation).GetProperty("Mirror", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, typeof(bool), System.Array.Empty<global::System.Type>(), null)
            };

            properties[1] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info1);

            var info2 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.CameraOrientation),
                Converter = null,
                Getter = static obj => ((global::Gallenia.Device.Contracts.CameraOrientation)obj).Flip,
                Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Flip",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.CameraOrientation).GetProperty("Flip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, typeof(bool), System.Array.Empty<global::System.Type>(), null)
            };

            properties[2] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info2);

            return properties;
        }

        /// <summary>
        /// Fast-path writer for CameraOrientation. Null becomes JSON null. Otherwise the writer
        /// emits Rotation as a number and Mirror and Flip as booleans, with no converters involved.
        /// </summary>
        private void CameraOrientationSerializeHandler(Utf8JsonWriter writer, global::Gallenia.Device.Contracts.CameraOrientation? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();

            writer.WriteNumber(PropName_rotation, value.Rotation);
            writer.WriteBoolean(PropName_mirror, value.Mirror);
            writer.WriteBoolean(PropName_flip, value.Flip);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Constructor parameter table for CameraOrderRequest. Each Position must match the real
        /// argument order, because the parameterized creator reads arguments by index.
        /// </summary>
        private static JsonParameterInfoValues[] CameraOrderRequestCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                // Positions has no default value. ExpectedPositions, below, is optional, nullable,
                // and defaults to null when the input omits it.
                Name = "Positions",
                ParameterType = typeof(System.Collections.Generic.IReadOnlyList<global::Gallenia.Device.Contracts.CameraPosition>),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "ExpectedPositions",
                ParameterType = typeof(System.Collections.Generic.IReadOnlyList<global::Gallenia.Device.Contracts.CameraPosition>),
                Position = 1,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true
            }
        };

        /// <summary>
        /// Constructor parameter table for CameraOrientation. All three arguments are optional
        /// value types: a missing Rotation becomes 0, and a missing Mirror or Flip becomes false.
        /// </summary>
        private static JsonParameterInfoValues[] CameraOrientationCtorParamInit() => new JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Rotation",
                ParameterType = typeof(int),
                Position = 0,
                HasDefaultValue = true,
                DefaultValue = default(int),
                IsNullable = false
            },
            new()
            {
                Name = "Mirror",
                ParameterType = typeof(bool),
                Position = 1,
                HasDefaultValue = true,
                DefaultValue = default(bool),
                IsNullable = false
            },
            new()
            {
                Name = "Flip",
                ParameterType = typeof(bool),
                Position = 2,
                HasDefaultValue = true,
                DefaultValue = default(bool),
                IsNullable = false
            }
        };

        /// <summary>
        /// Metadata for type <see cref="global::Gallenia.Device.Contracts.CameraPosition"/>.
        /// </summary>
        public JsonTypeInfo<global::Gallenia.Device.Contracts.CameraPosition> CameraPosition
        {
            // Same lazy pattern as CameraOrientation: resolve through Options once, then reuse the
            // cached _CameraPosition.
            get => _CameraPosition ?? (_CameraPosition = (JsonTypeInfo<global::Gallenia.Device.Contracts.CameraPosition>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.CameraPosition)));
        }
    }
}
