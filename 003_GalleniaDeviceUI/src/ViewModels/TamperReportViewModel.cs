/*
 * Drives the tamper report screen by polling the agent for a report and folding it into summary
 * strings, an event list and camera tiles, with pictures loaded in the background. SetActive
 * starts or stops one poll loop, and each successful tick passes the report to Apply. Apply keeps
 * the last report so the open/all toggle can re-render without a fetch. It updates the Events and
 * Cameras collections in place by id, so rows keep their loaded pictures and only new rows or
 * rechecked cameras trigger picture requests. Row actions go through ActAsync, which posts the
 * action and then applies a fresh report.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// Tamper report screen root: four summary strips, the event rows with their
/// before/after pictures, the camera tiles, and the row actions. State comes
/// from the agent's tamper report, polled every 20 seconds while the screen
/// is active.
/// </summary>
public sealed partial class TamperReportViewModel : ObservableObject
{
    private readonly AgentClient agent;
    private readonly Func<bool> isAdmin;
    /// <summary>
    /// Source for the running poll loop, null while inactive; SetActive cancels and replaces it, so
    /// only the newest loop holds an uncanceled token.
    /// </summary>
    private CancellationTokenSource? poll;
    /// <summary>
    /// Most recent report given to Apply, which lets OnShowAllChanged rebuild the list without
    /// waiting for a poll.
    /// </summary>
    private TamperReport? _last;

    public TamperReportViewModel(AgentClient agent, Func<bool> isAdmin)
    {
        this.agent = agent;
        this.isAdmin = isAdmin;
    }

    public ObservableCollection<TamperEventRow> Events { get; } = new();

    public ObservableCollection<TamperCameraTile> Cameras { get; } = new();

    [ObservableProperty]
    private bool _loaded;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasNotice))]
    private string _notice = "";

    [ObservableProperty]
    private string _openCount = "—";

    [ObservableProperty]
    private string _openNote = "";

    [ObservableProperty]
    private string _healthyCount = "—";

    [ObservableProperty]
    private string _healthyNote = "";

    [ObservableProperty]
    private string _learningCount = "—";

    [ObservableProperty]
    private string _learningNote = "";

    [ObservableProperty]
    private string _sentCount = "—";

    /// <summary>True once the history toggle points at "all": the list shows every event, otherwise only open ones.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowOpen))]
    private bool showAll;

    [ObservableProperty]
    private bool _hasEvents;

    [ObservableProperty]
    private bool _hasCameras;

    [ObservableProperty]
    private string _intervalText = "";

    public bool HasNotice => Notice.Length > 0;

    public bool ShowOpen => !ShowAll;

    partial void OnShowAllChanged(bool value)
    {
        // Before the first report arrives there is nothing to filter, so the toggle takes effect
        // on the next Apply.
        if (_last is not null)
            Apply(_last);
    }

    public void SetActive(bool active)
    {
        // Any existing loop is torn down first, so calling SetActive(true) twice does not start
        // two loops.
        poll?.Cancel();
        poll?.Dispose();
        poll = null;
        // isAdmin is checked at each activation, so non-admin users never poll.
        if (!active || !isAdmin())
            return;
        poll = new CancellationTokenSource();
        _ = PollAsync(poll.Token);
    }

    [RelayCommand]
    private void ShowOpenEvents() => ShowAll = false;

    [RelayCommand]
    private void ShowAllEvents() => ShowAll = true;

    private async Task PollAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                var report = await agent.GetTamperReportAsync(ct);
                // A cancel that lands after the response arrived must not update an inactive
                // screen.
                if (ct.IsCancellationRequested)
                    break;
                // A null report only sets a fixed notice; the existing rows and counts are left as
                // they were.
                if (report is null)
                {
                    Notice = "سرویس دستگاه هنوز این گزارش را ندارد؛ دستگاه را به‌روزرسانی کنید.";
                }
                else
                {
                    Notice = "";
                    Apply(report);
                }

                // Loaded turns true after the first attempt whatever its outcome, so the screen
                // leaves its loading state even on failure.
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
                Notice = "دریافت گزارش انجام نشد؛ دوباره تلاش می‌شود.";
                Loaded = true;
            }

            try
            {
                // The wait follows every attempt, failed ones included; cancellation during the
                // wait ends the loop.
                await Task.Delay(20_000, ct);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Formats with the invariant culture before handing the text to PersianDisplay.Digits for
    /// display.
    /// </summary>
    internal static string Count(int n) => PersianDisplay.Digits(n.ToString(CultureInfo.InvariantCulture));

    public void Apply(TamperReport report)
    {
        _last = report;
        // State is compared exactly, so only events whose State is "open" count as open.
        var open = report.Events.Where(e => e.State == "open").ToArray();
        OpenCount = Count(open.Length);
        // The note lists each distinct kind title once, translated through Loc.T and joined with a
        // separator passed through Loc.Digits.
        OpenNote = open.Length == 0
            ? "همه‌چیز عادی است"
            : LicenseEntryRow.Translated(string.Join(Loc.Digits("، "),
                open.Select(e => TamperEventRow.KindTitle(e.Kind)).Distinct().Select(Loc.T)));

        // Disabled cameras are left out of the healthy and learning figures; five cameras with
        // four enabled, three of them "ok", give 3 out of 4.
        var enabled = report.Cameras.Where(c => c.Enabled).ToArray();
        var healthy = enabled.Count(c => c.State == "ok");
        HealthyCount = Count(healthy);
        HealthyNote = PersianDisplay.Digits($"از {enabled.Length} دوربین زیر نظر");

        var learning = enabled.Where(c => c.State == "learning").ToArray();
        LearningCount = Count(learning.Length);
        LearningNote = learning.Length == 0
            ? "تصویر مرجع همهٔ دوربین‌ها آماده است"
            : "حدود ۱۰ دقیقه پس از شروع";

        // Counts notified events across the whole report, regardless of the open/all toggle.
        SentCount = Count(report.Events.Count(e => e.Notified));
        // Integer division: an IntervalSeconds of 600 shows 10 minutes, and 90 shows 1.
        IntervalText = PersianDisplay.Digits($"هر دوربین هر {report.IntervalSeconds / 60} دقیقه بررسی می‌شود");

        var shown = (ShowAll ? report.Events : open).ToArray();
        var ids = shown.Select(e => e.Id).ToHashSet();
        // First drop rows whose id is no longer shown, walking backwards so removals do not shift
        // indexes still to be visited.
        for (var i = Events.Count - 1; i >= 0; i--)
            if (!ids.Contains(Events[i].Id))
                Events.RemoveAt(i);
        // Then walk shown in order, inserting or moving rows so Events[i] matches shown[i]; rows
        // [A,C] with shown [A,B,C] get B inserted at 1.
        for (var i = 0; i < shown.Length; i++)
        {
            var row = Events.FirstOrDefault(x => x.Id == shown[i].Id);
            if (row is null)
            {
                row = new TamperEventRow(this, shown[i].Id);
                // Pictures are fetched once when a row is created; existing rows keep the ones
                // they already have.
                Events.Insert(Math.Min(i, Events.Count), row);
                _ = LoadEventPicturesAsync(row);
            }
            else if (Events.IndexOf(row) != i)
            {
                Events.Move(Events.IndexOf(row), i);
            }

            row.Update(shown[i]);
        }

        HasEvents = Events.Count > 0;

        // Cameras are removed and inserted the same way, but existing tiles are not moved, so they
        // keep their current position.
        var cameraIds = report.Cameras.Select(c => c.CameraId).ToHashSet();
        for (var i = Cameras.Count - 1; i >= 0; i--)
            if (!cameraIds.Contains(Cameras[i].CameraId))
                Cameras.RemoveAt(i);
        for (var i = 0; i < report.Cameras.Length; i++)
        {
            var camera = report.Cameras[i];
            var tile = Cameras.FirstOrDefault(x => x.CameraId == camera.CameraId);
            if (tile is null)
            {
                tile = new TamperCameraTile(this, camera.CameraId);
                Cameras.Insert(Math.Min(i, Cameras.Count), tile);
            }

            // Compared before Update overwrites CheckedAt, so a picture is refetched only after
            // the camera was rechecked and reports a picture.
            var changed = tile.CheckedAt != camera.CheckedAt;
            tile.Update(camera);
            if (changed && camera.HasPicture)
                _ = LoadCameraPictureAsync(tile);
        }

        HasCameras = Cameras.Count > 0;
    }

    private async Task LoadEventPicturesAsync(TamperEventRow row)
    {
        // The two fetches run one after the other, and a failed fetch leaves that side null.
        row.Before = await PictureAsync($"events/{row.Id}/before");
        row.After = await PictureAsync($"events/{row.Id}/after");
    }

    private async Task LoadCameraPictureAsync(TamperCameraTile tile)
    {
        // If the fetch yields null, the previous picture is kept instead of blanking the tile.
        tile.Picture = await PictureAsync($"cameras/{tile.Channel}/picture") ?? tile.Picture;
    }

    private async Task<Bitmap?> PictureAsync(string path)
    {
        try
        {
            var bytes = await agent.GetTamperPictureAsync(path);
            if (bytes is null)
                return null;
            // Decoding runs on a worker thread and scales the image to 480 pixels wide.
            return await Task.Run<Bitmap?>(() =>
            {
                using var stream = new MemoryStream(bytes);
                return Bitmap.DecodeToWidth(stream, 480, BitmapInterpolationMode.HighQuality);
            });
        }
        catch (Exception)
        {
            // "No picture yet" placeholder.
            return null;
        }
    }

    /// <summary>
    /// The notice reports the action's outcome and is cleared on success.
    /// </summary>
    internal async Task ActAsync(string path)
    {
        try
        {
            await agent.TamperActionAsync(path);
            Notice = "";
        }
        catch (AgentApiException ex)
        {
            Notice = ex.Message;
        }
        catch (Exception)
        {
            Notice = "انجام نشد؛ دوباره امتحان کنید.";
        }

        try
        {
            // Mirror the action without waiting for the next 20-second tick.
            var report = await agent.GetTamperReportAsync();
            if (report is not null)
                Apply(report);
        }
        catch (Exception)
        {
            // The next poll tick recovers.
        }
    }
}
