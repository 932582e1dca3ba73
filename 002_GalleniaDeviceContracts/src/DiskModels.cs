/*
 * Request, identity and progress shapes for preparing hard disks. A PrepareDisksRequest lists
 * DiskIdentity targets, and DiskJobStatus reports one job's stage, percent and disks.
 */
namespace Gallenia.Device.Contracts;

/// <summary>Hard-disk preparation request. The operator confirms a device identity.</summary>
public sealed class PrepareDisksRequest
{
    public required IReadOnlyList<DiskIdentity> Targets { get; init; }
    public string Profile { get; init; } = "backupSurveillance";
    public string Filesystem { get; init; } = "ext4";
    public string VolumeLabel { get; init; } = "GALLENIA";
}

public sealed class DiskIdentity
{
    /// <summary>
    /// Only DevicePath is required. The other identifiers are optional, and TypedConfirmation
    /// defaults to an empty string.
    /// </summary>
    public required string DevicePath { get; init; }
    public string? ByIdPath { get; init; }
    public string? PartUuid { get; init; }
    public string? Wwid { get; init; }
    public string? Serial { get; init; }
    public string TypedConfirmation { get; init; } = string.Empty;
}

public sealed class DiskJobStatus
{
    public Guid JobId { get; init; }
    public string Operation { get; init; } = "Prepare";
    public bool Active { get; init; }
    public string Stage { get; init; } = "Queued";
    public int Percent { get; init; }
    public string Message { get; init; } = string.Empty;
    public IReadOnlyList<DiskInfo> Disks { get; init; } = [];
}
