using System.Buffers;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class HomeViewModel : PageViewModel
{
    /// <summary>
    /// A wall saved here kept its streams and lost them again every time the
    /// tab worker redialled each stream after a server restart: streams are on
    /// demand at the edge and a reconcile hands it the layout's own cameras,
    /// which are not this wall's. New cameras are the edge's concern; the ones
    /// on screen are not to be disturbed.
    /// </summary>
    void KeepPlayingTilesInPlace(IReadOnlyList<LiveTileViewModel> added)
    {
        if (NamedLayout is not null)
            return;
        var addedIds = added.Select(t => t.CameraId).ToHashSet();
        var fresh = Tiles.Where(t => !addedIds.Contains(t.CameraId)).OrderBy(t => t.Channel).ToArray();
        var known = Tiles.Select(t => t.CameraId).ToHashSet();
        var slots = Slots;
        var hidden = HiddenGridCameras;
        // The wall spans the on-screen tiles or the highest filled slot, whichever is larger. For
        // example, 3 tiles with slots {0, 5} filled give a width of 6.
        var width = Math.Max(fresh.Length,
            slots?.Where(s => s.Value != Guid.Empty).Select(s => s.Key + 1).DefaultIfEmpty(0).Max() ?? 0);
        // Every slot is filled before any newcomer may take one: a camera that
        // has just vanished must not be handed somebody else's place before its
        // own is found, which would cost both of them a redial with no reason.
        var keep = new Dictionary<int, Guid>();
        for (var i = 0; i < width; i++)
            if (slots?.TryGetValue(i, out var id) == true)
                keep[i] = id;
            else
            {
                // Without a saved wall the tiles at the current size are the
                // dense order 0..n-1, so position i already is its camera.
                // Those cameras belong where they are, and giving them slots
                // when they first get a size is what lets the same camera be
                // moved now and reconciled back to a different place later.
                var onScreen = fresh.ElementAtOrDefault(i);
                // A tile may claim position i only if it has no saved slot elsewhere and is not
                // hidden. Otherwise the position stays empty, which keeps one camera from holding
                // two slots.
                keep[i] = onScreen is not null && slots?.ContainsValue(onScreen.CameraId) != true
                    && hidden?.Contains(onScreen.CameraId) != true ? onScreen.CameraId : Guid.Empty;
            }
        foreach (var (i, id) in keep)
            SetSlot(i, id);
        // A slot counts as free when it is empty or when its camera is no longer among the tiles,
        // so a vanished camera's place is the first one reused.
        var vacant = keep
            .Where(p => p.Value == Guid.Empty || !known.Contains(p.Value))
            .Select(p => p.Key).OrderBy(i => i).ToList();
        // Past the wall as well as inside it, or a saved grid would fold the
        // newcomers into the cells of cameras it has not seen yet.
        var next = width;
        foreach (var tile in added.OrderBy(t => t.Channel))
        {
            if (keep.ContainsValue(tile.CameraId)) continue;
            // Newcomers take the lowest free slots in channel order, then go past the wall. With
            // width 6, free slots [2] and three newcomers, they land on 2, 6 and 7.
            var i = vacant.Count > 0 ? vacant[0] : next++;
            if (vacant.Count > 0) vacant.RemoveAt(0);
            SetSlot(i, tile.CameraId);
        }
    }

    void ApplyRefresh(JsonArray streams, JsonArray status) => ApplySourceRefresh(streams, status, null);

    /// <summary>
    /// An endpoint's worker asks a different MediaMTX than this machine's, so
    /// the address it mints is only meaningful here once its channel is replaced.
    /// </summary>
    static string Rebase(string? uri, int channel)
    {
        var parts = uri?.Split(':');
        // Only a value with exactly one colon has its channel replaced: "cam:7" with channel 12
        // becomes "cam:12". Anything else, null included, is returned as given.
        if (parts is not [var host, _]) return uri!;
        return $"{host}:{channel}";
    }

    /// <summary>
    /// Moves the display to the work order a wall was issued in, before the
    /// edge has caught up. Every camera on it is still there, only placed
    /// elsewhere: blanking the screen for the few seconds the edge takes to
    /// apply the same ordering would only make the change under it seem drastic.
    /// </summary>
    public void AcceptCameraOrder(IReadOnlyList<CameraInfo> cameras)
    {
        // Duplicate camera IDs in the list make ToDictionary throw, so each camera may appear only
        // once. The order holds until a status report confirms every entry (see the check in
        // ApplySourceRefresh).
        _acceptedOrder = cameras.ToDictionary(c => c.CameraId, c => c.Channel);
        ApplyRefresh(
            ReadArray(Path.Combine(RunDir, "streams.json")),
            ReadArray(Path.Combine(RunDir, "recorder.json")));
    }

    void ApplySourceRefresh(JsonArray streams, JsonArray status, ILiveSource? source)
    {
        // A second server's succeeding worker must not change the first one's
        // tiles, nor read this machine's player.json. The instance routed through
        // the shell is the one this object belongs to.
        var isEdge = source is null || ReferenceEquals(source.Agent, Shell.Agent);
        var mine = Tiles.Where(t => t.ServerKey == source?.Key).ToArray();
        if (isEdge)
            Shell.Workspace?.BindPlaybackCamera(mine.ToDictionary(t => t.DeviceCameraId, t => t.DeviceChannel));
        var hadTiles = Tiles.Count > 0;
        var addedTiles = new List<LiveTileViewModel>();
        // A restricted user sees exactly the cameras the edge grants. Re-filtering
        // here is what keeps a wall saved with different rights, or a grant that
        // changed while the app was away, from putting the wrong cameras on screen.
        var session = source is null ? Shell.Session : source.Session;
        // The accepted order is dropped only once every one of its cameras is reported on exactly
        // the channel it was given.
        if (_acceptedOrder is { } accepted
            && accepted.All(pair => status.Any(node =>
                Guid.TryParse(node?["cameraId"]?.GetValue<string>(), out var id) && id == pair.Key
                && node?["channel"]?.GetValue<int>() == pair.Value)))
            _acceptedOrder = null;
        // Admins, and users with no channel list, get no channel filter.
        var allowedChannels = session is { Role: not "admin", Channels.Count: > 0 }
            ? session.Channels.ToHashSet() : null;
        // A camera of this source that is reported on another channel than its
        // tile's stops the audio before the tiles are rebound.
        if (status.Any(node => Guid.TryParse(node?["cameraId"]?.GetValue<string>(), out var id)
            && mine.Any(tile => tile.DeviceCameraId == id && tile.DeviceChannel
                != (_acceptedOrder?.GetValueOrDefault(id, node!["channel"].GetValue<int>()) ?? node!["channel"].GetValue<int>()))))
        {
            StopAudio();
            _audioPolicy.Reset();
        }
        var visibleCameras = new HashSet<Guid>();
        foreach (var node in status)
        {
            var wall = node["channel"].GetValue<int>();
            if (Guid.TryParse(node["cameraId"]?.GetValue<string>(), out var rawCameraId)
                && rawCameraId != Guid.Empty)
            {
                // The accepted order is applied before the rights check, so channel rights are
                // judged against the channel the camera is about to be shown on.
                if (source is null && _acceptedOrder?.TryGetValue(rawCameraId, out var order) == true)
                    wall = order;
                if (session is { Role: not "admin" })
                {
                    // A camera-ID grant takes precedence over the channel list. A row skipped here
                    // never reaches visibleCameras, so an existing tile for it is removed below.
                    if (session.CameraIds is { } cameraIds)
                    {
                        if (!cameraIds.Contains(rawCameraId)) continue;
                    }
                    else if (allowedChannels is not null && !allowedChannels.Contains(wall))
                        continue;
                }
                int channel;
                try
                {
                    // A channel outside the supported range drops only this row. Like a denied
                    // camera, its existing tile is then removed as no longer reported.
                    channel = source is null ? wall : LiveChannels.Virtual(source.Slot, wall);
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    Trace.TraceError($"live: {source?.Name} reported channel {wall}, outside the supported range: {ex.Message}");
                    continue;
                }
                // The edge keys tiles by the raw camera ID. An endpoint's key is derived from its
                // source key as well.
                var cameraId = source is null ? rawCameraId : LiveChannels.CameraKey(source.Key, rawCameraId);
                visibleCameras.Add(cameraId);
                var tile = Tiles.FirstOrDefault(t => t.CameraId == cameraId);
                if (tile is null)
                {
                    tile = new LiveTileViewModel
                    {
                        Channel = channel,
                        CameraId = cameraId,
                        ServerKey = source?.Key,
                        DeviceCameraId = rawCameraId
                    };
                    // Inserting before the first tile with an equal or higher channel keeps Tiles
                    // in channel order without a full sort.
                    var at = Tiles.TakeWhile(t => t.Channel < channel).Count();
                    Tiles.Insert(at, tile);
                    addedTiles.Add(tile);
                    if (source is not null)
                        _origins[cameraId] = (source.Key, rawCameraId);
                }
                if (source is not null)
                {
                    tile.ServerName = Sources?.Count > 1 ? source.Name : null;
                    tile.ServerColor = source.Color;
                    tile.Route = source.Route;
                    tile.CameraName = _cameraNames.GetValueOrDefault((source.Key, rawCameraId));
                }
                else
                    tile.CameraName = _ownCameraNames.GetValueOrDefault(rawCameraId);
                CameraDisplayOrientation.Bind(channel, cameraId);
                tile.Channel = channel;
                tile.Host = node["host"]?.GetValue<string>() ?? "";
                tile.AudioEnabled = node["audioEnabled"]?.GetValue<bool>() ?? true;
                // Disabled audio always clears HasAudio, even if an earlier probe found a track.
                if (!tile.AudioEnabled) tile.HasAudio = false;
                tile.State = node["state"]?.GetValue<string>() ?? "";
                tile.LastSeen = DateTimeOffset.TryParse(node["lastSeen"]?.GetValue<string>(),
                    CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var seen) ? seen : null;
                var worker = streams.FirstOrDefault(s =>
                    Guid.TryParse(s?["cameraId"]?.GetValue<string>(), out var id) && id == rawCameraId);
                // For the edge the worker's paths already carry the real
                // channel, whereas an endpoint's never match what the UI computes.
                var path = source is null ? worker?["live"]?.GetValue<string>() : Rebase(worker?["live"]?.GetValue<string>(), channel);
                var mainInput = source is null ? worker?["main"]?.GetValue<string>() : Rebase(worker?["main"]?.GetValue<string>(), channel);
                // An inactive page keeps no stream addresses, so its tiles open nothing.
                tile.LiveUri = _isActive ? path : null;
                tile.MainUri = _isActive ? mainInput : null;
                // The edge worker runs no probe of its own any more, so the
                // audio capability of a camera this PC watches is learned here,
                // in the camera's own session, when it shows or changes.
                CameraDisplayOrientation.Register(channel, [path, mainInput]);
                // The key changes with the address, host or audio setting. Any change clears
                // HasAudio and forces a fresh probe.
                var featureKey = $"{channel}\n{tile.Host}\n{tile.LiveUri}\n{tile.MainUri}\n{tile.AudioEnabled}";
                if (_isActive)
                {
                    var changed = _featureKeys.GetValueOrDefault(tile.CameraId) != featureKey;
                    if (changed)
                    {
                        _featureKeys[tile.CameraId] = featureKey;
                        tile.HasAudio = false;
                    }
                    // After a restart MediaMTX answers DESCRIBE before the stream
                    // has been pushed, so the transport flag is false. Reprobe the
                    // watched camera occasionally while the page remains active.
                    var needsAudioProbe = tile.AudioEnabled
                        && (tile.LiveUri is not null || tile.MainUri is not null)
                        && (changed
                        || (!tile.HasAudio && DisplayedChannels.Contains(channel)
                            && Stopwatch.GetElapsedTime(_lastAudioProbe.GetValueOrDefault(tile.CameraId))
                                >= TimeSpan.FromSeconds(12)));
                    if (needsAudioProbe)
                        _lastAudioProbe[tile.CameraId] = Stopwatch.GetTimestamp();
                    if (changed || needsAudioProbe)
                        LoadFeaturesAsync(tile, featureKey, changed, needsAudioProbe);
                }
            }
        }
        // The edge confirms a camera removed in its own grid by deleting its
        // status row; a camera this source no longer reports leaves the tiles.
        foreach (var tile in Tiles.Where(t => t.ServerKey == source?.Key && !visibleCameras.Contains(t.CameraId)).ToArray())
        {
            Tiles.Remove(tile);
            _featureKeys.Remove(tile.CameraId);
            _lastAudioProbe.Remove(tile.CameraId);
            // A removed tile must not stay focused or stay the context-menu target.
            if (Focused == tile) Focused = null;
            if (SelectedForContext == tile) SelectedForContext = null;
        }
        // The tiles are kept in channel order.
        for (var i = 0; i < Tiles.Count; i++)
        {
            var tile = Tiles.OrderBy(t => t.Channel).ElementAt(i);
            var current = Tiles.IndexOf(tile);
            if (current != i) Tiles.Move(current, i);
        }
        // Only an endpoint adding cameras to a grid that already has tiles may rearrange slots.
        // The first fill keeps plain channel order.
        if (source is not null && hadTiles && addedTiles.Count > 0)
            KeepPlayingTilesInPlace(addedTiles);
        // Only the edge owns the saved layout; an endpoint tile has no place in
        // the workspace's camera list.
        if (isEdge)
            Shell.Workspace?.RefreshCameraPositions(Tiles.Where(t => t.ServerKey == source?.Key).ToDictionary(t => t.DeviceCameraId, t => t.DeviceChannel));
        UpdateSummary();
        UpdateColumns();
    }

    void UpdateSummary()
    {
        var recording = Tiles.Count(t => t.IsRecording);
        Summary = PersianDisplay.Digits($"{Tiles.Count} کانال، {recording} در حال ضبط");
    }

    void UpdateColumns()
    {
        var maxPerPage = NamedLayout?.TilesPerPage ?? (Layout > 0 ? Layout
            : WallTarget is null ? Tiles.Count : LayoutTiles().Count);
        if (NamedLayout is null && _wallShape is (var shapeColumns, _, _))
            Columns = shapeColumns;
        else if (NamedLayout is not null || Layout > 0)
            Columns = LiveGridLayouts.Shape(maxPerPage).Columns;
        else
            Columns = maxPerPage <= 1 ? 1 : maxPerPage <= 4 ? 2 : maxPerPage <= 9 ? 3 : 4;
        OnPropertyChanged(nameof(GridRows));
        OnPropertyChanged(nameof(GridBig));
        // PageCount must be at least 1 here, because Math.Clamp throws when its maximum is below
        // its minimum.
        PageIndex = Math.Clamp(PageIndex, 0, PageCount - 1);
        OnPropertyChanged(nameof(PageCount));
        OnPropertyChanged(nameof(HasPages));
        OnPropertyChanged(nameof(PageLabel));
        OnPropertyChanged(nameof(PageSize));
        OnPropertyChanged(nameof(ActiveLayoutCount));
        // An extended layout's exact size is remembered, so going away and back
        // restores it. Only the grids this app itself produced; saved layouts
        // are selected by name and never use this.
        SelectedDenseLayout = NamedLayout is null && Layout > 24 ? Layout : null;
        UpdatePage();
    }

    void UpdatePage()
    {
        var activeTiles = LayoutTiles();
        var byId = Tiles.ToDictionary(camera => camera.CameraId);
        FocusedSource = _isActive ? StreamFor(Focused, true) : null;
        while (VisibleTiles.Count < PageSize) VisibleTiles.Add(new LiveTileViewModel());
        while (VisibleTiles.Count > PageSize) VisibleTiles.RemoveAt(VisibleTiles.Count - 1);
        if (_wallNamesOnlyShown != WallNamesOnly)
        {
            // The two values differ here, so flipping equals copying. The notifications fire only
            // on a real change.
            _wallNamesOnlyShown = !_wallNamesOnlyShown;
            OnPropertyChanged(nameof(ArrangingByName));
            OnPropertyChanged(nameof(WallHint));
        }
        for (var i = 0; i < VisibleTiles.Count; i++)
        {
            // Slots are paged in order: with 9 per page, page 2 shows slots 18 through 26.
            var camera = SlotCamera(activeTiles, byId, PageIndex * PageSize + i);
            var tile = VisibleTiles[i];
            // PTZ arrows and alarms are reset only when this cell now shows a different camera or
            // channel. A plain refresh keeps them.
            if (camera is null || tile.CameraId != camera.CameraId || tile.Channel != camera.Channel)
            {
                tile.ShowToolbarPtz = false;
                tile.ClosePtzArrows();
                tile.ClearAlarm();
            }
            tile.CameraId = camera?.CameraId ?? Guid.Empty;
            tile.Channel = camera?.Channel ?? 0;
            tile.Host = camera?.Host ?? "";
            tile.State = camera?.State ?? "";
            tile.LastSeen = camera?.LastSeen;
            tile.AudioHint = camera?.AudioHint ?? "پخش صدا";
            tile.ServerKey = camera?.ServerKey;
            tile.DeviceCameraId = camera?.DeviceCameraId ?? Guid.Empty;
            tile.ServerName = camera?.ServerName;
            tile.ServerColor = camera?.ServerColor;
            tile.CameraName = camera?.CameraName;
            tile.Route = camera?.Route;
            tile.IssueTitle = camera?.IssueTitle;
            tile.IssueDetail = camera?.IssueDetail;
            tile.IssueAction = camera?.IssueAction;
            tile.IssueDanger = camera?.IssueDanger == true;
            tile.IssueMuted = camera?.IssueMuted == true;
            tile.IssueIcon = camera?.IssueIcon;
            tile.Issue = camera?.Issue ?? "";
            // Focus or names-only mode opens no stream in the grid. A single-column grid asks
            // StreamFor with true instead of false.
            tile.LiveUri = _isActive && Focused is null && !_wallNamesOnlyShown ? StreamFor(camera, Columns == 1) : null;
            tile.MainUri = _isActive ? camera?.MainUri : null;
        }
        // Opening every tile's stream at once can saturate the workstation,
        // so the page's streams are held to a budget.
        ApplyStreamBudget();
        var focused = Focused;
        if (focused is not null && !Tiles.Any(t => t.Channel == focused.Channel)) Focused = null;
        OnPropertyChanged(nameof(PageLabel));
        OnPropertyChanged(nameof(CanFillCurrentGrid));
        OnPropertyChanged(nameof(CanClearGrid));
        // The next tour page may keep its streams open concurrently with the
        // current one only while the machine has headroom for the combined
        // burst.
        var next = TourEnabled && HasPages ? NextTourPage() : (PageIndex + 1) % PageCount;
        // Unavailable cameras, empty streams and repeated streams are not held for the next page.
        var neighbors = (HasPages ? Enumerable.Range(next * PageSize, PageSize) : Enumerable.Empty<int>())
            .Select(index => SlotCamera(activeTiles, byId, index))
            .OfType<LiveTileViewModel>().Where(t => !Unavailable(t.State))
            .Select(t => (HeldStream(t), t.Channel))
            .Where(t => t.Item1 is { Length: > 0 }).Select(t => (stream: t.Item1!, channel: t.Channel)).DistinctBy(t => t.Item1).ToArray();
        (string stream, int channel)[] spares = [];
        // The streams the current page holds count against the same headroom.
        var visibleHeld = Focused is null ? VisibleTiles.Count(t => HeldStream(t) is { Length: > 0 }) : 0;
        _nextPagePreloadAllowed = TourEnabled && _isActive && Focused is null && !_wallNamesOnlyShown
            && CanPreloadStreams(visibleHeld, neighbors.Length);
        if (!CanPreloadStreams(visibleHeld, neighbors.Concat(spares).Distinct().Count()))
            spares = [];
        var heldNext = _nextPagePreloadAllowed ? neighbors : [];
        var heldSpares = _nextPagePreloadAllowed ? spares : [];
        // The neighbors are re-held only when the page, the aspect or the held set changes, and
        // the pending preload is cancelled first.
        var signature = $"{PageIndex}|{OriginalAspect}|" + string.Join(";",
            heldNext.Concat(_nextPagePreloadAllowed ? heldSpares : []).Select(s => $"{s.channel}:{s.stream}"));
        if (_heldSignature != signature)
        {
            CancelTourPreload();
            _heldSignature = signature;
            UiPlatform.Current.HoldNeighbors(heldNext, heldSpares, OriginalAspect,
                VisibleTiles.Where(t => !string.IsNullOrEmpty(t.LiveUri)).Select(t => (t.LiveUri!, t.Channel)));
        }
        WriteLiveDemand();
        UpdateAudio();
        TilePicker?.RefreshStreams();
        DisplayChanged?.Invoke();
        QueueBoardPush();
        SyncWallPreview();
    }
}
