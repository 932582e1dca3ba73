/*
 * Immutable record of one usage reading: CPU total and idle counts, optional memory, disk and GPU
 * figures, and network byte counts that default to zero.
 */
namespace Gallenia.Device.Contracts;

public sealed record SystemUsageSample(
    ulong CpuTotal,
    ulong CpuIdle,
    long? RamUsed,
    long? RamTotal,
    long? DiskUsed,
    long? DiskTotal,
    bool RootDisk,
    long NetRxBytes = 0,
    long NetTxBytes = 0,
    long? GpuRenderNs = null,
    long? GpuVideoNs = null,
    long GpuAtMs = 0);
