using System.Text.Json.Serialization;
namespace Gallenia.Device.Contracts;
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(BandwidthSnapshot))][JsonSerializable(typeof(DiskMonitorSnapshot))]
public sealed partial class BandwidthJson : JsonSerializerContext;
