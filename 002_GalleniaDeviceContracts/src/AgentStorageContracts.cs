/*
 * Records for camera storage assignments, recording disks, paged storage incidents and
 * lost-storage ranges, as plain data.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// PartitionIds is null by default; Reserved and Detached start false.
/// </summary>
public sealed record CameraStorageAssignment(
    int RetentionDays,
    string EventRetention,
    string ContinuousRetention,
    bool Reserved = false,
    Guid[] PartitionIds = null,
    bool Detached = false);

public sealed record RecordingDisk(
    Guid Id,
    bool Online,
    bool DiskBacked,
    int CameraCount,
    long QuotaBytes,
    long UsedBytes,
    string RecordsPath,
    bool Protected,
    bool WriteFailed);

public sealed record StorageIncident(
    string Id,
    DateTimeOffset AtUtc,
    string TargetId,
    string StreamId,
    string DiskId,
    string Reason);

/// <summary>
/// Paging values: Offset and Limit select the window and Total counts all incidents; Items stays
/// null unless set.
/// </summary>
public sealed record StorageIncidentPage(int Offset, int Limit, int Total)
{
    public StorageIncident[] Items { get; init; }
}

public sealed record CameraStorageStatus(
    int Pending,
    long Bytes,
    string Result,
    string Detail)
{
    /// <summary>
    /// Defaults to an empty array, so Ranges is not null unless set to null.
    /// </summary>
    public LostStorageRange[] Ranges { get; init; } = [];
}

/// <summary>
/// The range runs FromDate to ToDate, with its own pending count and byte total.
/// </summary>
public sealed record LostStorageRange(DateOnly FromDate, DateOnly ToDate, int Pending, long Bytes);
