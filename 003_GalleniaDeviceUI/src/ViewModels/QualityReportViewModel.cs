/*
 * Runs a connection-quality page. A polling loop asks the AgentClient for a report covering the
 * chosen range or custom day window. Apply turns that report into headline strings and reorders
 * the Rows collection in place. The detail for the selected row is then fetched, and ApplyDetail
 * maps it to sparkline arrays, outage fractions, axis labels and an events list. SetActive owns
 * the single CancellationTokenSource in _poll, and range or custom-date changes go through
 * Restart, which re-polls only when a poll is already running. Number, Percent and TimeLabel pass
 * every figure through the Loc and PersianDisplay digit rules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// Connection quality, live from the unit: headline numbers, a row per camera with
/// latency sparkline, jitter, loss and outages, and a recent-events list for the selected camera.
/// Refreshes every minute for a day or a month, every 15 seconds for the last hour,
/// and pauses while the page is not active.
/// </summary>
public sealed partial class QualityReportViewModel : ObservableObject
{
    /// <summary>
    /// Static brushes shared by all instances and the views; each is parsed once, when the type
    /// initializes.
    /// </summary>
    public static readonly IBrush LineBrush = new SolidColorBrush(Color.Parse("#1FB8D3"));
    public static readonly IBrush BandBrush = new SolidColorBrush(Color.Parse("#339D8CFF"));
    public static readonly IBrush GoodBrush = new SolidColorBrush(Color.Parse("#2FBF7F"));
    public static readonly IBrush FairBrush = new SolidColorBrush(Color.Parse("#E9AE3F"));
    public static readonly IBrush BadBrush = new SolidColorBrush(Color.Parse("#EF5A63"));
    public static readonly IBrush MutedBrush = new SolidColorBrush(Color.Parse("#8A94A6"));
    public static readonly IBrush UpBrush = new SolidColorBrush(Color.Parse("#332FBF7F"));

    /// <summary>The fixed range buttons; "custom" opens the two-date picker beside them.</summary>
    public static IReadOnlyList<string> RangeKeys { get; } = new[] { "1h", "24h", "7d", "30d", "custom" };

    /// <summary>Days the calendars offer — today and the 30 days before it.</summary>
    public IReadOnlySet<DateOnly> SelectableDays { get; } = Enumerable.Range(0, 31)
        .Select(i => DateOnly.FromDateTime(DateTime.Today.AddDays(-i))).ToHashSet();

    /// <summary>
    /// Turns the picked days into a half-open local window, from the start of CustomFrom to the
    /// start of the day after CustomTo. For example, picking the 3rd to the 5th gives [3rd 00:00,
    /// 6th 00:00). A missing date leaves that end null. RangeTitle subtracts the extra day again to
    /// show the inclusive last day, and falls back to now when an end is null. The window is sent
    /// with every request, whatever Range is.
    /// </summary>
    private (DateTimeOffset? From, DateTimeOffset? To) CustomWindow() =>
        (CustomFrom is { } f ? new DateTimeOffset(f.ToDateTime(TimeOnly.MinValue)) : null,
         CustomTo is { } t ? new DateTimeOffset(t.ToDateTime(TimeOnly.MinValue).AddDays(1)) : null);

    /// <summary>The period the figures below cover.</summary>
    public string RangeTitle => Range switch
    {
        "1h" => "یک ساعت اخیر",
        "7d" => "۷ روز اخیر",
        "30d" => "۳۰ روز اخیر",
        "custom" => LicenseEntryRow.Translated(Services.Loc.T("از ")
            + Services.PersianDisplay.Date(CustomWindow().From ?? DateTimeOffset.Now, false, false)
            + Services.Loc.T(" تا ")
            + Services.PersianDisplay.Date((CustomWindow().To ?? DateTimeOffset.Now).AddDays(-1), false, false)),
        _ => "۲۴ ساعت اخیر",
    };

    /// <summary>
    /// Read each time SetActive runs, so a non-admin never starts polling.
    /// </summary>
    private readonly AgentClient _agent;
    private readonly Func<bool> _isAdmin;
    /// <summary>
    /// Null means no poll loop is running; Restart relies on this to tell whether the page is
    /// active.
    /// </summary>
    private CancellationTokenSource? _poll;
    /// <summary>
    /// Holds the last report passed to Apply.
    /// </summary>
    private QualityReport? _last;

    public QualityReportViewModel(AgentClient agent, Func<bool> isAdmin)
    {
        _agent = agent;
        _isAdmin = isAdmin;
    }

    /// <summary>
    /// Setting this alone does not refetch; SelectRange follows it with Restart.
    /// </summary>
    [ObservableProperty] private string _range = "24h";
    [ObservableProperty] private bool _loaded;
    [ObservableProperty] private string _notice = "";
    public bool HasNotice => Notice.Length > 0;

    /// <summary>
    /// The default custom window runs from two days ago through today, three days inclusive.
    /// </summary>
    [ObservableProperty] private DateOnly? _customFrom =
        DateOnly.FromDateTime(DateTime.Today.AddDays(-2));
    [ObservableProperty] private DateOnly? _customTo = DateOnly.FromDateTime(DateTime.Today);
    [ObservableProperty] private bool _customFromOpen;
    [ObservableProperty] private bool _customToOpen;

    public bool IsRange1h => Range == "1h";
    public bool IsRange24h => Range == "24h";
    public bool IsRange7d => Range == "7d";
    public bool IsRange30d => Range == "30d";
    public bool IsCustom => Range == "custom";

    /// <summary>
    /// RangeTitle depends on Range, so it is raised here as well.
    /// </summary>
    partial void OnRangeChanged(string value)
    {
        // Which button lights is IsRange* — say so for each, the strict binding won't assume.
        foreach (var p in new[] { nameof(IsRange1h), nameof(IsRange24h), nameof(IsRange7d), nameof(IsRange30d), nameof(IsCustom), nameof(RangeTitle) })
            OnPropertyChanged(p);
    }
    partial void OnNoticeChanged(string value) => OnPropertyChanged(nameof(HasNotice));

    /// <summary>
    /// Closes the picker after a pick. If From moves past To, To is set to From, so the window is
    /// never inverted. A fresh request goes out only when the custom range is the one showing.
    /// </summary>
    partial void OnCustomFromChanged(DateOnly? value)
    {
        CustomFromOpen = false;
        if (value is { } from && CustomTo is { } to && from > to)
            CustomTo = value;
        if (IsCustom)
            Restart();
        OnPropertyChanged(nameof(RangeTitle));
    }
    /// <summary>
    /// Mirrors OnCustomFromChanged: a To earlier than From pulls From back to it.
    /// </summary>
    partial void OnCustomToChanged(DateOnly? value)
    {
        CustomToOpen = false;
        if (value is { } to && CustomFrom is { } from && to < from)
            CustomFrom = value;
        if (IsCustom)
            Restart();
        OnPropertyChanged(nameof(RangeTitle));
    }

    // ---- headline ----
    [ObservableProperty] private string _latency = "—";
    [ObservableProperty] private string _latencyNote = "";
    [ObservableProperty] private string _jitter = "—";
    [ObservableProperty] private string _jitterNote = "";
    [ObservableProperty] private string _loss = "—";
    [ObservableProperty] private string _lossNote = "";
    [ObservableProperty] private string _disconnects = "—";
    [ObservableProperty] private string _disconnectsNote = "";
    [ObservableProperty] private string _countingSince = "";

    // ---- rows ----
    public ObservableCollection<QualityRow> Rows { get; } = new();
    [ObservableProperty] private bool _hasRows;
    /// <summary>
    /// Changing this moves the IsSelected flag and starts a detail load (see OnSelectedChanged).
    /// </summary>
    [ObservableProperty] private QualityRow? _selected;

    /// <summary>
    /// Only one row carries IsSelected at a time. The detail load is fire-and-forget and uses the
    /// poll token when polling, otherwise CancellationToken.None. LoadDetailAsync drops its result
    /// if the selection has changed by the time the request returns.
    /// </summary>
    partial void OnSelectedChanged(QualityRow? oldValue, QualityRow? newValue)
    {
        if (oldValue is not null)
            oldValue.IsSelected = false;
        if (newValue is not null)
            newValue.IsSelected = true;
        _ = LoadDetailAsync(_poll?.Token ?? CancellationToken.None);
    }

    // ---- detail ----
    [ObservableProperty] private double?[] _detailLatency = Array.Empty<double?>();
    [ObservableProperty] private double?[] _detailJitter = Array.Empty<double?>();
    [ObservableProperty] private double[] _detailLoss = Array.Empty<double>();
    [ObservableProperty] private IReadOnlyList<OutageSpan> _outageSpans = Array.Empty<OutageSpan>();
    /// <summary>Maps a sparkline index to its time-of-day label for the hover cursor — empty when there are no points.</summary>
    [ObservableProperty] private Func<int, string>? _labelOf;
    [ObservableProperty] private string _axis0 = "";
    [ObservableProperty] private string _axis1 = "";
    [ObservableProperty] private string _axis2 = "";
    [ObservableProperty] private string _axis3 = "";
    [ObservableProperty] private string _axis4 = "";
    public ObservableCollection<QualityEventRow> Events { get; } = new();
    [ObservableProperty] private bool _hasEvents;
    [ObservableProperty] private string _availability = "—";

    /// <summary>Poll while the page is active; stop otherwise. A first request fires at once.</summary>
    public void SetActive(bool active)
    {
        // Cancelling the old token before replacing it makes any earlier PollAsync loop exit at
        // its next check or delay, so at most one loop keeps writing state.
        _poll?.Cancel();
        _poll?.Dispose();
        _poll = null;
        if (!active || !_isAdmin())
            return;
        _poll = new CancellationTokenSource();
        _ = PollAsync(_poll.Token);
    }

    /// <summary>
    /// When the page is inactive this does nothing; the new range or dates are picked up at the
    /// next SetActive(true).
    /// </summary>
    private void Restart()
    {
        if (_poll is not null)   // re-time: a fresh poll now, then back to the range's own cadence
            SetActive(true);
    }

    [RelayCommand]
    private void SelectRange(string range)
    {
        // Unknown keys and a click on the current range are ignored, which avoids a needless
        // restart.
        if (!RangeKeys.Contains(range) || range == Range)
            return;
        Range = range;
        Restart();
    }

    [RelayCommand]
    private void Select(QualityRow row) => Selected = row;

    [RelayCommand]
    private void OpenCustomFrom() => CustomFromOpen = true;

    [RelayCommand]
    private void OpenCustomTo() => CustomToOpen = true;

    /// <summary>
    /// Range and the custom window are reread on every pass, so a change takes effect on the next
    /// request.
    /// </summary>
    private async Task PollAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                var window = CustomWindow();
                var report = await _agent.GetQualityReportAsync(
                    Range, window.From, window.To, ct);
                // Checked after the await so a cancelled loop never overwrites state set by a
                // newer one.
                if (ct.IsCancellationRequested)
                    break;
                if (report is null)
                    Notice = "سرویس دستگاه هنوز این گزارش را ندارد؛ دستگاه را به‌روزرسانی کنید.";
                else
                {
                    Notice = "";
                    Apply(report);
                    await LoadDetailAsync(ct);
                }
                // Set after the first attempt whether it succeeded or not. A cancellation is
                // treated as a stop only when this loop's own token was cancelled. Other failures
                // show a notice and are retried after the usual delay.
                Loaded = true;
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested) { break; }
            catch (AgentApiException ex) { Notice = ex.Message; Loaded = true; }
            catch (Exception) { Notice = "دریافت گزارش انجام نشد؛ دوباره تلاش می‌شود."; Loaded = true; }
            try
            {
                // Waits 15 seconds between requests for the last hour and 60 seconds for every
                // other range.
                await Task.Delay(Range == "1h" ? 15_000 : 60_000, ct);
            }
            catch (OperationCanceledException) { break; }
        }
    }

    public void Apply(QualityReport r)
    {
        _last = r;
        // Only cameras not graded "down" that carry LatencyMs count; unmeasured ones are left out.
        var live = r.Cameras.Where(c => c.Grade != "down" && c.LatencyMs is not null).ToArray();
        // Example: live latencies of 12 and 20 give an average of 16, and the camera at 20 is
        // named as the slowest. A camera counts as unstable when its jitter is 1.5 or more.
        if (live.Length > 0)
        {
            Latency = Number(live.Average(c => c.LatencyMs!.Value));
            var slowest = live.MaxBy(c => c.LatencyMs!.Value)!;
            LatencyNote = LicenseEntryRow.Translated(
                Loc.T("کندترین: ") + TopologyReportViewModel.Embed(slowest.Name) + " · "
                + Loc.Digits(Number(slowest.LatencyMs!.Value)) + " " + Loc.T("میلی‌ثانیه"));
            var jittered = live.Where(c => c.JitterMs is not null).ToArray();
            Jitter = jittered.Length > 0
                ? Number(jittered.Average(c => c.JitterMs!.Value)) : "—";
            var unstable = jittered.Count(c => c.JitterMs >= 1.5);
            JitterNote = unstable > 0
                ? Services.PersianDisplay.Digits($"{unstable} دوربین ناپایدار")
                : "همهٔ دوربین‌ها پایدارند";
        }
        else
        {
            Latency = Jitter = "—";
            LatencyNote = JitterNote = "";
        }

        // Loss is averaged over every camera with samples, including those graded down. A camera
        // at 0.3 or above counts toward the note.
        var scored = r.Cameras.Where(c => c.Samples > 0).ToArray();
        Loss = scored.Length > 0 ? Percent(scored.Average(c => c.LossPercent)) : "—";
        var lossy = scored.Count(c => c.LossPercent >= 0.3);
        LossNote = lossy > 0
            ? Services.PersianDisplay.Digits($"{lossy} دوربین بیشتر از حد عادی")
            : "در حد عادی";

        // Disconnects are summed over all cameras, while the note counts only those graded down
        // now: none, one by name, or several by number.
        Disconnects = Services.PersianDisplay.Digits(
            r.Cameras.Sum(c => c.Disconnects).ToString(CultureInfo.InvariantCulture));
        var down = r.Cameras.Where(c => c.Grade == "down").ToArray();
        DisconnectsNote = down.Length switch
        {
            0 => "همهٔ دوربین‌ها الان وصل‌اند",
            1 => LicenseEntryRow.Translated(
                string.Format(Loc.T("«{0}» الان قطع است"), TopologyReportViewModel.Embed(down[0].Name))),
            _ => Services.PersianDisplay.Digits($"{down.Length} دوربین الان قطع‌اند"),
        };
        CountingSince = LicenseEntryRow.Translated(Loc.T("آمار از ")
            + Services.PersianDisplay.Date(r.CountingSince, false, false));

        // Worst first — down, poor, fair, good, unmeasured — then by loss, jitter and channel.
        var ordered = r.Cameras
            .OrderBy(c => c.Grade switch { "down" => 0, "poor" => 1, "fair" => 2, "good" => 3, _ => 4 })
            .ThenByDescending(c => c.LossPercent)
            .ThenByDescending(c => c.JitterMs ?? 0)
            .ThenBy(c => c.Channel)
            .ToArray();
        // Rows are reconciled in place, not rebuilt, so existing QualityRow instances, the
        // selection and bound views survive. Missing cameras are removed back to front so the
        // indices stay valid. Each position is then filled by inserting a new row or moving an
        // existing one. Example: Rows [A,B,C] with ordered [C,A] becomes [A,C] after B is removed,
        // then C moves to index 0.
        var ids = ordered.Select(c => c.CameraId).ToHashSet();
        for (var i = Rows.Count - 1; i >= 0; i--)
            if (!ids.Contains(Rows[i].CameraId))
                Rows.RemoveAt(i);
        for (var i = 0; i < ordered.Length; i++)
        {
            var row = Rows.FirstOrDefault(x => x.CameraId == ordered[i].CameraId);
            if (row is null)
            {
                row = new QualityRow(this, ordered[i].CameraId);
                // Clamped to Count so Insert cannot throw.
                Rows.Insert(Math.Min(i, Rows.Count), row);
            }
            else if (Rows.IndexOf(row) != i)
                Rows.Move(Rows.IndexOf(row), i);
            row.Update(ordered[i]);
        }
        HasRows = Rows.Count > 0;
        // The selection is kept while its camera is still listed. Otherwise the first row is
        // selected, or null when the list is empty, and that change loads or clears the detail.
        if (Selected is null || !Rows.Contains(Selected))
            Selected = Rows.FirstOrDefault();
    }

    /// <summary>
    /// The row is captured before the await so a reply for a row that is no longer selected is
    /// thrown away. Errors are swallowed, which leaves the previous detail on screen.
    /// </summary>
    private async Task LoadDetailAsync(CancellationToken ct)
    {
        var row = Selected;
        if (row is null)
        {
            ClearDetail();
            return;
        }
        try
        {
            var window = CustomWindow();
            var detail = await _agent.GetQualityDetailAsync(
                row.Channel, Range, window.From, window.To, ct);
            if (ct.IsCancellationRequested || row != Selected)
                return;
            if (detail is null)
                ClearDetail();
            else
                ApplyDetail(detail);
        }
        catch (OperationCanceledException) { }
        catch (Exception) { }
    }

    private void ClearDetail()
    {
        DetailLatency = DetailJitter = Array.Empty<double?>();
        DetailLoss = Array.Empty<double>();
        OutageSpans = Array.Empty<OutageSpan>();
        Events.Clear();
        HasEvents = false;
        Availability = "—";
        Axis0 = Axis1 = Axis2 = Axis3 = Axis4 = "";
    }

    public void ApplyDetail(QualityDetail d)
    {
        DetailLatency = d.Latency;
        DetailJitter = d.Jitter;
        DetailLoss = d.Loss;
        // The span is at least one second, so a zero-length window cannot divide by zero. Example:
        // with a day-long window (86400 s), an outage from 06:00 to 12:00 maps to 0.25–0.5. An
        // open outage with no End runs to the window's end.
        var span = Math.Max(1, (d.To - d.From).TotalSeconds);
        OutageSpans = d.Outages.Select(o =>
        {
            var start = (o.Start - d.From).TotalSeconds / span;
            var end = ((o.End ?? d.To) - d.From).TotalSeconds / span;
            return new OutageSpan(start, end);
        }).ToArray();

        var count = d.Latency.Length;
        var step = d.StepSeconds;
        // A label is the bucket's own clock time — with the date once the range spans days.
        var longRange = d.To - d.From > TimeSpan.FromHours(30);
        // The axis labels are set only when there are at least two points. They sit at the quarter
        // indices; for 9 points these are 0, 2, 4, 6 and 8.
        if (count > 1)
        {
            Axis0 = At(0);
            Axis1 = At((count - 1) / 4);
            Axis2 = At((count - 1) / 2);
            Axis3 = At((count - 1) * 3 / 4);
            Axis4 = At(count - 1);
        }
        // Each label is the midpoint of its bucket: From plus i·step plus half a step. With step
        // 60 and i = 3, that is 210 s after From, shown in local time.
        LabelOf = i => count == 0 ? "" : TimeLabel(d.From.AddSeconds((double)i * step + step / 2.0).ToLocalTime(), longRange);
        string At(int i) => TimeLabel(d.From.AddSeconds((double)i * step + step / 2.0).ToLocalTime(), longRange);
        Availability = Percent(d.Camera.AvailabilityPercent);

        Events.Clear();
        // Only the 30 most recent outages are listed, newest first.
        foreach (var o in d.Outages.OrderByDescending(o => o.Start).Take(30))
            Events.Add(new QualityEventRow(o));
        HasEvents = Events.Count > 0;
    }

    /// <summary>
    /// The clock is formatted with the invariant culture before digits are localized. With a date,
    /// Persian-calendar month/day is used when the language is fa, otherwise M/d. Both read the
    /// offset's wall-clock DateTime.
    /// </summary>
    internal static string TimeLabel(DateTimeOffset at, bool withDate)
    {
        var clock = at.ToString("HH:mm", CultureInfo.InvariantCulture);
        if (!withDate)
            return Loc.Digits(Services.PersianDisplay.Digits(clock));
        var pc = new PersianCalendar();
        var day = Loc.Language == "fa"
            ? $"{pc.GetMonth(at.DateTime)}/{pc.GetDayOfMonth(at.DateTime)}"
            : at.ToString("M/d", CultureInfo.InvariantCulture);
        return Loc.Digits(Services.PersianDisplay.Digits(day + " " + clock));
    }

    /// <summary>One place for the figures: the decimal point follows the language, and the digits
    /// follow the same rules as every other number on the screen.</summary>
    private static string Decimal(string ascii)
        => Loc.Digits(Services.PersianDisplay.Digits(Loc.Language == "en" ? ascii : ascii.Replace('.', '٫')));

    /// <summary>
    /// Values of 10 or more get no decimals and smaller ones at most one; for example 16.4 becomes
    /// "16" and 3.14 becomes "3.1".
    /// </summary>
    internal static string Number(double v) => Decimal(v.ToString(v >= 10 ? "0" : "0.#", CultureInfo.InvariantCulture));

    /// <summary>
    /// Precision grows as the value shrinks: 12.6 becomes "13", 2.34 becomes "2.3" and 0.456
    /// becomes "0.46". The percent sign also goes through Loc.Digits.
    /// </summary>
    internal static string Percent(double v) => Decimal(
        v.ToString(v >= 10 ? "0" : v >= 1 ? "0.#" : "0.##", CultureInfo.InvariantCulture)) + Loc.Digits("٪");
}
