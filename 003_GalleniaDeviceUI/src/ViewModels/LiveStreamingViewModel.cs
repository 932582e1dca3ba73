/*
 * Runs the live-streaming settings page. The view model loads the stream roster, encoder and
 * license state from the agent and keeps one card per target. A poll loop started and stopped by
 * SetActive keeps those cards current. Card actions and editor saves call back into it, and each
 * one ends with a full reload. History is fetched up to 100 entries, skipped when its serialized
 * form is unchanged, and shown ten rows at a time. StreamThumbnails fetches and decodes camera
 * snapshots for camera choices, limits how many run at once, and caches them per channel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Views.SystemSettings;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// System settings → Live streaming: outbound feeds of the licensed camera
/// channels to streaming platforms. What the encoder decision means for the
/// number of concurrent feeds is said in <see cref="EncoderText"/>.
/// </summary>
public sealed partial class LiveStreamingViewModel : ObservableObject
{
    private readonly AgentClient _agent;
    private readonly Func<bool> _isAdmin;
    private readonly Action _openLicense;
    /// <summary>
    /// Token source of the running poll, or null while the page is hidden or the user is not an
    /// admin. Saves and card actions borrow its token, so they are cancelled together with the
    /// poll.
    /// </summary>
    private CancellationTokenSource? _poll;
    /// <summary>
    /// Only the licensed cameras from the last successful fetch. If a later fetch fails, the
    /// previous list is kept and passed on to cards and editors.
    /// </summary>
    private IReadOnlyList<CameraInfo> _cameras = Array.Empty<CameraInfo>();
    /// <summary>
    /// Counts status rounds so that every fifteenth one also reloads history, about every 30
    /// seconds at the 2 s delay.
    /// </summary>
    private int _round;
    /// <summary>
    /// Serialized copy of the last history fetch, compared with each new fetch so an unchanged
    /// result leaves the visible list untouched.
    /// </summary>
    private string _historyJson = "";
    private StreamHistoryEntry[] _historyAll = Array.Empty<StreamHistoryEntry>();

    public const int HistoryPage = 10;

    public ObservableCollection<StreamHistoryRow> History { get; } = new();
    public bool HasHistory => History.Count > 0;
    [ObservableProperty] private bool _historyHasMore;

    public ObservableCollection<StreamCardViewModel> Cards { get; } = new();
    public StreamThumbnails Thumbnails { get; }
    public IReadOnlyList<StreamBrand> Brands { get; }
    public bool HasCards => Cards.Count > 0;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowLock)), NotifyPropertyChangedFor(nameof(ShowEmpty))] private bool _loaded;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanAdd)), NotifyPropertyChangedFor(nameof(ShowLock)), NotifyPropertyChangedFor(nameof(ShowEmpty))] private bool _available = true;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanAdd)), NotifyPropertyChangedFor(nameof(ShowLock)), NotifyPropertyChangedFor(nameof(ShowEmpty))] private bool _licensed = true;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasEncoderText))] private string _encoderText = "";
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasNotice))] private string _notice = "";
    [ObservableProperty, NotifyPropertyChangedFor(nameof(EditorOpen)), NotifyPropertyChangedFor(nameof(CanAdd)), NotifyPropertyChangedFor(nameof(ShowEmpty))] private StreamEditorViewModel? _editor;
    /// <summary>
    /// Limit used until the agent reports its own MaxTargets.
    /// </summary>
    [ObservableProperty] private int _maxTargets = 8;

    /// <summary>
    /// Needs Loaded, so the empty state cannot appear before the first answer; a failed load also
    /// sets Loaded.
    /// </summary>
    public bool ShowEmpty => Loaded && Available && Licensed && Cards.Count == 0 && Editor == null;
    /// <summary>
    /// Example: with MaxTargets 8 and 8 cards, CanAdd is false and Add does nothing.
    /// </summary>
    public bool CanAdd => Licensed && Available && Editor == null && Cards.Count < MaxTargets;

    public bool ShowLock => Loaded && Available && !Licensed;
    public bool EditorOpen => Editor != null;
    public bool HasEncoderText => EncoderText.Length > 0;
    public bool HasNotice => Notice.Length > 0;

    public AgentClient Agent => _agent;

    public LiveStreamingViewModel(AgentClient agent, Func<bool> isAdmin, Action openLicense)
    {
        _agent = agent;
        _isAdmin = isAdmin;
        _openLicense = openLicense;
        Thumbnails = new StreamThumbnails(agent);
        Brands = new[] { "aparat", "youtube", "facebook", "twitch", "custom" }.Select(StreamBrands.For).ToArray();
    }

    /// <summary>
    /// The page owns the poll: status refreshes every two seconds, history every
    /// fifteenth round, both only for an admin and only while the page is shown.
    /// </summary>
    public void SetActive(bool active)
    {
        // Ends any earlier loop first, so repeated calls never leave two loops polling with live
        // tokens.
        _poll?.Cancel();
        _poll?.Dispose();
        _poll = null;
        if (!active || !_isAdmin()) return;
        _poll = new CancellationTokenSource();
        // Started without awaiting; PollAsync catches its own failures.
        _ = PollAsync(_poll.Token);
    }

    private async Task PollAsync(CancellationToken ct)
    {
        // The first full load runs before any delay, so the page fills at once.
        await LoadAsync(ct);
        while (!ct.IsCancellationRequested)
        {
            try { await Task.Delay(2000, ct); }
            catch (OperationCanceledException) { break; }
            // Any failure other than cancellation is swallowed, so one failed round does not end
            // the loop.
            try
            {
                // A full load that ended with a notice is retried before statuses are polled.
                if (HasNotice && Available) { await LoadAsync(ct); continue; }
                // Statuses whose id has no card are ignored, and cards without a status keep their
                // last one.
                foreach (var status in await _agent.GetStreamStatusAsync(ct))
                    Cards.FirstOrDefault(c => c.Id == status.Id)?.Apply(status);
                if (++_round % 15 == 0) await LoadHistoryAsync(ct);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested) { break; }
            catch (Exception) { /* a dead device — the next round retries */ }
        }
    }

    /// <summary>
    /// Full reload used by the poll, SavedAsync and RunAsync. Errors become a Notice instead of
    /// being thrown, and cancellation returns quietly.
    /// </summary>
    public async Task LoadAsync(CancellationToken ct = default)
    {
        try
        {
            var overview = await _agent.GetStreamsAsync(ct);
            if (overview == null)
            {
                // An older agent service without the endpoint.
                Available = false;
                // Available stays false here, so the poll loop does not retry the full load for
                // this notice and goes on polling statuses.
                Loaded = true;
                Notice = "سرویس دستگاه هنوز پخش زنده را پشتیبانی نمی‌کند؛ دستگاه را به‌روزرسانی کنید.";
                return;
            }
            Available = true;
            // A failed camera fetch keeps the earlier _cameras.
            try { _cameras = (await _agent.GetCamerasAsync(ct)).Where(c => c.Licensed).ToArray(); }
            catch (Exception) when (!ct.IsCancellationRequested) { /* names fall back to the bare number */ }
            Licensed = overview.Licensed;
            MaxTargets = overview.MaxTargets;
            // Each known encoder maps to a localized note on concurrent feeds; any other value
            // clears the text, which hides it through HasEncoderText.
            EncoderText = overview.Encoder switch
            {
                "vaapi" or "vaapi-cqp" or "qsv"
                    => Loc.T("انکود با کارت گرافیک فعال است؛ حداکثر دو پخش هم‌زمان."),
                "x264" => Loc.T("انکودر نرم‌افزاری؛ حداکثر یک پخش هم‌زمان."),
                _ => "",
            };

            // Reconcile by id — an unchanged roster keeps its cards; a changed one
            // is rebuilt, reusing the cards whose ids remain.
            var ids = overview.Targets.Select(t => t.Id).ToArray();
            // Any change in membership or order triggers a rebuild. Example: cards [a, b] and
            // targets [b, c] become [b kept, new c].
            if (!ids.SequenceEqual(Cards.Select(c => c.Id)))
            {
                var kept = Cards.ToDictionary(c => c.Id);
                Cards.Clear();
                foreach (var id in ids)
                    Cards.Add(kept.TryGetValue(id, out var card) ? card : new StreamCardViewModel(this));
            }
            // Cards now match ids in count and order, so index i pairs each card with target i and
            // its status.
            for (var i = 0; i < ids.Length; i++)
            {
                Cards[i].SetTarget(overview.Targets[i], _cameras);
                var status = overview.Status.FirstOrDefault(s => s.Id == ids[i]);
                if (status != null) Cards[i].Apply(status);
            }
            // Changing the collection does not raise these computed properties, so they are raised
            // by hand.
            OnPropertyChanged(nameof(HasCards));
            OnPropertyChanged(nameof(ShowEmpty));
            OnPropertyChanged(nameof(CanAdd));
            await LoadHistoryAsync(ct);
            // Clearing Notice only after full success is what stops the poll from retrying the
            // full load.
            Notice = "";
            Loaded = true;
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { }
        catch (AgentApiException ex) { Notice = ex.Message; Loaded = true; }
        catch (Exception)
        {
            // A failure caused by cancellation changes nothing, so a page that was just hidden
            // shows no error.
            if (!ct.IsCancellationRequested)
            {
                Notice = "دریافت تنظیمات پخش زنده انجام نشد؛ دوباره تلاش می‌شود.";
                Loaded = true;
            }
        }
    }

    [RelayCommand]
    private void OpenLicense() => _openLicense();

    private async Task LoadHistoryAsync(CancellationToken ct)
    {
        StreamHistoryEntry[] rows;
        // If the fetch fails, the current list and its cached copy stay as they were.
        try { rows = await _agent.GetStreamHistoryAsync(100, ct); }
        catch (Exception) when (!ct.IsCancellationRequested) { return; }
        var json = JsonSerializer.Serialize(rows, StreamJson.Default.StreamHistoryEntryArray);
        if (json == _historyJson) return;
        _historyJson = json;
        _historyAll = rows;
        // Example: after the user has expanded to 30 rows, a changed fetch rebuilds 30 rows; the
        // list never shows fewer than 10.
        var show = Math.Max(HistoryPage, History.Count); // a poll must not fold the expanded list back
        History.Clear();
        foreach (var r in rows.Take(show)) History.Add(new StreamHistoryRow(r));
        HistoryHasMore = History.Count < rows.Length;
        OnPropertyChanged(nameof(HasHistory));
    }

    [RelayCommand]
    private void ShowMoreHistory()
    {
        // Appends the next page from the cached fetch. Example: with 100 rows and 20 shown, rows
        // 21 to 30 are added.
        foreach (var r in _historyAll.Skip(History.Count).Take(HistoryPage))
            History.Add(new StreamHistoryRow(r));
        HistoryHasMore = History.Count < _historyAll.Length;
    }

    /// <summary>Transferred volume from the agent's byte count — megabytes below a gigabyte.</summary>
    public static string Volume(long bytes) => bytes >= 1_000_000_000
        ? Loc.T(PersianDisplay.Size(bytes))
        : PersianDisplay.Digits(Loc.T(FormattableString.Invariant($"{Math.Max(0, bytes) / 1_000_000.0:0.#} مگابایت")));

    /// <summary>The encoder decision word — shared by the page and the history rows.</summary>
    public static string EncoderName(string encoder) => Loc.T(encoder switch
    {
        "vaapi" or "qsv" => "کارت گرافیک",
        "vaapi-cqp" => "کارت گرافیک (کیفیت ثابت)",
        "x264" => "پردازنده",
        "copy" => "بدون تبدیل",
        _ => "",
    });

    [RelayCommand]
    private void Add()
    {
        // Checked again because the command can be invoked whether or not CanAdd allows it.
        if (!CanAdd) return;
        // A null target opens the editor for a new stream.
        Editor = new StreamEditorViewModel(this, _agent, null, _cameras);
    }

    public void Edit(StreamCardViewModel card)
    {
        // Only one editor can be open at a time, and a card whose target has not loaded yet cannot
        // be edited.
        if (Editor != null || card.Target == null) return;
        Editor = new StreamEditorViewModel(this, _agent, card.Target, _cameras);
    }

    public void CloseEditor()
    {
        Editor?.Close();
        Editor = null;
    }

    /// <summary>A save came back: close the form and reload the roster.</summary>
    public async Task SavedAsync()
    {
        CloseEditor();
        // With no poll running, the reload gets a default token and cannot be cancelled.
        await LoadAsync(_poll?.Token ?? default);
    }

    public async Task RunAsync(StreamCardViewModel card, Func<CancellationToken, Task> action, string failed)
    {
        // Marks the card busy and clears its previous error before the action runs.
        card.Busy = true;
        card.ActionError = "";
        try
        {
            // The reload runs only after a successful action. LoadAsync reports its own errors, so
            // the catches below mostly see failures from the action itself.
            await action(_poll?.Token ?? default);
            await LoadAsync(_poll?.Token ?? default);
        }
        catch (AgentApiException ex) { card.ActionError = Loc.T(ex.Message); }
        catch (Exception) { card.ActionError = Loc.T(failed); }
        finally { card.Busy = false; }
    }

    public Task StartStopAsync(StreamCardViewModel card, bool start) =>
        RunAsync(card, ct => _agent.StartStreamAsync(card.Id, start, ct), start ? "شروع پخش انجام نشد." : "توقف پخش انجام نشد.");

    public Task DeleteAsync(StreamCardViewModel card) =>
        RunAsync(card, ct => _agent.DeleteStreamAsync(card.Id, ct), "حذف مقصد پخش انجام نشد.");
}

