/*
 * Storage records: a camera's disk group and disk assignment, recording disks, paged incidents,
 * per-camera coverage state and lost ranges, ledger state, and a camera ordering request.
 */
namespace Gallenia.Device.Contracts;

public record CameraStorageAssignment(
    Guid StorageDiskGroupId,
    Guid StorageDiskId);

public record RecordingDisk(
    string Id,
    string Label,
    string Model,
    string Interface,
    long TotalBytes,
    long FreeBytes,
    string Filesystem,
    bool Mounted,
    bool Ready,
    bool Recording,
    string Role,
    string Group,
    bool Available,
    string Strategy,
    string PowerState);

/// <summary>
/// RepeatCount is unsigned, so it can never hold a negative count.
/// </summary>
public record StorageIncident(
    string Severity,
    string Category,
    Guid? CameraKey,
    string Message,
    string State,
    string StartedAt,
    string UpdatedAt,
    string ResolvedAt,
    uint RepeatCount);

public record StorageIncidentPage(
    StorageIncident[] Incidents,
    long TotalBeforeLimit,
    int Limit,
    bool Truncated);

public record CameraStorageStatus(
    string State,
    long LostCoverageSeconds,
    long LostCoverageEvents);

/// <summary>
/// Actual may be null, while Requested is always present.
/// </summary>
public record LostStorageRange(
    Guid CameraKey,
    string Requested,
    string? Actual,
    long GapMilliseconds);

public record StorageLedger(
    bool CacheLoaded,
    bool MutationBackedUp,
    long MutationLogicalSequence);

/// <summary>
/// Cameras are keyed here by Guid, unlike the int Id that CameraInfo carries.
/// </summary>
public record CameraOrderRequest(Guid[] CameraKeys);
