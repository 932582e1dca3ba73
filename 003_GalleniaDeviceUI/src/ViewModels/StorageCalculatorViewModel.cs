/*
 * Estimates recording storage from per-row camera bitrates, a schedule factor, retention days and
 * installed capacity, and turns the results into display strings for daily use, recommended
 * capacity and retention. Rows can be typed by hand or filled from the agent's camera list,
 * recording stats and relay stream metrics. Opening the view while it is not yet initialized runs
 * FillCommand, which awaits whatever Refresh delegate is set. Any row edit, row add or remove, or
 * change of schedule, days or installed capacity reruns Recalculate, so the outputs follow the
 * inputs.
 */
using System.Collections.Specialized;
using System.Globalization;
using System.Net.Http;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// فضای لازم برای ضبط را بر اساس نرخ بیت دوربین‌ها، برنامه ضبط و مدت نگهداری برآورد می‌کند.
/// </summary>
public sealed partial class StorageCalculatorViewModel : ObservableObject
{
    public System.Collections.ObjectModel.ObservableCollection<StorageEstimateRow> Rows { get; } = [];
    /// <summary>
    /// Factor is the share of the day that is recorded and scales the daily size directly.
    /// </summary>
    public StorageEstimateOption[] Schedules { get; } =
    [
        new("ضبط پیوسته، ۲۴ ساعت", 1.0),
        new("ساعات کاری، حدود ۱۰ ساعت", 0.42),
        new("حرکت در محیط کم‌تردد", 0.30),
        new("حرکت در محیط پرتردد", 0.55)
    ];
    [ObservableProperty] private StorageEstimateOption _schedule;
    [ObservableProperty] private string _days = "30";
    [ObservableProperty] private string _installedTb = "";
    [ObservableProperty] private string _daily = "—";
    [ObservableProperty] private string _recommended = "—";
    [ObservableProperty] private string _retention = "—";
    [ObservableProperty] private string _estimateNotice;
    [ObservableProperty] private bool _open;
    /// <summary>
    /// Holds the rows whose PropertyChanged is hooked, so removed rows can be unhooked and no row
    /// is hooked twice.
    /// </summary>
    private readonly HashSet<StorageEstimateRow> _observedRows = [];
    /// <summary>
    /// Set only after cameras were loaded, so an empty or failed fill is retried the next time the
    /// view opens.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// Stops overlapping fills and is cleared in finally, even on failure.
    /// </summary>
    private bool _loading;
    private bool _capacityInitialized;
    public System.Func<Task> Refresh { get; set; }
    public IAsyncRelayCommand FillCommand { get; }
    public StorageCalculatorViewModel()
    {
        _schedule = Schedules[0];
        // Refresh is read once into a local, so the null check and the call see the same delegate;
        // if none is set the command just completes.
        FillCommand = new AsyncRelayCommand(async () => { var r = Refresh; if (r != null) await r(); });
        Rows.CollectionChanged += OnRowsChanged;
        // Added after subscribing, so the starting row is observed and counted.
        Rows.Add(new("ورودی دستی"));
    }
    public void SetInitialCapacity(long bytes)
    {
        // Only the first positive capacity is used, and it never overwrites a typed value; 4e12
        // bytes becomes "4".
        if (_capacityInitialized || bytes <= 0) return;
        _capacityInitialized = true;
        if (string.IsNullOrWhiteSpace(InstalledTb)) InstalledTb = (bytes / 1e12).ToString("0.###", CultureInfo.InvariantCulture);
    }

