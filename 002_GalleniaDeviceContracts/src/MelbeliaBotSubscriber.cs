namespace Gallenia.Device.Contracts;

/// <summary>
/// Kept as a separate type from MelbeliaSubscriber. Changing the members of one does not change the
/// other's JSON.
/// </summary>
public sealed record MelbeliaBotSubscriber(
    string Role,
    string? DisplayName,
    string? Phone,
    bool Verified,
    string Channel,
    bool Unlocking,
    int RemainingSeconds,
    string[]? Cameras);
