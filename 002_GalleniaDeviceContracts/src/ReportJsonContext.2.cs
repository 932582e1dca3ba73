using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

[JsonSerializable(typeof(TamperReport))]
[JsonSerializable(typeof(TopologyReport))]
[JsonSerializable(typeof(TopologySwitchSetting))]
[JsonSerializable(typeof(TopologySwitchSetting[]))]
[JsonSerializable(typeof(CameraKindRequest))]
[JsonSerializable(typeof(QualityReport))]
[JsonSerializable(typeof(QualityDetail))]
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
public sealed partial class ReportJson : JsonSerializerContext;
