namespace Gallenia.Device.Contracts;

public sealed record StorageVolumeJobStatus(
    string JobId,
    DiskJobState State,
    int Progress,
    string Phase,
    string[] Details,
    StorageVolumeStatus? Volume,
    string? Error);
