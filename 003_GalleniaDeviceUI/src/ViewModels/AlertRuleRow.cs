/*
 * Edits one notification rule. The constructor unpacks an AlertRule into observable state (text
 * fields in Persian digits, a clip choice, camera chips and schedule rows), and Build packs that
 * state back into a new AlertRule. Each camera chip reports selection changes back to the row, so
 * the tri-state check, the summary and CameraActive refresh. Licence properties read the owning
 * workspace on every evaluation, and NotifyLicense makes bindings read them again. Build throws
 * when a limited schedule has no enabled window.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
namespace Gallenia.Device.UI.ViewModels;
/// <summary>
/// Seconds is what Build writes into ClipSeconds; Label is only shown.
/// </summary>
public sealed record AlertClipChoice(int Seconds, string Label);
// One row of the notification-rule list.  Every property is observable, so the
// check and the translated licence notice line up on their own.
public sealed partial class AlertRuleRow : ObservableObject
{
    /// <summary>
    /// Read live by Licensed and LockLabel, so licence changes on the owner show up after
    /// NotifyLicense.
    /// </summary>
    private readonly WorkspaceViewModel _owner;
    [ObservableProperty] private bool _enabled;
    [ObservableProperty] private bool _expanded;
    public ObservableCollection<AlertCameraChip> Cameras { get; } = [];
    public ObservableCollection<AlertScheduleRow> Schedule { get; } = [];
    [ObservableProperty] private bool _always = true;
    /// <summary>
    /// Numeric fields are kept as display text and only turned into numbers, with per-field bounds,
    /// inside Build.
    /// </summary>
    [ObservableProperty] private string _cooldown = PersianDisplay.Digits("5");
    [ObservableProperty] private string _cap = PersianDisplay.Digits("100");
    [ObservableProperty] private string _offlineMinutes = PersianDisplay.Digits("2");
    [ObservableProperty] private string _groups = "";
    [ObservableProperty] private string _plates = "";
    [ObservableProperty] private bool _photo;
    [ObservableProperty] private AlertClipChoice _clip;

    public IReadOnlyList<AlertClipChoice> Clips { get; } =
    [
        new(0, "بدون کلیپ"), new(10, "۱۰ ثانیه"), new(20, "۲۰ ثانیه"), new(30, "۳۰ ثانیه")
    ];

    public AlertRuleRow(WorkspaceViewModel owner, AlertRule rule, IEnumerable<CameraInfo> cameras)
    {
        _owner = owner;
        Category = rule.Category;
        Enabled = rule.Enabled;
        Always = rule.Schedule.Length == 0;
        Photo = rule.Photo;
        Cooldown = PersianDisplay.Digits(rule.CooldownSeconds.ToString());
        Cap = PersianDisplay.Digits(rule.DailyCap.ToString());
        OfflineMinutes = PersianDisplay.Digits(rule.OfflineMinutes.ToString());
        Groups = string.Join("، ", rule.Groups);
        Plates = string.Join("، ", rule.Plates);
        // rule.ClipSeconds must match one of Clips (0, 10, 20 or 30); any other value makes First
        // throw.
        Clip = Clips.First(c => c.Seconds == rule.ClipSeconds);
        foreach (var camera in cameras)
        {
            // An empty rule.Cameras means all channels, so an enabled camera rule with no list
            // selects every chip; non-camera categories and disabled rules start with none
            // selected.
            var chip = new AlertCameraChip(camera.Channel, camera.Name,
                CameraApplies && rule.Enabled && (rule.Cameras.Length == 0 || rule.Cameras.Contains(camera.Channel)));
            // Without this handler, the aggregate properties would go stale when a single chip is
            // clicked.
            chip.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(AlertCameraChip.Selected)) NotifyCameras(); };
            Cameras.Add(chip);
        }
        foreach (var window in AlertScheduleRow.Rows(rule.Schedule)) Schedule.Add(window);
    }

    public string Category { get; }
    public string Name => AlertCategories.Name(Category);
    public bool CameraApplies => AlertCategories.Camera(Category);
    public bool IsMotion => Category == "motion";
    public bool IsOffline => Category == "offline";
    public bool IsKnown => Category == "known";
    public bool IsPlate => Category == "plate";
    public bool HasMedia => IsMotion || AlertCategories.Analytics(Category) || Category == "tamper";

    // Reads fresh every time the binding is evaluated.  Melbelia lends nothing before the server
    // names the modules, so an unvalidated licence must not look usable.
    public bool Licensed => _owner.MelbeliaLicensed && (AlertCategories.Feature(Category) is not { } f || _owner.License is { } license && ModuleFeatures.Has(license, f));
    public string LockLabel => !_owner.MelbeliaLicensed ? "نیاز به ماژول ویسپا" :
        AlertCategories.Feature(Category) is not { } f ? "نیاز به ماژول ویسپا" : LicenseEntryRow.Translated(Loc.T("نیاز به ماژول ") + Loc.T(ModuleFeatures.Name(f)));
    /// <summary>
    /// Licensed and LockLabel have no backing field, so the owner must call this whenever licence
    /// state changes.
    /// </summary>
    public void NotifyLicense() { OnPropertyChanged(nameof(Licensed)); OnPropertyChanged(nameof(LockLabel)); }
    private void NotifyCameras() { OnPropertyChanged(nameof(AllCamerasSelected)); OnPropertyChanged(nameof(CameraSummary)); OnPropertyChanged(nameof(CameraActive)); }
    public bool? AllCamerasSelected
    {
        // Returns true when all chips are selected, false when none are or there are no cameras,
        // and null for a mix.
        get => Cameras.Count == 0 ? false : Cameras.All(c => c.Selected) ? true : Cameras.All(c => !c.Selected) ? false : null;
        // Setting null, the mixed state, clears every chip, the same as false.
        set { foreach (var c in Cameras) c.Selected = value == true; }
    }
    public bool CameraActive => Cameras.Any(c => c.Selected);

    public string CameraSummary
    {
        get
        {
            var total = Cameras.Count(c => c.Selected);
            return total == 0 ? "برای هیچ دوربینی فعال نیست"
                 : total == Cameras.Count ? "فعال برای همهٔ دوربین‌ها"
                 : "فعال برای " + PersianDisplay.Digits(total.ToString(CultureInfo.InvariantCulture)) + " دوربین";
        }
    }

    [RelayCommand]
    private void ToggleDetails() => Expanded = !Expanded;

    public AlertRule Build()
    {
        // With Always set, the schedule is empty; otherwise only enabled windows are kept.
        var windows = Always ? [] : Schedule.Where(s => s.Enabled).Select(s => s.Build()).ToArray();
        if (!Always && windows.Length == 0) throw new InvalidOperationException("برای ساعت‌های مشخص، دست‌کم یک روز را انتخاب کنید.");
        var cameras = Cameras.Where(c => c.Selected).Select(c => c.Channel).ToArray();
        // For camera categories, the Enabled toggle is ignored: the rule is on only if at least
        // one chip is selected.
        var enabled = CameraApplies ? cameras.Length > 0 : Enabled;
        return new AlertRule(Category, enabled)
        {
            Cameras = !CameraApplies || cameras.Length == Cameras.Count ? [] : cameras,
            Schedule = windows,
            CooldownSeconds = AlertScheduleRow.Number(Cooldown, 0, 86400),
            DailyCap = AlertScheduleRow.Number(Cap, 1, 1000),
            OfflineMinutes = AlertScheduleRow.Number(OfflineMinutes, 1, 1440),
            Photo = Photo,
            ClipSeconds = Clip?.Seconds ?? 0,
            Groups = Split(Groups),
            Plates = Split(Plates)
        };
    }

    /// <summary>
    /// Accepts comma, Arabic comma or newline as separators, trims entries and drops blanks, so
    /// text joined with "، " in the constructor splits back cleanly.
    /// </summary>
    private static string[] Split(string value) =>
        value.Split([',', '،', '\n'], StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
}
