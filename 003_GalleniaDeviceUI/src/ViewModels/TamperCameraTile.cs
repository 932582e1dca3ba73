/*
 * Holds what the tamper report shows for one camera. Update copies a TamperCamera snapshot into
 * observable properties: it maps the state string to a label, a brush and a translucent fill,
 * clamps the two figures for the bars, and formats the last check time. The Toggle and Relearn
 * commands build a path from Channel and hand it to the owner's ActAsync, so they rely on Update
 * having set Channel first.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// کاشی یک دوربین در گزارش خرابکاری؛ فرمان‌ها از راه صاحب گزارش به دستگاه فرستاده می‌شوند.
/// </summary>
public sealed partial class TamperCameraTile : ObservableObject
{
    public TamperCameraTile(TamperReportViewModel owner, Guid cameraId)
    {
        Owner = owner;
        CameraId = cameraId;
        // Both brushes start muted so the tile has colours before the first Update.
        StateBrush = QualityReportViewModel.MutedBrush;
        StateFill = QualityReportViewModel.MutedBrush;
    }

    public TamperReportViewModel Owner { get; }
    public Guid CameraId { get; }

    [ObservableProperty] private int _channel;
    [ObservableProperty] private string _name = "";
    [ObservableProperty] private string _stateText = "";
    [ObservableProperty] private IBrush _stateBrush;
    [ObservableProperty] private IBrush _stateFill;
    [ObservableProperty] private bool _alert;
    [ObservableProperty] private bool _enabled = true;

    /// <summary>دو عدد خام تحلیل، هر کدام میان صفر و یک، با طول میلهٔ متناظرشان.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(SharpnessBar))] private double _sharpness;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(MatchBar))] private double _match;
    [ObservableProperty] private bool _hasFigures;
    [ObservableProperty] private bool _night;

    /// <summary>
    /// Update clamps the raw values to 0..1, so a bar is 0 to 90 long; for example, sharpness 0.5
    /// gives 45.
    /// </summary>
    public double SharpnessBar => Sharpness * 90;
    public double MatchBar => Match * 90;

    /// <summary>زمان ثبت آخرین بررسی — روی کاشی با ساعت محلی نمایش داده می‌شود.</summary>
    public DateTimeOffset? CheckedAt { get; private set; }
    [ObservableProperty] private string _checkedText = "";
    [ObservableProperty] private Avalonia.Media.Imaging.Bitmap? _picture;

    public void Update(TamperCamera c)
    {
        Channel = c.Channel;
        Name = LicenseEntryRow.Translated(c.Name);
        Enabled = c.Enabled;
        Night = c.Night;
        CheckedAt = c.CheckedAt;
        // Any state other than the four listed gets its title from TamperEventRow.KindTitle and
        // the bad brush, which includes the alert states.
        var (text, brush) = c.State switch
        {
            "ok" => ("سالم", QualityReportViewModel.GoodBrush),
            "learning" => ("در حال گرفتن تصویر مرجع", QualityReportViewModel.LineBrush),
            "nopicture" => ("تصویری نمی‌رسد", QualityReportViewModel.MutedBrush),
            "off" => ("بررسی نمی‌شود", QualityReportViewModel.MutedBrush),
            _ => (TamperEventRow.KindTitle(c.State), QualityReportViewModel.BadBrush),
        };
        StateText = text;
        StateBrush = brush;
        // The cast requires every brush chosen above to be a solid colour brush; the fill keeps
        // its RGB with alpha 38 of 255, about 15% opacity.
        var solid = (Avalonia.Media.ISolidColorBrush)StateBrush;
        StateFill = new Avalonia.Media.SolidColorBrush(
            Avalonia.Media.Color.FromArgb(38, solid.Color.R, solid.Color.G, solid.Color.B));
        Alert = c.State is "covered" or "partial" or "blurred" or "moved" or "changed";
        // A missing sharpness or match still becomes 0 for the bars, but the figures are shown
        // only when sharpness exists and checking is not off.
        HasFigures = c.Sharpness != null && c.State != "off";
        Sharpness = Math.Clamp(c.Sharpness ?? 0, 0, 1);
        Match = Math.Clamp(c.Match ?? 0, 0, 1);
        // The time is converted to the local clock as HH:mm with the invariant culture, and its
        // digits then pass through PersianDisplay.Digits and Loc.Digits.
        CheckedText = c.CheckedAt is { } at
            ? LicenseEntryRow.Translated(Loc.T("آخرین بررسی ") + Loc.Digits(PersianDisplay.Digits(
                at.ToLocalTime().ToString("HH:mm", CultureInfo.InvariantCulture))))
            : "هنوز بررسی نشده";
    }

    /// <summary>
    /// ToggleText is computed, so it needs this explicit notification whenever Enabled changes.
    /// </summary>
    partial void OnEnabledChanged(bool value) => OnPropertyChanged(nameof(ToggleText));

    public string ToggleText => Enabled ? "بررسی نشود" : "بررسی شود";

    [RelayCommand]
    private Task Toggle() => Owner.ActAsync($"cameras/{Channel}/{(Enabled ? "disable" : "enable")}");

    [RelayCommand]
    private Task Relearn() => Owner.ActAsync($"cameras/{Channel}/relearn");
}