    public async Task FillAsync(AgentClient agent, CancellationToken ct)
    {
        if (_loading) return;
        _loading = true;
        try
        {
            var cameras = await agent.GetCamerasAsync(ct);
            IReadOnlyList<CameraRecordingStats> stats = Array.Empty<CameraRecordingStats>();
            // Stats and relay metrics are optional, so HTTP or JSON errors leave them empty; a
            // failed camera list goes to the outer catch instead.
            try { stats = await agent.GetCameraStatsAsync(ct); }
            catch (HttpRequestException) { } catch (JsonException) { }
            var streams = Array.Empty<StreamMetric>();

            try
            {
                var relay = await agent.GetRelayStatusAsync(ct);
                streams = WorkspaceViewModel.ReadStreamMetrics(relay);
            }
            catch (HttpRequestException) { }
            catch (JsonException) { }
            ct.ThrowIfCancellationRequested();

            // With no cameras the current rows are kept and _initialized stays false.
            if (cameras.Count == 0)
            {
                EstimateNotice = "دوربینی ثبت نشده است. مشخصات را دستی وارد کنید.";
                return;
            }
            // Clear raises CollectionChanged, which unhooks every old row.
            Rows.Clear();
            foreach (var camera in cameras.OrderBy(camera => camera.Channel))
            {
                var statsItem = stats.FirstOrDefault(item => item.Channel == camera.Channel);
                var row = new StorageEstimateRow(camera.Name);
                var mainStream = streams.FirstOrDefault(item => item.Channel == camera.Channel && item.Profile == "اصلی");
                // Live main-stream kbps is preferred over recorded stats and divided into Mbps;
                // 4096 kbps gives "4.096".
                if (mainStream?.Fps is { } fps && fps > 0) row.Fps = fps.ToString("0.#", CultureInfo.InvariantCulture);
                // آمار رهگیری زنده دقیق‌تر از Probe سیستمی است اما هر دو مقدار واقعی دوربین هستند.
                if ((mainStream?.Kbps is { } livePs && livePs > 0) || statsItem?.BitrateKbps is { } ps && ps > 0)
                    row.Bitrate = ((mainStream?.Kbps is { } livePs2 && livePs2 > 0 ? livePs2 : statsItem!.BitrateKbps!.Value) / 1000d).ToString("0.###", CultureInfo.InvariantCulture);
                // "1920x1080" gives 2.0736 megapixels, and the Resolutions key closest to that is
                // chosen.
                var dims = statsItem?.Resolution?.Split(['x', '×', 'X']);
                if (dims != null && dims.Length == 2 && int.TryParse(dims[0].Trim(), out var w) && int.TryParse(dims[1].Trim(), out var h))
                    row.Resolution = row.Resolutions.MinBy(option => Math.Abs(option.Key - (double)w * h / 1e6));
                // Only codecs containing "264" pick the second option; others keep the row
                // default.
                if (statsItem?.Codec?.Contains("264", StringComparison.OrdinalIgnoreCase) == true) row.Codec = row.Codecs[1];
                Rows.Add(row);
            }
            _initialized = true;
            EstimateNotice = Rows.Any(row => string.IsNullOrEmpty(row.Bitrate))
                ? "کانال‌های ثبت‌شده بارگذاری شدند. موارد بدون نرخ ثبت‌شده برآوردی هستند."
                : "نرخ‌ها از آمار ضبط کانال‌ها پر شدند و قابل ویرایش‌اند.";
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
        }
        catch (Exception)
        {
            EstimateNotice = "خواندن دوربین‌ها انجام نشد. ورودی دستی در دسترس است.";
        }
        finally { _loading = false; }
    }

    [RelayCommand] private void AddRow() => Rows.Add(new("گروه دستی"));
    [RelayCommand] private void RemoveRow(StorageEstimateRow row) => Rows.Remove(row);
    private void OnRowsChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        foreach (var row in _observedRows.Where(row => !Rows.Contains(row)).ToArray())
        {
            row.PropertyChanged -= OnRowChanged;
            _observedRows.Remove(row);
        }
        // HashSet.Add returns false for rows already observed, so only new rows are hooked.
        foreach (var row in Rows.Where(_observedRows.Add)) row.PropertyChanged += OnRowChanged;
        Recalculate();
    }
    private void OnRowChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args) => Recalculate();

    private void Recalculate()
    {
        var daysValid = Parse(Days) is >= 1 and <= 3650;
        // 1 Mbps for 86400 seconds is 10.8 GB; 4 Mbps of continuous recording gives 43.2 GB per
        // day.
        var daily = Rows.Sum(row => row.TotalMbps) * 10.8 * (Schedule?.Factor ?? 1);
        // Adds 3% and 15% margins; 43.2 GB over 30 days is 1296 GB, then 1535.1 GB, shown as 1.54
        // terabytes.
        var recommended = daily * Parse(Days) * 1.03 * 1.15;
        Daily = daily > 0 ? Format($"{daily:0.##} گیگابایت") : "—";
        // Days outside 1 to 3650 show a dash.
        Recommended = daysValid && recommended > 0 ? recommended >= 1000 ? Format($"{recommended / 1000:0.##} ترابایت") : Format($"{recommended:0.##} گیگابایت") : "—";

        // Counts 970 GB usable per installed TB; 4 TB at 43.2 GB per day gives 89.8 days.
        Retention = daily > 0 && Parse(InstalledTb) is var installed and > 0
            ? Format($"{installed * 970 / daily:0.#} روز")
            : "—";
    }
    internal static double Parse(string text)
    {
        // Persian and Arabic-Indic digits become ASCII and the Arabic decimal separator becomes a
        // dot; null is treated as empty.
        var normalized = new string((text ?? "").Select(c => c is >= '۰' and <= '۹' ? (char)('0' + c - '۰') : c is >= '٠' and <= '٩' ? (char)('0' + c - '٠') : c == '٫' ? '.' : c).ToArray());
        // Unparseable or infinite text yields 0, which the outputs treat as missing.
        return double.TryParse(normalized, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) && double.IsFinite(value) ? value : 0;
    }
    /// <summary>
    /// Numbers are formatted with the invariant culture before being passed to
    /// PersianDisplay.Digits.
    /// </summary>
    private static string Format(FormattableString value) => PersianDisplay.Digits(FormattableString.Invariant(value));
    partial void OnScheduleChanged(StorageEstimateOption value) => Recalculate();
    partial void OnDaysChanged(string value) => Recalculate();
    partial void OnInstalledTbChanged(string value) => Recalculate();
    partial void OnOpenChanged(bool value) { if (value && !_initialized) FillCommand.Execute(null); }
}
