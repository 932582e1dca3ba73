namespace Gallenia.Device.Contracts;

public sealed record StorageVolumeStatus(
    string Id,
    string Label,
    string Filesystem,
    StorageRedundancy Redundancy,
    RecordingStrategy RecordingStrategy,
    RecoveryPolicy RecoveryPolicy,
    long TotalBytes,
    long UsedBytes,
    bool IsActive,
    string[] Disks,
    DiskAllocationState State,
    string Error,
    string Health,
    string DevicePath = "");
