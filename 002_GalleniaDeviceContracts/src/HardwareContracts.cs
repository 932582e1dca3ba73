namespace Gallenia.Device.Contracts;

/// <summary>
/// VramMb is nullable here but a plain int in DeviceResources and GraphicsReport, so a null per-GPU
/// value has no counterpart in those totals.
/// </summary>
public record GpuInfo(
    string DisplayName,
    int? VramMb,
    string Capability);

/// <summary>
/// BenchueMs is written as "benchueMs" and may be null.
/// </summary>
public record UiRenderReport(
    string Backend,
    string? GlRenderer,
    string? GlVersion,
    double? BenchueMs);

public record DeviceResources(
    int CpuCores,
    int TotalRamGb,
    long TotalStorageBytes,
    long FreeStorageBytes,
    int VramMb,
    IReadOnlyList<GpuInfo> GpuList);

/// <summary>
/// The usage figures are double percentages and megabits per second, per their names, and Timestamp
/// keeps its offset in JSON.
/// </summary>
public record SystemUsageSample(
    DateTimeOffset Timestamp,
    double CpuUsagePercent,
    double RamUsagePercent,
    double NetworkDownMbps,
    double NetworkUpMbps,
    double DiskUsagePercent);

// Hardened .NET layer snapshot, all zeros/empty until a WindowsDeviceService
// heartbeat completes: heartbeat health, scheduler/timer drift, mark-sweep GC
// (whether GC stats fail to populate under Trimming=full), P/Invoke count, and
// the runner's RSS trend consumption ({ByTag:{tag:bytes}} sources only).
public record DeviceInfoSnapshot(
    string SampledAt,
    int Sweeps,
    int Errors,
    string? LastError,
    int Scheduled,
    int Timers,
    int DriftMs,
    int DriftMax,
    long Collections,
    long Bytes,
    int Gen0,
    int Gen1,
    // GC gen2 collection count; jumps by 2 with each blocking compaction.
    int Gen2,
    string? LastLatencyAt,
    int LatencyMs,
    int LatencyFailures,
    string? ProcessPath,
    string? ProcessAt,
    // max/last of the publisher's own lohs counter (Large Object Heap size).
    long LohMax,
    long LohLast,
    // LOH size/object count plus the prior-boot rss.json trail.
    long MemorySize,
    long MemoryObjects,
    // Per-bus P/Invoke vs LibraryImport source counts (the marshal offload shift:
    // DllImportSearchPath → SetDefaultDllImportSearchPaths; hiberfil TPM PCR reads
    // move first).
    long Dllimport,
    long Libraryimport,
    string RssBy,
    string RssOlderBoots);
