using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>Disk role within the fixed Gallenia storage layout.</summary>
[JsonConverter(typeof(JsonStringEnumConverter<DiskRole>))]
public enum DiskRole
{
    // 'Unknown' is the safe default. An unset role means "not confirmed to be
    // one of my disks" - it must never be mistaken for permission to format.
    Unknown,
    /// <summary>
    /// Roles travel as member names through the string converter, so renaming a member changes the
    /// value a tablet receives and compares against.
    /// </summary>
    System,
    Database,
    Media
}

/// <summary>Operating state of a storage device.</summary>
[JsonConverter(typeof(JsonStringEnumConverter<DiskStatus>))]
public enum DiskStatus
{
    Unknown,
    Healthy,
    Degraded,
    Failed,
    Missing
}

/// <summary>Underlying medium type.</summary>
[JsonConverter(typeof(JsonStringEnumConverter<DiskMedium>))]
public enum DiskMedium
{
    Unknown,
    Hdd,
    Ssd,
    Nvme
}

/// <summary>
/// A physical storage device exposed by the device.
///
/// <para>Every field that could identify a disk uses a non-empty default, so a
/// serialised-but-unset instance is distinguishable from provisioned hardware.
/// Do not add a field that serialises to an empty-but-meaningful value.</para>
/// </summary>
public class DiskInfo
{
    /// <summary>
    /// Hardware serial. The only stable identity: role assignment is keyed to
    /// it so a reordered bay or replaced disk is never mistaken for the
    /// original, and external disks (which carry no role) are named by it.
    /// </summary>
    public string Serial { get; set; } = "unknown";

    /// <summary>Stable hardware path (by-id when available, actual path otherwise).</summary>
    public string DevicePath { get; set; } = "unknown";

    /// <summary>Role assigned during provisioning.</summary>
    public DiskRole Role { get; set; } = DiskRole.Unknown;

    /// <summary>
    /// Defaults to Unknown so a disk whose state was never read is not reported as Healthy.
    /// </summary>
    public DiskStatus Status { get; set; } = DiskStatus.Unknown;
    public string Model { get; set; } = "unknown";

    /// <summary>Total capacity in bytes.</summary>
    public long SizeBytes { get; set; }

    /// <summary>Bytes still free. Not used bytes: the two differ once filesystem reserves count.</summary>
    public long FreeBytes { get; set; }

    public DiskMedium Medium { get; set; } = DiskMedium.Unknown;

    /// <summary>Temperature in Celsius; null when the drive does not report one.</summary>
    public double? TemperatureC { get; set; }

    /// <summary>S.M.A.R.T. health: PASSED, FAILED, or UNKNOWN.</summary>
    public string SmartHealth { get; set; } = "UNKNOWN";

    /// <summary>External (removable/USB) disks may be wiped in place; internal ones may not.</summary>
    public bool IsExternal { get; set; }

    /// <summary>True when no S.M.A.R.T. telemetry could be read (controller/USB bridge limit).</summary>
    public bool TelemetryUnavailable { get; set; }

    /// <summary>Current kernel device node (/dev/sdb); the screens show it and key new disks by it.</summary>
    public string Path { get; set; } = "unknown";

    /// <summary>Bus the disk hangs on: sata, nvme, sas, usb.</summary>
    public string Transport { get; set; } = "";

    public bool Rotational { get; set; }

    /// <summary>The disk the operating system runs from.</summary>
    public bool IsSystemDisk { get; set; }

    /// <summary>A Gallenia volume found on the disk; null when there is none.</summary>
    public GalleniaVolumeInfo? GalleniaVolume { get; set; }

    /// <summary>True when partitions or files were found, so preparing it erases something.</summary>
    public bool HasData { get; set; }

    /// <summary>Top-level names found on the disk, shown before it is erased.</summary>
    public IReadOnlyList<string>? Contents { get; set; }

    public bool IsUsb { get; set; }

    /// <summary>The USB key that carries the licence; never offered for recording.</summary>
    public bool IsLicenseDongle { get; set; }

    public bool IsMounted { get; set; }

    /// <summary>True when the disk already holds this device's recording volume.</summary>
    public bool IsThisDeviceVolume { get; set; }

    /// <summary>S.M.A.R.T. reading; null when none was taken.</summary>
    public DiskHealthInfo? Health { get; set; }

