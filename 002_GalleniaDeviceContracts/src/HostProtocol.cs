using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record LicenseIssue(string Code, string Message, double? DaysLeft);

/// <summary>
/// The last two flags default to false, so JSON that omits them still deserializes to false. The
/// install serial, uptime and server time are the agent's own text, shown as sent.
/// </summary>
public sealed record SystemInfo(string DeviceSerial, string Model, string FirmwareVersion, string Hostname, string TimeZone, bool SetupCompleted, bool UnattendedInstall = false, bool IsContainer = false,
    string? InstallSerial = null, string? Uptime = null, string? Time = null);

public sealed record CompleteSetupRequest(string AdminPassword, string TimeZone, IReadOnlyList<string> RecordingDisks, IReadOnlyList<SetupCamera> Cameras);

/// <summary>
/// RequestedEnabled and AudioEnabled default to true when the JSON omits them.
/// </summary>
public sealed record SetupCamera(string Host, string Username, string Password, int Channel, bool Enabled, bool RequestedEnabled = true, bool AudioEnabled = true);

public sealed record LoginRequest(string Username, string Password);

public sealed record PowerRequest(string Action);

public sealed record FactoryResetRequest(string Password, bool EraseRecordings);
