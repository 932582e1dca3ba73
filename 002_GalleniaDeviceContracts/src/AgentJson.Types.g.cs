namespace Gallenia.Device.Contracts {
    using global::System;
    using global::System.Buffers;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Reflection;
    using global::System.Runtime.CompilerServices;
    using global::System.Text.Encodings.Web;
    using global::System.Text.Json;
    using global::System.Text.Json.Serialization;
    using global::System.Text.Json.Serialization.Converters;
    using global::System.Text.Json.Serialization.Metadata;
    using DiskHealthInfo = global::Gallenia.Device.Contracts.DiskHealthInfo;
    using DateTimeOffset = global::System.DateTimeOffset;

    public sealed partial class AgentJson
    {
        public JsonTypeInfo<DiskHealthInfo> DiskHealthInfo => field ??= Create_DiskHealthInfo(Options);
        public JsonTypeInfo<DateTimeOffset> DateTimeOffset => field ??= Create_DateTimeOffset(Options);

        private JsonTypeInfo<DiskHealthInfo> Create_DiskHealthInfo(JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<DiskHealthInfo>(options, out JsonTypeInfo<DiskHealthInfo> jsonTypeInfo))
            {
                JsonObjectInfoValues<DiskHealthInfo> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new DiskHealthInfo((string)args[0]!, (bool)args[1]!, (int?)args[2]!, (string)args[3]!, (int?)args[4]!, (long?)args[5]!, (DateTimeOffset?)args[6]!) { Message = (string)args[7]!, Asleep = (bool)args[8]!, Issues = (string[])args[9]!, LastDropAt = (DateTimeOffset?)args[10], LastDropFrom = (int?)args[11], LastDropTo = (int?)args[12], LastDropCauses = (string[])args[13]! },
                    PropertyMetadataInitializer = _ => DiskHealthInfoPropInit(options),
                    ConstructorParameterMetadataInitializer = DiskHealthInfoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(DiskHealthInfo).GetConstructor(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic, binder: null, new[]{ typeof(string), typeof(bool), typeof(int?), typeof(string), typeof(int?), typeof(long?), typeof(DateTimeOffset?) }, modifiers: null),
                    SerializeHandler = DiskHealthInfoSerializeHandler
                };

                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<DiskHealthInfo>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
