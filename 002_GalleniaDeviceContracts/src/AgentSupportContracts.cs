/*
 * Records for UI render diagnostics, device resource usage, usage samples and a hardware snapshot.
 * The render report nests GpuInfo and DeviceResources.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// The init-only extras default to zero or null unless set.
/// </summary>
public sealed record UiRenderReport(int PollCount, int RenderedKeyframeCount, int NativeFrameTickCount, int CameraCount, double FPS, double MaxPollGapMilliseconds)
{
    public int FrameDeliveryCount { get; init; }
    public int DroppedFrameDelivery { get; init; }
    public GpuInfo Gpu { get; init; }
    public DeviceResources Resources { get; init; }
}

/// <summary>
/// The percent fields sit next to the text descriptions of each resource.
/// </summary>
public sealed record DeviceResources(string Cpu, string Memory, string Disk, string Gpu,
    int CpuPercent, int MemoryPercent, int DiskPercent);

public sealed record SystemUsageSample(string At, int CpuPercent, int MemoryPercent, int DiskPercent);

public sealed record DeviceInfoSnapshot(
    string Cpu, string Gpu, int GpuMemoryMiB,
    string Memory, int MemoryMiB, int DiskTotalGiB, string StorageDriver);
