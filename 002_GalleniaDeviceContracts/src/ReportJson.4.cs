/*
 * Gives System.Text.Json source-generated metadata for the report and request types named in its
 * JsonSerializable attributes, with camelCase property names. The TopologySwitchSetting array is
 * registered as a type of its own, so arrays of it have generated metadata as well; asking this
 * context for an unregistered root type yields no metadata. Default is built from a copy of
 * s_defaultOptions, whose camelCase policy matches the attribute. The PropName fields hold each
 * JSON key encoded once at type load.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Gallenia.Device.Contracts
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.15.3008")]
    [JsonSerializable(typeof(global::Gallenia.Device.Contracts.TopologyReport))]
    [JsonSerializable(typeof(global::Gallenia.Device.Contracts.TopologySwitchSetting))]
    [JsonSerializable(typeof(global::Gallenia.Device.Contracts.TopologySwitchSetting[]))]
    [JsonSerializable(typeof(global::Gallenia.Device.Contracts.CameraKindRequest))]
    [JsonSerializable(typeof(global::Gallenia.Device.Contracts.TamperReport))]
    [JsonSerializable(typeof(global::Gallenia.Device.Contracts.QualityReport))]
    [JsonSerializable(typeof(global::Gallenia.Device.Contracts.QualityDetail))]
    [JsonSourceGenerationOptions(JsonSerializerDefaults.General,
        PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
    public sealed partial class ReportJson : JsonSerializerContext
    {
        /// <summary>
        /// Static field initializers in one file run top to bottom. This field must stay above
        /// Default, which reads it; below, the options copy constructor would get null and type
        /// initialisation would fail. Default receives a copy, so the context binds to that copy
        /// and this instance stays unattached to it.
        /// </summary>
        private static readonly JsonSerializerOptions s_defaultOptions = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        };

        /// <summary>The default <see cref="ReportJson" /> associated with a default <see cref="JsonSerializerOptions" /> instance.</summary>
        public static ReportJson Default { get; } = new ReportJson(new JsonSerializerOptions(s_defaultOptions));

        /// <summary>
        /// These are static readonly rather than const because JsonEncodedText is a struct built at
        /// run time. Encode escapes with the default JavaScript encoder once, at type
        /// initialisation. Every literal here is plain ASCII letters, so the escaped form equals
        /// the input; "kind", for example, is cached as its four UTF-8 bytes.
        /// </summary>
        private static readonly JsonEncodedText PropName_kind = JsonEncodedText.Encode("kind");
        private static readonly JsonEncodedText PropName_channel = JsonEncodedText.Encode("channel");
        /// <summary>
        /// Under JsonSerializerDefaults.General, property matching on read is case-sensitive, so
        /// "cameraId" and "CameraId" are different keys and payloads must use these camelCase
        /// spellings.
        /// </summary>
        private static readonly JsonEncodedText PropName_cameraId = JsonEncodedText.Encode("cameraId");
        private static readonly JsonEncodedText PropName_name = JsonEncodedText.Encode("name");
        private static readonly JsonEncodedText PropName_host = JsonEncodedText.Encode("host");
        private static readonly JsonEncodedText PropName_grade = JsonEncodedText.Encode("grade");
        private static readonly JsonEncodedText PropName_online = JsonEncodedText.Encode("online");
        /// <summary>
        /// "latencyMs", "jitterMs" and "maxLatencyMs" are separate from the bare "latency" and
        /// "jitter" keys further down. The unit suffix is part of the key.
        /// </summary>
        private static readonly JsonEncodedText PropName_latencyMs = JsonEncodedText.Encode("latencyMs");
        private static readonly JsonEncodedText PropName_jitterMs = JsonEncodedText.Encode("jitterMs");
        private static readonly JsonEncodedText PropName_maxLatencyMs = JsonEncodedText.Encode("maxLatencyMs");
        private static readonly JsonEncodedText PropName_lossPercent = JsonEncodedText.Encode("lossPercent");
        private static readonly JsonEncodedText PropName_disconnects = JsonEncodedText.Encode("disconnects");
        private static readonly JsonEncodedText PropName_downSeconds = JsonEncodedText.Encode("downSeconds");
        /// <summary>
        /// The literal is the exact key text, including its capital letters, e.g.
        /// "availabilityPercent".
        /// </summary>
        private static readonly JsonEncodedText PropName_availabilityPercent = JsonEncodedText.Encode("availabilityPercent");
        private static readonly JsonEncodedText PropName_samples = JsonEncodedText.Encode("samples");
        private static readonly JsonEncodedText PropName_trend = JsonEncodedText.Encode("trend");
        private static readonly JsonEncodedText PropName_camera = JsonEncodedText.Encode("camera");
        private static readonly JsonEncodedText PropName_range = JsonEncodedText.Encode("range");
        /// <summary>
        /// Short keys such as "from", "to" and "at" are encoded the same way as long ones. Each is
        /// one distinct entry.
        /// </summary>
        private static readonly JsonEncodedText PropName_from = JsonEncodedText.Encode("from");
        private static readonly JsonEncodedText PropName_to = JsonEncodedText.Encode("to");
        private static readonly JsonEncodedText PropName_stepSeconds = JsonEncodedText.Encode("stepSeconds");
        private static readonly JsonEncodedText PropName_latency = JsonEncodedText.Encode("latency");
        private static readonly JsonEncodedText PropName_jitter = JsonEncodedText.Encode("jitter");
        private static readonly JsonEncodedText PropName_loss = JsonEncodedText.Encode("loss");
        private static readonly JsonEncodedText PropName_outages = JsonEncodedText.Encode("outages");
        private static readonly JsonEncodedText PropName_start = JsonEncodedText.Encode("start");
        private static readonly JsonEncodedText PropName_end = JsonEncodedText.Encode("end");
        private static readonly JsonEncodedText PropName_seconds = JsonEncodedText.Encode("seconds");
        private static readonly JsonEncodedText PropName_at = JsonEncodedText.Encode("at");
        /// <summary>
        /// Each key appears once in this list, so a key needed by more than one registered type
        /// still has a single field.
        /// </summary>
        private static readonly JsonEncodedText PropName_countingSince = JsonEncodedText.Encode("countingSince");
        private static readonly JsonEncodedText PropName_cameras = JsonEncodedText.Encode("cameras");
        private static readonly JsonEncodedText PropName_state = JsonEncodedText.Encode("state");
        private static readonly JsonEncodedText PropName_enabled = JsonEncodedText.Encode("enabled");
        private static readonly JsonEncodedText PropName_sharpness = JsonEncodedText.Encode("sharpness");
        private static readonly JsonEncodedText PropName_match = JsonEncodedText.Encode("match");
        private static readonly JsonEncodedText PropName_brightness = JsonEncodedText.Encode("brightness");
        private static readonly JsonEncodedText PropName_night = JsonEncodedText.Encode("night");
        private static readonly JsonEncodedText PropName_checkedAt = JsonEncodedText.Encode("checkedAt");
        private static readonly JsonEncodedText PropName_referenceAt = JsonEncodedText.Encode("referenceAt");
        private static readonly JsonEncodedText PropName_hasPicture = JsonEncodedText.Encode("hasPicture");
        /// <summary>
        /// "id" sits apart from "cameraId" above; the two never match each other.
        /// </summary>
        private static readonly JsonEncodedText PropName_id = JsonEncodedText.Encode("id");
        private static readonly JsonEncodedText PropName_time = JsonEncodedText.Encode("time");
        private static readonly JsonEncodedText PropName_endedAt = JsonEncodedText.Encode("endedAt");
        private static readonly JsonEncodedText PropName_notified = JsonEncodedText.Encode("notified");
        private static readonly JsonEncodedText PropName_intervalSeconds = JsonEncodedText.Encode("intervalSeconds");
        private static readonly JsonEncodedText PropName_events = JsonEncodedText.Encode("events");
        private static readonly JsonEncodedText PropName_mac = JsonEncodedText.Encode("mac");
        private static readonly JsonEncodedText PropName_model = JsonEncodedText.Encode("model");
        /// <summary>
        /// "switch" is a C# keyword, but here it is only string content and the field name carries
        /// a prefix, so neither the identifier nor the JSON key needs escaping.
        /// </summary>
        private static readonly JsonEncodedText PropName_switch = JsonEncodedText.Encode("switch");
        private static readonly JsonEncodedText PropName_port = JsonEncodedText.Encode("port");
        /// <summary>
        /// "port", "portNumber", "fromPort", "toPort", "devicePort" and "devicePortNumber" are six
        /// separate keys, and a case-sensitive match never takes one for another.
        /// </summary>
        private static readonly JsonEncodedText PropName_portNumber = JsonEncodedText.Encode("portNumber");
        private static readonly JsonEncodedText PropName_speedMbps = JsonEncodedText.Encode("speedMbps");
        private static readonly JsonEncodedText PropName_linkUp = JsonEncodedText.Encode("linkUp");
        private static readonly JsonEncodedText PropName_powerWatts = JsonEncodedText.Encode("powerWatts");
        private static readonly JsonEncodedText PropName_fromPort = JsonEncodedText.Encode("fromPort");
        private static readonly JsonEncodedText PropName_toPort = JsonEncodedText.Encode("toPort");
        private static readonly JsonEncodedText PropName_toName = JsonEncodedText.Encode("toName");
        private static readonly JsonEncodedText PropName_index = JsonEncodedText.Encode("index");
        private static readonly JsonEncodedText PropName_number = JsonEncodedText.Encode("number");
        private static readonly JsonEncodedText PropName_up = JsonEncodedText.Encode("up");
        private static readonly JsonEncodedText PropName_devices = JsonEncodedText.Encode("devices");
        private static readonly JsonEncodedText PropName_uplink = JsonEncodedText.Encode("uplink");
        private static readonly JsonEncodedText PropName_neighbor = JsonEncodedText.Encode("neighbor");
        /// <summary>
        /// "scannedAt" and "scanning" share a prefix but are separate keys.
        /// </summary>
        private static readonly JsonEncodedText PropName_scannedAt = JsonEncodedText.Encode("scannedAt");
        private static readonly JsonEncodedText PropName_scanning = JsonEncodedText.Encode("scanning");
        private static readonly JsonEncodedText PropName_switches = JsonEncodedText.Encode("switches");
        private static readonly JsonEncodedText PropName_links = JsonEncodedText.Encode("links");
        private static readonly JsonEncodedText PropName_deviceSwitch = JsonEncodedText.Encode("deviceSwitch");
        private static readonly JsonEncodedText PropName_devicePort = JsonEncodedText.Encode("devicePort");
        private static readonly JsonEncodedText PropName_devicePortNumber = JsonEncodedText.Encode("devicePortNumber");
        private static readonly JsonEncodedText PropName_deviceAddresses = JsonEncodedText.Encode("deviceAddresses");
        private static readonly JsonEncodedText PropName_address = JsonEncodedText.Encode("address");
        private static readonly JsonEncodedText PropName_reachable = JsonEncodedText.Encode("reachable");
        private static readonly JsonEncodedText PropName_error = JsonEncodedText.Encode("error");
        /// <summary>
        /// "portCount", "powerBudgetWatts" and "powerUsedWatts" differ from "ports" and
        /// "powerWatts"; each needs its own encoded entry.
        /// </summary>
        private static readonly JsonEncodedText PropName_portCount = JsonEncodedText.Encode("portCount");
        private static readonly JsonEncodedText PropName_powerBudgetWatts = JsonEncodedText.Encode("powerBudgetWatts");
        private static readonly JsonEncodedText PropName_powerUsedWatts = JsonEncodedText.Encode("powerUsedWatts");
        private static readonly JsonEncodedText PropName_ports = JsonEncodedText.Encode("ports");
        private static readonly JsonEncodedText PropName_community = JsonEncodedText.Encode("community");
        /// <summary>
        /// This is the last of the 80 encoded keys. "hasCommunity" is a different key from
        /// "community" just above it.
        /// </summary>
        private static readonly JsonEncodedText PropName_hasCommunity = JsonEncodedText.Encode("hasCommunity");
    }
}
