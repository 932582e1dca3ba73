using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// Live monitoring — the home "dashboard". Streams come from one device agent or
/// (when aggregated) from several, each under its own key.
/// </summary>
public sealed partial class HomeViewModel : PageViewModel
{
    // every 500ms: the motion overlays are fetched for every online source; cloud
    // sources are asked only every 2nd time.
    private async Task PollMotionBoxesAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                (string? Key, MotionEvent E)[] results;
                if (Sources is { Count: > 0 } sources)
                {
                    var cloudTurn = ++_overlayTick % 2 == 0;
                    var batches = await Task.WhenAll(sources
                        .Select(source => (source, channels: DisplayedChannels
                            .Where(c => LiveChannels.Slot(c) == source.Slot)
                            .Select(LiveChannels.Device).ToArray()))
                        .Where(r => r.channels.Length > 0 && r.source.State == LiveSourceState.Online
                                    && (r.source.Route != "cloud" || cloudTurn))
                        .Select(async r =>
                        {
                            try
                            {
                                return (await r.source.Agent.GetMotionOverlaysAsync(r.channels, ct))
                                    .Select(e => (r.source.Key, e)).ToArray();
                            }
                            catch (Exception) when (!ct.IsCancellationRequested)
                            {
                                // A failing source adds nothing, so the other sources' boxes still
                                // land; its tiles then take the defaults below.
                                return [];
                            }
                        }));
                    results = [.. batches.SelectMany(o => o)];
                }
                else
                {
                    // The single-agent path keys by null, which matches tiles whose ServerKey is
                    // null.
                    results = [.. (await Shell.Agent.GetMotionOverlaysAsync(DisplayedChannels, ct))
                        .Select(e => ((string?)null, e))];
                }

                // Cancelled mid-fetch: stop before touching tiles.
                if (ct.IsCancellationRequested) break;

