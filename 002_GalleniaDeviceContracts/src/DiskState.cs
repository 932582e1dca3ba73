using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// As with CameraScanState, names travel verbatim: "PendingSetup", not "pendingSetup".
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum DiskState { PendingSetup, Online, Missing, Readonly, Failed }
