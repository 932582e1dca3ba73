namespace Gallenia.Device.Contracts;

/// <summary>
/// A missing key still reaches these non-nullable parameters as null, false or 0. The serializer
/// does not enforce nullable annotations by default.
/// </summary>
public record DiskInfo(
    string Path,
    string Type, // DAS, SAN
    long TotalBytes,
    long FreeBytes,
    string Model,
    string SerialNumber,
    string Address, // UUID (WWN) or IP address, or connection path
    bool IsAvailable, // True if not mounted and ready for ffmpeg prepare
    string CurrentLabel, // Label from vendor (ffmpeg format=)
    string[] Paths, // All physical/multipath paths to the same disk
    string[] SharedByOtherDevices,
    bool EncryptionEnabled,
    bool OperationInProgress,
    string OperationType,
    int OperationPercentage,
    string OperationStatus);

/// <summary>
/// Omitting startJob yields true; only an explicit false turns it off.
/// </summary>
public record PrepareDisksRequest(
    IReadOnlyList<DiskIdentity> Disks,
    bool StartJob = true);

public record DiskIdentity(string Id, string Path, string Type);

public record DiskJobStatus(
    bool Active,
    string Message,
    int PercentComplete,
    DateTimeOffset UpdatedAt);
