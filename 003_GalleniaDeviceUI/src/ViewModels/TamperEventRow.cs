/*
 * Holds the bindable display state of one tamper event in a report list. Update copies a
 * TamperEvent into titles, dates, state colours, percentage texts and bar lengths, and raises
 * change notices for each property. The two commands hand the close or accept action back to the
 * owning report through a path built from Id.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One row of the tamper-security report.
/// </summary>
public sealed partial class TamperEventRow : ObservableObject
{
    public TamperEventRow(TamperReportViewModel owner, string id)
    {
        // Owner and Id are fixed at construction; Update can run again on the same row without
        // changing them.
        Owner = owner;
        Id = id;
    }

    public TamperReportViewModel Owner { get; }

    public string Id { get; }

    [ObservableProperty] private string _title = "";
    [ObservableProperty] private string _why = "";
    [ObservableProperty] private string _camera = "";
    [ObservableProperty] private string _when = "";
    [ObservableProperty] private string _stateText = "";
    /// <summary>
    /// Both start with the muted brush until Update picks a state colour.
    /// </summary>
    [ObservableProperty] private IBrush _stateBrush = QualityReportViewModel.MutedBrush;
    [ObservableProperty] private IBrush _stateFill = QualityReportViewModel.MutedBrush;
    [ObservableProperty] private bool _isOpen;
    [ObservableProperty] private bool _notified;
    [ObservableProperty] private string _endedText = "";
    [ObservableProperty] private bool _hasEnded;

    /// <summary>Bars share one width.</summary>
    public const double BarWidth = 150;

    /// <summary>
    /// Changing Sharpness also raises a change notice for SharpnessBar, so a bound bar redraws;
    /// Match and Brightness work the same way.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(SharpnessBar))]
    private double _sharpness;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(MatchBar))]
    private double _match;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(BrightnessBar))]
    private double _brightness;

    [ObservableProperty] private string _sharpnessText = "";
    [ObservableProperty] private string _matchText = "";
    [ObservableProperty] private string _brightnessText = "";
    [ObservableProperty] private string _referenceText = "";

    public double SharpnessBar => Sharpness * BarWidth;
    public double MatchBar => Match * BarWidth;
    /// <summary>
    /// Only brightness is capped at 1, so its bar never passes BarWidth: a brightness of 1.4 draws
    /// 150, and 0.5 draws 75. Sharpness and Match are scaled without a cap.
    /// </summary>
    public double BrightnessBar => Math.Min(1, Brightness) * BarWidth;

    [ObservableProperty] private Avalonia.Media.Imaging.Bitmap? _before;
    [ObservableProperty] private Avalonia.Media.Imaging.Bitmap? _after;

    /// <summary>The Persian title for a tamper kind.</summary>
    public static string KindTitle(string kind) => kind switch
    {
        "covered" => "پوشاندن لنز",
        "partial" => "پوشاندن بخشی از لنز",
        "blurred" => "تار یا کثیف شدن لنز",
        "moved" => "تغییر زاویه",
        _ => "تغییر ناگهانی تصویر",
    };

    /// <summary>
    /// Negative values count as 0. The value is multiplied by 100, rounded and formatted with the
    /// invariant culture, then its digits are converted and a percent sign is added: 0.876 becomes
    /// 88 before conversion.
    /// </summary>
    internal static string Pct(double v) => Loc.Digits(
        PersianDisplay.Digits(Math.Round(Math.Max(0, v) * 100).ToString(
            System.Globalization.CultureInfo.InvariantCulture)) + "٪");

    /// <summary>
    /// Both commands hand the action to the owner with a path built from Id. An Id of "7" yields
    /// "events/7/close".
    /// </summary>
    /// <summary>Takes the report's values for this event; the pictures are fetched by the owner.</summary>
    public void Update(TamperEvent e)
    {
        Title = KindTitle(e.Kind);
        Why = e.Night ? "در نور کم شب" : "";
        Camera = LicenseEntryRow.Translated(e.Name);
        When = PersianDisplay.Date(e.Time, true);
        // Any state other than "open" or "accepted" falls to the last branch and is shown as
        // closed.
        IsOpen = e.State == "open";
        var (text, brush) = e.State switch
        {
            "open" => ("باز", QualityReportViewModel.BadBrush),
            "accepted" => ("زاویهٔ تازه پذیرفته شد", QualityReportViewModel.LineBrush),
            _ => ("بسته شد", QualityReportViewModel.GoodBrush),
        };
        StateText = text;
        StateBrush = brush;
        // The fill uses the state colour at alpha 38 of 255 for a faint background. The cast
        // expects each state brush to be a solid colour brush.
        var solid = (ISolidColorBrush)StateBrush;
        StateFill = new SolidColorBrush(Color.FromArgb(38, solid.Color.R, solid.Color.G, solid.Color.B));
        Notified = e.Notified;
        HasEnded = e.EndedAt is not null;
        EndedText = e.EndedAt is { } ended ? LicenseEntryRow.Translated(Loc.T("پایان: ") + PersianDisplay.Date(ended, true)) : "";
        // Bars get values clamped at zero. The texts get raw values, but Pct applies the same
        // clamp.
        Sharpness = Math.Max(0, e.Sharpness);
        Match = Math.Max(0, e.Match);
        Brightness = Math.Max(0, e.Brightness);
        SharpnessText = Pct(e.Sharpness);
        MatchText = Pct(e.Match);
        BrightnessText = Pct(e.Brightness);
        ReferenceText = LicenseEntryRow.Translated(Loc.T("تصویر مرجع: ") + PersianDisplay.Date(e.ReferenceAt, true));
    }

    [RelayCommand]
    private Task Close() => Owner.ActAsync("events/" + Id + "/close");

    [RelayCommand]
    private Task Accept() => Owner.ActAsync("events/" + Id + "/accept");
}
