using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Gallenia.Device.Contracts;

[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(StreamTarget))]
[JsonSerializable(typeof(StreamTarget[]))]
[JsonSerializable(typeof(StreamStatus[]))]
[JsonSerializable(typeof(StreamOverview))]
[JsonSerializable(typeof(StreamTestRequest))]
[JsonSerializable(typeof(StreamTestStarted))]
[JsonSerializable(typeof(StreamTestResult))]
[JsonSerializable(typeof(StreamHistoryEntry[]))]
public sealed partial class StreamJson : JsonSerializerContext;