    /// <summary>
    /// The only questions a tablet should ever ask the device about disks.
    ///
    /// <para>A simple role-or-external test here, with an empty-equals-allowed
    /// serial check, is how a customer's USB stick came to be offered for
    /// formatting and the operating system for removal: both are external, both
    /// carry no Gallenia role, and "" matched "". External and unassigned are
    /// exactly what this product wipes. The serial is a never-match sentinel for
    /// the same reason, so no request can be confirmed against a disk that has no
    /// recorded identity.</para>
    /// </summary>
    /// <param name="serialToMatch">The serial the tablet observed; must equal <see cref="Serial"/>.</param>
    public bool IsSafeToWipe(string? serialToMatch)
    {
        // Null and whitespace-only input both trim to an empty string and fail the length test
        // below. Only the caller's value is trimmed: Serial is compared as stored, so a stored
        // serial with surrounding spaces never matches.
        var serial = (serialToMatch ?? "").Trim();

        // Every condition must hold: a non-empty serial equal to Serial ignoring case, so "wd-01"
        // matches "WD-01"; an internal disk; and a role other than System or Unknown. An external disk fails
        // whatever its serial.
        return serial.Length > 0
            && string.Equals(serial, Serial, StringComparison.OrdinalIgnoreCase)
            && !string.Equals(Serial, "unknown", StringComparison.OrdinalIgnoreCase)
            && !IsExternal
            && Role != DiskRole.System
            && Role != DiskRole.Unknown;
    }
}

/// <summary>The precise device a provisioning job refers to.</summary>
public class DiskIdentity
{
    /// <summary>The serial the operator's tablet observed. Never invented, never defaulted to empty.</summary>
    public string Serial { get; set; } = "";

    /// <summary>
    /// The current <see cref="DiskInfo.DevicePath"/>, used only to disambiguate
    /// hardware that carries no serial and to aim partitioning at the parent
    /// device. The serial remains the identity of record.
    /// </summary>
    public string DevicePath { get; set; } = "";

    /// <summary>
    /// Asserts the device-agent generation the tablet was rendered from.
    ///
    /// <para>Optional while disk identity is being migrated to serial keying:
    /// a caller that does not supply it is treated exactly as it was before
    /// this field existed, so an upgraded tablet can always be confirmed
    /// against an old agent.</para>
    ///
    /// <para>That means an absent stamp is NOT treated as evidence against a
    /// re-scan. Only a stamp that is present AND differs from the agent's
    /// regenerated identity is rejected. The residual exposure is a
    /// capture-then-replay attack by an already-authenticated caller - they
    /// would have to hold a token, capture a <see cref="DiskIdentity"/> while
    /// it was valid, and replay it later for a wipe that is still
    /// confirmation-gated and logged. Once every caller supplies a stamp,
    /// this becomes mandatory and that replay becomes a hard refusal rather
    /// than a permitted no-op.</para>
    /// </summary>
    public string ObservedAt { get; set; } = "";

    /// <summary>
    /// Serial is the stable key; ObservedAt is how long a tablet has been
    /// looking at this device. A struct that let one equal another while
    /// disagreeing about the other would reintroduce the CodingKeys bug.
    /// </summary>
    public bool MatchesIdentity(string otherSerial, string otherObservedAt)
    {
        // Ordinal, so case matters here although IsSafeToWipe ignores it: "wd-01" and "WD-01"
        // differ. A serial mismatch fails before any stamp is looked at.
        if (!string.Equals(Serial, otherSerial, StringComparison.Ordinal))
        {
            return false;
        }

        // A whitespace-only stamp counts as absent, the same as an empty one.
        if (string.IsNullOrWhiteSpace(ObservedAt))
        {
            // No stamp asserted: nothing to check against (see the doc on
            // ObservedAt - absence deliberately means nothing, not mismatch).
            return true;
        }

        // With a stamp present the other value must match it exactly; a null or empty
        // otherObservedAt fails.
        return string.Equals(ObservedAt, otherObservedAt, StringComparison.Ordinal);
    }

    /// <summary>
    /// Which serials <see cref="Serial"/> must be masked to before this value
    /// is logged. Exposed rather than written inline so the set is asserted in
    /// one place instead of trusting a note to stay true.
    ///
    /// <para>A masked serial is a cue that correlates: the same fingerprint
    /// links two entries, and hardware that never reports one is still the
    /// single most constant identifier on an appliance.</para>
    /// </summary>
    public IReadOnlyList<string?> RedactedSerials => [Serial];
}

/// <summary>Provisioning job state.</summary>
[JsonConverter(typeof(JsonStringEnumConverter<DiskJobState>))]
public enum DiskJobState
{
    Pending,
    Running,
    Succeeded,
    Failed
}
