/*
 * Describes DiskEntry values, DiskEntry arrays and DiskMonitorSnapshot values to System.Text.Json
 * and writes them straight to a Utf8JsonWriter. The typed properties cache metadata that the
 * options resolve through the Create_ methods. Those methods attach the write handlers below, and
 * they use constructor-parameter tables for reading. The handlers call each other directly: a
 * snapshot's entries go through DiskEntryArraySerializeHandler, then DiskEntrySerializeHandler,
 * then the array handlers for histories, hourly totals and writers.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Gallenia.Device.Contracts {

    public sealed partial class BandwidthJson : JsonSerializerContext, IJsonTypeInfoResolver {

        // Source Generator Functions.  
        private void DiskEntrySerializeHandler(Utf8JsonWriter writer, global::Gallenia.Device.Contracts.DiskEntry value) {
             // A null entry becomes JSON null rather than an empty object, so a null slot inside
             // an entry array still keeps its position.
             if (value is null) {
                 writer.WriteNullValue();
                 return;
             }

             // The properties are written in the same order as the 24 constructor parameters in
             // DiskEntryCtorParamInit, Key through Writers. Adding a member to DiskEntry means
             // adding it in both places at matching positions.
             writer.WriteStartObject();
            // Utf8JsonWriter.WriteString writes JSON null for a null string, so the nullable
            // Model, Device and HealthLevel need no separate branch.
            writer.WriteString(PropName_key, value.Key);
            writer.WriteString(PropName_name, value.Name);
            writer.WriteString(PropName_kind, value.Kind);
            writer.WriteString(PropName_role, value.Role);
            writer.WriteString(PropName_model, value.Model);
            writer.WriteString(PropName_device, value.Device);
            writer.WriteString(PropName_state, value.State);
            // Bool and long members go straight to the writer with no options lookup, so the
            // converters and number handling set in options do not apply to them.
            writer.WriteBoolean(PropName_measured, value.Measured);
            writer.WriteNumber(PropName_totalBytes, value.TotalBytes);
            writer.WriteNumber(PropName_usedBytes, value.UsedBytes);
            // Utf8JsonWriter rejects NaN and infinity for double values, so a rate that is not
            // finite throws here instead of being written.
            writer.WriteNumber(PropName_readBps, value.ReadBps);
            writer.WriteNumber(PropName_writeBps, value.WriteBps);
            // The nullable members are written as a name followed by a value through
            // JsonSerializer with the nullable type info. That writes JSON null when the member
            // has no value, and a plain number when it has one, for example 42.5 for BusyPercent.
            writer.WritePropertyName(PropName_busyPercent);
            JsonSerializer.Serialize(writer, value.BusyPercent, this.NullableDouble);
            writer.WritePropertyName(PropName_temperatureC);
            JsonSerializer.Serialize(writer, value.TemperatureC, this.NullableInt32);
            writer.WritePropertyName(PropName_healthPercent);
            JsonSerializer.Serialize(writer, value.HealthPercent, this.NullableInt32);
            writer.WriteString(PropName_healthLevel, value.HealthLevel);
            writer.WritePropertyName(PropName_powerOnHours);
            JsonSerializer.Serialize(writer, value.PowerOnHours, this.NullableInt64);
            writer.WritePropertyName(PropName_readHistory);
            // The arrays go to this context's own handlers instead of JsonSerializer, so no
            // metadata lookup happens for them on this path.
            this.DoubleArraySerializeHandler(writer, value.ReadHistory);
            writer.WritePropertyName(PropName_writeHistory);
            this.DoubleArraySerializeHandler(writer, value.WriteHistory);
            writer.WriteNumber(PropName_todayReadBytes, value.TodayReadBytes);
            writer.WriteNumber(PropName_todayWriteBytes, value.TodayWriteBytes);
            writer.WritePropertyName(PropName_hourReadBytes);
            this.Int64ArraySerializeHandler(writer, value.HourReadBytes);
            writer.WritePropertyName(PropName_hourWriteBytes);
            this.Int64ArraySerializeHandler(writer, value.HourWriteBytes);
            writer.WritePropertyName(PropName_writers);
            // Each writer record is nested as an array inside the entry object, which is closed
            // only after it.
            this.DiskWriterArraySerializeHandler(writer, value.Writers);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Parameter metadata for DiskEntry's constructor, positions 0 to 23, used when reading.
        /// Only Model, Device, BusyPercent, TemperatureC, HealthPercent, HealthLevel and
        /// PowerOnHours are marked nullable. None of the parameters has a default value, so a
        /// missing property falls back to the type's default.
        /// </summary>
        private static JsonParameterInfoValues[] DiskEntryCtorParamInit() => new JsonParameterInfoValues[] {
            new JsonParameterInfoValues {
                // The Name is the constructor parameter name; it is matched against the type's
                // properties when JSON members are bound to arguments.
                Name = "Key",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "Name",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "Kind",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "Role",
                ParameterType = typeof(string),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "Model",
                ParameterType = typeof(string),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new JsonParameterInfoValues {
                Name = "Device",
                ParameterType = typeof(string),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new JsonParameterInfoValues {
                Name = "State",
                ParameterType = typeof(string),
                Position = 6,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "Measured",
                ParameterType = typeof(bool),
                Position = 7,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "TotalBytes",
                ParameterType = typeof(long),
                Position = 8,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "UsedBytes",
                ParameterType = typeof(long),
                Position = 9,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "ReadBps",
                ParameterType = typeof(double),
                Position = 10,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "WriteBps",
                ParameterType = typeof(double),
                Position = 11,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "BusyPercent",
                ParameterType = typeof(double?),
                Position = 12,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new JsonParameterInfoValues {
                Name = "TemperatureC",
                ParameterType = typeof(int?),
                Position = 13,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new JsonParameterInfoValues {
                Name = "HealthPercent",
                ParameterType = typeof(int?),
                Position = 14,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new JsonParameterInfoValues {
                Name = "HealthLevel",
                ParameterType = typeof(string),
                Position = 15,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new JsonParameterInfoValues {
                Name = "PowerOnHours",
                ParameterType = typeof(long?),
                Position = 16,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = true
            },
            new JsonParameterInfoValues {
                Name = "ReadHistory",
                ParameterType = typeof(double[]),
                Position = 17,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "WriteHistory",
                ParameterType = typeof(double[]),
                Position = 18,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "TodayReadBytes",
                ParameterType = typeof(long),
                Position = 19,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "TodayWriteBytes",
                ParameterType = typeof(long),
                Position = 20,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "HourReadBytes",
                ParameterType = typeof(long[]),
                Position = 21,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "HourWriteBytes",
                ParameterType = typeof(long[]),
                Position = 22,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new JsonParameterInfoValues {
                Name = "Writers",
                ParameterType = typeof(global::Gallenia.Device.Contracts.DiskWriter[]),
                Position = 23,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            }
        };

        /// <summary>Type metadata for <see cref= "Gallenia.Device.Contracts.DiskEntry" />[].</summary>
        public JsonTypeInfo<global::Gallenia.Device.Contracts.DiskEntry[]> DiskEntryArray
        {
            // The type info is resolved once through the options and then cached in the field. The
            // cast holds as long as the resolver returns the info built for DiskEntry[].
            get => this._DiskEntryArray ??= (JsonTypeInfo<global::Gallenia.Device.Contracts.DiskEntry[]>)this.Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.DiskEntry[]));
        }

        /// <summary>
        /// The array metadata is built here unless the options carry a custom converter for
        /// DiskEntry[]. In that case TryGetTypeInfoForRuntimeCustomConverter supplies info around
        /// that converter, and the handler below is not attached.
        /// </summary>
        private JsonTypeInfo<global::Gallenia.Device.Contracts.DiskEntry[]> Create_DiskEntryArray(JsonSerializerOptions options) {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.DiskEntry[]>(options, out JsonTypeInfo<global::Gallenia.Device.Contracts.DiskEntry[]>? typeInfo)) {
                JsonCollectionInfoValues<global::Gallenia.Device.Contracts.DiskEntry[]> collectionInfo = new JsonCollectionInfoValues<global::Gallenia.Device.Contracts.DiskEntry[]> {
                    // Arrays need no parameterless creator; the serializer's array support builds
                    // the array itself when reading.
                    ObjectCreator = null,
                    SerializeHandler = this.DiskEntryArraySerializeHandler
                };

                // CreateArrayInfo takes element metadata from the options when reading, while
                // writing can use the handler attached above.
                typeInfo = JsonMetadataServices.CreateArrayInfo(options, collectionInfo);
                // Null leaves number handling to whatever the options specify, with no override
                // for this type.
                typeInfo.NumberHandling = null;
            }

            // This runs on both branches, so even converter-based info records this context as the
            // resolver it came from.
            typeInfo.OriginatingResolver = this;
            return typeInfo;
        }

        /// <summary>
        /// A null array writes JSON null, and each element goes through DiskEntrySerializeHandler.
        /// For example, a two-item array whose second item is null writes [{...},null].
        /// </summary>
        private void DiskEntryArraySerializeHandler(Utf8JsonWriter writer, global::Gallenia.Device.Contracts.DiskEntry[]? value) {
            if (value is null) {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartArray();

            for (int i = 0; i < value.Length; i++) {
                this.DiskEntrySerializeHandler(writer, value[i]);
            }

            writer.WriteEndArray();
        }

        /// <summary>Type metadata for <see cref= "Gallenia.Device.Contracts.DiskMonitorSnapshot" />.</summary>
        public JsonTypeInfo<global::Gallenia.Device.Contracts.DiskMonitorSnapshot> DiskMonitorSnapshot
        {
            // Same lazy cache as DiskEntryArray: the first access resolves through the options,
            // and later accesses reuse the stored info.
            get => this._DiskMonitorSnapshot ??= (JsonTypeInfo<global::Gallenia.Device.Contracts.DiskMonitorSnapshot>)this.Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.DiskMonitorSnapshot));
        }

        /// <summary>
        /// Object metadata for DiskMonitorSnapshot: it is read through its 13-argument constructor
        /// and written by DiskMonitorSnapshotSerializeHandler, unless a runtime custom converter
        /// from the options takes over.
        /// </summary>
        private JsonTypeInfo<global::Gallenia.Device.Contracts.DiskMonitorSnapshot> Create_DiskMonitorSnapshot(JsonSerializerOptions options) {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.DiskMonitorSnapshot>(options, out JsonTypeInfo<global::Gallenia.Device.Contracts.DiskMonitorSnapshot>? typeInfo)) {
                JsonObjectInfoValues<global::Gallenia.Device.Contracts.DiskMonitorSnapshot> objectInfo = new JsonObjectInfoValues<global::Gallenia.Device.Contracts.DiskMonitorSnapshot> {
                    // There is no parameterless creator, so reading always goes through the
                    // lambda. That lambda casts args[0] to args[12] by position; the positions
                    // must match DiskMonitorSnapshotCtorParamInit and the constructor's parameter
                    // types, or unboxing throws InvalidCastException. The attribute provider looks
                    // the constructor up by that same exact type list, including non-public
                    // constructors. If the signature changes, the lookup returns null.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.DiskMonitorSnapshot((global::System.DateTimeOffset)args[0], (double)args[1], (double)args[2], (string)args[3], (int)args[4], (double[])args[5], (double[])args[6], (long)args[7], (long)args[8], (double)args[9], (double)args[10], (global::System.DateTimeOffset)args[11], (global::Gallenia.Device.Contracts.DiskEntry[])args[12]),
                    PropertyMetadataInitializer = _ => DiskMonitorSnapshotPropInit(options),
                    ConstructorParameterMetadataInitializer = DiskMonitorSnapshotCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.DiskMonitorSnapshot).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, new global::System.Type[] { typeof(global::System.DateTimeOffset), typeof(double), typeof(double), typeof(string), typeof(int), typeof(double[]), typeof(double[]), typeof(long), typeof(long), typeof(double), typeof(double), typeof(global::System.DateTimeOffset), typeof(global::Gallenia.Device.Contracts.DiskEntry[]) }, modifiers: null),
                    SerializeHandler = this.DiskMonitorSnapshotSerializeHandler
                };

                // CreateObjectInfo combines the creator, property initializer,
                // constructor-parameter table and write handler into a single type info bound to
                // these options.
                typeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                // As with the array, null means there is no per-type number-handling override, so
                // the options' own setting applies.
                typeInfo.NumberHandling = null;
            }

            // As in Create_DiskEntryArray, this context is set as the origin on both branches
            // before the info is returned to the options for caching.
            typeInfo.OriginatingResolver = this;
            return typeInfo;
        }
    }
}
