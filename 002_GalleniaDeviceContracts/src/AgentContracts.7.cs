/*
 * Records describing physical disks, a request to prepare a chosen set of disks, and the progress
 * counters of a disk job; they are plain data with no behavior.
 */
namespace Gallenia.Device.Contracts;

public sealed record DiskInfo(
    string Eui64,
    string Device,
    string DevicePath,
    string Serial,
    string Model,
    string DriverType,
    long Capacity,
    bool Prepared,
    string Status,
    string Health,
    string? Temperature,
    DateTimeOffset LastMountTime);

public sealed record PrepareDisksRequest(DiskIdentity[] Disks, bool Reinitialize = false);

public sealed record DiskJobStatus(
    string Id,
    string State,
    bool Active,
    int Total,
    int Completed,
    int Successful,
    int Failed,
    string? Step,
    string? Message,
    DateTimeOffset StartedAt,
    DateTimeOffset UpdatedAt);
