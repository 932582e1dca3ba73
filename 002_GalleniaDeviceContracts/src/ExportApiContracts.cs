/*
 * Export payloads: a camera and time range with optional disk and format, USB attach events,
 * export job state with an optional evidence manifest, and destination and USB partition sizes in
 * bytes.
 */
namespace Gallenia.Device.Contracts;

public sealed record ExportRequest(
    Guid CameraId,
    DateTimeOffset From,
    DateTimeOffset To,
    string? DiskId = null,
    string? Format = null
);

public sealed record UsbEvent(
    string Action,
    string? ByIdPath
);

/// <summary>
/// EstimatedBytes and MissingRoles default to null, so a job can be constructed without a size
/// estimate or role list.
/// </summary>
public sealed record ExportJob(
    string JobId,
    string Status,
    string? EvidenceManifestPath,
    string? EvidenceManifestSha256,
    long? EstimatedBytes = null,
    IReadOnlyList<string>? MissingRoles = null
);

public sealed record ExportDestination(
    string Path,
    long TotalBytes,
    long FreeBytes,
    long UsedBytes
);

public sealed record UsbPartition(
    string Id,
    string Tier,
    string Device,
    string Label,
    string? ByIdPath,
    long SizeBytes
);
