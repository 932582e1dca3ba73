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
    long? DiskFree,
    string LiveRtsp = "",
    DeviceFeatures Features = default);

/// <summary>
/// What the device offers: a graphics card to report, and device settings (ports) the caller may open. A reply
/// without it offers neither.
/// </summary>
public readonly record struct DeviceFeatures(bool GraphicsCard, bool DeviceSettings);

public sealed record DeviceInfoSnapshot(
    SystemInfo System,
    NetworkSettingsResponse Network,
    PortSettings Ports,
    DeviceResources Resources,
    GpuInfo? Gpu = null);

public sealed class DeviceInfo
{
    public string Model { get; set; } = "";
    public string OsVersion { get; set; } = "";
    public double UptimeHours { get; set; }
}
