namespace Gallenia.Device.Contracts;

/// <summary>
/// Memory and disk fields are nullable, so each may be missing independently.
/// </summary>
public sealed record DeviceResources(
    long UptimeSeconds,
    int CpuCores,
    long? MemoryTotal,
    long? MemoryAvailable,
    long? DiskTotal,
    long? DiskFree)
{
    /// <summary>The live RTSP address pattern the device serves, empty when it serves none.</summary>
    public string LiveRtsp { get; init; } = "";
    public DeviceFeatures Features { get; init; } = new();
}

/// <summary>What the device offers: a graphics card to report, and device settings (ports) the caller may open.</summary>
public sealed record DeviceFeatures(bool GraphicsCard = false, bool DeviceSettings = false);

public sealed record DeviceInfoSnapshot(
    SystemInfo System,
    NetworkSettingsResponse Network,
    PortSettings Ports,
    DeviceResources Resources,
    GpuInfo? Gpu = null);
