#pragma warning disable CS0618 // Strip warnings for obsolete types and members

namespace Gallenia.Device.Contracts
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;

    public sealed partial class BandwidthJson : JsonSerializerContext, IJsonTypeInfoResolver
    {
        private void BandwidthSnapshotSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gallenia.Device.Contracts.BandwidthSnapshot? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_at, value.At);
            writer.WriteNumber(PropName_rxBps, value.RxBps);
            writer.WriteNumber(PropName_txBps, value.TxBps);
            writer.WriteString(PropName_range, value.Range);
            writer.WriteNumber(PropName_stepSeconds, value.StepSeconds);
            writer.WritePropertyName(PropName_rxHistory);
            DoubleArraySerializeHandler(writer, value.RxHistory);
            writer.WritePropertyName(PropName_txHistory);
            DoubleArraySerializeHandler(writer, value.TxHistory);
            writer.WriteNumber(PropName_todayRxBytes, value.TodayRxBytes);
            writer.WriteNumber(PropName_todayTxBytes, value.TodayTxBytes);
            writer.WriteNumber(PropName_peakRxBps, value.PeakRxBps);
            writer.WriteNumber(PropName_peakTxBps, value.PeakTxBps);
            writer.WriteString(PropName_countingSince, value.CountingSince);
            writer.WritePropertyName(PropName_cameras);
            BandwidthCameraArraySerializeHandler(writer, value.Cameras);
            writer.WritePropertyName(PropName_sessions);
            BandwidthSessionArraySerializeHandler(writer, value.Sessions);
            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] BandwidthSnapshotCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "At",
                ParameterType = typeof(global::System.DateTimeOffset),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "RxBps",
                ParameterType = typeof(double),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "TxBps",
                ParameterType = typeof(double),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Range",
                ParameterType = typeof(string),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "StepSeconds",
                ParameterType = typeof(int),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "RxHistory",
                ParameterType = typeof(double[]),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "TxHistory",
                ParameterType = typeof(double[]),
                Position = 6,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "TodayRxBytes",
                ParameterType = typeof(long),
                Position = 7,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "TodayTxBytes",
                ParameterType = typeof(long),
                Position = 8,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "PeakRxBps",
                ParameterType = typeof(double),
                Position = 9,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "PeakTxBps",
                ParameterType = typeof(double),
                Position = 10,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "CountingSince",
                ParameterType = typeof(global::System.DateTimeOffset),
                Position = 11,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Cameras",
                ParameterType = typeof(global::Gallenia.Device.Contracts.BandwidthCamera[]),
                Position = 12,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Sessions",
                ParameterType = typeof(global::Gallenia.Device.Contracts.BandwidthSession[]),
                Position = 13,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
        };

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.DiskEntry> DiskEntry
        {
            get => _DiskEntry ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.DiskEntry>)Options.GetTypeInfo(typeof(global::Gallenia.Device.Contracts.DiskEntry));
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.DiskEntry> Create_DiskEntry(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gallenia.Device.Contracts.DiskEntry>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gallenia.Device.Contracts.DiskEntry> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.DiskEntry> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gallenia.Device.Contracts.DiskEntry>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Gallenia.Device.Contracts.DiskEntry((string)args[0], (string)args[1], (string)args[2], (string)args[3], (string)args[4], (string)args[5], (string)args[6], (bool)args[7], (long)args[8], (long)args[9], (double)args[10], (double)args[11], (double?)args[12], (int?)args[13], (int?)args[14], (string)args[15], (long?)args[16], (double[])args[17], (double[])args[18], (long)args[19], (long)args[20], (long[])args[21], (long[])args[22], (global::Gallenia.Device.Contracts.DiskWriter[])args[23]),
                    PropertyMetadataInitializer = _ => DiskEntryPropInit(options),
                    ConstructorParameterMetadataInitializer = DiskEntryCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Gallenia.Device.Contracts.DiskEntry).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, binder: null, new global::System.Type[]{typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool), typeof(long), typeof(long), typeof(double), typeof(double), typeof(double?), typeof(int?), typeof(int?), typeof(string), typeof(long?), typeof(double[]), typeof(double[]), typeof(long), typeof(long), typeof(long[]), typeof(long[]), typeof(global::Gallenia.Device.Contracts.DiskWriter[])}, null),
                    SerializeHandler = DiskEntrySerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
