/*
 * Records describing recording storage: incidents with lost ranges and moves, per-camera
 * assignment status, paged incident lists, and a ledger holding disks, incidents, string-keyed
 * ranges and moves.
 */
namespace Gallenia.Device.Contracts;

public sealed record StorageIncident(string Id, RecordingDisk Disk, DateTimeOffset Start, DateTimeOffset? End, string Reason,
    StorageRange[] LostRanges, StorageMove[] Moves);

public sealed record CameraStorageStatus(CameraStorageAssignment Assignment, string? CurrentVolumeId, string State);
public sealed record LostStorageRange(Guid CameraId, DateTimeOffset Start, DateTimeOffset End, string VolumeId,
    string DiskName, string Reason);
public sealed record StorageIncidentPage(int Total, int Page, int PageSize, StorageIncident[] Items);
public sealed record StorageLedger(RecordingDisk[] Disks, StorageIncident[] Incidents,
    Dictionary<string, StorageRange[]> Ranges, StorageMove[] Moves);
