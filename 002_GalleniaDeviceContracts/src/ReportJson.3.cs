/*
 * Resolves System.Text.Json serialization metadata for the report contract types through a
 * JsonSerializerContext that also serves as its own IJsonTypeInfoResolver. A caller reads a typed
 * property such as Int32 or StringArray, and on first use that property asks Options.GetTypeInfo.
 * That call reaches the explicit IJsonTypeInfoResolver.GetTypeInfo dispatcher, which picks a
 * Create_ method by exact type. Each Create_ method first lets any converter registered in the
 * options take over via TryGetTypeInfoForRuntimeCustomConverter. Otherwise it builds value,
 * nullable or array metadata from JsonMetadataServices, then stamps the result with this context
 * as its originating resolver. Array metadata carries a serialize handler that writes elements
 * straight to a Utf8JsonWriter.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Gallenia.Device.Contracts;

public sealed partial class ReportJson : JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Every instance returns the same static s_defaultOptions as its default settings rather than
    /// building its own options object.
    /// </summary>
    protected override JsonSerializerOptions GeneratedSerializerOptions { get; } = s_defaultOptions;

    /// <summary>
    /// Describes the three constructor parameters of the TopologySwitchSetting record so the
    /// deserializer can call it positionally. Positions 0 to 2 must follow the record's declared
    /// order Address, Community, HasCommunity. The default values null and false mirror the
    /// record's own defaults. Reordering or renaming the record parameters without updating this
    /// list would make this metadata disagree with the real constructor. Only Address is marked as
    /// having no default.
    /// </summary>
    private static JsonParameterInfoValues[] TopologySwitchSettingCtorParamInit() => new JsonParameterInfoValues[]
    {
        new JsonParameterInfoValues
        {
            Name = "Address",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },

        new JsonParameterInfoValues
        {
            Name = "Community",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true,
        },

        new JsonParameterInfoValues
        {
            Name = "HasCommunity",
            ParameterType = typeof(bool),
            Position = 2,
            HasDefaultValue = true,
            DefaultValue = false,
            IsNullable = false,
        },
    };

    /// <summary>
    /// Caches the metadata in a context field with ??=, so later reads return the stored value
    /// without going through the options again. The cast relies on the dispatcher returning
    /// JsonTypeInfo of TopologySwitchSetting[] for exactly this type; the other typed properties
    /// below follow the same pattern.
    /// </summary>
    public JsonTypeInfo<TopologySwitchSetting[]> TopologySwitchSettingArray => _TopologySwitchSettingArray ??= (JsonTypeInfo<TopologySwitchSetting[]>)Options.GetTypeInfo(typeof(TopologySwitchSetting[]));

    private JsonTypeInfo<TopologySwitchSetting[]> Create_TopologySwitchSettingArray(JsonSerializerOptions options)
    {
        // A converter in options.Converters that accepts TopologySwitchSetting[] wins over the
        // built-in array metadata; the metadata below is built only when none matches.
        if (!TryGetTypeInfoForRuntimeCustomConverter<TopologySwitchSetting[]>(options, out JsonTypeInfo<TopologySwitchSetting[]> jsonTypeInfo))
        {
            JsonCollectionInfoValues<TopologySwitchSetting[]> objectInfo = new JsonCollectionInfoValues<TopologySwitchSetting[]>
            {
                ObjectCreator = null,
                SerializeHandler = TopologySwitchSettingArraySerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateArrayInfo(options, objectInfo);
            // Null leaves number handling unset on this type, so the options-level setting
            // applies.
            jsonTypeInfo.NumberHandling = null;
        }

        // Set on both branches, so the metadata records this context as its source even when a
        // runtime converter supplied it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private void TopologySwitchSettingArraySerializeHandler(Utf8JsonWriter writer, TopologySwitchSetting[]? value)
    {
        // A null array writes the JSON literal null rather than an empty array, so null and an
        // empty array stay distinct in the output.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartArray();
        for (int i = 0; i < value.Length; i++)
        {
            // Elements are written in index order, each through the per-item TopologySwitchSetting
            // handler, so two settings produce a JSON array of two objects.
            TopologySwitchSettingSerializeHandler(writer, value[i]);
        }

        writer.WriteEndArray();
    }

    public JsonTypeInfo<DateTimeOffset> DateTimeOffset => _DateTimeOffset ??= (JsonTypeInfo<DateTimeOffset>)Options.GetTypeInfo(typeof(DateTimeOffset));

    private JsonTypeInfo<DateTimeOffset> Create_DateTimeOffset(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<DateTimeOffset>(options, out JsonTypeInfo<DateTimeOffset> jsonTypeInfo))
        {
            // Non-nullable value types use the fixed built-in converter from JsonMetadataServices
            // unless a runtime converter matched above.
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<DateTimeOffset>(options, JsonMetadataServices.DateTimeOffsetConverter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    public JsonTypeInfo<DateTimeOffset?> NullableDateTimeOffset => _NullableDateTimeOffset ??= (JsonTypeInfo<DateTimeOffset?>)Options.GetTypeInfo(typeof(DateTimeOffset?));

    private JsonTypeInfo<DateTimeOffset?> Create_NullableDateTimeOffset(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<DateTimeOffset?>(options, out JsonTypeInfo<DateTimeOffset?> jsonTypeInfo))
        {
            // The underlying DateTimeOffset converter is looked up through the options and
            // wrapped, so a DateTimeOffset converter registered there also shapes DateTimeOffset?
            // values, while JSON null maps to null.
            JsonConverter<DateTimeOffset?> converter = (JsonConverter<DateTimeOffset?>)JsonMetadataServices.GetNullableConverter<DateTimeOffset>(options);
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<DateTimeOffset?>(options, converter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    public JsonTypeInfo<Guid> Guid => _Guid ??= (JsonTypeInfo<Guid>)Options.GetTypeInfo(typeof(Guid));

    private JsonTypeInfo<Guid> Create_Guid(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<Guid>(options, out JsonTypeInfo<Guid> jsonTypeInfo))
        {
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<Guid>(options, JsonMetadataServices.GuidConverter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    public JsonTypeInfo<int> Int32 => _Int32 ??= (JsonTypeInfo<int>)Options.GetTypeInfo(typeof(int));

    private JsonTypeInfo<int> Create_Int32(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<int>(options, out JsonTypeInfo<int> jsonTypeInfo))
        {
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<int>(options, JsonMetadataServices.Int32Converter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    public JsonTypeInfo<int?> NullableInt32 => _NullableInt32 ??= (JsonTypeInfo<int?>)Options.GetTypeInfo(typeof(int?));

    private JsonTypeInfo<int?> Create_NullableInt32(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<int?>(options, out JsonTypeInfo<int?> jsonTypeInfo))
        {
            // Same approach as for DateTimeOffset?: int? reuses whatever int converter the options
            // resolve, wrapped so that JSON null becomes null.
            JsonConverter<int?> converter = (JsonConverter<int?>)JsonMetadataServices.GetNullableConverter<int>(options);
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<int?>(options, converter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    public JsonTypeInfo<long> Int64 => _Int64 ??= (JsonTypeInfo<long>)Options.GetTypeInfo(typeof(long));

    private JsonTypeInfo<long> Create_Int64(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<long>(options, out JsonTypeInfo<long> jsonTypeInfo))
        {
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<long>(options, JsonMetadataServices.Int64Converter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    public JsonTypeInfo<string> String => _String ??= (JsonTypeInfo<string>)Options.GetTypeInfo(typeof(string));

    private JsonTypeInfo<string> Create_String(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<string>(options, out JsonTypeInfo<string> jsonTypeInfo))
        {
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<string>(options, JsonMetadataServices.StringConverter);
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    public JsonTypeInfo<string[]> StringArray => _StringArray ??= (JsonTypeInfo<string[]>)Options.GetTypeInfo(typeof(string[]));

    private JsonTypeInfo<string[]> Create_StringArray(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<string[]>(options, out JsonTypeInfo<string[]> jsonTypeInfo))
        {
            JsonCollectionInfoValues<string[]> objectInfo = new JsonCollectionInfoValues<string[]>
            {
                ObjectCreator = null,
                SerializeHandler = StringArraySerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateArrayInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private void StringArraySerializeHandler(Utf8JsonWriter writer, string[]? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartArray();
        // For the input "a", null the loop writes a two-element array ending in null.
        // Utf8JsonWriter.WriteStringValue writes JSON null for a null string, so no per-element
        // check is needed.
        foreach (var value_item_item in value)
        {
            writer.WriteStringValue(value_item_item);
        }

        writer.WriteEndArray();
    }

    /// <summary>
    /// Creates a new instance of <see cref="ReportJson"/>.
    /// </summary>
    public ReportJson() : base(null)
    {
    }

    /// <summary>
    /// Creates a new instance of <see cref="ReportJson"/> using the
    /// settings provided in <paramref name="options"/>.
    /// </summary>
    public ReportJson(JsonSerializerOptions options) : base(options)
    {
    }

    // If there are any context-level runtime converters, check if the type should be handled by one.
    private static bool TryGetTypeInfoForRuntimeCustomConverter<TJsonMetadataType>(JsonSerializerOptions options, out JsonTypeInfo<TJsonMetadataType> jsonTypeInfo)
    {
        // Converters are scanned in list order, and the first whose CanConvert accepts the type is
        // used, so registration order decides between overlapping converters.
        JsonConverter? converter = GetRuntimeConverterForType(typeof(TJsonMetadataType), options);
        if (converter != null)
        {
            // The matched converter is wrapped as plain value metadata, so that converter alone
            // reads and writes the type, bypassing property and element metadata.
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<TJsonMetadataType>(options, converter);
            return true;
        }

        // null! satisfies the out parameter; callers only read it when the method returns true.
        jsonTypeInfo = null!;
        return false;
    }

    private static JsonConverter? GetRuntimeConverterForType(Type type, JsonSerializerOptions options)
    {
        for (int i = 0; i < options.Converters.Count; i++)
        {
            JsonConverter? converter = options.Converters[i];
            if (converter != null && converter.CanConvert(type))
            {
                // validateCanConvert is false because CanConvert was just checked in the loop.
                return ExpandConverter(type, converter, options, validateCanConvert: false);
            }
        }

        return null;
    }

    private static JsonConverter ExpandConverter(Type type, JsonConverter converter, JsonSerializerOptions options, bool validateCanConvert = true)
    {
        if (validateCanConvert && !converter.CanConvert(type))
        {
            throw new InvalidOperationException(string.Format("The converter '{0}' is not compatible with the type '{1}'.", converter.GetType(), type));
        }

        // A factory is asked for the concrete converter for this exact type. A null result or
        // another factory is rejected with InvalidOperationException, so callers always receive a
        // converter they can use directly.
        if (converter is JsonConverterFactory factory)
        {
            converter = factory.CreateConverter(type, options)!;
            if (converter is null || converter is JsonConverterFactory)
            {
                throw new InvalidOperationException(string.Format("The converter '{0}' cannot return null or a JsonConverterFactory instance.", factory.GetType()));
            }
        }

        return converter;
    }

    /// <summary>
    /// Gets the <see cref="JsonTypeInfo"/> for the provided type.
    /// </summary>
    public override JsonTypeInfo? GetTypeInfo(Type type)
    {
        // Goes through the options so lookups share their cache and resolver chain. For a type
        // nothing resolves, TryGetTypeInfo returns false and this returns null instead of
        // throwing.
        Options.TryGetTypeInfo(type, out JsonTypeInfo? typeInfo);
        return typeInfo;
    }

    /// <summary>
    /// Called by the options when metadata for a type is first needed. Types are compared with
    /// exact equality in a fixed chain of checks, so a subclass or another collection type such as
    /// List of TopologyCamera matches nothing and gets null. Each call builds new metadata, and
    /// caching is left to the options and the typed properties. Nullable variants such as double?
    /// and int? have branches separate from double and int.
    /// </summary>
    JsonTypeInfo? IJsonTypeInfoResolver.GetTypeInfo(Type type, JsonSerializerOptions options)
    {
        if (type == typeof(TopologyReport))
        {
            return Create_TopologyReport(options);
        }

        if (type == typeof(TopologySwitchSetting))
        {
            return Create_TopologySwitchSetting(options);
        }

        if (type == typeof(TopologySwitchSetting[]))
        {
            return Create_TopologySwitchSettingArray(options);
        }

        if (type == typeof(TopologyCamera))
        {
            return Create_TopologyCamera(options);
        }

        if (type == typeof(TopologyCamera[]))
        {
            return Create_TopologyCameraArray(options);
        }

        if (type == typeof(TopologySwitch))
        {
            return Create_TopologySwitch(options);
        }

        if (type == typeof(TopologySwitch[]))
        {
            return Create_TopologySwitchArray(options);
        }

        if (type == typeof(TopologyPort))
        {
            return Create_TopologyPort(options);
        }

        if (type == typeof(TopologyPort[]))
        {
            return Create_TopologyPortArray(options);
        }

        if (type == typeof(TopologyLink))
        {
            return Create_TopologyLink(options);
        }

        if (type == typeof(TopologyLink[]))
        {
            return Create_TopologyLinkArray(options);
        }

        if (type == typeof(CameraKindRequest))
        {
            return Create_CameraKindRequest(options);
        }

        if (type == typeof(TamperReport))
        {
            return Create_TamperReport(options);
        }

        if (type == typeof(TamperCamera))
        {
            return Create_TamperCamera(options);
        }

        if (type == typeof(TamperCamera[]))
        {
            return Create_TamperCameraArray(options);
        }

        if (type == typeof(TamperEvent))
        {
            return Create_TamperEvent(options);
        }

        if (type == typeof(TamperEvent[]))
        {
            return Create_TamperEventArray(options);
        }

        if (type == typeof(QualityReport))
        {
            return Create_QualityReport(options);
        }

        if (type == typeof(QualityOutage))
        {
            return Create_QualityOutage(options);
        }

        if (type == typeof(QualityOutage[]))
        {
            return Create_QualityOutageArray(options);
        }

        if (type == typeof(QualityCamera))
        {
            return Create_QualityCamera(options);
        }

        if (type == typeof(QualityCamera[]))
        {
            return Create_QualityCameraArray(options);
        }

        if (type == typeof(QualityDetail))
        {
            return Create_QualityDetail(options);
        }

        if (type == typeof(double[]))
        {
            return Create_DoubleArray(options);
        }

        if (type == typeof(double))
        {
            return Create_Double(options);
        }

        if (type == typeof(double?[]))
        {
            return Create_NullableDoubleArray(options);
        }

        if (type == typeof(double?))
        {
            return Create_NullableDouble(options);
        }

        if (type == typeof(bool))
        {
            return Create_Boolean(options);
        }

        if (type == typeof(bool?))
        {
            return Create_NullableBoolean(options);
        }

        if (type == typeof(DateTimeOffset))
        {
            return Create_DateTimeOffset(options);
        }

        if (type == typeof(DateTimeOffset?))
        {
            return Create_NullableDateTimeOffset(options);
        }

        if (type == typeof(Guid))
        {
            return Create_Guid(options);
        }

        if (type == typeof(int))
        {
            return Create_Int32(options);
        }

        if (type == typeof(int?))
        {
            return Create_NullableInt32(options);
        }

        if (type == typeof(long))
        {
            return Create_Int64(options);
        }

        if (type == typeof(string))
        {
            return Create_String(options);
        }

        if (type == typeof(string[]))
        {
            return Create_StringArray(options);
        }

        // Null tells the options that this context does not handle the type, so any other resolver
        // in the chain can try it, or the lookup fails.
        return null;
    }
}
