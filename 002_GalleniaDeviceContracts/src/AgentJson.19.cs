/*
 * Describes to System.Text.Json how AnalyticsEvent arrays and AnalyticsEventDetail objects are
 * read and written, as part of the AgentJson serializer context. The parameter table tells the
 * deserializer which JSON value feeds which AnalyticsEvent constructor slot. Each Create_ method
 * builds metadata the first time Options.GetTypeInfo asks for it, and the public properties cache
 * the result. Writing an array walks its elements and hands each one to the single-event handler.
 */
using Gallenia.Device.Contracts;

namespace Gallenia.Device.Contracts;

public sealed partial class AgentJson : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    /// <summary>
    /// Each entry maps a JSON property to a constructor parameter by Position, which must match the
    /// order in which the event's creator reads its args array. PersonId and PersonName declare a
    /// null default, so a payload without them can still construct an event. Text is nullable but
    /// declares no default. CameraId is flagged as a member initializer rather than a constructor
    /// argument, so it is assigned on the object after construction.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] AnalyticsEventCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            Name = "Id",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Channel",
            ParameterType = typeof(int),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Kind",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Time",
            ParameterType = typeof(global::System.DateTimeOffset),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Confidence",
            ParameterType = typeof(double),
            Position = 4,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Text",
            ParameterType = typeof(string),
            Position = 5,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true,
        },
        new()
        {
            Name = "PersonId",
            ParameterType = typeof(string),
            Position = 6,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true,
        },
        new()
        {
            Name = "PersonName",
            ParameterType = typeof(string),
            Position = 7,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true,
        },
        new()
        {
            Name = "CameraId",
            ParameterType = typeof(global::System.Guid),
            Position = 8,
            IsNullable = false,
            IsMemberInitializer = true,
        },
    };

    /// <summary>
    /// Defines the source generated JsonTypeInfo for type <see cref="global::Gallenia.Device.Contracts.AnalyticsEvent"/>[].
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.AnalyticsEvent[]> AnalyticsEventArray => _AnalyticsEventArray ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.AnalyticsEvent[]>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.AnalyticsEvent[]));

    /// <summary>
    /// Defines the source generated JsonTypeInfo for type <see cref="global::Gallenia.Device.Contracts.AnalyticsEvent"/>[].
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.AnalyticsEvent[]> Create_AnalyticsEventArray(global::System.Text.Json.JsonSerializerOptions options)
    {
        // If the caller's options register a converter for AnalyticsEvent[] at run time, that
        // converter's metadata is used and the block below is skipped. In either case the result
        // is tagged with this resolver.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.AnalyticsEvent[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.AnalyticsEvent[]> jsonTypeInfo))
        {
            var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::Gallenia.Device.Contracts.AnalyticsEvent[]>
            {
                // No parameterless creator is set. Building the array on read is left to the array
                // metadata that CreateArrayInfo supplies, while writes go through the handler
                // below.
                ObjectCreator = null,
                SerializeHandler = AnalyticsEventArraySerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::Gallenia.Device.Contracts.AnalyticsEvent>(options, collectionInfo);
            // Null leaves number handling to whatever the options specify, instead of overriding
            // it for this type.
            jsonTypeInfo.NumberHandling = null;
        }

        // Marks the metadata as produced by this context, so the options can tell it apart from
        // metadata that came from another resolver.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Writes the array straight to the writer. An array of two events comes out as [ {event},
    /// {event} ]. A null array yields the JSON literal null rather than an empty array.
    /// </summary>
    private void AnalyticsEventArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.AnalyticsEvent[]? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartArray();
        for (int i = 0; i < value.Length; i++)
        {
            AnalyticsEventSerializeHandler(writer, value[i]);
        }
        writer.WriteEndArray();
    }

    /// <summary>
    /// Defines the source generated JsonTypeInfo for type <see cref="global::Gallenia.Device.Contracts.AnalyticsEventDetail"/>.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.AnalyticsEventDetail> AnalyticsEventDetail => _AnalyticsEventDetail ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.AnalyticsEventDetail>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.AnalyticsEventDetail));

    /// <summary>
    /// Defines the source generated JsonTypeInfo for type <see cref="global::Gallenia.Device.Contracts.AnalyticsEventDetail"/>.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.AnalyticsEventDetail> Create_AnalyticsEventDetail(global::System.Text.Json.JsonSerializerOptions options)
    {
        // Same run-time converter check as for the array: a registered converter takes precedence
        // over the metadata built here.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.AnalyticsEventDetail>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.AnalyticsEventDetail> jsonTypeInfo))
        {
            var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.AnalyticsEventDetail>
            {
                // The lambda casts args by index, so args[0] must be an AnalyticsEvent and args[1]
                // to args[3] must be strings, matching the positions declared in
                // AnalyticsEventDetailCtorParamInit. Reordering either side makes the casts fail
                // during deserialization. The attribute provider finds that same five-parameter
                // constructor by reflection, public or not, so attributes on its parameters can be
                // read.
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.AnalyticsEventDetail((global::Gallenia.Device.Contracts.AnalyticsEvent)args[0], (string?)args[1], (string?)args[2], (string?)args[3], (global::Gallenia.Device.Contracts.AnalyticsFrameEvidence?)args[4]),
                PropertyMetadataInitializer = _ => AnalyticsEventDetailPropInit(options),
                ConstructorParameterMetadataInitializer = AnalyticsEventDetailCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.AnalyticsEventDetail).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, new[] { typeof(global::Gallenia.Device.Contracts.AnalyticsEvent), typeof(string), typeof(string), typeof(string), typeof(global::Gallenia.Device.Contracts.AnalyticsFrameEvidence) }, modifiers: null),
                SerializeHandler = AnalyticsEventDetailSerializeHandler
            };

            // CreateObjectInfo combines the creators, the property and parameter metadata and the
            // serialize handler into a single description of the type.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.AnalyticsEventDetail>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
