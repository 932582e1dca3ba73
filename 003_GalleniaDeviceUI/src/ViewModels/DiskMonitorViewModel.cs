/*
 * Polls a device agent for disk statistics and turns each snapshot into display strings, arc
 * sweeps, chart segments and keyed row collections for a disk monitor view. SetActive cancels any
 * running loop and, when activated and isAdmin returns true, starts PollAsync, which fetches a
 * snapshot for the current Range, hands it to Apply, then waits before repeating. Apply fills the
 * summary properties, syncs the legend and disk tile collections through BandwidthMonitorViewModel
 * helpers, picks a default selection and ends with ApplyDetail for the selected disk. The last
 * snapshot is kept so a selection change can rebuild the writer rows without a new request.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>آمار هارد دیسک.</summary>
public sealed partial class DiskMonitorViewModel : ObservableObject
{
    /// <summary>
    /// Eight brushes picked by index modulo the array length, so a ninth writer reuses the first
    /// tint.
    /// </summary>
    private static readonly IBrush[] CameraTints = new[]
    {
        "#5B9DFF", "#9D8CFF", "#3DCB8E", "#E9AE3F",
        "#F2683F", "#E87BA4", "#1FB8D3", "#8BC34A",
    }.Select(h => (IBrush)new SolidColorBrush(Avalonia.Media.Color.Parse(h))).ToArray();

    /// <summary>
    /// Tint for the unattributed write share in both the writer ring and its legend row.
    /// </summary>
    private static readonly IBrush OtherTint = new SolidColorBrush(Avalonia.Media.Color.Parse("#8A94A6"));
    /// <summary>
    /// The next three brushes colour the ok, asleep and offline segments of DiskRing, in that
    /// order.
    /// </summary>
    private static readonly IBrush SuccessBrush = new SolidColorBrush(Avalonia.Media.Color.Parse("#3DCB8E"));
    private static readonly IBrush WarningBrush = new SolidColorBrush(Avalonia.Media.Color.Parse("#E9AE3F"));
    private static readonly IBrush DangerBrush = new SolidColorBrush(Avalonia.Media.Color.Parse("#E5484D"));

    private readonly AgentClient agent;
    /// <summary>
    /// Evaluated on every SetActive call; when it returns false, polling is not started.
    /// </summary>
    private readonly Func<bool> isAdmin;
    /// <summary>
    /// Token source of the running poll loop, null while stopped; each SetActive call cancels and
    /// replaces it.
    /// </summary>
    private CancellationTokenSource? poll;
    /// <summary>
    /// Latest snapshot given to Apply, reused by OnSelectedChanged to refill the writer rows for a
    /// newly selected disk.
    /// </summary>
    private DiskMonitorSnapshot? _last;

    public DiskMonitorViewModel(AgentClient agent, Func<bool> isAdmin)
    {
        this.agent = agent;
        this.isAdmin = isAdmin;
    }

    // ── بازه و نوار حال (همان معانی بازه‌های سرویس پهنای باند) ─────────────
    [ObservableProperty] private string _range = "live";

    /// <summary>
    /// Set true after any finished attempt, whether it succeeded, returned nothing or failed.
    /// </summary>
    [ObservableProperty] private bool loaded;
    [ObservableProperty] private string _notice = "";
    // ── سرعت خواندن و نوشتن ───────────────────────────────────────────────────
    [ObservableProperty] private string _readValue = "—";
    [ObservableProperty] private string _readUnit = "";
    [ObservableProperty] private string _writeValue = "—";
    [ObservableProperty] private string _writeUnit = "";
    [ObservableProperty] private string _readAverage = "—";
    [ObservableProperty] private string _readPeak = "—";
    [ObservableProperty] private string _writeAverage = "—";
    [ObservableProperty] private string _writePeak = "—";
    // ── اشغال (بیشترین درصد همهٔ هاردها) ────────────────────────────────────
    [ObservableProperty] private string _busyText = "—";
    [ObservableProperty] private double _busySweep;
    [ObservableProperty] private string _busyName = "";
    // ── نمودار دنباله ───────────────────────────────────────────────────────
    [ObservableProperty] private string _historyTitle = "";
    [ObservableProperty] private double[] _readHistory = Array.Empty<double>();
    [ObservableProperty] private double[] _writeHistory = Array.Empty<double>();
    [ObservableProperty] private string _axis0 = "";
    [ObservableProperty] private string _axis1 = "";
    [ObservableProperty] private string _axis2 = "";
    [ObservableProperty] private string _axis3 = "";
    [ObservableProperty] private string _axis4 = "";
    /// <summary>
    /// Holds the Tick closure from the latest Apply, so labels for any history index use that
    /// snapshot's time, step and range.
    /// </summary>
    [ObservableProperty] private Func<int, string>? _labelOf;
    /// <summary>
    /// True when some disk is not measured yet still reports a write rate above zero.
    /// </summary>
    [ObservableProperty] private bool _hasEstimate;
    // ── امروز ──────────────────────────────────────────────────────────────
    [ObservableProperty] private string _todayRead = "—";
    [ObservableProperty] private string _todayWrite = "—";
    [ObservableProperty] private string _countingSince = "";
    [ObservableProperty] private double _todaySweep;
    // ── هاردها ─────────────────────────────────────────────────────────────
    [ObservableProperty] private string _diskCount = "—";
    [ObservableProperty] private string _diskSummary = "";
    [ObservableProperty] private IReadOnlyList<ChartSegment> _diskRing = Array.Empty<ChartSegment>();
    [ObservableProperty] private string _capacityText = "—";
    [ObservableProperty] private string _capacitySummary = "";
    [ObservableProperty] private double _capacitySweep;
    [ObservableProperty] private string _hottest = "—";
    [ObservableProperty] private string _hottestSummary = "";
    [ObservableProperty] private IReadOnlyList<ChartSegment> _writerRing = Array.Empty<ChartSegment>();
    [ObservableProperty] private string _writeTotal = "—";
    [ObservableProperty] private string _writeTotalUnit = "";
    [ObservableProperty] private bool _hasWriters;
    /// <summary>
    /// Starts true so the empty-disk state is not shown before the first snapshot arrives.
    /// </summary>
    [ObservableProperty] private bool _hasDisks = true;
    [ObservableProperty] private DiskTile? _selected;
    /// <summary>
    /// Seeded from the local clock, then replaced by the hour of each snapshot's time.
    /// </summary>
    [ObservableProperty] private int _currentHour = DateTime.Now.Hour;

    [RelayCommand] private void SelectRange(string? range)
    {
        // Ignores null, keys missing from BandwidthMonitorViewModel.RangeKeys, and the range
        // already shown.
        if (range is null || !BandwidthMonitorViewModel.RangeKeys.Contains(range) || range == Range) return;
        Range = range;
        // Restarts only a running loop, so the new range is fetched at once instead of after the
        // pending delay; while inactive the range is just stored.
        if (poll is not null) SetActive(true);
    }

    [RelayCommand] private void Select(DiskTile? tile) => Selected = tile;

    public bool HasNotice => Notice.Length > 0;
    public ObservableCollection<BandwidthLegendRow> WriterLegend { get; } = new();
    public ObservableCollection<DiskTile> Disks { get; } = new();
    public ObservableCollection<BandwidthConsumerRow> Writers { get; } = new();
    [ObservableProperty] private bool _hasSelectedWriters;
    /// <summary>
    /// HasNotice is computed from Notice, so its change must be raised here by hand.
    /// </summary>
    partial void OnNoticeChanged(string value) => OnPropertyChanged(nameof(HasNotice));


    public void SetActive(bool active)
    {
        // Cancelling first makes the previous loop leave at its next token check, so only the
        // newest loop keeps applying snapshots.
        poll?.Cancel(); poll?.Dispose(); poll = null;
        if (!active || !isAdmin()) return;
        poll = new CancellationTokenSource();
        // Not awaited; PollAsync catches its own failures and ends on cancellation.
        _ = PollAsync(poll.Token);
    }

    private async Task PollAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                // Range is read on each pass, so the request always uses the range current at that
                // moment.
                var snapshot = await agent.GetDiskMonitorAsync(Range, ct);
                // Stops here if cancelled during the request so a stale snapshot is not applied.
                if (ct.IsCancellationRequested) break;
                // A null snapshot shows a notice and leaves the previously applied values in
                // place.
                if (snapshot is null) Notice = "سرویس دستگاه هنوز مانیتورینگ هاردها را پشتیبانی نمی‌کند؛ دستگاه را به‌روزرسانی کنید.";
                else { Notice = ""; Apply(snapshot); }
                Loaded = true;
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested) { break; }
            catch (AgentApiException e) { Notice = e.Message; Loaded = true; }
            catch (Exception) { Notice = "دریافت آمار هاردها انجام نشد؛ دوباره تلاش می‌شود."; Loaded = true; }
            // Waits 2000 ms in live mode and 20000 ms otherwise; cancellation during the wait ends
            // the loop.
            try { await Task.Delay(Range == "live" ? 2000 : 20000, ct); }
            catch (OperationCanceledException) { break; }
        }
    }

    // ───────────────────────────────────────────────────────── اعمال پاسخ ──

    public void Apply(DiskMonitorSnapshot s)
    {
        _last = s;
        (ReadValue, ReadUnit) = BandwidthMonitorViewModel.Split(s.ReadBps);
        (WriteValue, WriteUnit) = BandwidthMonitorViewModel.Split(s.WriteBps);

        // Live peaks come from the agent's own peak fields; other ranges use the history maximum,
        // or 0 for an empty history.
        var live = s.Range == "live";
        ReadAverage = BandwidthMonitorViewModel.Rate(s.ReadHistory.Length > 0 ? s.ReadHistory.Average() : 0);
        WriteAverage = BandwidthMonitorViewModel.Rate(s.WriteHistory.Length > 0 ? s.WriteHistory.Average() : 0);
        ReadPeak = BandwidthMonitorViewModel.Rate(live ? s.PeakReadBps : s.ReadHistory.DefaultIfEmpty(0).Max());
        WritePeak = BandwidthMonitorViewModel.Rate(live ? s.PeakWriteBps : s.WriteHistory.DefaultIfEmpty(0).Max());

        // اشغال: بیشترین درصد در میان هاردها — اگر درصد گزارش نشده، خط تیره.
        var busiest = s.Disks.Where(d => d.BusyPercent is not null).OrderByDescending(d => d.BusyPercent).FirstOrDefault();
        // Only disks reporting BusyPercent compete; with 35 and 80 reported, 80 is shown, and with
        // none the text is a dash.
        BusyText = busiest?.BusyPercent is { } bp ? Percent(bp) : "—";
        // A busy percentage of 80 gives 0.8 × 359.9 = 287.92; values above 100 clamp to 359.9.
        BusySweep = Math.Clamp((busiest?.BusyPercent ?? 0) / 100.0, 0, 1) * 359.9;
        BusyName = busiest is null ? Loc.T("اشغال هارد") : Loc.T("اشغال") + " · " + busiest.Name;

        // Any range not listed, including live, gets the live title.
        HistoryTitle = s.Range switch
        {
            "1h" => "یک ساعت اخیر", "24h" => "۲۴ ساعت اخیر",
            "7d" => "۷ روز اخیر", "30d" => "۳۰ روز اخیر", _ => "سه دقیقهٔ اخیر · زنده",
        };
        ReadHistory = s.ReadHistory;
        WriteHistory = s.WriteHistory;
        // Axis labels follow the longer of the two histories.
        var count = Math.Max(s.ReadHistory.Length, s.WriteHistory.Length);
        var at = s.At.ToLocalTime();
        var step = s.StepSeconds;
        // The last point sits at the snapshot time and each earlier point is StepSeconds older:
        // with count 90 and step 2, index 0 is 178 seconds before it.
        string Tick(int i) => count == 0 ? "" : BandwidthMonitorViewModel.TimeLabel(at.AddSeconds(-(double)(count - 1 - i) * step), s.Range);
        // With fewer than two points the five axis labels keep their earlier values.
        if (count > 1)
        {
            // Integer division spreads the ticks: count 90 gives indices 0, 22, 44, 66 and 89.
            Axis0 = Tick(0); Axis1 = Tick((count - 1) / 4); Axis2 = Tick((count - 1) / 2);
            Axis3 = Tick((count - 1) * 3 / 4); Axis4 = Tick(count - 1);
        }
        LabelOf = Tick;
        HasEstimate = s.Disks.Any(d => !d.Measured && d.WriteBps > 0);

        // امروز
        TodayRead = BandwidthMonitorViewModel.Volume(s.TodayReadBytes);
        TodayWrite = BandwidthMonitorViewModel.Volume(s.TodayWriteBytes);
        // Fraction of the local day elapsed: 18:00 is 1080 / 1440 = 0.75, a sweep of 269.925.
        TodaySweep = Math.Clamp((at.Hour * 60 + at.Minute) / 1440.0, 0, 1) * 359.9;
        var year = new System.Globalization.PersianCalendar();
        var since = s.CountingSince.ToLocalTime().DateTime;
        // Counting start is written as year/month/day in the Persian calendar with two-digit month
        // and day.
        CountingSince = Loc.T("آمار از") + " " + PersianDisplay.Digits($"{year.GetYear(since)}/{year.GetMonth(since):00}/{year.GetDayOfMonth(since):00}");
        CurrentHour = at.Hour;

        // هاردها
        var offline = s.Disks.Count(d => d.State == "offline");
        var asleep = s.Disks.Count(d => d.State == "asleep");
        DiskCount = Digits(s.Disks.Length);
        // The measured count is always listed, even when zero; the other parts appear only when
        // non-zero, and nulls are dropped before joining.
        DiskSummary = string.Join(" · ", new[]
        {
            Digits(s.Disks.Count(d => d.Measured)) + " " + Loc.T("داخلی"),
            s.Disks.Any(d => !d.Measured) ? Digits(s.Disks.Count(d => !d.Measured)) + " " + Loc.T("شبکه") : null,
            offline > 0 ? Digits(offline) + " " + Loc.T("قطع") : null,
            asleep > 0 ? Digits(asleep) + " " + Loc.T("در خواب") : null,
        }.Where(x => x is not null));

        // سالم / در خواب / قطع
        DiskRing = new ChartSegment[]
        {
            new(s.Disks.Count(d => d.State == "ok"), SuccessBrush),
            new(asleep, WarningBrush),
            new(offline, DangerBrush),
        };

        // ظرفیت و فضای اشغال‌شدهٔ همهٔ هاردها
        var capacity = s.Disks.Sum(d => d.TotalBytes);
        var used = s.Disks.Sum(d => d.UsedBytes);
        CapacityText = capacity > 0 ? Percent(used * 100.0 / capacity) : "—";
        CapacitySweep = capacity > 0 ? Math.Clamp((double)used / capacity, 0, 1) * 359.9 : 0;
        CapacitySummary = BandwidthMonitorViewModel.Volume(used) + " / " + BandwidthMonitorViewModel.Volume(capacity);

        // Among disks reporting a temperature, the highest wins.
        var hot = s.Disks.Where(d => d.TemperatureC is not null).OrderByDescending(d => d.TemperatureC).FirstOrDefault();
        Hottest = hot?.TemperatureC is { } t ? Digits(t) + " " + Loc.T("درجه") : "—";
        HottestSummary = hot is null ? Loc.T("دمای هاردها گزارش نمی\u200Cشود") : hot.Name;

        // A channel writing to several disks becomes one entry with summed rates and the name of
        // its first occurrence, sorted by channel.
        var writers = s.Disks.SelectMany(d => d.Writers)
            .GroupBy(w => w.Channel)
            .Select(g => (Channel: g.Key, Name: g.First().Name, Bps: g.Sum(w => w.Bps)))
            .OrderBy(w => w.Channel)
            .ToList();
        // Write rate not attributed to any channel, floored at 0; it gets a segment and legend row
        // only above 1000.
        var other = Math.Max(0, s.WriteBps - writers.Sum(w => w.Bps));
        // Tints here follow position in the sorted list, while ApplyDetail picks them by channel
        // number.
        var ring = writers.Select((w, i) => new ChartSegment(w.Bps, CameraTints[i % CameraTints.Length])).ToList();
        if (other > 1000) ring.Add(new ChartSegment(other, OtherTint));
        WriterRing = ring;
        (WriteTotal, WriteTotalUnit) = BandwidthMonitorViewModel.Split(s.WriteBps);
        // Keys let SyncRows match existing rows: "c" plus the channel, then "other" last.
        var legendKeys = writers.Select(w => "c" + w.Channel).Concat(other > 1000 ? new[] { "other" } : Array.Empty<string>()).ToArray();
        // At least 1 to avoid dividing by zero; writers of 3000 and 1000 with no other share give
        // 75% and 25%.
        var sum = Math.Max(1, writers.Sum(w => w.Bps) + (other > 1000 ? other : 0));
        BandwidthMonitorViewModel.SyncRows(WriterLegend, legendKeys, key => new BandwidthLegendRow(key), (row, i) =>
        {
            var isOther = legendKeys[i] == "other";
            // Index i lines up with writers because the "other" key is always last.
            var w = isOther ? default : writers[i];
            var bps = isOther ? other : w.Bps;
            row.Label = isOther ? Loc.T("سایر (سیستم، خروجی، پایگاه داده…)") : w.Name;
            row.Icon = isOther ? BandwidthMonitorViewModel.IconOf("IconMore") : BandwidthMonitorViewModel.IconOf("IconCamera");
            row.Tint = isOther ? OtherTint : CameraTints[i % CameraTints.Length];
            row.Value = BandwidthMonitorViewModel.Rate(bps);
            row.Percent = Percent(bps / sum * 100.0);
        });
        HasWriters = WriterLegend.Count > 0;
        // Tiles are matched by disk Key, and each one applies the disk at the same index.
        BandwidthMonitorViewModel.SyncRows(Disks, s.Disks.Select(d => d.Key).ToArray(), key => new DiskTile(key, this), (tile, i) => tile.Apply(s.Disks[i]));
        HasDisks = Disks.Count > 0;

        // اگر هاردی برگزیده نیست، اولین هاردی که نویسنده دارد برگزیده می‌شود.
        if (Selected is null)
        {
            // Prefers the first tile with writers, else the first tile; stays null when there are
            // no disks.
            var first = Disks.FirstOrDefault(d => d.Writers > 0) ?? Disks.FirstOrDefault();
            // This assignment fires OnSelectedChanged, which already runs ApplyDetail with _last,
            // the same snapshot as s.
            Selected = first;
        }
        ApplyDetail(s);
    }

    /// <summary>آمار خود هارد انتخاب‌شده، و کدام دستگاه‌ها در این بین روی آن نوشته‌اند.</summary>
    private void ApplyDetail(DiskMonitorSnapshot s)
    {
        // The selection is looked up by key in this snapshot; if that disk is gone the writer rows
        // are cleared.
        var tile = Selected;
        var disk = tile is null ? null : s.Disks.FirstOrDefault(d => d.Key == tile.Key);
        if (disk is null)
        {
            Writers.Clear();
            HasSelectedWriters = false;
            return;
        }

        BandwidthMonitorViewModel.SyncRows(Writers, disk.Writers.Select(w => "c" + w.Channel).ToArray(),
            key => { return new BandwidthConsumerRow(key); },
            (row, i) =>
            {
                var w = disk.Writers[i];
                row.Icon = BandwidthMonitorViewModel.IconOf("IconCamera");
                // Channel 1 maps to index 0 and channel 9 wraps to 0; adding the array length
                // keeps channel 0 at index 7 instead of going negative.
                row.Tint = CameraTints[(w.Channel - 1 + CameraTints.Length) % CameraTints.Length];
                row.Name = w.Name;
                row.Detail = Loc.T("کانال") + " " + Digits(w.Channel) + " · " + Loc.T("ضبط");
                // Share of this disk's writer total, floored at 1 to avoid dividing by zero.
                row.RouteLabel = Percent(w.Bps / Math.Max(1, disk.Writers.Sum(x => x.Bps)) * 100.0);
                row.RouteBrush = row.Tint;
                row.Rate = BandwidthMonitorViewModel.Rate(w.Bps);
            });
        HasSelectedWriters = Writers.Count > 0;
    }

    /// <summary>
    /// Moves the IsSelected flag and rebuilds the writer rows from _last; before the first snapshot
    /// it only clears them.
    /// </summary>
    partial void OnSelectedChanged(DiskTile? oldValue, DiskTile? newValue)
    {
        if (oldValue is not null) oldValue.IsSelected = false;
        if (newValue is not null) newValue.IsSelected = true;
        // Clearing first makes SyncRows build fresh rows instead of reusing rows from the previous
        // disk that have the same channel key.
        Writers.Clear();
        if (_last is not null) ApplyDetail(_last);
    }

    internal static string Digits(long value) => PersianDisplay.Digits(value.ToString(CultureInfo.InvariantCulture));
    /// <summary>
    /// Math.Round rounds half to even, so 12.5 shows as 12 and 13.5 as 14, before the percent sign
    /// is appended.
    /// </summary>
    internal static string Percent(double value) => PersianDisplay.Digits(Math.Round(value).ToString(CultureInfo.InvariantCulture)) + "٪";
}
