#nullable enable

using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Gallenia.Device.Contracts
{
    /// <summary>
    /// Source-generated JSON metadata for the bandwidth wire contracts in
    /// this assembly, using camel-case property names.
    /// </summary>
    [JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
    [JsonSerializable(typeof(BandwidthSnapshot))]
    [JsonSerializable(typeof(DiskMonitorSnapshot))]
    [GeneratedCode("System.Text.Json.SourceGeneration", "10.0.15.3008")]
    public sealed partial class BandwidthJson : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>? _Boolean;

        /// <summary>
        /// Source-generation helper for the <see cref="System.Boolean" /> type.
        /// It encapsulates the metadata required to efficiently serialize and deserialize
        /// a <see cref="System.Boolean" /> instance, improving serialization performance
        /// by avoiding runtime reflection.
        /// </summary>
        public System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Boolean
        {
            get => _Boolean ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(bool));
        }

        [UnconditionalSuppressMessage("AotAnalysis", "IL3050:RequiresDynamicCode", Justification = "Metadata initialization fully respects 'JsonSerializerOptions' configuration.")]
        [UnconditionalSuppressMessage("NativeAotAnalysis", "IL3050:RequiresDynamicCode", Justification = "Metadata initialization fully respects 'JsonSerializerOptions' configuration.")]
        [UnconditionalSuppressMessage("ReflectionAnalysis", "IL2026:RequiresUnreferencedCode", Justification = "The native serializer is fully preserved because the source generator is present.")]
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Create_Boolean(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out JsonTypeInfo<bool> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<bool>(options, JsonMetadataServices.BooleanConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<double>? _Double;

        /// <summary>
        /// Source-generation helper for the <see cref="System.Double" /> type.
        /// It encapsulates the metadata required to efficiently serialize and deserialize
        /// a <see cref="System.Double" /> instance, improving serialization performance
        /// by avoiding runtime reflection.
        /// </summary>
        public System.Text.Json.Serialization.Metadata.JsonTypeInfo<double> Double
        {
            get => _Double ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<double>)Options.GetTypeInfo(typeof(double));
        }

        [UnconditionalSuppressMessage("AotAnalysis", "IL3050:RequiresDynamicCode", Justification = "Metadata initialization fully respects 'JsonSerializerOptions' configuration.")]
        [UnconditionalSuppressMessage("NativeAotAnalysis", "IL3050:RequiresDynamicCode", Justification = "Metadata initialization fully respects 'JsonSerializerOptions' configuration.")]
        [UnconditionalSuppressMessage("ReflectionAnalysis", "IL2026:RequiresUnreferencedCode", Justification = "The native serializer is fully preserved because the source generator is present.")]
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<double> Create_Double(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<double>(options, out JsonTypeInfo<double> jsonTypeInfo))
            {
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<double>(options, JsonMetadataServices.DoubleConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?>? _NullableDouble;

        /// <summary>
        /// Source-generation helper for the <see cref="System.Nullable{System.Double}" /> type.
        /// It encapsulates the metadata required to efficiently serialize and deserialize
        /// a <see cref="System.Nullable{System.Double}" /> instance, improving serialization performance
        /// by avoiding runtime reflection.
        /// </summary>
        public System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?> NullableDouble
        {
            get => _NullableDouble ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?>)Options.GetTypeInfo(typeof(double?));
        }

        [UnconditionalSuppressMessage("AotAnalysis", "IL3050:RequiresDynamicCode", Justification = "Metadata initialization fully respects 'JsonSerializerOptions' configuration.")]
        [UnconditionalSuppressMessage("NativeAotAnalysis", "IL3050:RequiresDynamicCode", Justification = "Metadata initialization fully respects 'JsonSerializerOptions' configuration.")]
        [UnconditionalSuppressMessage("ReflectionAnalysis", "IL2026:RequiresUnreferencedCode", Justification = "The native serializer is fully preserved because the source generator is present.")]
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?> Create_NullableDouble(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter(options, out JsonTypeInfo<double?> jsonTypeInfo))
            {
                JsonConverter<double?> converter = JsonMetadataServices.GetNullableConverter<double>(options);
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<double?>(options, converter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<double[]>? _DoubleArray;

        /// <summary>
        /// Source-generation helper for the <see cref="System.Double" />[] type.
        /// It encapsulates the metadata required to efficiently serialize and deserialize
        /// a <see cref="System.Double" />[] instance, improving serialization performance
        /// by avoiding runtime reflection.
        /// </summary>
        public System.Text.Json.Serialization.Metadata.JsonTypeInfo<double[]> DoubleArray
        {
            get => _DoubleArray ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<double[]>)Options.GetTypeInfo(typeof(double[]));
        }

        [UnconditionalSuppressMessage("AotAnalysis", "IL3050:RequiresDynamicCode", Justification = "Metadata initialization fully respects 'JsonSerializerOptions' configuration.")]
        [UnconditionalSuppressMessage("NativeAotAnalysis", "IL3050:RequiresDynamicCode", Justification = "Metadata initialization fully respects 'JsonSerializerOptions' configuration.")]
        [UnconditionalSuppressMessage("ReflectionAnalysis", "IL2026:RequiresUnreferencedCode", Justification = "The native serializer is fully preserved because the source generator is present.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Trimming", "IL2067:Target parameter argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. Parameter does not have matching annotations.", Justification = "Suppressed to performance optimize the most common path in reflection based serialization. All required members are annotated with 'DynamicallyAccessedMembersAttribute'.")]
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<double[]> Create_DoubleArray(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<double[]>(options, out JsonTypeInfo<double[]> jsonTypeInfo))
            {
                JsonCollectionInfoValues<double[]> collectionInfo = new JsonCollectionInfoValues<double[]>()
                {
                    ObjectCreator = null,
                    SerializeHandler = DoubleArraySerializeHandler,
                };

                jsonTypeInfo = JsonMetadataServices.CreateArrayInfo<double>(options, collectionInfo);
                jsonTypeInfo.NumberHandling = default;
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

        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.BandwidthCamera>? _BandwidthCamera;

        /// <summary>
        /// Source-generation helper for the <see cref="Gallenia.Device.Contracts.BandwidthCamera" /> type.
        /// It encapsulates the metadata required to efficiently serialize and deserialize
        /// a <see cref="Gallenia.Device.Contracts.BandwidthCamera" /> instance, improving serialization performance
        /// by avoiding runtime reflection.
        /// </summary>
        public System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.BandwidthCamera> BandwidthCamera
        {
            get => _BandwidthCamera ??= (System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.BandwidthCamera>)Options.GetTypeInfo(typeof(Gallenia.Device.Contracts.BandwidthCamera));
        }

        [UnconditionalSuppressMessage("AotAnalysis", "IL3050:RequiresDynamicCode", Justification = "Metadata initialization fully respects 'JsonSerializerOptions' configuration.")]
        [UnconditionalSuppressMessage("NativeAotAnalysis", "IL3050:RequiresDynamicCode", Justification = "Metadata initialization fully respects 'JsonSerializerOptions' configuration.")]
        [UnconditionalSuppressMessage("ReflectionAnalysis", "IL2026:RequiresUnreferencedCode", Justification = "The native serializer is fully preserved because the source generator is present.")]
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.BandwidthCamera> Create_BandwidthCamera(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<Gallenia.Device.Contracts.BandwidthCamera>(options, out JsonTypeInfo<Gallenia.Device.Contracts.BandwidthCamera> jsonTypeInfo))
            {
                JsonObjectInfoValues<Gallenia.Device.Contracts.BandwidthCamera> objectInfo = new JsonObjectInfoValues<Gallenia.Device.Contracts.BandwidthCamera>()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new Gallenia.Device.Contracts.BandwidthCamera((int)args[0], (System.Guid)args[1], (string)args[2], (string?)args[3], (bool)args[4], (double)args[5], (double)args[6], (double)args[7], (string?)args[8], (int)args[9], (int)args[10], (double[]?)args[11], (double[]?)args[12], (long)args[13], (long)args[14], (long[]?)args[15], (long[]?)args[16]),
                    PropertyMetadataInitializer = _ => BandwidthCameraPropInit(options),
                    ConstructorParameterMetadataInitializer = BandwidthCameraCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(Gallenia.Device.Contracts.BandwidthCamera).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, [typeof(int), typeof(System.Guid), typeof(string), typeof(string), typeof(bool), typeof(double), typeof(double), typeof(double), typeof(string), typeof(int), typeof(int), typeof(double[]), typeof(double[]), typeof(long), typeof(long), typeof(long[]), typeof(long[])], null),
                    SerializeHandler = BandwidthCameraSerializeHandler,
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.BandwidthCamera[]>? _BandwidthCameraArray;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.BandwidthSession>? _BandwidthSession;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.BandwidthSession[]>? _BandwidthSessionArray;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.BandwidthSnapshot>? _BandwidthSnapshot;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.DiskEntry>? _DiskEntry;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.DiskEntry[]>? _DiskEntryArray;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.DiskMonitorSnapshot>? _DiskMonitorSnapshot;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.DiskWriter>? _DiskWriter;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<Gallenia.Device.Contracts.DiskWriter[]>? _DiskWriterArray;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.DateTimeOffset>? _DateTimeOffset;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<System.Guid>? _Guid;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<int>? _Int32;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<int?>? _NullableInt32;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<int[]>? _Int32Array;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<long>? _Int64;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<long?>? _NullableInt64;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<long[]>? _Int64Array;
        private System.Text.Json.Serialization.Metadata.JsonTypeInfo<string>? _String;

        private const BindingFlags InstanceMemberBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    }
}
