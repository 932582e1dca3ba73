/*
 * Immutable positional records for local disks, disk preparation jobs and network-mounted storage.
 * They hold data only, with no behaviour beyond record value equality.
 */
namespace Gallenia.Device.Contracts;

public sealed record DiskInfo(
    string Id,
    string Model,
    string? SerialNumber,
    string? Wwn,
    long SizeBytes,
    string Kind,
    bool AgentSystemDisk,
    bool Recommended,
    string Reason
);

public sealed record PrepareDisksRequest(IReadOnlyList<string> DiskIds);

/// <summary>
/// DiskIdentity repeats DiskInfo's serial, Wwn, size and system-disk flag, but it is keyed by Path
/// rather than Id. SerialNumber and Wwn are nullable, so identity cannot rely on either being
/// present.
/// </summary>
public sealed record DiskIdentity(
    string Path,
    string? SerialNumber,
    string? Wwn,
    long SizeBytes,
    bool AgentSystemDisk);

public sealed record DiskJobStatus(
    string JobId,
    string Status,
    string Step,
    int ProgressPercent,
    string? Message
);

public sealed record NetworkDiskRequest(
    string Protocol,
    string Host,
    string? Export,
    bool ReadOnly);

public sealed record NetworkDiskTestResult(
    bool Reachable,
    bool Mounted,
    string Message);

public sealed record NetworkDiskInfo(
    string Protocol,
    string Source,
    string Mountpoint,
    bool ReadOnly,
    string State,
    long TotalBytes,
    long UsedBytes,
    long FreeBytes,
    string Message,
    bool Configured);
