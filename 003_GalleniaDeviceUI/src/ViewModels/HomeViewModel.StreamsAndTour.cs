using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Walls;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class HomeViewModel : PageViewModel
{
    /// Limits the live streams this machine decodes: a per-machine budget, a
    /// per-agent cap and a smaller budget for main-profile streams. A slot past
    /// a limit shows a notice instead of its stream.
    private void ApplyStreamBudget()
    {
        IReadOnlyList<ILiveSource>? sources = Sources;
        // With no sources, or while one camera is focused, no budgeting happens and slots keep the
        // state of the last pass.
        if (sources is not { Count: > 0 } || Focused is not null)
        {
            return;
        }
        int budget = UiPlatform.Current.LiveStreamLimit;
        int stageBudget = UiPlatform.Current.LiveMainStreamLimit;
        var used = 0;
        var mainUsed = 0;
        var usedByAgent = new Dictionary<string, int>();
        // ToDictionary throws on a duplicate key, so Tiles must hold each CameraId once.
        var parentByCamera = Tiles.ToDictionary(camera => camera.CameraId);
        foreach (var slot in VisibleTiles)
        {
            // Downgraded is reset on every pass, so only slots downgraded in this pass carry the
            // flag.
            slot.Downgraded = false;
            if (slot.Issue == "limit")
            {
                // A previous pass hit a limit on this slot; budgets may have
                // freed up since. Clear that state before deciding again.
                ClearIssue(slot);
            }
            if (slot.HasCamera && !slot.HasIssue && IsMainStream(slot.LiveUri))
            {
                // Main-profile streams have their own, smaller budget on this
                // machine; past it a slot falls back to the camera's grid stream.
                if (mainUsed >= stageBudget)
                {
                    string? preview = parentByCamera.GetValueOrDefault(slot.CameraId)?.LiveUri;
                    // The fallback is accepted only if the grid tile has a non-empty URI that is
                    // not itself a main stream. Otherwise the slot gets the notice. A downgraded
                    // slot still goes on to the machine and agent budgets below with its grid URI.
                    if (preview is { Length: > 0 } && !IsMainStream(preview))
                    {
                        slot.LiveUri = preview;
                        slot.Downgraded = true;
                    }
                    else
                    {
                        slot.IssueTitle = PersianDisplay.Digits(
                            $"حد جریان\u200cهای کیفیت اصلی این رایانه ({stageBudget})");
                        slot.IssueDetail = "این دوربین جریان فرعی ندارد؛ یکی از کاشی\u200cهای تکی یا بزرگ را ببندید.";
                        slot.IssueAction = null;
                        slot.IssueDanger = false;
                        slot.IssueMuted = false;
                        slot.IssueIcon = Application.Current?.TryGetResource(
                            "IconWarning", null, out object? wg) == true ? wg as Geometry : null;
                        slot.Issue = "limit";
                        slot.LiveUri = null;
                        // A main-profile slot refused here skips the machine and agent budgets
                        // below, so it takes no place in either.
                        continue;
                    }
                }
                else
                {
                    ++mainUsed;
                }
            }

            if (slot.HasIssue)
            {
                // A slot showing an issue holds no stream.
                slot.LiveUri = null;
                continue;
            }
            if (slot.HasCamera
                && !string.IsNullOrEmpty(slot.LiveUri))
            {
                var holder = sources.FirstOrDefault(s => s.Key == slot.ServerKey);
                int held = holder is null ? 0 : usedByAgent.GetValueOrDefault(holder.Key);
                // A slot whose ServerKey matches no source has no agent cap and counts only
                // against the machine budget.
                int agentCap = holder is null ? int.MaxValue
                    : UiPlatform.Current.LiveStreamLimitFor(holder);
                // Slots are served in VisibleTiles order, so the later slots are refused. For
                // example, with a budget of 4 and six cameras on screen, the fifth and sixth slots
                // show the notice.
                if (used < budget && held < agentCap)
                {
                    ++used;
                    if (holder is not null)
                    {
                        usedByAgent[holder.Key] = held + 1;
                    }
                }
                else
                {
                    // The machine budget is tested first, so reaching the agent branch means used
                    // < budget and held >= agentCap. That can only happen when holder is non-null,
                    // because a missing holder gets an agentCap of int.MaxValue.
                    slot.IssueTitle = used >= budget
                        ? PersianDisplay.Digits($"حد جریان\u200cهای این رایانه ({budget})")
                        : PersianDisplay.Digits($"حد پخش {holder!.Name} از این مسیر ({agentCap})");
                    slot.IssueDetail = "برای دیدن این دوربین یکی از کاشی\u200cها را ببندید یا چیدمان کوچک\u200cتری انتخاب کنید.";
                    slot.IssueAction = null;
                    slot.IssueDanger = false;
                    slot.IssueMuted = false;
                    slot.IssueIcon = Application.Current is { } app
                        && app.TryGetResource("IconWarning", null, out object? g)
                        ? g as Geometry : null;
                    slot.Issue = "limit";
                    slot.LiveUri = null;
                }
            }
        }
    }

    /// Browser main-profile streams carry the "web-main:" scheme; other URIs
    /// are unaffected.
    private static bool IsMainStream(string? uri)
        => uri?.StartsWith("web-main:", StringComparison.Ordinal) == true;

    /// The stream a visible slot holds on screen: the main stream in a single
    /// view (unless "-" chose the grid stream outside a tour), the grid stream
    /// otherwise.
    private string? HeldStream(LiveTileViewModel t)
        => Columns == 1 ? UseSubStream && !TourEnabled ? t.LiveUri ?? t.MainUri : t.MainUri ?? t.LiveUri
        : t.LiveUri;

    /// States where re-requesting a stream (sub or main profile) only fails the
    /// same way.
    private static bool Unavailable(string state)
        => state is "offline" or "unreachable" or "auth-required"
            or "credentials-rejected" or "no-stream" or "disabled-license";

    /// Next tour page: the first one whose cameras are actually usable, so a
    /// page of offline cameras does not hold the full interval for the wall.
    private int NextTourPage()
    {
        var activeTiles = LayoutTiles();
        var byId = Tiles.ToDictionary(camera => camera.CameraId);
        // Candidates are taken in order from the page after the current one, wrapping around. For
        // example, with PageCount 3 and PageIndex 2, the order is 0, then 1. A page with no
        // cameras counts as usable.
        for (int step = 1; step < PageCount; step++)
        {
            int candidate = (PageIndex + step) % PageCount;
            var pageCameras = Enumerable.Range(candidate * PageSize, PageSize)
                .Select(index => SlotCamera(activeTiles, byId, index))
                .OfType<LiveTileViewModel>().ToArray();
            if (pageCameras.Length == 0 || pageCameras.Any(c => !Unavailable(c.State)))
            {
                return candidate;
            }
        }
        // If every other page is unusable, the tour still moves to the plain next page. With a
        // single page this returns 0.
        return (PageIndex + 1) % PageCount;
    }

    /// A camera's source: the main stream only for a single-camera view, the
    /// configured one ("-" toggles) otherwise; a missing primary falls back.
    private string? StreamFor(LiveTileViewModel? camera, bool single)
        => camera is null ? null
        : single ? !UseSubStream ? camera.MainUri ?? camera.LiveUri
            : camera.LiveUri ?? camera.MainUri
        : camera.LiveUri;

    /// Single-camera views only: one stream is affordable, so "-" switches to
    /// the true high quality stream and back instead of the grid's.
    [RelayCommand]
    private void ToggleStreamQuality()
    {
        if (!IsSingleView)
        {
            return;
        }
        UseSubStream = !UseSubStream;
        UpdatePage();
    }

    private async Task LoadFeaturesAsync(
        LiveTileViewModel tile, string key, bool loadOrientation, bool probeAudio)
    {
        // The gate runs one probe at a time. It is released in finally so that a failing probe
        // does not block the others.
        await _featureGate.WaitAsync();
        try
        {
            var channel = tile.Channel;
            // A result counts only while the page is active and the tile still shows the same
            // camera with the same feature key.
            bool IsCurrent() => _isActive && tile.Channel == channel
                && _featureKeys.GetValueOrDefault(tile.CameraId) == key;
            if (loadOrientation)
            {
                // The revision is read before the request and passed with the result to
                // SetFetched.
                var revision = CameraDisplayOrientation.Revision(channel);
                try
                {
                    var orientation = await AgentFor(channel).GetCameraOrientationAsync(
                        LiveChannels.Device(channel));
                    if (IsCurrent() && orientation is not null)
                    {
                        CameraDisplayOrientation.SetFetched(channel, orientation, revision);
                    }
                }
                catch (Exception) { } // optional per-camera metadata
            }

            if (!probeAudio || !IsCurrent())
            {
                return;
            }
            var audio = await AgentFor(channel).GetCameraAudioAsync(LiveChannels.Device(channel));
            // The page may have changed during the request, so the result is applied only while
            // IsCurrent still holds.
            if (!IsCurrent())
            {
                return;
            }
            tile.AudioOnMain = audio?.Main == true;
            // A camera reports audio only if audio is also enabled on its tile.
            tile.HasAudio = tile.AudioEnabled && audio?.HasAudio == true;
            UpdateAudio();
        }
        catch (Exception) { } // optional per-camera metadata
        finally
        {
            _featureGate.Release();
        }
    }

    public void SelectTile(LiveTileViewModel tile)
    {
        StopTour();
        // A channel of 0 or less clears the selection. Otherwise the grid tile with the same
        // channel is preferred over the slot itself.
        SelectedForContext = tile.Channel > 0
            ? Tiles.FirstOrDefault(t => t.Channel == tile.Channel) ?? tile
            : null;
        UpdateAudio();
    }

    public void ToggleAudio(int channel)
    {
        if (!Shell.CanHearAudio)
        {
            return;
        }
        if (!Tiles.Any(t => t.Channel == channel && t.AudioEnabled && t.HasAudio))
        {
            return;
        }
        if (UiPlatform.IsBrowser)
        {
            if (!DisplayedChannels.Contains(channel)
                || (!IsSingleView && SelectedForContext?.Channel != channel))
            {
                return;
            }
            // Requesting the channel that is already playing turns audio off (0).
            _browserAudioRequest = _browserAudioRequest == channel ? 0 : channel;
            UpdateAudio();
            return;
        }
        if (!DisplayedChannels.Contains(channel)
            || !Tiles.Any(t => t.Channel == channel && t.HasAudio)
            || (!IsSingleView && SelectedForContext?.Channel != channel))
        {
            return;
        }
        // The first explicit toggle lifts the startup mute, once.
        if (_startupMuted)
        {
            _startupMuted = false;
            _audioPolicy.Failed(channel);
        }
        _audioPolicy.Toggle(channel, IsSingleView);
        foreach (var tile in Tiles.Concat(VisibleTiles).Where(t => t.Channel == channel))
        {
            tile.AudioHint = "پخش صدا";
        }
        UpdateAudio();
    }

    /// Decides which displayed tile plays its audio (policy in AudioPolicy; in
    /// the browser the explicit request) and reflects the result on the tiles.
    private void UpdateAudio()
    {
        var channels = DisplayedChannels;
        int single = IsSingleView ? channels.FirstOrDefault() : 0;
        int selected = SelectedForContext?.Channel ?? 0;
        var withAudio = Tiles
            .Where(t => Shell.CanHearAudio && t.AudioEnabled && t.HasAudio)
            .Select(t => t.Channel).ToHashSet();
        // A browser request is dropped once its channel loses audio, leaves the screen, or stops
        // being the selection in a grid view.
        if (!withAudio.Contains(_browserAudioRequest)
            || !channels.Contains(_browserAudioRequest)
            || (!IsSingleView && selected != _browserAudioRequest))
        {
            _browserAudioRequest = 0;
        }
        _audioPolicy.Update(_isActive, single, selected, channels, withAudio);

        // In the browser only an explicit request on the active page plays.
        int wanted = UiPlatform.IsBrowser
            ? _isActive ? _browserAudioRequest : 0
            : _startupMuted ? 0
            : _audioPolicy.DesiredChannel;
        var wantedSource = Tiles.FirstOrDefault(t => t.Channel == wanted);
        _audioPlayer.Play(wanted, wantedSource?.AudioOnMain == true
            ? wantedSource.MainUri
            : wantedSource?.LiveUri);
        foreach (var tile in Tiles.Concat(VisibleTiles))
        {
            tile.HasAudio = withAudio.Contains(tile.Channel);
            tile.Selected = tile.Channel > 0 && tile.Channel == selected;
            tile.ShowAudio = tile.HasAudio && channels.Contains(tile.Channel);
            // Channel 0 means no channel, so a tile without a camera never shows audio playing.
            tile.AudioPlaying = _audioPlayer.Channel == tile.Channel && tile.Channel > 0;
        }
    }

    public void StopAudio()
    {
        _browserAudioRequest = 0;
        _audioPolicy.StopGrid();
        _audioPlayer.Stop();
        foreach (var tile in Tiles.Concat(VisibleTiles))
        {
            tile.AudioPlaying = false;
        }
    }

    public void ResetLiveSession()
    {
        // Clears the viewer's temporary layout, overlays and the PTZ/audio
        // state opened during the session.
        LeaveWall();
        CloseTilePicker();
        _slotOverrides.Clear();
        _hiddenGridCameras.Clear();
        foreach (var tile in Tiles.Concat(VisibleTiles))
        {
            tile.ShowToolbarPtz = false;
            tile.ClosePtzArrows();
        }
        StopAudio();
        _audioPolicy.Reset();
        _featureKeys.Clear();
        _lastAudioProbe.Clear();
        PtzSpeeds.Clear();
        foreach (var tile in Tiles.Concat(VisibleTiles))
        {
            tile.HasAudio = false;
        }
        SelectedForContext = null;
        DisplayChanged?.Invoke();
    }

    private void WriteLiveDemand()
    {
        if (UiPlatform.IsBrowser)
        {
            return;
        }
        // Only cameras on screen while this page is active, plus those the
        // walls declare, drive streaming; the list is written to the run
        // directory and only rewritten when it changes.
        var visible = _isActive
            ? Focused is not null
                ? [Focused.CameraId]
                            : VisibleTiles.Select(t => t.CameraId)
                                .Concat(TilePicker?.PreviewCameraIds ?? Array.Empty<Guid>())
            : Array.Empty<Guid>();
        var demand = System.Text.Json.JsonSerializer.Serialize(visible
            .Concat(WallManager.Instance.Demand)
            .Where(id => id != Guid.Empty)
            .Distinct().ToArray());
        if (demand == _lastDemand)
        {
            return;
        }
        try
        {
            var path = Path.Combine(RunDir, "live-demand.json");
            // The write goes to a temporary file first and is then moved over the target, so
            // readers never see a partial list. _lastDemand is updated only after success, so a
            // failed write is tried again on the next call.
            File.WriteAllText(path + ".tmp", demand);
            File.Move(path + ".tmp", path, true);
            _lastDemand = demand;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
    }

    [RelayCommand]
    private void ToggleAspect()
    {
        OriginalAspect = !OriginalAspect;
    }

    [RelayCommand]
    private void ToggleTour()
    {
        Focused = null;
        TourEnabled = !TourEnabled;
        ResetTourProgress();
    }

    [RelayCommand]
    private void PreviousPage() => PickPage(PageIndex - 1);

    [RelayCommand]
    private void NextPage() => PickPage(PageIndex + 1);

    public void StopTour()
    {
        // A view targeting a wall only holds that wall's tour for a while
        // instead of stopping it.
        if (WallTarget is { } target)
        {
            // For 15 s.
            WallHost.HoldTour(target, TimeSpan.FromSeconds(15));
            return;
        }
        CancelTourPreload();
        TourEnabled = false;
        ResetTourProgress();
    }

    /// Cancels a pending tour-page advance.
    private void CancelTourPreload()
    {
        // The field is cleared before Cancel so that the pending advance fails its identity check
        // and a new advance can be scheduled.
        var cancellation = _tourPreloadCancellation;
        _tourPreloadCancellation = null;
        if (cancellation is null)
        {
            return;
        }
        cancellation.Cancel();
        cancellation.Dispose();
    }

    private void StartTourAdvance()
    {
        // One pending advance at a time.
        if (_tourPreloadCancellation is not null)
        {
            return;
        }

        // The target page is fixed now, when the advance is scheduled, not when the swap happens.
        // TickTour calls this on every tick, and the early return keeps a single advance pending.
        var cancellation = _tourPreloadCancellation = new CancellationTokenSource();
        var currentPage = PageIndex;
        var nextPage = NextTourPage();
        _ = AdvanceTourWhenReadyAsync(currentPage, nextPage, cancellation);
    }

    private async Task AdvanceTourWhenReadyAsync(
        int currentPage,
        int nextPage,
        CancellationTokenSource cancellation)
    {
        try
        {
            // When allowed, wait a bounded time (8 s in the browser, 20 s on
            // the desktop) for the next page's streams before swapping.
            if (_nextPagePreloadAllowed)
            {
                await _waitForTourStreams(
                    TimeSpan.FromSeconds(UiPlatform.IsBrowser ? 8 : 20),
                    cancellation.Token);
            }

            // CancelTourPreload clears the field before cancelling. A pass that is no longer the
            // registered one therefore stops here even if its token was never signalled.
            if (cancellation.IsCancellationRequested
                || !ReferenceEquals(_tourPreloadCancellation, cancellation))
            {
                return;
            }

            // This polls every 50 ms until the interval has elapsed and nothing on screen blocks
            // the tour. AlarmHold only delays the advance; the check below does not include it.
            while (_tourElapsed < SelectedTourInterval.Seconds
                || Shell.IsDialogOpen
                || IsLayoutEditorOpen
                || IsTileMenuOpen
                || TilePicker is not null
                || Focused is not null
                || AlarmHold)
            {
                await Task.Delay(50, cancellation.Token);
            }

            if (!_isActive || !TourEnabled || PageIndex != currentPage
                || Shell.IsDialogOpen
                || IsLayoutEditorOpen || IsTileMenuOpen
                || TilePicker is not null || Focused is not null)
            {
                return;
            }

            // The field is cleared before the swap so that the next tick can schedule the
            // following advance. Disposing again in finally is harmless because
            // CancellationTokenSource.Dispose may be called more than once.
            _tourPreloadCancellation = null;
            cancellation.Dispose();
            StopAudio();
            UseSubStream = false; // the new page starts on its (effective) streams

            ResetTourProgress();
            // The page change and its stream restarts are grouped into one batch.
            using (VideoTile.BeginRestartBatch())
            {
                PageIndex = nextPage;
                UpdatePage();
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            if (ReferenceEquals(_tourPreloadCancellation, cancellation))
            {
                _tourPreloadCancellation = null;
            }
            cancellation.Dispose();
        }
    }

    private void PickPage(int page)
    {
        // Changing page closes the tile picker and stops audio and the tour.
        CloseTilePicker();
        UseSubStream = false; // the new page starts on its (effective) streams
        StopAudio();
        StopTour();
        Focused = null;
        // Wraps in both directions. For example, with PageCount 4, page -1 becomes 3 and page 4
        // becomes 0.
        PageIndex = (page + PageCount) % PageCount;
        UpdatePage();
    }

    private void SyncTourTimer()
    {
        if (_tourTimer is null)
        {
            return;
        }
        // Restarting the tick base here keeps time spent with the timer disabled out of the next
        // delta.
        _lastTourTick = System.Diagnostics.Stopwatch.GetTimestamp();
        _tourTimer.IsEnabled = _isActive && TourEnabled && WallTarget is null;
    }

    private void ResetTourProgress()
    {
        _tourElapsed = 0;
        TourProgress = 0;
        _lastTourTick = System.Diagnostics.Stopwatch.GetTimestamp();
    }

    private void TickTour()
    {
        var now = System.Diagnostics.Stopwatch.GetTimestamp();
        // The delta is measured and _lastTourTick is moved even while the tour is paused, so
        // paused time never adds to _tourElapsed.
        var deltaSeconds = System.Diagnostics.Stopwatch.GetElapsedTime(_lastTourTick, now).TotalSeconds;
        _lastTourTick = now;

        if (!_isActive
            || !TourEnabled
            || !HasPages
            || WallTarget is not null
            || Shell.IsDialogOpen
            || IsLayoutEditorOpen
            || IsTileMenuOpen
            || TilePicker is not null
            || Focused is not null)
        {
            return;
        }

        _tourElapsed += deltaSeconds;
        StartTourAdvance();

        // For example, with a 10 s interval and 4 s elapsed, TourProgress is 40. It is capped at
        // 100 while the advance waits for streams.
        TourProgress = Math.Min(100, 100 * _tourElapsed / SelectedTourInterval.Seconds);
    }

    private static JsonArray ReadArray(string path)
    {
        if (!File.Exists(path))
        {
            // A missing file reads as empty.
            return [];
        }
        // A literal JSON null reads as empty. Non-array JSON makes AsArray throw.
        return JsonNode.Parse(File.ReadAllText(path))?.AsArray() ?? [];
    }

    /// The user's saved grid layout and tour (Live section). Missing or unreadable
    /// settings fall back to the defaults, which are then written back.
    private void LoadSettings()
    {
        lock (LayoutSettingsLock)
        {
            try
            {
                var json = !UiPlatform.IsBrowser
                    ? File.ReadAllText(SettingsPath)
                    : UiPlatform.Current.ReadPreference("live") ?? "{}";
                var root = JsonNode.Parse(json);
                // Each display keeps its settings under outputs[DisplayOutputId]. Without that
                // entry the root object itself is read, as in the flat browser preference.
                var node = root?["outputs"]?[DisplayOutputId] ?? root;
                Layout = node?["layout"]?.GetValue<int>() is { } value
                    && LiveGridLayouts.IsSupportedLayout(value) ? value : 0;
                OriginalAspect = node?["originalAspect"]?.GetValue<bool>()
                    ?? false;
                TourEnabled = node?["tourEnabled"]?.GetValue<bool>()
                    ?? false;
                var seconds = node?["tourIntervalSeconds"]?.GetValue<int>() ?? 10;
                SelectedTourInterval = TourIntervals.FirstOrDefault(t => t.Seconds == seconds)
                    ?? TourIntervals[1];
            }
            catch (Exception)
            {
                // Missing or unreadable settings keep the defaults.
            }
        }
        // SaveSettings returns early until this flag is set. The call below writes back the
        // normalised values.
        _settingsLoaded = true;
        UpdateColumns();
        SaveSettings();
    }

    private void SaveSettings()
    {
        if (!_settingsLoaded || WallTarget is not null)
        {
            // A wall-mirroring window's WallTarget selection must not be
            // persisted as the operator's main-page settings.
            return;
        }
        if (UiPlatform.IsBrowser)
        {
            try
            {
                UiPlatform.Current.WritePreference("live", new JsonObject
                {
                    ["layout"] = Layout,
                    ["originalAspect"] = OriginalAspect,
                    ["tourEnabled"] = TourEnabled,
                    ["tourIntervalSeconds"] = SelectedTourInterval.Seconds
                }.ToJsonString());
            }
            catch (Exception)
            {
                // Keep the in-memory state if browser storage is unavailable.
            }
            return;
        }

        lock (LayoutSettingsLock)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
                var root = File.Exists(SettingsPath)
                    ? JsonNode.Parse(!UiPlatform.IsBrowser
                        ? File.ReadAllText(SettingsPath)
                        : UiPlatform.Current.ReadPreference("live") ?? "{}") as JsonObject
                    : null;
                root ??= [];
                // Existing JSON is merged, so other displays' entries and other keys are kept.
                var outputs = root["outputs"] as JsonObject ?? [];
                if (root["outputs"] is null)
                {
                    root["outputs"] = outputs;
                }
                var output = outputs[DisplayOutputId] as JsonObject ?? [];
                if (outputs[DisplayOutputId] is null)
                {
                    outputs[DisplayOutputId] = output;
                }
                output["layout"] = Layout;
                output["originalAspect"] = OriginalAspect;
                output["tourEnabled"] = TourEnabled;
                output["tourIntervalSeconds"] = SelectedTourInterval.Seconds;
                File.WriteAllText(SettingsPath + ".tmp", root.ToJsonString());
                File.Move(SettingsPath + ".tmp", SettingsPath, true);
            }
            catch (Exception)
            {
                // A read-only configuration directory must not block local live use.
            }
        }
    }

    private static string ResolveDisplayOutputId()
    {
        var explicitId = Environment.GetEnvironmentVariable("GALLENIA_DISPLAY_OUTPUT");
        if (!string.IsNullOrWhiteSpace(explicitId))
        {
            return explicitId.Trim();
        }
        try
        {
            // The first whitespace-separated token of the file is used.
            var id = File.ReadAllText(Path.Combine(RunDir, "display-connected"))
                .Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries)
                .FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(id))
            {
                return id;
            }
        }
        catch (Exception)
        {
            // Unknown until the file is written.
        }
        // Used when neither the environment variable nor the file yields an id.
        return "default";
    }

    private IWalls WallHost => WallsAccess.Current;

    /// <summary>
    /// The third element of the wall shape applies only when no named layout is active.
    /// </summary>
    public int GridBig => NamedLayout is null && _wallShape is { } shape ? shape.Item3 : 0;

    public bool IsWallTarget => WallTarget is not null;

    public bool IsMainTarget => WallTarget is null;

    /// <summary>
    /// The choices include the main target, so more than one means at least one wall.
    /// </summary>
    public bool HasWalls => WallChoices.Length > 1;

    public IEnumerable<WallChoice> SendTargets => WallChoices.Where(c => c.IsWall);

    public bool ShowSendToWall => HasWalls && IsMainTarget;

    public string WallColumnsText => PersianDisplay.Digits(Columns.ToString());

    public string WallRowsText => PersianDisplay.Digits(GridRows.ToString());

    public string WallTilesText => PersianDisplay.Digits($"{PageSize} کاشی");
}