                // Duplicate (source, camera) entries keep the first one; ToDictionary alone would
                // throw on them.
                var boxes = results
                    .GroupBy(o => (o.Key, o.E.CameraId))
                    .ToDictionary(g => g.Key, g => g.First().E);
                // A tile can be in Tiles, VisibleTiles and Focused at once; Distinct sets it once.
                foreach (var tile in Tiles.Concat(VisibleTiles).Concat(Focused is { } f ? [f] : []).Distinct())
                {
                    // A tile with no overlay this round falls back to no boxes, "medium"
                    // sensitivity and a 16:9 (about 1.78) aspect.
                    boxes.TryGetValue((tile.ServerKey, tile.DeviceCameraId), out var overlay);
                    tile.MotionBoxes = overlay?.Boxes ?? [];
                    tile.ClientMotionOutline = overlay?.ClientOutline ?? false;
                    tile.MotionSensitivity = overlay?.Sensitivity ?? "medium";
                    tile.MotionSourceAspect = overlay?.SourceAspect ?? 16.0 / 9;
                }
            }
            catch (OperationCanceledException) { break; }
            catch (Exception) { /* a failed fetch just leaves the boxes as they are */ }

            // The wait follows each round, so the period is 500 ms plus the fetch time.
            try { await Task.Delay(TimeSpan.FromMilliseconds(500), ct); }
            catch (OperationCanceledException) { break; }
        }
    }

    private async Task PollAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            if (Sources is { Count: > 0 } sources)
            {
                // Each source refreshes independently and applies as soon as its own
                // agent answers, so one source lagging never freezes the others.
                await PollSourcesAsync(sources, ct);
                try { await Task.Delay(TimeSpan.FromSeconds(3), ct); }
                catch (OperationCanceledException) { break; }
                continue;
            }
            await RefreshOwnCameraNamesAsync(ct);
            try
            {
                // The browser asks the agent; on desktop the run files are read off the UI thread.
                var data = UiPlatform.IsBrowser
                    ? await Shell.Agent.GetWebLiveStateAsync()
                    : await Task.Run(() =>
                        (ReadArray(Path.Combine(RunDir, "streams.json")),
                         ReadArray(Path.Combine(RunDir, "recorder.json"))));
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // Cancellation can happen while this is queued for the UI thread, so it is
                    // checked again here.
                    if (ct.IsCancellationRequested) return;
                    ApplyRefresh(data.Item1, data.Item2);
                });
            }
            catch (Exception) { /* transient — keep polling */ }

            try { await Task.Delay(TimeSpan.FromSeconds(3), ct); }
            catch (OperationCanceledException) { break; }
        }
    }

    // Keeps the own cameras' names resolvable on the page.
    private async Task RefreshOwnCameraNamesAsync(CancellationToken ct)
    {
        // names saved last run — restored once so the right tiles carry them from
        // the first frame instead of "دوربین N" until the agent answers
        if (!_ownNamesLoaded)
        {
            // Set before the read, so a missing or unreadable file is not retried on every poll.
            _ownNamesLoaded = true;
            // browser: no saved names to restore
            var saved = UiPlatform.IsBrowser ? null : await Task.Run(ReadSavedCameraNames);
            if (saved is not null)
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // set (not overwrite) — a rename that already landed from the
                    // agent's fresher listing wins over the saved copy
                    foreach (var (id, name) in saved) _ownCameraNames.TryAdd(id, name);
                });
        }
        if (Shell.Session is not { } session) { _ownNamesSession = null; return; }
        // With the same session, only every 20th call fetches: the tick is reset to 1 after a
        // fetch, so calls 1..19 return early (about a minute at the 3 s poll). A new session
        // fetches at once.
        if (ReferenceEquals(session, _ownNamesSession) && _ownNamesTick++ % 20 != 0) return;
        try
        {
            var cameras = await Shell.Agent.GetCamerasAsync(ct);
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                // The session changed while the listing was in flight; a listing for another user
                // is dropped.
                if (!ReferenceEquals(session, Shell.Session)) return;
                if (session.Role == "admin") _ownCameraNames.Clear(); // admin sees every camera; keep the map exact
                foreach (var camera in cameras)
                    if (camera.Name is { Length: > 0 } name) _ownCameraNames[camera.CameraId] = name;
                SaveCameraNames();
            });
        }
        catch (Exception) when (!ct.IsCancellationRequested) { /* the next refresh retries */ }
        catch (OperationCanceledException) { return; }
        // A failed fetch is caught above and also reaches here, so the retry waits the full 20
        // ticks like a successful one.
        _ownNamesSession = session;
        _ownNamesTick = 1;
    }

    // cameraNames.json → id→name, or null when absent/unreadable
    private static Dictionary<Guid, string>? ReadSavedCameraNames()
    {
        try
        {
            if (File.Exists(CameraNamesPath)
                && System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(CameraNamesPath)) is System.Text.Json.Nodes.JsonObject root)
            {
                var saved = new Dictionary<Guid, string>();
                // Entries with a non-GUID key or a non-string or empty value are skipped; an
                // object with none valid gives an empty map, not null.
                foreach (var (key, value) in root)
                    if (Guid.TryParse(key, out var id) && value is not null
                        && value.GetValueKind() == System.Text.Json.JsonValueKind.String
                        && value.GetValue<string>() is { Length: > 0 } name)
                        saved[id] = name;
                return saved;
            }
        }
        catch (Exception) { }
        // A missing file, bad JSON or a non-object root all end here.
        return null;
    }

    // Saves the own cameras' names so they survive a relaunch. The write runs off
    // the UI thread and is atomic (tmp + replace — a kill mid-write can't leave
    // out a half file with no names).
    private void SaveCameraNames()
    {
        if (UiPlatform.IsBrowser) return; // no disk in the browser — session memory only
        // Sorted by id so the same map always gives the same text; otherwise the comparison below
        // would miss unchanged names.
        var json = new System.Text.Json.Nodes.JsonObject(
            _ownCameraNames.OrderBy(p => p.Key).Select(p =>
                new KeyValuePair<string, System.Text.Json.Nodes.JsonNode?>(
                    p.Key.ToString("D"), p.Value))).ToJsonString();
        if (json == _savedNamesJson) return; // names unchanged — skip the write
        // Set before the write is queued, so a second save with the same names is skipped even
        // while the first is still pending.
        _savedNamesJson = json;
        Task.Run(() =>
        {
            // one writer at a time: two queued saves both want the same tmp file
            lock (CameraNamesLock)
            {
                // Reads the newest JSON, not the one this task was queued with, so a write that
                // runs late can't put an older map back on disk.
                var snapshot = Volatile.Read(ref _savedNamesJson); // newest wins if two queued writes pile up
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(CameraNamesPath)!);
                    File.WriteAllText(CameraNamesPath + ".tmp", snapshot);
                    // Replaces the previous file in one move, so readers see the old or the new
                    // file, never a partial one.
                    File.Move(CameraNamesPath + ".tmp", CameraNamesPath, overwrite: true);
                }
                catch (Exception) { /* the next save retries */ }
            }
        });
    }

    /// <summary>
    /// Renames one of the user's own cameras locally and applies it right away.
    /// Own cameras are those served by <see cref="ShellViewModel.Agent"/>.
    /// </summary>
    public void SetCameraName(Guid deviceCameraId, string name)
    {
        _ownCameraNames[deviceCameraId] = name;
        SaveCameraNames();
        // Each tile's name belongs to the source it came from. Matching by the
        // agent's identity renames this agent's tiles and never touches another
        // server's tile with the same id.
        var ownSources = Sources?.Where(s => ReferenceEquals(s.Agent, Shell.Agent)).Select(s => s.Key).ToHashSet()
                         ?? [];
        foreach (var key in ownSources)
            _cameraNames[(key, deviceCameraId)] = name;
        // Tiles with no ServerKey come from the single agent, so they are own tiles too.
        foreach (var tile in Tiles.Where(t => t.DeviceCameraId == deviceCameraId
                                              && (t.ServerKey is null || ownSources.Contains(t.ServerKey))))
            tile.CameraName = name;
        UpdatePage();
    }

    private async Task PollSourcesAsync(IReadOnlyList<ILiveSource> sources, CancellationToken ct)
    {
        // names change rarely: fetch every 20th tick, not every time
        var names = _pollTick++ % 20 == 0;
        var polls = sources.Select(async source =>
        {
            if (source.State != LiveSourceState.Online) return;
            // Each source refreshes independently and applies as soon as its own
            // agent answers — one source lagging must not freeze the others.
            try
            {
                // A source with no names yet, such as one just added, is fetched at once instead
                // of waiting for the 20th tick.
                if (names || !_cameraNames.Keys.Any(k => k.ServerKey == source.Key))
                {
                    try
                    {
                        var cameras = await source.Agent.GetCamerasAsync(ct);
                        await Dispatcher.UIThread.InvokeAsync(() =>
                        {
                            foreach (var camera in cameras)
                                _cameraNames[(source.Key, camera.CameraId)] = camera.Name;
                        });
                    }
                    catch (Exception) when (!ct.IsCancellationRequested) { }
                }
                var data = await source.Agent.GetWebLiveStateAsync(ct);
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // A source removed while its request was in flight must not bring its tiles
                    // back.
                    if (!ct.IsCancellationRequested
                        && Sources is { } now && now.Contains(source))
                        ApplySourceRefresh(data.Item1, data.Item2, source);
                });
            }
            catch (Exception) when (!ct.IsCancellationRequested) { }
        });
        try { await Task.WhenAll(polls); }
        catch (Exception) { }
        await Dispatcher.UIThread.InvokeAsync(() =>
        {
            if (ct.IsCancellationRequested || Sources is not { } live) return;
            var keys = live.Select(s => s.Key).ToHashSet();
            // Tiles of sources no longer in the list go away; focus and the context selection are
            // cleared so neither points at a removed tile.
            var stale = Tiles.Where(t => t.ServerKey is not null && !keys.Contains(t.ServerKey)).ToArray();
            foreach (var tile in stale)
            {
                Tiles.Remove(tile);
                if (ReferenceEquals(Focused, tile)) Focused = null;
                if (ReferenceEquals(SelectedForContext, tile)) SelectedForContext = null;
            }
            ApplySourceStates();
            if (stale.Length > 0) { UpdateSummary(); UpdateColumns(); }
        });
    }

    // Labels and unavailable tiles follow each source's own connection state.
    private void ApplySourceStates()
    {
        if (Sources is not { } states) return;
        // With one source the server label is left empty.
        var mixedSources = states.Count > 1; // the tag only matters for which server
        foreach (var tile in Tiles)
        {
            if (tile.ServerKey is null) continue;
            // A tile whose source is no longer listed keeps its current state.
            if (states.FirstOrDefault(s => s.Key == tile.ServerKey) is not { } source) continue;
            tile.ServerName = mixedSources ? source.Name : null;
            tile.ServerColor = source.Color;
            tile.Route = source.Route;
            SetServerIssue(tile, source);
        }
        UpdatePage();
    }

    // States that make a source's tiles unusable say exactly that, plainly — not a
    // bare offline dot; everything else clears only the issues that say
    // something about the source (a camera state the agent reported stays).
    private static void SetServerIssue(LiveTileViewModel tile, ILiveSource source)
    {
        var name = source.Name;
        (string Issue, string Title, string Detail, string? Action, string Icon, bool Danger)? issue =
            source.State switch
            {
                LiveSourceState.Online => null,
                LiveSourceState.Connecting => ("server-down", $"در حال اتصال به {name}",
                    "تصویر به‌محض وصل شدن نمایش داده می‌شود.",
                    null, "IconRefresh", false),
                LiveSourceState.Offline => ("server-down", $"ارتباط با {name} قطع شد",
                    "در حال اتصال دوباره… تصویر خودبه‌خود برمی‌گردد.",
                    "اتصال دوباره", "IconRefresh", false),
                LiveSourceState.SignIn => ("credentials", $"ورود به {name} لازم است",
                    "رمز یا نام کاربری روی دستگاه عوض شده یا رمز به خاطر سپرده نشده است.",
                    "ورود دوباره", "IconKey", true),
                _ => ("key", $"کلید امنیتی {name} عوض شده",
                    "تا کلید تازه را نپذیرید، چیزی به این دستگاه فرستاده نمی‌شود.",
                    "بررسی", "IconShield", true),
            };
        if (issue is var (code, title, detail, action, iconKey, danger))
        {
            tile.IssueTitle = title;
            tile.IssueDetail = detail;
            tile.IssueAction = action;
            tile.IssueDanger = danger;
            // Muted is always the opposite of Danger for connection issues.
            tile.IssueMuted = !danger;
            // A missing icon resource leaves the icon empty instead of failing.
            tile.IssueIcon = Application.Current?.TryGetResource(iconKey, null, out var icon) == true
                ? icon as Geometry : null;
            tile.Issue = code; // last: the tile reads Issue as its cue and draws the notice
            // the stream's addresses are dropped while the source is unusable
            tile.LiveUri = null;
            tile.MainUri = null;
            return;
        }
        // only the source's own connection issues clear with the connection;
        // a camera issue the agent reported stays
        if (tile.Issue is "server-down" or "credentials" or "key") ClearIssue(tile);
    }

    private static void ClearIssue(LiveTileViewModel tile)
    {
        // Danger and Muted keep their last values; they are set again whenever an issue is shown.
        tile.Issue = "";
        tile.IssueTitle = null;
        tile.IssueDetail = null;
        tile.IssueAction = null;
        tile.IssueIcon = null;
    }

    /// <summary>Where a tile's remove should act: its source + the id that source stores.</summary>
    public (string Source, Guid CameraId)? OriginOf(Guid key) =>
        _origins.TryGetValue(key, out var origin) ? origin : null;
}
