/*
 * Supplies System.Text.Json contract metadata for five dictionary shapes whose values are device
 * contract types or strings, and exposes a sixth, read-only string map, as part of the AgentJson
 * serializer context. Each public property fetches its JsonTypeInfo once through Options and keeps
 * it in a backing field. Each Create_ method builds the dictionary contract from an
 * empty-dictionary factory and, for string keys, an optional direct writer. The string-keyed
 * writers emit one JSON object per dictionary and hand each value to the handler for that value's
 * type.
 */
namespace Gallenia.Device.Contracts;

public sealed partial class AgentJson : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<global::System.Guid, global::Gallenia.Device.Contracts.CameraStorageAssignment>> DictionaryGuidCameraStorageAssignment
    {
        // The first read resolves the contract through Options.GetTypeInfo and stores it in the
        // field, so later reads return the same instance without another lookup. The cast relies
        // on Options resolving this exact closed Dictionary type, which yields a JsonTypeInfo of
        // the same generic argument.
        get => _DictionaryGuidCameraStorageAssignment ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<global::System.Guid, global::Gallenia.Device.Contracts.CameraStorageAssignment>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.Dictionary<global::System.Guid, global::Gallenia.Device.Contracts.CameraStorageAssignment>));
    }

    /// <summary>
    /// Both branches end by stamping this context as the originating resolver, so the caller always
    /// gets metadata tied to AgentJson whichever way it was obtained.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<global::System.Guid, global::Gallenia.Device.Contracts.CameraStorageAssignment>> Create_DictionaryGuidCameraStorageAssignment(global::System.Text.Json.JsonSerializerOptions options)
    {
        // When the helper reports true, its out value is used as is and the collection description
        // below is skipped; only on false is the dictionary contract built here.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.Dictionary<global::System.Guid, global::Gallenia.Device.Contracts.CameraStorageAssignment>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<global::System.Guid, global::Gallenia.Device.Contracts.CameraStorageAssignment>> jsonTypeInfo))
        {
            // SerializeHandler is null for this Guid-keyed map, so there is no direct writer and
            // serialization goes through the contract's converter, while ObjectCreator still
            // supplies the empty dictionary that deserialization fills.
            global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.Dictionary<global::System.Guid, global::Gallenia.Device.Contracts.CameraStorageAssignment>> objectInfo = new()
            {
                ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<global::System.Guid, global::Gallenia.Device.Contracts.CameraStorageAssignment>(),
                SerializeHandler = null,
            };

            // Key and value type arguments are given explicitly so the resulting contract reads
            // and writes Guid keys and CameraStorageAssignment values for this dictionary type.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateDictionaryInfo<global::System.Collections.Generic.Dictionary<global::System.Guid, global::Gallenia.Device.Contracts.CameraStorageAssignment>, global::System.Guid, global::Gallenia.Device.Contracts.CameraStorageAssignment>(options, objectInfo);
            // Null leaves number handling to whatever the JsonSerializerOptions specify rather
            // than overriding it for this type.
            jsonTypeInfo.NumberHandling = null;
        }

        // Set after either branch so that metadata from the runtime-converter path is also
        // attributed to this context.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkAdapterSettings>> DictionaryStringNetworkAdapterSettings
    {
        // Same lazy caching as the Guid map: the first access asks Options, and later accesses
        // reuse the stored contract.
        get => _DictionaryStringNetworkAdapterSettings ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkAdapterSettings>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkAdapterSettings>));
    }

    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkAdapterSettings>> Create_DictionaryStringNetworkAdapterSettings(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkAdapterSettings>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkAdapterSettings>> jsonTypeInfo))
        {
            // Unlike the Guid-keyed map, a direct writer is attached here, so the serializer can
            // write this dictionary without going through its converter when it takes that path.
            global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkAdapterSettings>> objectInfo = new()
            {
                ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkAdapterSettings>(),
                SerializeHandler = DictionaryStringNetworkAdapterSettingsSerializeHandler,
            };

            // The contract pairs the factory above with string keys and NetworkAdapterSettings
            // values, and the handler attached to it is the one defined just below.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateDictionaryInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkAdapterSettings>, string, global::Gallenia.Device.Contracts.NetworkAdapterSettings>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Writes the map as a single JSON object in the dictionary's enumeration order; for example a
    /// map holding key "eth0" produces {"eth0": ...} with the value part written by the
    /// adapter-settings handler.
    /// </summary>
    private void DictionaryStringNetworkAdapterSettingsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkAdapterSettings>? value)
    {
        // A null dictionary becomes the JSON literal null and no object braces are written, so
        // callers see null rather than {}.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        // An empty dictionary passes straight through the loop and yields {}.
        writer.WriteStartObject();

        foreach (global::System.Collections.Generic.KeyValuePair<string, global::Gallenia.Device.Contracts.NetworkAdapterSettings> item in value)
        {
            // The key is written exactly as stored, with no naming policy applied in this method,
            // and since Dictionary keys are unique the object never repeats a property name.
            writer.WritePropertyName(item.Key);
            // The value is written immediately after its property name, which the writer requires
            // to keep the name/value pair valid.
            NetworkAdapterSettingsSerializeHandler(writer, item.Value);
        }

        writer.WriteEndObject();
    }

    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkWifiProfile>> DictionaryStringNetworkWifiProfile
    {
        // Lazily resolves and caches the Wi-Fi profile map contract the same way as the other
        // dictionary properties.
        get => _DictionaryStringNetworkWifiProfile ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkWifiProfile>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkWifiProfile>));
    }

    /// <summary>
    /// Follows the same build-or-reuse steps as the adapter-settings map, differing only in the
    /// value type and the attached writer.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkWifiProfile>> Create_DictionaryStringNetworkWifiProfile(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkWifiProfile>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkWifiProfile>> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkWifiProfile>> objectInfo = new()
            {
                ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkWifiProfile>(),
                SerializeHandler = DictionaryStringNetworkWifiProfileSerializeHandler,
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateDictionaryInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkWifiProfile>, string, global::Gallenia.Device.Contracts.NetworkWifiProfile>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Produces one JSON object keyed by the stored strings, or null for a null map, delegating
    /// each profile value to its own handler.
    /// </summary>
    private void DictionaryStringNetworkWifiProfileSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.NetworkWifiProfile>? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // Entries are emitted in Dictionary enumeration order, which is not sorted by key.
        foreach (global::System.Collections.Generic.KeyValuePair<string, global::Gallenia.Device.Contracts.NetworkWifiProfile> item in value)
        {
            writer.WritePropertyName(item.Key);
            // Each profile is written in place as the value of the preceding property name.
            NetworkWifiProfileSerializeHandler(writer, item.Value);
        }

        writer.WriteEndObject();
    }

    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>> DictionaryStringStorageRangeArray
    {
        // First access resolves the contract for a map from string to StorageRange arrays; later
        // accesses reuse the stored result.
        get => _DictionaryStringStorageRangeArray ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>));
    }

    /// <summary>
    /// Builds the contract only when the runtime-converter helper returns false, then attributes
    /// the result to this context in either case.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>> Create_DictionaryStringStorageRangeArray(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>> objectInfo = new()
            {
                ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>(),
                SerializeHandler = DictionaryStringStorageRangeArraySerializeHandler,
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateDictionaryInfo<global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>, string, global::Gallenia.Device.Contracts.StorageRange[]>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Each key becomes a property whose value is the array written by the StorageRange array
    /// handler, so {"a": [r1, r2]} yields an object holding one array per key.
    /// </summary>
    private void DictionaryStringStorageRangeArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.Dictionary<string, global::Gallenia.Device.Contracts.StorageRange[]>? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        foreach (global::System.Collections.Generic.KeyValuePair<string, global::Gallenia.Device.Contracts.StorageRange[]> item in value)
        {
            writer.WritePropertyName(item.Key);
            // The whole array, including a null array reference, is passed to the array handler,
            // which decides how it is written.
            StorageRangeArraySerializeHandler(writer, item.Value);
        }

        writer.WriteEndObject();
    }

    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, string>> DictionaryStringString
    {
        // Caches the plain string-to-string map contract after the first lookup through Options.
        get => _DictionaryStringString ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, string>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.Dictionary<string, string>));
    }

    /// <summary>
    /// Uses the same two-path build as the other string-keyed maps, with string as both key and
    /// value type argument.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, string>> Create_DictionaryStringString(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.Dictionary<string, string>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<string, string>> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.Dictionary<string, string>> objectInfo = new()
            {
                ObjectCreator = static () => new global::System.Collections.Generic.Dictionary<string, string>(),
                SerializeHandler = DictionaryStringStringSerializeHandler,
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateDictionaryInfo<global::System.Collections.Generic.Dictionary<string, string>, string, string>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Writes flat string pairs without calling another handler, since both key and value are
    /// strings.
    /// </summary>
    private void DictionaryStringStringSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.Dictionary<string, string>? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        // One property is written per entry, so a map with two entries gives an object with
        // exactly two properties.
        foreach (global::System.Collections.Generic.KeyValuePair<string, string> item in value)
        {
            // WriteString writes the property name and value together; a null string value is
            // written as the JSON literal null rather than an empty string.
            writer.WriteString(item.Key, item.Value);
        }

        writer.WriteEndObject();
    }

    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, string>> IReadOnlyDictionaryStringString
    {
        // Exposes the interface type IReadOnlyDictionary<string, string> as its own contract,
        // resolved through Options on first access and cached in its field like the concrete
        // dictionary properties.
        get => _IReadOnlyDictionaryStringString ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<string, string>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyDictionary<string, string>));
    }
}
