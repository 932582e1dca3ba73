namespace Gallenia.Device.Contracts;

/// <summary>
/// Current state of the device's temporary code.
/// </summary>
public sealed record TempCodeState(
    bool Active,
    string? Code = null,
    int SecondsLeft = 0,
    DateTimeOffset? ExpiresAt = null,
    bool Remote = false,
    string? RemoteReason = null);
