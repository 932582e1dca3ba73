/*
 * Supplies System.Text.Json metadata for UsbEvent arrays and UsbPartition inside the AgentJson
 * serializer context. Each public property caches its JsonTypeInfo in a field on first read,
 * resolving it through Options. The matching Create_ method builds that info unless a runtime
 * custom converter applies. Array writing hands each element to UsbEventSerializeHandler, and
 * UsbPartition is rebuilt from JSON through its six-argument constructor.
 */
using System;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Gallenia.Device.Contracts;
public sealed partial class AgentJson : JsonSerializerContext
{
    /// <summary>
    /// Lists the six UsbEvent constructor parameters, each with a Position from 0 to 5 that must
    /// follow the constructor's argument order. Each one is marked required, with no default and
    /// not nullable, including the three string parameters.
    /// </summary>
    private static JsonParameterInfoValues[] UsbEventCtorParamInit() => new JsonParameterInfoValues[]
    {
        new JsonParameterInfoValues
        {
            Name = "Id",
            ParameterType = typeof(long),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "Time",
            ParameterType = typeof(global::System.DateTimeOffset),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "Kind",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "Connected",
            ParameterType = typeof(bool),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "Title",
            ParameterType = typeof(string),
            Position = 4,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "Message",
            ParameterType = typeof(string),
            Position = 5,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        }
    };

    /// <summary>
    /// With ??=, only the first read resolves through Options. Later reads return the instance
    /// stored in _UsbEventArray.
    /// </summary>
    public JsonTypeInfo<global::Gallenia.Device.Contracts.UsbEvent[]> UsbEventArray
    {
        get
        {
            return _UsbEventArray ??= (JsonTypeInfo<global::Gallenia.Device.Contracts.UsbEvent[]>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.UsbEvent[]));
        }
    }

    private JsonTypeInfo<global::Gallenia.Device.Contracts.UsbEvent[]> Create_UsbEventArray(global::System.Text.Json.JsonSerializerOptions options)
    {
        // When the options carry a runtime custom converter for UsbEvent[], its type info is used
        // and the array metadata below is never built.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.UsbEvent[]>(options, out JsonTypeInfo<global::Gallenia.Device.Contracts.UsbEvent[]> jsonTypeInfo))
        {
            JsonCollectionInfoValues<global::Gallenia.Device.Contracts.UsbEvent[]> valuesInfo = new JsonCollectionInfoValues<global::Gallenia.Device.Contracts.UsbEvent[]>
            {
                ObjectCreator = null,
                SerializeHandler = UsbEventArraySerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateArrayInfo<global::Gallenia.Device.Contracts.UsbEvent>(options, valuesInfo);
            // A null NumberHandling leaves number handling to the options-level setting rather
            // than overriding it here.
            jsonTypeInfo.NumberHandling = null;
        }

        // Runs on both branches, so info from a custom converter is also tagged with this context
        // as its source.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private void UsbEventArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.UsbEvent[]? value)
    {
        // A null array is written as JSON null, not as an empty array.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartArray();
        // Elements are written in index order. For example, a two-element array produces the start
        // bracket, two UsbEvent objects and the end bracket.
        for (int i = 0; i < value.Length; i++)
        {
            UsbEventSerializeHandler(writer, value[i]);
        }

        writer.WriteEndArray();
    }

    public JsonTypeInfo<global::Gallenia.Device.Contracts.UsbPartition> UsbPartition
    {
        get
        {
            // Same lazy caching as UsbEventArray, stored in _UsbPartition.
            return _UsbPartition ??= (JsonTypeInfo<global::Gallenia.Device.Contracts.UsbPartition>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.UsbPartition));
        }
    }

    private JsonTypeInfo<global::Gallenia.Device.Contracts.UsbPartition> Create_UsbPartition(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.UsbPartition>(options, out JsonTypeInfo<global::Gallenia.Device.Contracts.UsbPartition> jsonTypeInfo))
        {
            JsonObjectInfoValues<global::Gallenia.Device.Contracts.UsbPartition> objectInfo = new JsonObjectInfoValues<global::Gallenia.Device.Contracts.UsbPartition>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.UsbPartition((string)args[0], (string?)args[1], (string?)args[2], (long)args[3], (long?)args[4], (bool)args[5]),
                PropertyMetadataInitializer = _ => UsbPartitionPropInit(options),
                ConstructorParameterMetadataInitializer = UsbPartitionCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.UsbPartition).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]
                {
                    typeof(string),
                    typeof(string),
                    typeof(string),
                    typeof(long),
                    typeof(long?),
                    typeof(bool)
                }, null),
                SerializeHandler = UsbPartitionSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.UsbPartition>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        // Tags the result with this context whichever branch produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
