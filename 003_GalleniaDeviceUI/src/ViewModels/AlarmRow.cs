using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// A row in the alarm-rule list: what the rule watches, on which cameras/zone, when it is
/// armed, where it goes, and whether it is switched on.
/// </summary>
public sealed partial class AlarmRow : ObservableObject
{
    private readonly AlarmsViewModel _owner;

    public AlarmRow(AlarmsViewModel owner, AlarmRule rule)
    {
        _owner = owner;
        Rule = rule;
        // Seed only — setting the field directly never fires a toggle.
        _enabled = rule.Enabled;
    }

    public AlarmRule Rule { get; }

    /// <summary>Switching it on or off is an immediate upsert of this rule — no form.</summary>
    [ObservableProperty] private bool _enabled;
    [ObservableProperty] private bool _confirmingDelete;

    public string Name => Rule.Name;

    public string SeverityLabel => AlarmTriggers.SeverityName(Rule.Severity);
    public bool IsCritical => Rule.Severity == "critical";
    public bool IsImportant => Rule.Severity == "important";
    public bool IsNormal => Rule.Severity == "normal";
    public bool ArmedOnly => Rule.ArmedOnly;

    public string Triggers => string.Join(Loc.T("، "), Rule.Triggers.Select(t => Loc.T(AlarmTriggers.Name(t))));

    public string Where
    {
        get
        {
            // With no camera trigger the rule is device-wide, so its camera and zone lists are
            // ignored here.
            if (!Rule.Triggers.Any(AlarmTriggers.Camera))
                return Loc.T("دستگاه");
            // An empty camera list means every camera.
            if (Rule.Cameras.Length == 0)
                return Loc.T("همهٔ دوربین\u200Cها") + (Rule.Zones.Length > 0 ? Loc.T("، با ناحیه") : "");
            // At most four names are shown; with six cameras, four names and an ellipsis appear.
            return string.Join(Loc.T("، "), Rule.Cameras.Take(4).Select(_owner.CameraName))
                   + (Rule.Cameras.Length > 4 ? Loc.T("، …") : "")
                   + (Rule.Zones.Length > 0 ? Loc.T("؛ با ناحیه") : "");
        }
    }

    public string When => AlarmEditor.ScheduleText(Rule.Schedule);

    public string To
    {
        get
        {
            var parts = new List<string>();
            if (Rule.Destinations.Melbelia)
                parts.Add(Loc.T(Rule.Destinations.MelbeliaRecipients.Length == 0
                    ? "ویسپا، همهٔ گیرندگان"
                    : "ویسپا، " + PersianDisplay.Digits(Rule.Destinations.MelbeliaRecipients.Length.ToString(System.Globalization.CultureInfo.InvariantCulture)) + " گیرنده"));
            if (Rule.Destinations.Live)
                parts.Add(Loc.T(Rule.Destinations.LiveSound ? "نمای زنده با بوق" : "نمای زنده"));
            if (Rule.Destinations.App)
                parts.Add(Loc.T("اپ گوشی"));
            // With no destination switched on, the row says the alarm is only recorded in history.
            return parts.Count > 0 ? string.Join(Loc.T("، "), parts) : Loc.T("فقط ثبت در تاریخچه");
        }
    }

    /// <summary>Editing this rule is handed to the owner.</summary>
    [RelayCommand]
    private void Edit() => _owner.Edit(this);

    /// <summary>Delete wears a confirm state on the row itself.</summary>
    [RelayCommand]
    private async Task DeleteAsync()
    {
        // The first tap only enters the confirm state; a second tap while confirming deletes.
        if (!ConfirmingDelete) { ConfirmingDelete = true; return; }
        // Cleared before awaiting, so the row leaves the confirm state even if the delete fails.
        ConfirmingDelete = false;
        await _owner.Delete(this);
    }

    [RelayCommand]
    private void KeepAlarm() => ConfirmingDelete = false;

    // Flip ON/OFF → hand the toggled flag to the owner when it differs from the rule's.
    partial void OnEnabledChanged(bool value)
    {
        // Setting the value back to the rule's own flag does not call the owner, so only real
        // flips are sent.
        if (value != Rule.Enabled)
            _owner.Toggle(this, value);
    }
}
