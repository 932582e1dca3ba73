using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(TopologyReport))]
[JsonSerializable(typeof(TopologySwitchSetting))]
[JsonSerializable(typeof(TopologySwitchSetting[]))]
[JsonSerializable(typeof(CameraKindRequest))]
[JsonSerializable(typeof(TamperReport))]
[JsonSerializable(typeof(QualityReport))]
[JsonSerializable(typeof(QualityDetail))]
public sealed partial class ReportJson : JsonSerializerContext;
