/*
 * Storage contracts: overall capacity, recording disks, paged incidents, per-camera disk
 * assignment and usage, a ledger of lost segment ranges, and camera order and grouping requests.
 */
namespace Gallenia.Device.Contracts;

/// <summary>Storage state and explicitly assigned persistent camera order.</summary>
public sealed record StorageSummary(bool Configured, long BytesCapacity, long BytesUsed, long BytesFree, DateTimeOffset? OldestSegment, DateTimeOffset? NewestSegment);
public sealed record RecordingDisk(Guid Id, string DevicePath, string Alias, string FileSystem, long BytesTotal, long BytesAvailable, bool Ready, bool Presented, string Message);
public sealed record StorageIncident(long Id, string Kind, string Reason, string Severity, DateTimeOffset OccurredAt, string? Cameras, int Cleared, int NeedsAttention, string Message);
/// <summary>
/// Total and HasMore describe the whole incident set beyond the Items on this page; LastIncident
/// may be null.
/// </summary>
public sealed record StorageIncidentPage(StorageIncident[] Items, long Total, bool HasMore, DateTimeOffset? LastIncident);
/// <summary>
/// DiskId is nullable next to the Automatic flag, so an assignment can name no fixed disk.
/// </summary>
public sealed record CameraStorageAssignment(Guid? DiskId, bool Automatic);
public sealed record CameraStorageStatus(Guid CameraId, Guid? DiskId, bool Automatic, string State, long BytesUsed, DateTimeOffset? OldestSegment, DateTimeOffset? NewestSegment);
public sealed record LostStorageRange(long From, long To);
public sealed record StorageLedger(bool DeletedSegmentsRecorded, long RangeCount, LostStorageRange[] RecentRanges);
/// <summary>
/// Ids is nullable, so an absent list arrives as null rather than as an empty array.
/// </summary>
public sealed record CameraOrderRequest(Guid[]? Ids);
/// <summary>
/// Record equality compares CameraIds by array reference, so two groups with the same contents are
/// unequal unless they share one array.
/// </summary>
public sealed record CameraGroup(Guid Id, string Name, Guid[] CameraIds);
/// <summary>
/// Id and CameraIds are nullable here, unlike CameraGroup, so a request may leave both out.
/// </summary>
public sealed record CameraGroupRequest(Guid? Id, string Name, Guid[]? CameraIds);
/// <summary>
/// StandbyId and Streams default to null, so an assignment may carry only the camera, group and
/// role.
/// </summary>
public sealed record CameraGroupAssignment(Guid CameraId, Guid? GroupId, string Role, Guid? StandbyId = null, CameraStreamInfo[]? Streams = null);
