/*
 * Describes to System.Text.Json how to write and read QualityCamera objects and arrays of them
 * through the ReportJson context. QualityCameraPropInit builds fifteen property descriptors. Each
 * one reads its value by casting the object to QualityCamera. Every setter throws, so reading JSON
 * has to fill the object through the constructor parameters listed by QualityCameraCtorParamInit,
 * whose names and positions mirror the property list. QualityCameraSerializeHandler writes an
 * instance directly in that same member order, using name fields declared elsewhere on the
 * context. QualityCameraArray caches the array metadata taken from Options, and
 * Create_QualityCameraArray builds array metadata on top of QualityCameraArraySerializeHandler
 * unless a runtime custom converter is found.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Gallenia.Device.Contracts
{
    public sealed partial class ReportJson : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Returns one descriptor per QualityCamera property, in the order Channel through Trend.
        /// That order matches both the constructor positions in QualityCameraCtorParamInit and the
        /// order QualityCameraSerializeHandler writes members, so a reorder has to be made in all
        /// three places.
        /// </summary>
        private static JsonPropertyInfo[] QualityCameraPropInit(JsonSerializerOptions options)
        {
            // The length must equal the number of infoN blocks below. Adding a property without
            // raising it fails with IndexOutOfRangeException when the array is filled, and raising
            // it without a new block leaves a null slot.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[15];
            // Channel is a plain int, so no nullability flags are set on its descriptor
            // afterwards.
            JsonPropertyInfoValues<int> info0 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).Channel,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "Channel",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("Channel", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Converter is null, so CreatePropertyInfo picks the int converter from these options
            // rather than a fixed one; the same holds for every descriptor in this method.
            properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
            // CameraId is a Guid and, being a value type, needs no nullability flags either.
            JsonPropertyInfoValues<global::System.Guid> info1 = new JsonPropertyInfoValues<global::System.Guid>
            {
                // The blocks all follow one pattern. The Setter always throws because the
                // properties are init-only, so values arrive through the constructor.
                // AttributeProviderFactory looks the property up by exact name and exact type, so
                // a rename or type change must update both the string and the typeof argument.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).CameraId,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "CameraId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("CameraId", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(global::System.Guid), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Stored at index 1, directly after Channel, keeping the array in declaration order.
            properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
            // Name is a string, the first reference-typed member, so it gets explicit nullability
            // flags after creation.
            JsonPropertyInfoValues<string> info2 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).Name,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "Name",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("Name", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // The flags are set on the created JsonPropertyInfo, not on the values record, so they
            // must come after CreatePropertyInfo.
            properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
            // Marks the getter result as never null. When the options respect nullable
            // annotations, serializing a QualityCamera whose Name is null through this metadata
            // raises JsonException.
            properties[2].IsGetNullable = false;
            // Likewise marks the incoming value as non-null, so with annotations respected a JSON
            // "Name": null is rejected while reading.
            properties[2].IsSetNullable = false;
            // Host follows the same non-null string pattern as Name.
            JsonPropertyInfoValues<string> info3 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).Host,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "Host",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("Host", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 3; flags follow immediately, as for Name.
            properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);
            // Null Host values are refused when writing, under options that respect nullable
            // annotations.
            properties[3].IsGetNullable = false;
            // Null Host values are refused when reading, under the same condition.
            properties[3].IsSetNullable = false;
            // Grade is the third non-null string member.
            JsonPropertyInfoValues<string> info4 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).Grade,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "Grade",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("Grade", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 4; the two flag lines below apply the same non-null rule as for Name and Host.
            properties[4] = JsonMetadataServices.CreatePropertyInfo(options, info4);
            // Getter side of Grade's non-null rule.
            properties[4].IsGetNullable = false;
            // Setter side of Grade's non-null rule.
            properties[4].IsSetNullable = false;
            // Online is a bool value type with no flags.
            JsonPropertyInfoValues<bool> info5 = new JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).Online,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "Online",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("Online", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 5.
            properties[5] = JsonMetadataServices.CreatePropertyInfo(options, info5);
            // LatencyMs is double?, so null is a legal value here and no non-null flags are set; a
            // missing reading appears as JSON null.
            JsonPropertyInfoValues<double?> info6 = new JsonPropertyInfoValues<double?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).LatencyMs,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "LatencyMs",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("LatencyMs", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(double?), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 6; the converter for double? comes from options, which lets null pass through.
            properties[6] = JsonMetadataServices.CreatePropertyInfo(options, info6);
            // JitterMs has the same nullable double shape as LatencyMs.
            JsonPropertyInfoValues<double?> info7 = new JsonPropertyInfoValues<double?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).JitterMs,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "JitterMs",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("JitterMs", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(double?), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 7.
            properties[7] = JsonMetadataServices.CreatePropertyInfo(options, info7);
            // MaxLatencyMs is the last of the three nullable timing members.
            JsonPropertyInfoValues<double?> info8 = new JsonPropertyInfoValues<double?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).MaxLatencyMs,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "MaxLatencyMs",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("MaxLatencyMs", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(double?), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 8.
            properties[8] = JsonMetadataServices.CreatePropertyInfo(options, info8);
            // LossPercent is a non-nullable double, so it always has a numeric value.
            JsonPropertyInfoValues<double> info9 = new JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).LossPercent,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "LossPercent",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("LossPercent", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 9.
            properties[9] = JsonMetadataServices.CreatePropertyInfo(options, info9);
            // Disconnects is an int count.
            JsonPropertyInfoValues<int> info10 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).Disconnects,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "Disconnects",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("Disconnects", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(int), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 10.
            properties[10] = JsonMetadataServices.CreatePropertyInfo(options, info10);
            // DownSeconds is a non-nullable double.
            JsonPropertyInfoValues<double> info11 = new JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).DownSeconds,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "DownSeconds",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("DownSeconds", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 11.
            properties[11] = JsonMetadataServices.CreatePropertyInfo(options, info11);
            // AvailabilityPercent is a non-nullable double.
            JsonPropertyInfoValues<double> info12 = new JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).AvailabilityPercent,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "AvailabilityPercent",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("AvailabilityPercent", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 12.
            properties[12] = JsonMetadataServices.CreatePropertyInfo(options, info12);
            // Samples is a long, the only 64-bit integer member.
            JsonPropertyInfoValues<long> info13 = new JsonPropertyInfoValues<long>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).Samples,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "Samples",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("Samples", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 13.
            properties[13] = JsonMetadataServices.CreatePropertyInfo(options, info13);
            // Trend is an array of nullable doubles. The array itself is treated as non-null
            // below, but its elements may be null.
            JsonPropertyInfoValues<double?[]> info14 = new JsonPropertyInfoValues<double?[]>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Gallenia.Device.Contracts.QualityCamera),
                Converter = null,
                Getter = static (obj) => ((global::Gallenia.Device.Contracts.QualityCamera)obj).Trend,
                Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                PropertyName = "Trend",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.QualityCamera).GetProperty("Trend", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, typeof(double?[]), global::System.Array.Empty<global::System.Type>(), null),
            };
            // Index 14, the last slot; properties.Length is 15.
            properties[14] = JsonMetadataServices.CreatePropertyInfo(options, info14);
            // Only the array reference is constrained. An element such as null inside [1.5, null,
            // 2.0] is still allowed.
            properties[14].IsGetNullable = false;
            // Reading a JSON "Trend": null is refused when the options respect nullable
            // annotations.
            properties[14].IsSetNullable = false;
            // The caller receives the filled array; no slot is left null once all fifteen blocks
            // have run.
            return properties;
        }

        /// <summary>
        /// Fast path that writes a QualityCamera without consulting the property descriptors.
        /// Member names come from the PropName_ fields, and the order is fixed to match the
        /// descriptor indexes.
        /// </summary>
        private void QualityCameraSerializeHandler(Utf8JsonWriter writer, global::Gallenia.Device.Contracts.QualityCamera? value)
        {
            // A null instance becomes the JSON literal null instead of an object.
            if (value == null)
            {
                // A null value is still a complete JSON value, so nothing else is written for this
                // instance.
                writer.WriteNullValue();
                // Returning here skips WriteStartObject, so no unbalanced object is left open.
                return;
            }
            // Every member below is written inside this single object, closed by WriteEndObject at
            // the end.
            writer.WriteStartObject();
            // Channel is written as a JSON integer.
            writer.WriteNumber(PropName_channel, value.Channel);
            // Utf8JsonWriter writes a Guid as a string in its standard hyphenated form.
            writer.WriteString(PropName_cameraId, value.CameraId);
            // Name is written as a JSON string.
            writer.WriteString(PropName_name, value.Name);
            // Host is written as a JSON string.
            writer.WriteString(PropName_host, value.Host);
            // Grade is written as a JSON string.
            writer.WriteString(PropName_grade, value.Grade);
            // Online becomes the JSON literal true or false.
            writer.WriteBoolean(PropName_online, value.Online);
            // The name is written first because the value goes through the serializer, which
            // writes only a value.
            writer.WritePropertyName(PropName_latencyMs);
            // NullableDouble's type info turns null into the JSON literal null and a number such
            // as 12.5 into 12.5. That is why nullable members take this route instead of
            // WriteNumber.
            global::System.Text.Json.JsonSerializer.Serialize(writer, (global::System.Nullable<double>)value.LatencyMs, NullableDouble);
            // JitterMs uses the same name-then-value pattern.
            writer.WritePropertyName(PropName_jitterMs);
            // A null JitterMs is written as null, just like LatencyMs.
            global::System.Text.Json.JsonSerializer.Serialize(writer, (global::System.Nullable<double>)value.JitterMs, NullableDouble);
            // MaxLatencyMs is the last nullable timing member.
            writer.WritePropertyName(PropName_maxLatencyMs);
            // Same NullableDouble route as the two lines above.
            global::System.Text.Json.JsonSerializer.Serialize(writer, (global::System.Nullable<double>)value.MaxLatencyMs, NullableDouble);
            // WriteNumber on a double rejects NaN and infinity with ArgumentException, so
            // LossPercent must be finite.
            writer.WriteNumber(PropName_lossPercent, value.LossPercent);
            // Disconnects is written as a JSON integer.
            writer.WriteNumber(PropName_disconnects, value.Disconnects);
            // DownSeconds must be finite for the same reason as LossPercent.
            writer.WriteNumber(PropName_downSeconds, value.DownSeconds);
            // AvailabilityPercent is written as a number with no scaling; a stored 99.5 appears as
            // 99.5.
            writer.WriteNumber(PropName_availabilityPercent, value.AvailabilityPercent);
            // Samples is written as an exact 64-bit integer.
            writer.WriteNumber(PropName_samples, value.Samples);
            // The name is written before the array handler, which writes only the array value.
            writer.WritePropertyName(PropName_trend);
            // Trend is handed to the array handler, which writes the elements, including null
            // elements.
            NullableDoubleArraySerializeHandler(writer, value.Trend);
            // Closes the object opened after the null check.
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the fifteen constructor parameters that reading JSON fills, since the property
        /// setters throw. HasDefaultValue is false everywhere, so a member absent from the JSON
        /// reaches the constructor as default(T): 0 for Channel, an empty Guid for CameraId, null
        /// for LatencyMs.
        /// </summary>
        private static JsonParameterInfoValues[] QualityCameraCtorParamInit() => new JsonParameterInfoValues[]
        {
            new JsonParameterInfoValues
            {
                // Each Name must match the property name used in QualityCameraPropInit so a
                // parameter pairs with its property; Position must match the constructor's
                // parameter order.
                Name = "Channel",
                ParameterType = typeof(int),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "CameraId",
                ParameterType = typeof(global::System.Guid),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Host",
                ParameterType = typeof(string),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Grade",
                ParameterType = typeof(string),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Online",
                ParameterType = typeof(bool),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "LatencyMs",
                ParameterType = typeof(global::System.Nullable<double>),
                Position = 6,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new JsonParameterInfoValues
            {
                Name = "JitterMs",
                ParameterType = typeof(global::System.Nullable<double>),
                Position = 7,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new JsonParameterInfoValues
            {
                Name = "MaxLatencyMs",
                ParameterType = typeof(global::System.Nullable<double>),
                Position = 8,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new JsonParameterInfoValues
            {
                Name = "LossPercent",
                ParameterType = typeof(double),
                Position = 9,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Disconnects",
                ParameterType = typeof(int),
                Position = 10,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "DownSeconds",
                ParameterType = typeof(double),
                Position = 11,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "AvailabilityPercent",
                ParameterType = typeof(double),
                Position = 12,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Samples",
                ParameterType = typeof(long),
                Position = 13,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues
            {
                Name = "Trend",
                ParameterType = typeof(global::System.Nullable<double>[]),
                Position = 14,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            }
        };

        /// <summary>
        /// The type info is fetched once from Options and cached in _QualityCameraArray. Two
        /// threads may both fetch it, and the later assignment wins. The cast assumes Options
        /// returns the generic QualityCamera[] info.
        /// </summary>
        public JsonTypeInfo<global::Gallenia.Device.Contracts.QualityCamera[]> QualityCameraArray => _QualityCameraArray ?? (_QualityCameraArray = (JsonTypeInfo<global::Gallenia.Device.Contracts.QualityCamera[]>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.QualityCamera[])));

        /// <summary>
        /// Builds metadata for QualityCamera[] against the given options. A custom converter is
        /// preferred; otherwise the context's own array handler is used.
        /// </summary>
        private JsonTypeInfo<global::Gallenia.Device.Contracts.QualityCamera[]> Create_QualityCameraArray(JsonSerializerOptions options)
        {
            // When the options hold a runtime custom converter for QualityCamera[], that
            // converter's type info is used and the block below is skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.QualityCamera[]>(options, out JsonTypeInfo<global::Gallenia.Device.Contracts.QualityCamera[]> jsonTypeInfo))
            {
                // Collection metadata for the array, used only when no custom converter applies.
                JsonCollectionInfoValues<global::Gallenia.Device.Contracts.QualityCamera[]> collectionInfo = new JsonCollectionInfoValues<global::Gallenia.Device.Contracts.QualityCamera[]>
                {
                    // No creator delegate is supplied; only the serialize fast path is given.
                    ObjectCreator = null,
                    SerializeHandler = QualityCameraArraySerializeHandler
                };
                
                // The element metadata for QualityCamera is resolved through the same options the
                // array uses.
                jsonTypeInfo = JsonMetadataServices.CreateArrayInfo<global::Gallenia.Device.Contracts.QualityCamera>(options, collectionInfo);
                // Null number handling means the options' setting applies to this array.
                jsonTypeInfo.NumberHandling = default(JsonNumberHandling?);
            }
            // Both branches mark this context as the resolver that produced the type info.
            jsonTypeInfo.OriginatingResolver = this;
            // Returns either the converter-based info or the built-in array info.
            return jsonTypeInfo;
        }

    }
}
