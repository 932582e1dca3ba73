namespace Gallenia.Device.Contracts;

public sealed record StorageVolumeRequest(
    string Label,
    StorageRedundancy Redundancy,
    RecordingStrategy RecordingStrategy,
    RecoveryPolicy RecoveryPolicy,
    bool InitializeArray,
    string[] PreparedDiskIds);
