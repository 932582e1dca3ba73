using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// The value travels as the member name, "Idle", "Running" or "Done". The property naming policy
/// does not reach enum values, so renaming a member changes the text clients must match.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum CameraScanState { Idle, Running, Done }
