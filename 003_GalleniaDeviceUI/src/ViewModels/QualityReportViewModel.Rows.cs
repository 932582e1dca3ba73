/*
 * Turns per-camera quality figures and outage records into display-ready rows for the quality
 * report. QualityRow holds observable strings and brushes that Update overwrites from a
 * QualityCamera, so one row per camera can be reused across refreshes. QualityEventRow formats a
 * single outage in its constructor and never changes afterwards. Both draw their colours from
 * brushes shared on QualityReportViewModel, and DurationText picks the largest fitting time unit
 * for an outage length.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Text.Json;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One row of <see cref="QualityReportViewModel.Rows"/>, filled and
/// refreshed by <see cref="Update"/>.
/// </summary>
public sealed partial class QualityRow : ObservableObject
{
    /// <summary>
    /// Only records the owner and camera id; every displayed field keeps its placeholder default,
    /// mostly a dash, until Update is first called.
    /// </summary>
    public QualityRow(QualityReportViewModel owner, Guid cameraId)
    {
        Owner = owner;
        CameraId = cameraId;
    }

    public QualityReportViewModel Owner { get; }
    public Guid CameraId { get; }

    public void Update(QualityCamera c)
    {
        Channel = c.Channel;
        Name = LicenseEntryRow.Translated(c.Name);
        Host = c.Host;

        // Any grade string outside the four known values falls to the no-data text with the muted
        // brush, while Grade still keeps the raw value.
        Grade = c.Grade;
        (GradeText, GradeBrush) = c.Grade switch
        {
            "good" => ("عالی", QualityReportViewModel.GoodBrush),
            "fair" => ("متوسط", QualityReportViewModel.FairBrush),
            "poor" => ("ضعیف", QualityReportViewModel.BadBrush),
            "down" => (Loc.Language == "fa" ? "قطع" : "قطع\u200Cشده", QualityReportViewModel.BadBrush),
            _ => ("بدون داده", QualityReportViewModel.MutedBrush),
        };
        // The cast relies on every brush chosen in the switch being an ISolidColorBrush; the fill
        // reuses that colour at alpha 38 of 255, roughly 15% opacity.
        var gc = ((ISolidColorBrush)GradeBrush).Color;
        GradeFill = new SolidColorBrush(Color.FromArgb(38, gc.R, gc.G, gc.B));

        Latency = c.LatencyMs is { } lat ? QualityReportViewModel.Number(lat) : "—";
        Jitter = c.JitterMs is { } jit ? QualityReportViewModel.Number(jit) : "—";
        MaxLatency = c.MaxLatencyMs is { } max ? QualityReportViewModel.Number(max) : "—";
        // Loss is only shown once at least one sample exists; with zero samples a dash replaces
        // the percentage.
        Loss = c.Samples > 0 ? QualityReportViewModel.Percent(c.LossPercent) : "—";
        // Loss of 1 or more uses the bad brush, 0.3 up to below 1 the fair brush (0.5 gives fair),
        // and anything lower the muted brush.
        LossBrush = c.LossPercent >= 1 ? QualityReportViewModel.BadBrush
                  : c.LossPercent >= 0.3 ? QualityReportViewModel.FairBrush
                  : QualityReportViewModel.MutedBrush;

        // Zero disconnects show a dash instead of a digit, and HasDisconnects is then false.
        Disconnects = c.Disconnects == 0
            ? "—"
            : PersianDisplay.Digits(c.Disconnects.ToString(CultureInfo.InvariantCulture));
        HasDisconnects = c.Disconnects > 0;

        Availability = QualityReportViewModel.Percent(c.AvailabilityPercent);
        Trend = c.Trend;
    }

    [ObservableProperty] private int _channel;
    [ObservableProperty] private string _name = "";
    [ObservableProperty] private string _host = "";
    [ObservableProperty] private string _grade = "unknown";
    [ObservableProperty] private string _gradeText = "";
    [ObservableProperty] private IBrush _gradeBrush = QualityReportViewModel.MutedBrush;
    [ObservableProperty] private IBrush _gradeFill = QualityReportViewModel.MutedBrush;

    [ObservableProperty] private string _latency = "—";
    [ObservableProperty] private string _jitter = "—";
    [ObservableProperty] private string _loss = "—";
    [ObservableProperty] private IBrush _lossBrush = QualityReportViewModel.MutedBrush;
    [ObservableProperty] private string _disconnects = "—";
    [ObservableProperty] private string _maxLatency = "—";
    [ObservableProperty] private string _availability = "—";
    [ObservableProperty] private double?[] _trend = Array.Empty<double?>();
    [ObservableProperty] private bool _isSelected;
    [ObservableProperty] private bool _hasDisconnects;
}

/// <summary>
/// One offline interval or image-loss gap, pre-formatted with the date,
/// time and duration.
/// </summary>
public sealed class QualityEventRow
{
    public QualityEventRow(QualityOutage o)
    {
        // Any kind other than "offline" is treated as an image-loss gap.
        Offline = o.Kind == "offline";
        Title = Offline ? "دوربین جواب نمی\u200Cداد" : "تصویر قطع و دوباره وصل شد";
        var start = o.Start.ToLocalTime();
        When = LicenseEntryRow.Translated(
            $"{PersianDisplay.Date(start)} · {Loc.Digits(PersianDisplay.Digits(start.ToString("HH:mm", CultureInfo.InvariantCulture)))}");
        // A missing End means the outage is still running; Tint then uses the bad brush even for a
        // gap.
        Duration = o.End is null ? "هنوز ادامه دارد" : LicenseEntryRow.Translated(Loc.T("مدت: ") + DurationText(o.Seconds));
        Ongoing = o.End is null;
    }

    public bool Offline { get; }
    public bool Ongoing { get; }
    public string Title { get; }
    public string When { get; }
    public string Duration { get; }

    public IBrush Tint => Offline || Ongoing
        ? QualityReportViewModel.BadBrush
        : QualityReportViewModel.FairBrush;

    internal static string DurationText(double seconds)
    {
        static string D(long v) => Loc.Digits(PersianDisplay.Digits(v.ToString(CultureInfo.InvariantCulture)));
        // Rounds to whole seconds; under a minute the count is raised to at least 1, so 0.2 s
        // shows as 1 second.
        var total = (long)Math.Round(seconds);
        if (total < 60) return D(Math.Max(1, total)) + " " + Loc.T("ثانیه");
        // Under an hour only whole minutes are shown, truncated: 150 s gives 2 minutes.
        if (total < 3600) return D(total / 60) + " " + Loc.T("دقیقه");
        if (total < 86_400)
        {
            var h = total / 3600;
            // For 5400 s, h is 1 and m is 30, giving 1 hour and 30 minutes; the minute part is
            // left out when it is zero.
            var m = total % 3600 / 60;
            return D(h) + " " + Loc.T("ساعت") + (m >= 1 ? " " + Loc.T("و") + " " + D(m) + " " + Loc.T("دقیقه") : "");
        }
        // From one day up, minutes are dropped: 90000 s gives d 1 and rh 1, so 1 day and 1 hour.
        var d = total / 86_400;
        var rh = total % 86_400 / 3600;
        return D(d) + " " + Loc.T("روز") + (rh >= 1 ? " " + Loc.T("و") + " " + D(rh) + " " + Loc.T("ساعت") : "");
    }
}
