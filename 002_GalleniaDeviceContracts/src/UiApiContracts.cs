/*
 * Records reporting graphics capability, UI render mode, device resource readings, device identity
 * details, and a saved live-view layout with its camera order.
 */
namespace Gallenia.Device.Contracts;

public sealed record GpuInfo(
    string Tier,
    string VaDriver,
    string VerificationStatus);

public sealed record UiRenderReport(
    string Mode,
    string PlatformName);

/// <summary>
/// Six of these readings are strings and only CpuUsagePercent is numeric. FreshUsage optionally
/// nests a SystemUsageSample holding the CPU figures plus numeric byte counts.
/// </summary>
public sealed record DeviceResources(
    string SystemRam,
    string VirtualMemory,
    string TotalSpace,
    string AvailableSpace,
    int CpuUsagePercent,
    string CpuTemperature,
    string CpuSpeed,
    SystemUsageSample? FreshUsage = null);

public sealed record SystemUsageSample(
    int CpuUsagePercent,
    string CpuTemperature,
    string CpuSpeed,
    long AvailableSpaceBytes,
    long TotalSpaceBytes,
    long ReservedFreeBytes,
    long OptScreenReservedBytes);

public sealed record DeviceInfoSnapshot(
    string DeviceVersion,
    string DeviceId,
    string DopasSubscriptionKey,
    string DeviceSecurityCertificateKey,
    string PartsVersion);

/// <summary>
/// CameraOrder is an array of camera ids, and UpdatedBy defaults to null when omitted.
/// </summary>
public sealed record SavedLiveView(
    int Layout,
    Guid[] CameraOrder,
    DateTimeOffset UpdatedAt,
    string? UpdatedBy = null);
