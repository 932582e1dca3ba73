namespace Gallenia.Device.Contracts;

public sealed record SetupStatusResponse(
    bool SetupComplete,
    bool NeedsSetup,
    bool StorageReady,
    string? StorageStatus,
    string? StorageMessage,
    bool HasAdmin = false,
    IReadOnlyList<string>? Blockers = null);
