/*
 * Wraps one DiskInfo snapshot as a candidate disk for storage preparation and turns its raw fields
 * into display strings and flags, all computed from Info on each read. The owning
 * WorkspaceViewModel supplies the permission gate and receives this row when PrepareCommand runs.
 * Update swaps in a fresh snapshot and raises change notification for every property.
 * RefreshPermissions re-raises only CanPrepare after the owner's permissions change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>One physical NEW (non-system, not the license dongle) disk.</summary>
public sealed partial class NewDiskViewModel : ObservableObject
{
    private readonly WorkspaceViewModel _owner;

    public NewDiskViewModel(WorkspaceViewModel owner, DiskInfo info)
    {
        _owner = owner;
        Info = info;
    }

    public DiskInfo Info { get; private set; }

    /// <summary>
    /// A static filter for use before a row is built: any disk that is the system disk, the license
    /// dongle, mounted, or this device's own volume is rejected.
    /// </summary>
    public static bool IsEligible(DiskInfo disk) => !disk.IsSystemDisk && !disk.IsLicenseDongle && !disk.IsMounted && !disk.IsThisDeviceVolume;

    /// <summary>
    /// Stays false in the browser build whatever the owner allows.
    /// </summary>
    public bool CanPrepare => !UiPlatform.IsBrowser && _owner.CanPrepareStorage;

    public string Model => Bidi.Ltr(Info.Model ?? Info.Path);
    public string Serial => Bidi.Ltr(Info.Serial ?? "—");
    public string Path => Bidi.Ltr(Info.Path);
    public string Size => PersianDisplay.Size(Info.SizeBytes);
    /// <summary>
    /// USB wins over the reported transport; known transports get fixed casing and any other is
    /// upper-cased, e.g. "scsi" becomes "SCSI".
    /// </summary>
    public string Connection => Info.IsUsb ? "USB" : Info.Transport.ToLowerInvariant() switch { "sata" => "SATA", "nvme" => "NVMe", "sas" => "SAS", _ => Info.Transport.ToUpperInvariant() };
    public string Health => Info.SmartHealth switch { "PASSED" => "سالم", "FAILED" => "نیازمند بررسی", _ => "سلامت نامشخص" };
    public bool HealthFailed => Info.SmartHealth == "FAILED";
    public DiskHealthViewModel HealthView => new(Info.Health);
    public string Temperature => Info.TemperatureC is { } temp ? PersianDisplay.Digits($"{temp} درجه") : "دما نامشخص";
    /// <summary>
    /// A Gallenia volume counts as data even when HasData is false.
    /// </summary>
    public bool HasData => Info.HasData || Info.GalleniaVolume is not null;
    /// <summary>
    /// Any disk with data needs confirmation, and so does any USB disk, even an empty one.
    /// </summary>
    public bool RequiresConfirmation => HasData || Info.IsUsb;
    /// <summary>
    /// Order matters: a volume that cannot be unlocked is checked before the general volume case,
    /// then empty versus holding data.
    /// </summary>
    public string ContentSummary => Info.GalleniaVolume is { Unlockable: false }
        ? "هارد calvania از دستگاه دیگر / رمز این دستگاه را ندارد"
        : Info.GalleniaVolume is not null ? "هارد calvania، متصل به ضبط نیست"
        : !HasData ? "خالی" : "دارای پارتیشن/اطلاعات";
    public string ContentDetails => Bidi.Ltr(string.Join(" ، ", Info.Contents ?? Array.Empty<string>()));
    public bool HasContentDetails => Info.Contents is { Count: > 0 };
    public bool HasSerial => !string.IsNullOrWhiteSpace(Info.Serial);
    /// <summary>The challenge the operator must type to confirm destroying this disk —
    /// the last 4 characters of its serial (or the literal word «حذف» when the drive
    /// didn't report one).</summary>
    public string EraseChallenge => HasSerial ? Info.Serial![^Math.Min(4, Info.Serial.Length)..] : "حذف";
    public string ChallengeHint => HasSerial ? "چهار نویسهٔ پایانی سریال را وارد کنید" : "برای تأیید، واژهٔ «حذف» را وارد کنید";
    /// <summary>
    /// Builds a new command on each read; running it hands this row to the owner.
    /// </summary>
    public RelayCommand PrepareCommand => new RelayCommand(() => _owner.OpenStoragePrepare(this));

    public void Update(DiskInfo disk)
    {
        Info = disk;
        // An empty property name signals that all properties changed, so every computed display
        // value is re-read.
        OnPropertyChanged(string.Empty);
    }

    /// <summary>Refresh permission-gated state.</summary>
    public void RefreshPermissions() => OnPropertyChanged(nameof(CanPrepare));
}
