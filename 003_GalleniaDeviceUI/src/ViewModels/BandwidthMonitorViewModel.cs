/*
 * Polls the device agent for bandwidth statistics while the admin panel is active, and turns each
 * BandwidthSnapshot into display strings, chart segments and row collections for an Avalonia view.
 * SetActive starts or stops PollAsync, which calls Apply after every successful fetch. Apply fills
 * the headline rates, the history chart, the per-session, per-kind and per-route breakdowns and
 * the camera tiles, then ApplyDetail builds the rows for the selected camera. Row collections are
 * updated in place through SyncRows, so existing rows keep their identity between polls. Camera
 * images are fetched separately through a throttled gate that allows two requests at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using PersianDate = System.Globalization.PersianCalendar;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// مانیتورینگ پهنای باند دستگاه (ادمین): گفت‌وگوهای منتشر/تماشا، نمودارهای آن‌ها، و دوربین‌های دستگاه
/// با تصویر لحظه‌ای هر یک.
/// </summary>
public sealed partial class BandwidthMonitorViewModel : ObservableObject
{
    public static readonly IBrush ReceiveBrush = new SolidColorBrush(Color.Parse("#1FB8D3"));
    public static readonly IBrush SendBrush = new SolidColorBrush(Color.Parse("#F2683F"));
    public static readonly IBrush TrackBrush = new SolidColorBrush(Color.Parse("#338A94A6"));

    /// <summary>
    /// Visual info per session kind. The "other" entry is the fallback for kinds missing from this
    /// table, and it is also the key under which unattributed transmit traffic is shown.
    /// </summary>
    private static readonly Dictionary<string, (string Label, string Icon, IBrush Tint)> Kinds = new()
    {
        ["mobile"] = ("موبایل", "IconPhone", Brush("#5B9DFF")),
        ["windows"] = ("کلاینت ویندوز", "IconDesktop", Brush("#9D8CFF")),
        ["web"] = ("مرورگر وب", "IconGlobe", Brush("#3DCB8E")),
        ["rtsp"] = ("کلاینت RTSP", "IconNetwork", Brush("#E9AE3F")),
        ["live"] = ("پخش زنده اینترنتی", "IconBroadcast", Brush("#F2683F")),
        ["other"] = ("سایر ترافیک دستگاه", "IconMore", Brush("#8A94A6")),
    };

    /// <summary>
    /// Label and colour per connection route. RouteOf falls back to a dash and TrackBrush for
    /// routes not listed here.
    /// </summary>
    private static readonly Dictionary<string, (string Label, IBrush Color)> Routes = new()
    {
        ["local"] = ("شبکهٔ داخلی", Brush("#3DCB8E")),
        ["direct"] = ("مستقیم", Brush("#5B9DFF")),
        ["p2p"] = ("P2P", Brush("#1FB8D3")),
        ["cloud"] = ("سرور ابری", Brush("#E9AE3F")),
        ["rtmp"] = ("RTMP", Brush("#F2683F")),
    };

    /// <summary>
    /// The only range values SelectRange accepts; the agent is queried with the selected one.
    /// </summary>
    public static IReadOnlyList<string> RangeKeys { get; } = ["live", "1h", "24h", "7d", "30d"];

    /// <summary>
    /// Time of the last snapshot request per camera channel, used by LoadSnapshotAsync to allow at
    /// most one request every 90 seconds per channel.
    /// </summary>
    private readonly Dictionary<int, DateTimeOffset> _snapshotAt = new();
    /// <summary>
    /// Limits image fetches and decodes to two running at once.
    /// </summary>
    private readonly SemaphoreSlim _snapshotGate = new(2, 2);
    private readonly AgentClient _agent;
    /// <summary>
    /// Checked each time polling is asked to start, so a non-admin never starts the loop.
    /// </summary>
    private readonly Func<bool> _isAdmin;
    /// <summary>
    /// Cancellation source of the running poll loop, or null when polling is stopped; SelectRange
    /// uses it to tell whether a restart is needed.
    /// </summary>
    private CancellationTokenSource? _poll;
    /// <summary>
    /// The most recent snapshot, kept so a camera selection change can rebuild the consumer rows
    /// without waiting for the next poll.
    /// </summary>
    private BandwidthSnapshot? _last;

    public BandwidthMonitorViewModel(AgentClient agent, Func<bool> isAdmin)
    {
        _agent = agent;
        _isAdmin = isAdmin;
        Legend = [];
        RouteLegend = [];
        Viewers = [];
        Cameras = [];
        Consumers = [];
    }

    private static IBrush Brush(string hex) => new SolidColorBrush(Color.Parse(hex));

    [ObservableProperty]
    private string _range = "live";

    [ObservableProperty]
    private bool _loaded;

    [ObservableProperty]
    private bool _available = true;

    [ObservableProperty]
    private string _notice = "";

    /// <summary>
    /// Raised from OnNoticeChanged, because a computed property produces no change notification of
    /// its own.
    /// </summary>
    public bool HasNotice => Notice.Length > 0;

    /// <summary>
    /// These flags drive the range buttons and are re-announced together in OnRangeChanged.
    /// </summary>
    public bool IsLive => Range == "live";
    public bool IsRange1h => Range == "1h";
    public bool IsRange24h => Range == "24h";
    public bool IsRange7d => Range == "7d";
    public bool IsRange30d => Range == "30d";

    [ObservableProperty]
    private string _rxValue = "—";
    [ObservableProperty]
    private string _rxUnit = "";
    [ObservableProperty]
    private string _txValue = "—";
    [ObservableProperty]
    private string _txUnit = "";
    [ObservableProperty]
    private string _rxAverage = "—";
    [ObservableProperty]
    private string _rxPeak = "—";
    [ObservableProperty]
    private string _txAverage = "—";
    [ObservableProperty]
    private string _txPeak = "—";

    /// <summary>نسبت «پخش به ورودی»: هرچه بیشتر از ۱۰۰٪، پخش پرحجم‌تر از ورودی.</summary>
    [ObservableProperty]
    private string _ratioText = "—";
    [ObservableProperty]
    private double _ratioSweep;

    [ObservableProperty]
    private string _historyTitle = "";
    [ObservableProperty]
    private double[] _rxHistory = [];
    [ObservableProperty]
    private double[] _txHistory = [];
    /// <summary>خط‌کش زمانِ محور افقیِ نمودار، از راست به چپ.</summary>
    [ObservableProperty]
    private string _axis0 = "";
    [ObservableProperty]
    private string _axis1 = "";
    [ObservableProperty]
    private string _axis2 = "";
    [ObservableProperty]
    private string _axis3 = "";
    [ObservableProperty]
    private string _axis4 = "";
    [ObservableProperty]
    private Func<int, string> _labelOf = _ => "";

    public ObservableCollection<BandwidthLegendRow> Legend { get; }
    public ObservableCollection<BandwidthLegendRow> RouteLegend { get; }
    public ObservableCollection<BandwidthViewerRow> Viewers { get; }
    public ObservableCollection<BandwidthCameraTile> Cameras { get; }

    [ObservableProperty]
    private string _todayRx = "—";
    [ObservableProperty]
    private string _todayTx = "—";
    [ObservableProperty]
    private string _countingSince = "";
    [ObservableProperty]
    private string _sessionCount = "۰";
    [ObservableProperty]
    private string _sessionSummary = "";
    [ObservableProperty]
    private string _cameraCount = "—";
    [ObservableProperty]
    private string _cameraSummary = "";
    [ObservableProperty]
    private double _todaySweep;
    [ObservableProperty]
    private double _cameraSweep;
    [ObservableProperty]
    private IReadOnlyList<ChartSegment> _sessionRing = [];
    /// <summary>مقصد پخش به تفکیک نوع گفت‌وگو.</summary>
    [ObservableProperty]
    private IReadOnlyList<ChartSegment> _destinations = [];
    [ObservableProperty]
    private string _sendTotal = "—";
    [ObservableProperty]
    private string _sendUnit = "";
    /// <summary>سهم مسیر اتصال از ارسال لحظه‌ای.</summary>
    [ObservableProperty]
    private IReadOnlyList<ChartSegment> _routeShares = [];
    [ObservableProperty]
    private bool _hasViewers;
    [ObservableProperty]
    private bool _hasCameras = true;

    /// <summary>دوربینِ انتخاب‌شده برای «مصرف‌کنندگان».</summary>
    [ObservableProperty]
    private BandwidthCameraTile? _selected;

    /// <summary>حالت نمایش فهرستی برای دستگاه‌هایی که دوربین زیاد دارند (مثلاً NVR چند کاناله).</summary>
    [ObservableProperty]
    private bool _listView;

    public bool GridView => !ListView;

    public ObservableCollection<BandwidthConsumerRow> Consumers { get; }

    [ObservableProperty]
    private bool _hasConsumers;

    /// <summary>ترافیک دوربینِ انتخاب‌شده به تفکیک جریان — «چند نفر دارند می‌پرسند».</summary>
    [ObservableProperty]
    private IReadOnlyList<ChartSegment> _streamSplit = [];
    [ObservableProperty]
    private string _streamSplitText = "";

    [ObservableProperty]
    private int _currentHour = 23;

    /// <summary>
    /// Any existing loop is cancelled first, so at most one poll loop runs. Calling SetActive(true)
    /// again restarts polling with an immediate fetch.
    /// </summary>
    public void SetActive(bool active)
    {
        _poll?.Cancel();
        _poll?.Dispose();
        _poll = null;
        if (!active || !_isAdmin()) return;
        _poll = new CancellationTokenSource();
        _ = PollAsync(_poll.Token);
    }

    [RelayCommand]
    private void SelectRange(string range)
    {
        // Unknown or unchanged ranges are ignored. When polling is running, it is restarted so the
        // new range is fetched at once instead of after the current delay, which can be up to 20
        // seconds.
        if (!RangeKeys.Contains(range) || range == Range) return;
        Range = range;
        if (_poll is not null) SetActive(true);
    }

    [RelayCommand]
    private void Select(BandwidthCameraTile tile)
    {
        Selected = tile;
    }

    [RelayCommand]
    private void ShowGrid() => ListView = false;

    [RelayCommand]
    private void ShowList() => ListView = true;

    partial void OnRangeChanged(string value)
    {
        OnPropertyChanged(nameof(IsLive));
        OnPropertyChanged(nameof(IsRange1h));
        OnPropertyChanged(nameof(IsRange24h));
        OnPropertyChanged(nameof(IsRange7d));
        OnPropertyChanged(nameof(IsRange30d));
    }

    partial void OnNoticeChanged(string value) => OnPropertyChanged(nameof(HasNotice));

    partial void OnSelectedChanged(BandwidthCameraTile? oldValue, BandwidthCameraTile? newValue)
    {
        // Only one tile carries IsSelected at a time, because the previous tile is cleared before
        // the new one is marked.
        if (oldValue is not null) oldValue.IsSelected = false;
        if (newValue is not null)
        {
            newValue.IsSelected = true;
            _ = LoadSnapshotAsync(newValue, CancellationToken.None, force: false);
        }
        // Consumer rows are keyed by session id, and a session may cover both the old and the new
        // camera. Clearing first makes every row be rebuilt for the new camera.
        Consumers.Clear();
        if (_last is not null) ApplyDetail(_last);
    }

    partial void OnListViewChanged(bool value) => OnPropertyChanged(nameof(GridView));

    /// <summary>
    /// The loop keeps running after any failure; only cancellation ends it. Range is read on each
    /// pass, so every fetch uses the current range.
    /// </summary>
    private async Task PollAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                var snapshot = await _agent.GetBandwidthAsync(Range, ct);
                // A response that arrives after cancellation is dropped, so a stopped or restarted
                // loop never overwrites newer state.
                if (ct.IsCancellationRequested) break;
                // A null result is read as an agent that lacks the bandwidth endpoint, and marks
                // the feature unavailable.
                if (snapshot is null)
                {
                    Available = false;
                    Notice = "سرویس دستگاه هنوز مانیتورینگ را پشتیبانی نمی‌کند؛ دستگاه را به‌روزرسانی کنید.";
                }
                else
                {
                    Available = true;
                    Notice = "";
                    Apply(snapshot);
                }
                Loaded = true;
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                break;
            }
            catch (AgentApiException ex)
            {
                Notice = ex.Message;
                Loaded = true;
            }
            catch (Exception)
            {
                Notice = "دریافت آمار پهنای باند انجام نشد؛ دوباره تلاش می‌شود.";
                Loaded = true;
            }
            try
            {
                // Waits 2 seconds in live mode and 20 seconds for history ranges; cancellation
                // here ends the loop without another fetch.
                await Task.Delay(Range == "live" ? 2000 : 20000, ct);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }

    public void Apply(BandwidthSnapshot s)
    {
        _last = s;
        (RxValue, RxUnit) = Split(s.RxBps);
        (TxValue, TxUnit) = Split(s.TxBps);
        var live = s.Range == "live";
        // Averages come from the history arrays. For peaks, live mode uses the agent's reported
        // peak values, and other ranges use the largest history point, with 0 for an empty series.
        RxAverage = Rate(s.RxHistory.Length > 0 ? s.RxHistory.Average() : 0);
        TxAverage = Rate(s.TxHistory.Length > 0 ? s.TxHistory.Average() : 0);
        RxPeak = Rate(live ? s.PeakRxBps : s.RxHistory.DefaultIfEmpty(0).Max());
        TxPeak = Rate(live ? s.PeakTxBps : s.TxHistory.DefaultIfEmpty(0).Max());

        // The ratio of transmitted to received traffic, clamped to 9.99. For example, rx 2 Mbps
        // and tx 5 Mbps give a ratio of 2.5, the text 250٪ and a full ring, because the sweep is
        // capped at a ratio of 1. With no receive traffic the ratio is 0.
        var ratio = s.RxBps > 0 ? Math.Clamp(s.TxBps / s.RxBps, 0, 9.99) : 0;
        RatioText = Services.PersianDisplay.Digits(Math.Round(ratio * 100).ToString(System.Globalization.CultureInfo.InvariantCulture)) + "٪";
        // The sweep stops at 359.9 degrees instead of 360, as do the other sweeps in this class.
        RatioSweep = Math.Min(1, ratio) * 359.9;

        HistoryTitle = s.Range switch
        {
            "1h" => "یک ساعت اخیر",
            "24h" => "۲۴ ساعت اخیر",
            "7d" => "۷ روز اخیر",
            "30d" => "۳۰ روز اخیر",
            _ => "سه دقیقهٔ اخیر · زنده",
        };
        RxHistory = s.RxHistory;
        TxHistory = s.TxHistory;

        // The two series may differ in length, so the longer one sets the point count. Point i is
        // (count-1-i)*step seconds before At. With count 121 and step 2, the five axis labels sit
        // at indices 0, 30, 60, 90 and 120, and index 0 is 240 seconds earlier.
        var count = Math.Max(s.RxHistory.Length, s.TxHistory.Length);
        var at = s.At.ToLocalTime();
        var step = s.StepSeconds;
        // With fewer than two points, the axis labels keep their previous text.
        if (count > 1)
        {
            Axis0 = LabelAt(0);
            Axis1 = LabelAt((count - 1) / 4);
            Axis2 = LabelAt((count - 1) / 2);
            Axis3 = LabelAt((count - 1) * 3 / 4);
            Axis4 = LabelAt(count - 1);
        }
        LabelOf = LabelAt;
        string LabelAt(int i) => count == 0
            ? ""
            : TimeLabel(at.AddSeconds(-(count - 1 - i) * step), s.Range);

        TodayRx = Volume(s.TodayRxBytes);
        TodayTx = Volume(s.TodayTxBytes);
        // The part of the local day that has passed at snapshot time. At 18:00 this is 1080/1440 =
        // 0.75, a sweep of about 269.9 degrees.
        TodaySweep = Math.Clamp((at.Hour * 60 + at.Minute) / 1440.0, 0, 1) * 359.9;
        var persian = new PersianDate();
        // The counting start is shown as a Persian-calendar year/month/day with Persian digits.
        CountingSince = Loc.T("آمار از") + " "
            + Gallenia.Device.UI.Services.PersianDisplay.Digits($"{persian.GetYear(s.CountingSince.ToLocalTime().DateTime)}/{persian.GetMonth(s.CountingSince.ToLocalTime().DateTime):00}/{persian.GetDayOfMonth(s.CountingSince.ToLocalTime().DateTime):00}");
        CurrentHour = at.Hour;

        // هر گفت‌وگو یک ردیف است؛ پخش‌های هم‌پنجره (جداگانه در تله‌متری) یکی می‌شوند.
        var groups = s.Sessions
            .GroupBy(x => (x.Kind, x.Name, x.User, x.Route))
            .Select(g => (
                Key: $"{g.Key.Kind}|{g.Key.Name}|{g.Key.User}|{g.Key.Route}",
                g.Key.Kind, g.Key.Name, g.Key.User, g.Key.Route,
                Detail: g.Select(x => x.Detail).FirstOrDefault(d => !string.IsNullOrEmpty(d)),
                Bps: g.Sum(x => x.Bps),
                Cameras: g.SelectMany(x => x.Channels).Distinct().Count(),
                Playback: g.Any(x => x.Activity != "live")))
            .OrderByDescending(g => g.Bps)
            .ToArray();
        // The largest group sets the full bar length. Math.Max(1, …) avoids dividing by zero when
        // every rate is 0.
        var top = groups.Length > 0 ? Math.Max(1, groups[0].Bps) : 1;
        SyncRows(Viewers, groups.Select(g => g.Key).ToArray(), key => new BandwidthViewerRow(key), (row, i) =>
        {
            var x = groups[i];
            var info = Kinds.GetValueOrDefault(x.Kind, Kinds["other"]);
            var route = RouteOf(x.Route);
            row.Icon = IconOf(info.Icon);
            row.Tint = info.Tint;
            row.Name = x.Name;
            row.RouteLabel = route.Label;
            row.RouteBrush = route.Brush;
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(x.User)) parts.Add(x.User);
            if (!string.IsNullOrEmpty(x.Detail) && x.Kind != "live") parts.Add(x.Detail);
            if (x.Kind == "live" && !string.IsNullOrEmpty(x.Detail)) parts.Add(x.Detail);
            // Cameras is the number of distinct channels across the merged sessions, so two
            // sessions on the same channel count it once.
            if (x.Cameras > 0) parts.Add(Gallenia.Device.UI.Services.PersianDisplay.Digits(x.Cameras.ToString(System.Globalization.CultureInfo.InvariantCulture)) + " " + Loc.T("دوربین"));
            if (x.Playback) parts.Add(Loc.T("بازپخش"));
            row.Detail = string.Join(" · ", parts);
            row.Rate = Rate(x.Bps);
            // Share is relative to the top row and has a floor of 2% so tiny rows stay visible.
            // For example, 1 Mbps against a top of 4 Mbps gives 0.25. The transparent remainder
            // has a floor of 0.0001 so the segment never has zero weight.
            row.Share = Math.Clamp(x.Bps / top, 0.02, 1);
            row.Bar = [new(row.Share, SendBrush), new(Math.Max(0.0001, 1 - row.Share), Brushes.Transparent)];
        });
        HasViewers = Viewers.Count > 0;
        SessionCount = Gallenia.Device.UI.Services.PersianDisplay.Digits(groups.Length.ToString(System.Globalization.CultureInfo.InvariantCulture));
        var routeCounts = groups.GroupBy(g => g.Route)
            .Select(r => Gallenia.Device.UI.Services.PersianDisplay.Digits(r.Count().ToString(System.Globalization.CultureInfo.InvariantCulture)) + " " + Loc.T(RouteOf(r.Key).Label))
            .ToArray();
        // Counts merged sessions per route. With no sessions, a fixed message is shown instead.
        SessionSummary = routeCounts.Length == 0 ? Loc.T("الان کسی تصویر نمی‌گیرد") : string.Join(" · ", routeCounts);

        SessionRing = groups.GroupBy(g => g.Route)
            .Select(r => new ChartSegment(r.Count(), RouteOf(r.Key).Brush))
            .ToArray();

        // تفکیک هر نوع گفت‌وگو. «سایر» باقیماندهٔ ارسال جریان را می‌بُرد تا نمودار مصرف واقعی را بگوید (#۴۳).
        var byKind = s.Sessions.GroupBy(x => x.Kind).ToDictionary(g => g.Key, g => g.Sum(x => x.Bps));
        // Transmit traffic not covered by any session is added as "other" only when it exceeds
        // 1000. This replaces, and does not add to, the total of sessions whose kind is "other".
        var knownKinds = byKind.Values.Sum();
        var otherKind = Math.Max(0, s.TxBps - knownKinds);
        if (otherKind > 1000) byKind["other"] = otherKind;
        // Kinds missing from the table still count toward the total, but they get no chart segment
        // or legend row, so the shown percentages can add up to less than 100. For example, a kind
        // at 3 Mbps of a 4 Mbps total shows 75٪.
        var total = Math.Max(1, byKind.Values.Sum());
        var kindKeys = Kinds.Keys.Where(k => byKind.GetValueOrDefault(k) > 0).ToArray();
        Destinations = kindKeys
            .Select(k => new ChartSegment(byKind[k], Kinds[k].Tint)).ToArray();
        (SendTotal, SendUnit) = Split(s.TxBps);
        SyncRows(Legend, kindKeys, key => new BandwidthLegendRow(key), (row, i) =>
        {
            var key = kindKeys[i];
            var info = Kinds[key];
            row.Label = info.Label;
            row.Icon = IconOf(info.Icon);
            row.Tint = info.Tint;
            row.Value = Rate(byKind[key]);
            row.Percent = Gallenia.Device.UI.Services.PersianDisplay.Digits(Math.Round(byKind[key] / total * 100).ToString(System.Globalization.CultureInfo.InvariantCulture)) + "٪";
        });

        // مسیر اتصال لحظه‌ای از همان گفت‌وگوها، پایدار و بدون گمانه‌زنی روی آمار لحظه‌ای سوکت (#۵۰).
        var byRoute = s.Sessions.GroupBy(x => x.Route)
            .ToDictionary(g => g.Key, g => g.Sum(x => x.Bps));
        var routeKeys = Routes.Keys.Where(k => byRoute.GetValueOrDefault(k) > 0).ToArray();
        // As with kinds, routes outside the Routes table count toward routeTotal but are not
        // drawn.
        var routeTotal = Math.Max(1, byRoute.Values.Sum());
        RouteShares = routeKeys
            .Select(k => new ChartSegment(byRoute[k], Routes[k].Color)).ToArray();
        SyncRows(RouteLegend, routeKeys, key => new BandwidthLegendRow(key), (row, i) =>
        {
            var key = routeKeys[i];
            row.Label = Routes[key].Label;
            row.Tint = Routes[key].Color;
            row.Percent = Gallenia.Device.UI.Services.PersianDisplay.Digits(Math.Round(byRoute[key] / routeTotal * 100).ToString(System.Globalization.CultureInfo.InvariantCulture)) + "٪";
        });

        // Tiles are keyed by camera id in the "N" format, and each tile fills itself from its
        // camera and the full session list.
        var ids = s.Cameras.Select(c => c.CameraId.ToString("N")).ToArray();
        SyncRows(Cameras, ids, key => new BandwidthCameraTile(key, this),
            (tile, i) => tile.Apply(s.Cameras[i], s.Sessions));
        HasCameras = Cameras.Count > 0;
        var on = s.Cameras.Count(c => c.State != "off");
        var streaming = s.Cameras.Count(c => c.State == "streaming");
        // Shown as streaming out of total. With 8 cameras, 1 of them off and 5 streaming, this is
        // 5 of 8, and the summary lists 1 off and 2 without picture.
        CameraCount = Gallenia.Device.UI.Services.PersianDisplay.Digits(streaming.ToString(System.Globalization.CultureInfo.InvariantCulture)) + " " + Loc.T("از") + " " + Gallenia.Device.UI.Services.PersianDisplay.Digits(s.Cameras.Length.ToString(System.Globalization.CultureInfo.InvariantCulture));
        var off = s.Cameras.Length - on;
        var idle = on - streaming;
        CameraSummary = string.Join(" · ", new[]
        {
            off > 0 ? Gallenia.Device.UI.Services.PersianDisplay.Digits(off.ToString(System.Globalization.CultureInfo.InvariantCulture)) + " " + Loc.T("خاموش") : null,
            idle > 0 ? Gallenia.Device.UI.Services.PersianDisplay.Digits(idle.ToString(System.Globalization.CultureInfo.InvariantCulture)) + " " + Loc.T("بدون تصویر") : null,
        }.Where(x => x != null));
        // When no camera is off or idle, the summary says every camera is receiving a picture.
        if (CameraSummary.Length == 0) CameraSummary = Loc.T("همه در حال دریافت تصویر");
        CameraSweep = s.Cameras.Length == 0 ? 0 : (double)streaming / s.Cameras.Length * 359.9;

        // هیچ دوربینی انتخاب نشده؟ نخستین دستگاهِ در حال دریافت، وگرنه نخستینِ فهرست تا نمایش خالی نماند.
        Selected ??= Cameras.FirstOrDefault(c => c.State == "streaming") ?? Cameras.FirstOrDefault();
        // One snapshot request is started per tile; LoadSnapshotAsync drops the ones made within
        // 90 seconds of the previous request for that channel, and skips cameras that are off.
        foreach (var tile in Cameras) _ = LoadSnapshotAsync(tile, CancellationToken.None, force: false);
        ApplyDetail(s);
    }

    /// <summary>گفت‌وگوهای دوربینِ انتخاب‌شده — «چه کسی به این دوربین درخواست داده».</summary>
    private void ApplyDetail(BandwidthSnapshot s)
    {
        var tile = Selected;
        if (tile is null)
        {
            Consumers.Clear();
            HasConsumers = false;
            return;
        }

        // A session belongs to this camera when its channel list contains the tile's channel.
        // Sessions are ordered by rate, highest first.
        var mine = s.Sessions.Where(x => x.Channels.Contains(tile.Channel)).OrderByDescending(x => x.Bps).ToArray();
        SyncRows(Consumers, mine.Select(x => x.Id).ToArray(), key => new BandwidthConsumerRow(key), (row, i) =>
        {
            var x = mine[i];
            var info = Kinds.GetValueOrDefault(x.Kind, Kinds["other"]);
            var route = RouteOf(x.Route);
            row.Icon = IconOf(info.Icon);
            row.Tint = info.Tint;
            row.Name = x.Name;
            row.RouteLabel = route.Label;
            row.RouteBrush = route.Brush;
            var stream = x.Stream switch
            {
                "main" => Loc.T("جریان اصلی"),
                "rec" => Loc.T("تصویر ضبط‌شده"),
                "mix" => Loc.T("ترکیب چند دوربین"),
                _ => Loc.T("زیرجریان"),
            };
            row.Detail = string.Join(" · ", new[] { x.User, stream }.Where(v => !string.IsNullOrEmpty(v)));
            // A session spread over several channels is shown with an even share per channel. For
            // example, 6 Mbps across 3 channels shows 2 Mbps.
            row.Rate = Rate(x.Channels.Length > 1 ? x.Bps / x.Channels.Length : x.Bps);
        });
        HasConsumers = Consumers.Count > 0;

        // سهم «تماشای زنده» و «زیرجریان/ترکیب» برای همین دوربین — معیارِ سبک انبوهِ مرورگرِ محلی (#٧٢).
        var viewing = mine.Where(x => x.Stream is "main" or "rec")
            .Sum(x => x.Bps / Math.Max(1, x.Channels.Length));
        var combined = mine.Where(x => x.Stream is not ("main" or "rec"))
            .Sum(x => x.Bps / Math.Max(1, x.Channels.Length));
        // With no traffic for this camera, the split chart and its text are emptied, which also
        // avoids dividing by zero.
        StreamSplit = viewing + combined <= 0
            ? Array.Empty<ChartSegment>()
            : new[] { new ChartSegment(viewing, SendBrush), new ChartSegment(combined, ReceiveBrush) };
        StreamSplitText = viewing + combined <= 0 ? ""
            : $"{Loc.T("اصلی")} {Services.PersianDisplay.Digits(Math.Round(viewing / (viewing + combined) * 100).ToString(System.Globalization.CultureInfo.InvariantCulture))}٪ · "
              + $"{Loc.T("زیرجریان")} {Services.PersianDisplay.Digits(Math.Round(combined / (viewing + combined) * 100).ToString(System.Globalization.CultureInfo.InvariantCulture))}٪";
    }

    /// <summary>ردیف‌های پایدار را با فهرست هم‌راستا می‌کند: حذف مازاد، درج کم، و جابه‌جایی با دیفِ
    /// مرتب‌سازی. ردیف‌های ثابت هنگام به‌روزرسانی پنل زنده جا‌به‌جا و پرش نمی‌خورند.</summary>
    internal static void SyncRows<T>(ObservableCollection<T> rows, IReadOnlyList<string> keys,
        Func<string, T> create, Action<T, int> fill) where T : IKeyedRow
    {
        // ۱) ردیف‌هایی که در فهرست تازه نیستند بروند (از آخر، تا اندیس‌ها پایین تغییر نکنند).
        for (var i = rows.Count - 1; i >= 0; i--)
        {
            if (!keys.Contains(rows[i].Key)) rows.RemoveAt(i);
        }
        // ۲) موقعیت هر کلید: ردیف موجود را نگه دار، نبود را درج کن.
        for (var i = 0; i < keys.Count; i++)
        {
            var found = -1;
            for (var j = i; j < rows.Count; j++)
            {
                if (rows[j].Key == keys[i]) { found = j; break; }
            }
            if (found < 0) rows.Insert(i, create(keys[i]));
            else if (found != i) rows.Move(found, i);
            fill(rows[i], i);
        }
    }

    /// <summary>عکس لحظه‌ای هر دوربین (read-only): دیکودِ درون‌حافظه، حداکثر هر ۹۰ ثانیه یک‌بار، و
    /// از هم‌زمان شدن بیش از دو درخواست جلوگیری می‌شود تا سرِ سبکِ دستگاه حفظ شود.</summary>
    private async Task LoadSnapshotAsync(BandwidthCameraTile tile, CancellationToken ct, bool force)
    {
        // Cameras that are off get no image request.
        if (tile.State == "off") return;
        if (!force && _snapshotAt.TryGetValue(tile.Channel, out var at)
            && DateTimeOffset.UtcNow - at < TimeSpan.FromSeconds(90)) return;
        // The time is recorded before the request, so a failed fetch also waits 90 seconds before
        // the next try.
        _snapshotAt[tile.Channel] = DateTimeOffset.UtcNow;
        await _snapshotGate.WaitAsync(ct);
        try
        {
            var data = await _agent.GetCameraSnapshotAsync(tile.Channel, ct);
            // Decoding runs off the UI thread, and the image is scaled to 480 pixels wide; only
            // the assignment to the tile goes to the UI thread.
            var bitmap = await Task.Run(() =>
            {
                using var stream = new MemoryStream(data);
                return Bitmap.DecodeToWidth(stream, 480);
            }, ct);
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => tile.Snapshot = bitmap);
        }
        catch (Exception)
        {
            // تصویر اختیاری است؛ خطای چندباره نباید خودکار دوباره‌تلاشی بسازد.
        }
        finally
        {
            // The slot is released on every path through the try block, so a failed fetch does not
            // shrink the two-slot gate.
            _snapshotGate.Release();
        }
    }

    public static string Rate(double bps) => NetworkRate.Format(bps);

    /// <summary>
    /// The formatted rate is split at its last space into number and unit; for example, a formatted
    /// "12.5 Mbps" would give ("12.5", "Mbps"). Text without a space becomes the value with an
    /// empty unit.
    /// </summary>
    public static (string Value, string Unit) Split(double bps)
    {
        var formatted = NetworkRate.Format(bps);
        var index = formatted.LastIndexOf(' ');
        return index >= 0 ? (formatted[..index], formatted[(index + 1)..]) : (formatted, "");
    }

    /// <summary>حجم کل با یکای دهدهی، همراهِ دقتِ متناسبِ مقدار.</summary>
    public static string Volume(long bytes)
    {
        // Decimal thresholds are used, with precision that shrinks as the value grows. For
        // example, 850,000 gives 850 KB, 45,300,000 gives 45.3 MB, 250,000,000 gives 250 MB,
        // 3,456,000,000 gives 3.46 GB and 150,000,000,000 gives 150.0 GB.
        if (bytes < 1_000_000_000)
        {
            if (bytes < 1_000_000) return (bytes / 1e3).ToString("0", System.Globalization.CultureInfo.InvariantCulture) + " KB";
            return (bytes / 1e6).ToString(bytes < 100_000_000 ? "0.0" : "0", System.Globalization.CultureInfo.InvariantCulture) + " MB";
        }
        if (bytes < 1_000_000_000_000) return (bytes / 1e9).ToString(bytes < 100_000_000_000 ? "0.00" : "0.0", System.Globalization.CultureInfo.InvariantCulture) + " GB";
        return (bytes / 1e12).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " TB";
    }

    /// <summary>قالبِ برچسبِ محور زمانیِ نمودار، بر حسبِ بازهٔ فعال.</summary>
    internal static string TimeLabel(DateTimeOffset time, string range) => range switch
    {
        "live" => time.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
        "1h" or "24h" => time.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture),
        _ => $"{PersianDate(time.DateTime)}{(range == "7d" ? " " + time.ToString("HH:00", System.Globalization.CultureInfo.InvariantCulture) : "")}",
    };

    /// <summary>
    /// Persian month/day of the given time, with Latin digits, since this value is not passed
    /// through PersianDisplay.Digits.
    /// </summary>
    private static string PersianDate(DateTime time)
    {
        var calendar = new PersianDate();
        return $"{calendar.GetMonth(time):00}/{calendar.GetDayOfMonth(time):00}";
    }

    /// <summary>
    /// Cache of resource lookups by key, including null results for keys with no Geometry resource.
    /// </summary>
    private static readonly Dictionary<string, Avalonia.Media.Geometry?> Icons = new();

    internal static Avalonia.Media.Geometry? IconOf(string key)
    {
        if (Icons.TryGetValue(key, out var icon)) return icon;
        // The lookup uses the current application's active theme variant. Whatever the first
        // lookup finds for a key is returned for every later call.
        return Icons[key] = Avalonia.Application.Current?.TryGetResource(key, Avalonia.Application.Current.ActualThemeVariant, out var resource) == true
            ? resource as Avalonia.Media.Geometry
            : null;
    }

    internal static (string Label, IBrush Brush) RouteOf(string route) =>
        Routes.GetValueOrDefault(route, ("—", TrackBrush));
}
