namespace Gallenia.Device.Contracts;

/// <summary>Which optional application modules are enabled, resolved from a customer key.</summary>
public sealed class LicenseSummary
{
    /// <summary>
    /// 600 seconds caps a segment at ten minutes.
    /// </summary>
    public long MaxSecondsPerSegment { get; init; } = 600;
    /// <summary>
    /// When a payload omits them, case locking, face match and plate reading default off, and the
    /// other modules default on.
    /// </summary>
    public bool CaseLocking { get; init; }
    public bool FaceMatch { get; init; }
    public bool LicensePlates { get; init; }
    public bool BackupMaintenanceExportMedia { get; init; } = true;
    public bool HumanPresence { get; init; } = true;
    public bool HandDetection { get; init; } = true;
    public bool FireSmoke { get; init; } = true;
    public bool LineCrossing { get; init; } = true;
    public bool RegionCounting { get; init; } = true;
}

/// <summary>Device display identity, software version and normalized UI language.</summary>
public sealed class SystemInfo
{
    public string DevicePublicId { get; init; } = string.Empty;
    public string? DeviceDisplayName { get; init; }
    public string? MelbeliaVerificationCode { get; init; }
    public string SoftwareVersion { get; init; } = string.Empty;
    public string Language { get; init; } = "tr";
}

/// <summary>Public operational clock fields shared across OS targets.</summary>
public class SystemTimeStatus
{
    public bool TimeSynchronized { get; init; }
    public bool TimePerformanceAvailable { get; init; }
    public bool RtcAvailable { get; init; }
    public bool TimeDriftDetected { get; init; }
}

/// <summary>Whole-system update health surfaced through health observability.</summary>
public sealed class SystemUpdateStatus : SystemTimeStatus
{
    /// <summary>
    /// Inherits the four clock flags. Written through the SystemTimeStatus type, it carries only
    /// those base fields.
    /// </summary>
    public bool DeviceWarmingUp { get; init; }
    public bool UpdateAvailable { get; init; }
    public bool RebootRequired { get; init; }
    public string? UpdateVersion { get; init; }
}

public sealed class SystemTimeRequest
{
    /// <summary>
    /// Both members are optional and either may be sent alone.
    /// </summary>
    public long? Seconds { get; init; }
    public string? Time { get; init; }
}