/// <summary>
/// channel → camera snapshot JPEG decoded small for the preview cards. One
/// request is in flight per camera, at most two overall, and the decode is
/// capped at 192 px wide. A decoded snapshot stays cached.
/// </summary>
public sealed class StreamThumbnails(AgentClient agent)
{
    private AgentClient _agent = agent;
    /// <summary>
    /// Entries are never removed, so each decoded bitmap lives as long as this object.
    /// </summary>
    private readonly Dictionary<int, Bitmap> _cache = new();
    /// <summary>
    /// Guarded by the same lock as _cache, so the cache check and pending check stay consistent.
    /// </summary>
    private readonly HashSet<int> _pending = new();
    /// <summary>
    /// Allows at most two snapshot fetches and decodes at once, across all channels.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(2, 2);

    public Bitmap? Cached(int channel)
    {
        lock (_cache) return _cache.GetValueOrDefault(channel);
    }

    public async Task LoadAsync(StreamCameraChoice choice, CancellationToken ct)
    {
        var channel = choice.Camera.Channel;
        if (Cached(channel) is { } hit) { choice.Snapshot = hit; return; }
        // A channel already in flight returns at once without setting Snapshot on this choice.
        lock (_cache) if (!_pending.Add(channel)) return;
        // Release must only follow a successful WaitAsync; a cancelled wait would otherwise
        // release a slot it never took.
        var acquired = false;
        try
        {
            await _gate.WaitAsync(ct);
            acquired = true;
            var bytes = await _agent.GetCameraSnapshotAsync(channel, ct);
            // Decodes off the UI thread at 192 px wide; the height follows the aspect ratio.
            var bitmap = await Task.Run(() =>
            {
                using var stream = new MemoryStream(bytes);
                return Bitmap.DecodeToWidth(stream, 192);
            }, ct);
            lock (_cache) _cache[channel] = bitmap;
            // Snapshot is set on the UI thread because views read it.
            await Dispatcher.UIThread.InvokeAsync(() => choice.Snapshot = bitmap);
        }
        catch (Exception) { /* stopped camera / dead device — the card keeps its placeholder */ }
        finally
        {
            if (acquired) _gate.Release();
            // Removing the channel in finally lets a failed channel be tried again on a later
            // call.
            lock (_cache) _pending.Remove(channel);
        }
    }
}
