using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Source-generated JSON metadata for the temporary code contracts.
/// </summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase, PropertyNameCaseInsensitive = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(TempCodeState))]
[JsonSerializable(typeof(TempCodeCloudRequest))]
[JsonSerializable(typeof(TempCodeCheckRequest))]
[JsonSerializable(typeof(TempCodeCheckResponse))]
public sealed partial class TempCodeJson : JsonSerializerContext
{
}
