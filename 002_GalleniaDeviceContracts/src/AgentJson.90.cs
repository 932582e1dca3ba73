/*
 * JSON support for MotionCamera, arrays of MotionCamera and MotionEvent in the AgentJson
 * serializer context. Writing goes straight to a Utf8JsonWriter through the handlers here, each
 * nested array going to its own array handler. Reading relies on the parameter tables and creator
 * delegates, which map argument slots to constructor parameters and init-only properties by
 * position. The public type-info properties build their metadata once through Options and then
 * reuse the stored instance.
 */
namespace Gallenia.Device.Contracts;

public sealed partial class AgentJson : global::System.Text.Json.Serialization.JsonSerializerContext
{
    /// <summary>
    /// Writes one MotionCamera as a JSON object whose properties always appear in this fixed order.
    /// A null camera becomes a bare JSON null rather than an object, so array elements stay
    /// aligned.
    /// </summary>
    private void MotionCameraSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.MotionCamera value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WriteNumber(PropName_channel, value.Channel);
        writer.WriteBoolean(PropName_enabled, value.Enabled);
        writer.WriteString(PropName_sensitivity, value.Sensitivity);
        // The property name goes out first because the array handler writes only the value. A null
        // Masks therefore appears as "masks": null, not as a missing property.
        writer.WritePropertyName(PropName_masks);
        MotionMaskArraySerializeHandler(writer, value.Masks);
        writer.WriteBoolean(PropName_preferCameraEvents, value.PreferCameraEvents);
        writer.WriteBoolean(PropName_fenceEnabled, value.FenceEnabled);
        writer.WritePropertyName(PropName_fenceSubjects);
        StringArraySerializeHandler(writer, value.FenceSubjects);
        // CameraId is written as a JSON string using the writer's Guid formatting, not as a number
        // or object.
        writer.WriteString(PropName_cameraId, value.CameraId);
        writer.WriteBoolean(PropName_alarmMotion, value.AlarmMotion);
        writer.WritePropertyName(PropName_objectSubjects);
        StringArraySerializeHandler(writer, value.ObjectSubjects);
        writer.WritePropertyName(PropName_objectRegions);
        MotionMaskArraySerializeHandler(writer, value.ObjectRegions);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Describes the eleven values used to build a MotionCamera while reading. Positions 0 to 3 are
    /// true constructor parameters, and positions 4 to 10 are init-only members set after
    /// construction. Each Position must match the argument slot that the MotionCamera creator
    /// reads.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] MotionCameraCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            // Channel has no default, unlike the other constructor parameters.
            Name = "Channel",
            ParameterType = typeof(int),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            // When "enabled" is missing from the input, false is supplied.
            Name = "Enabled",
            ParameterType = typeof(bool),
            Position = 1,
            HasDefaultValue = true,
            DefaultValue = false,
            IsNullable = false
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            // When "sensitivity" is missing, the constructor receives "medium".
            Name = "Sensitivity",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = true,
            DefaultValue = "medium",
            IsNullable = false
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            // Masks is the only entry marked nullable, and a missing "masks" passes null.
            Name = "Masks",
            ParameterType = typeof(global::Gallenia.Device.Contracts.MotionMask[]),
            Position = 3,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            // Member-initializer entries carry no default. When their property is absent, the
            // object is built without setting that member.
            Name = "PreferCameraEvents",
            ParameterType = typeof(bool),
            Position = 4,
            IsNullable = false,
            IsMemberInitializer = true
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "FenceEnabled",
            ParameterType = typeof(bool),
            Position = 5,
            IsNullable = false,
            IsMemberInitializer = true
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "FenceSubjects",
            ParameterType = typeof(string[]),
            Position = 6,
            IsNullable = false,
            IsMemberInitializer = true
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "CameraId",
            ParameterType = typeof(global::System.Guid),
            Position = 7,
            IsNullable = false,
            IsMemberInitializer = true
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "AlarmMotion",
            ParameterType = typeof(bool),
            Position = 8,
            IsNullable = false,
            IsMemberInitializer = true
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "ObjectSubjects",
            ParameterType = typeof(string[]),
            Position = 9,
            IsNullable = false,
            IsMemberInitializer = true
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "ObjectRegions",
            ParameterType = typeof(global::Gallenia.Device.Contracts.MotionMask[]),
            Position = 10,
            IsNullable = false,
            IsMemberInitializer = true
        }
    };

    /// <summary>
    /// Looks up the array metadata through Options on first access, then stores it in the backing
    /// field so later reads reuse the same instance.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.MotionCamera[]> MotionCameraArray => _MotionCameraArray ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.MotionCamera[]>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.MotionCamera[]));
    /// <summary>
    /// Builds the metadata for MotionCamera arrays. A matching custom converter registered at run
    /// time in the options takes priority over the handler defined here.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.MotionCamera[]> Create_MotionCameraArray(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.MotionCamera[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.MotionCamera[]> jsonTypeInfo))
        {
            var collectionInfo = new global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::Gallenia.Device.Contracts.MotionCamera[]>()
            {
                // No ObjectCreator is set, because array instances are created by the array
                // metadata built below.
                ObjectCreator = null,
                SerializeHandler = MotionCameraArraySerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::Gallenia.Device.Contracts.MotionCamera>(options, collectionInfo);
            // A null NumberHandling leaves number handling to whatever the options specify.
            jsonTypeInfo.NumberHandling = null;
        }

        // Both paths mark this context as the source, including when the converter path was taken.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    /// <summary>
    /// Writes the array as a JSON array, or as null when the array itself is null. An empty array
    /// gives []. Each element goes through the single-camera handler, so a null element becomes a
    /// null entry. For example, a two-element array whose second item is null writes [{...}, null].
    /// </summary>
    private void MotionCameraArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.MotionCamera[] value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartArray();
        for (int i = 0; i < value.Length; i++)
        {
            MotionCameraSerializeHandler(writer, value[i]);
        }

        writer.WriteEndArray();
    }
    /// <summary>
    /// Same lazy resolve-and-store pattern as MotionCameraArray, applied to MotionEvent.
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.MotionEvent> MotionEvent => _MotionEvent ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.MotionEvent>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.MotionEvent));
    /// <summary>
    /// Builds the MotionEvent metadata when no runtime custom converter claims the type.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.MotionEvent> Create_MotionEvent(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.MotionEvent>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.MotionEvent> jsonTypeInfo))
        {
            var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.MotionEvent>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.MotionEvent((string)args[0], (int)args[1], (global::System.DateTimeOffset)args[2], (double)args[3])
                {
                    Kind = (string)args[4],
                    SourceAspect = (double)args[5],
                    ClientOutline = (bool)args[6],
                    Sensitivity = (string)args[7],
                    Boxes = (global::Gallenia.Device.Contracts.MotionMask[])args[8],
                    CameraId = (global::System.Guid)args[9],
                    Labels = (string[])args[10]
                },
                PropertyMetadataInitializer = _ => MotionEventPropInit(options),
                ConstructorParameterMetadataInitializer = MotionEventCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.MotionEvent).GetConstructor(
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, binder: null, new[] { typeof(string), typeof(int), typeof(global::System.DateTimeOffset), typeof(double) }, modifiers: null),
                SerializeHandler = MotionEventSerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gallenia.Device.Contracts.MotionEvent>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
