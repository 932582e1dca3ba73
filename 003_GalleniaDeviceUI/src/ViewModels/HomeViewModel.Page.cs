/*
 * Holds the live-camera page's state: the tile collections, grid layout and paging, routing
 * between several live servers, focus and fullscreen, and what happens when the page becomes
 * active or inactive. Live sources come from UiPlatform. A channel's slot number picks its source,
 * and slot 0 means the source whose agent is the shell's current agent. Grid arrangement overrides
 * stored under Guid.Empty are saved and restored as server-key and camera pairs. Activation turns
 * the polling token, the tour timer and the stream URIs on or off together, and the constructor
 * loads settings before it starts the timer, polling and wall hooks.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Walls;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class HomeViewModel : PageViewModel
{
    [ObservableProperty]
    private SavedLiveView[] _savedLayouts = [AllCameras];

    [ObservableProperty]
    private SavedLiveView _selectedSavedLayout = AllCameras;

    // Slot and hidden overrides of the grid arrangement, kept per key.
    private readonly Dictionary<Guid, Dictionary<int, Guid>> _slotOverrides = new Dictionary<Guid, Dictionary<int, Guid>>();
    private readonly Dictionary<Guid, HashSet<Guid>> _hiddenGridCameras = new Dictionary<Guid, HashSet<Guid>>();

    /// <summary>Snapshot of the arrangement for a grid save.</summary>
    public (Dictionary<int, (string ServerKey, Guid CameraId)> Slots,
            (string ServerKey, Guid CameraId)[] Hidden,
            int Columns, int Page) ReadArrangement()
    {
        // Only the Guid.Empty entry is read, and a missing entry gives an empty map. A slot
        // holding Guid.Empty is kept as (null, Guid.Empty) rather than passed to LidOf, so a
        // deliberately emptied slot survives the save.
        var slots = (_slotOverrides.GetValueOrDefault(Guid.Empty) ?? [])
            .ToDictionary(s => s.Key, s => s.Value == Guid.Empty ? (ServerKey: null, CameraId: Guid.Empty) : LidOf(s.Value));
        var hidden = (_hiddenGridCameras.GetValueOrDefault(Guid.Empty) ?? [])
            .Select(LidOf).ToArray();
        return (slots, hidden, Layout, PageIndex);
    }

    /// <summary>Loading a grid restores its arrangement.</summary>
    public void RestoreArrangement(Dictionary<int, (string ServerKey, Guid CameraId)> slots,
        IEnumerable<(string ServerKey, Guid CameraId)> hidden, int layout, int page)
    {
        // Replaces the whole Guid.Empty entry, so overrides from before the load do not carry
        // over.
        _slotOverrides[Guid.Empty] = slots.ToDictionary(s => s.Key, s => KeyOf(s.Value));
        _hiddenGridCameras[Guid.Empty] = hidden.Select(KeyOf).ToHashSet();
        // A layout of zero or less, or one that is not a preset, keeps the current Layout, but the
        // page and columns are still applied.
        if (layout > 0 && LiveGridLayouts.IsPreset(layout))
        {
            Layout = layout;
            // Counts above 24 also select the dense picker: 36 gives 36, 16 gives null.
            SelectedDenseLayout = layout > 24 ? layout : null;
        }
        // A negative page is clamped to 0; no upper bound is checked here.
        PageIndex = Math.Max(0, page);
        UpdateColumns();
    }

    public void CloseTilePicker()
    {
        // Returns early so live demand is rewritten only when a picker was actually open.
        if (TilePicker is null) return;
        TilePicker = null;
        WriteLiveDemand();
    }

    public IReadOnlyList<TourInterval> TourIntervals { get; } = [new(5), new(10), new(15), new(30), new(60)];

    [ObservableProperty]
    private TourInterval _selectedTourInterval = new(10);
    private System.Func<TimeSpan, CancellationToken, Task<bool>> _waitForTourStreams
        = VideoTile.WaitForHeldStreamsAsync;
    private bool _nextPagePreloadAllowed = true;

    [ObservableProperty]
    private int _columns = 2;

    public ShellViewModel Shell { get; }

    public IReadOnlyList<ILiveSource> Sources => UiPlatform.Current.LiveSources;
    /// <summary>
    /// Sources may be null; both flags are false then, and IsMultiServer needs at least two
    /// sources.
    /// </summary>
    public bool HasSources => Sources?.Count > 0;
    public bool IsMultiServer => Sources?.Count > 1;
    public object? SidePanel { get; private set; }
    public bool HasSidePanel => SidePanel is not null;

    internal void RefreshPreviewDemand() => WriteLiveDemand();

    public event Action<LiveTileViewModel>? IssueActionRequested;
    public void OpenPlaybackForTile(int channel, PlaybackRange? range = null)
    {
        var src = SourceOf(channel);
        // A channel on a server other than the one the shell talks to activates that source first,
        // so playback opens against the matching agent.
        if (src is not null && !ReferenceEquals(src.Agent, Shell.Agent))
            UiPlatform.Current.ActivateLiveSource(src);

        Shell.OpenPlaybackFor(LiveChannels.Device(channel), range);
    }

    public void RequestIssueAction(LiveTileViewModel tile) => IssueActionRequested?.Invoke(tile);

    public ILiveSource? SourceOf(int channel)
    {
        if (Sources is not { } all) return null;
        var slot = LiveChannels.Slot(channel);
        // Returns null when Sources is null or nothing matches.
        return slot != 0 ? all.FirstOrDefault(s => s.Slot == slot) : all.FirstOrDefault(s => ReferenceEquals(s.Agent, Shell.Agent));
    }

    /// <summary>
    /// Without a matching source, the shell's own agent and session are used.
    /// </summary>
    public AgentClient AgentFor(int channel) => SourceOf(channel)?.Agent ?? Shell.Agent;
    public LoginResponse? SessionFor(int channel) => SourceOf(channel) is { } source ? source.Session : Shell.Session;

    // Only the active server's tiles. Channels are device-local, so a second
    // server's base channel would otherwise light up the same number twice.
    public IEnumerable<LiveTileViewModel> ActiveTiles
    {
        get
        {
            if (Sources is not null)
            {
                // With sources present but none matching the shell's agent, no tiles count as
                // active; without Sources, every tile does.
                var active = SourceOf(0);
                return active is null ? Array.Empty<LiveTileViewModel>() : Tiles.Where(t => t.ServerKey == active.Key);
            }
            return Tiles;
        }
    }

    public LiveTileViewModel? TileOf(int channel)
    {
        // A slot-0 channel with a known source matches on server key plus DeviceChannel; otherwise
        // the combined Channel is compared.
        if (LiveChannels.Slot(channel) == 0 && SourceOf(channel) is { } source)
            return Tiles.FirstOrDefault(t => t.ServerKey == source.Key && t.DeviceChannel == channel);
        return Tiles.FirstOrDefault(t => t.Channel == channel);
    }

    // Orientation is offered to admins and operators only.
    public bool CanUseOrientation => Shell.Session?.Role is "admin" or "operator";
    /// <summary>
    /// CanUseOrientation is computed from the session, so this raises its change when the role may
    /// have changed.
    /// </summary>
    internal void NotifyOrientationAccess() => OnPropertyChanged(nameof(CanUseOrientation));
    public bool HasCameras => Tiles.Count > 0;
    public ObservableCollection<LiveTileViewModel> Tiles { get; } = new();
    public ObservableCollection<LiveTileViewModel> VisibleTiles { get; } = new();

    public IReadOnlyList<int> Layouts => LiveGridLayouts.Counts;
    public IReadOnlyList<int> QuickLayouts => LiveGridLayouts.QuickCounts;
    public IReadOnlyList<int> DenseLayouts => LiveGridLayouts.DenseCounts;
    // A named layout brings its own grid; the picker is the fallback.
    public int GridRows => NamedLayout is { } named
        ? LiveGridLayouts.Shape(named.TilesPerPage).Rows
        : _wallShape?.Rows ?? (Layout <= 0 ? Columns : LiveGridLayouts.Shape(Layout).Rows);
    public int PageSize => NamedLayout?.TilesPerPage
        ?? (_wallShape is { } shape
            ? BoardMath.TileCount(shape.Columns, shape.Rows, shape.Big)
            : Layout <= 0 ? GridRows * Columns : Layout);
    /// <summary>
    /// Ceiling division with a floor of one: 10 slots at PageSize 4 gives (10 + 3) / 4 = 3 pages,
    /// and 0 slots gives 1.
    /// </summary>
    public int PageCount => Math.Max(1, (SlotCount(LayoutTiles()) + PageSize - 1) / PageSize);
    public bool HasPages => PageCount > 1;
    /// <summary>
    /// One-based page number over the page count, in Persian digits.
    /// </summary>
    public string PageLabel => PersianDisplay.Digits($"{PageIndex + 1} از {PageCount}");
    public int ActiveLayoutCount => PageSize;

    /// <summary>
    /// Both counts must be non-negative and together fit the stream cap: 9 current plus 9 next
    /// needs a cap of at least 18.
    /// </summary>
    private static bool CanPreloadStreams(int current, int next) =>
        current >= 0 && next >= 0 && current + next <= MaxConcurrentLiveStreams;
    [ObservableProperty]
    private string _summary = "";
    public string QualityLabel => UseSubStream ? "کیفیت فرعی" : "کیفیت اصلی";
    public string QualityHint => UseSubStream ? "کیفیت فرعی · تغییر به جریان اصلی" : "کیفیت اصلی · تغییر به جریان فرعی";
    public bool IsTileMenuOpen { get; set; }

    public event Action? DisplayChanged;

    // Only the visible cameras may play. A single view plays the one channel
    // shown rather than every tile hidden behind it.
    public IReadOnlyList<int> DisplayedChannels => _isActive
        ? Focused is { } one ? new[] { one.Channel }
            : VisibleTiles.Where(t => t.Channel > 0).Select(t => t.Channel).ToArray()
        : Array.Empty<int>();

    public bool IsSingleView => Focused is not null || Columns == 1;
    /// <summary>
    /// The dense style starts at 4 columns with several servers and at 3 with one.
    /// </summary>
    public bool DenseTiles => Focused is null && Columns >= (IsMultiServer ? 4 : 3);
    public bool LargeGrid => Focused is null && Columns >= 4;
    public bool SmallGrid => !LargeGrid;

    private bool _isActive = true;
    private readonly LiveAudioPolicy _audioPolicy = new();
    private readonly ILiveAudio _audioPlayer = UiPlatform.Current.CreateAudio();
    private readonly Dictionary<Guid, string> _featureKeys = new();
    private readonly Dictionary<Guid, long> _lastAudioProbe = new();
    /// <summary>
    /// At most four holders at a time.
    /// </summary>
    private readonly SemaphoreSlim _featureGate = new(4);
    public Dictionary<Guid, double> PtzSpeeds { get; } = new();
    // Two servers can have cameras with the same UUID, so names
    // are keyed with the server they belong to.
    private readonly Dictionary<(string ServerKey, Guid Id), string> _cameraNames = new();
    private readonly Dictionary<Guid, string> _ownCameraNames = new();
    private string _savedNamesJson = "";
    private readonly Dictionary<Guid, (string ServerKey, Guid CameraId)> _origins = new();
    private string _heldSignature = "";
    private string _lastDemand = "";
    private string _pushedSignature = "";

    /// <summary>
    /// A change refreshes HasWalls, SendTargets and ShowSendToWall.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasWalls))]
    [NotifyPropertyChangedFor(nameof(SendTargets))]
    [NotifyPropertyChangedFor(nameof(ShowSendToWall))]
    private WallChoice[] _wallChoices = [];
    /// <summary>
    /// Fourteen shapes as columns, rows and Big. BoardMath.TileCount turns them into the page size
    /// when one is chosen.
    /// </summary>
    public WallShape[] WallShapes { get; } =
    [
        new(1, 1, 0), new(2, 1, 0), new(2, 2, 0), new(3, 2, 0), new(3, 3, 0), new(4, 3, 0), new(4, 4, 0),
        new(5, 5, 0), new(6, 6, 0), new(8, 8, 0), new(10, 10, 0), new(3, 3, 2), new(4, 4, 3), new(4, 4, 2),
    ];

    public HomeViewModel(ShellViewModel shell, bool startupMuted = false)
    {
        Shell = shell;
        _startupMuted = startupMuted;
        SidePanel = UiPlatform.Current.CreateLiveSidePanel(this);
        // Source changes are posted to the UI thread before states and the server-count-dependent
        // flags are refreshed.
        UiPlatform.Current.LiveSourcesChanged += () => Dispatcher.UIThread.Post(() =>
        {
            ApplySourceStates();
            OnPropertyChanged(nameof(IsMultiServer));
            OnPropertyChanged(nameof(DenseTiles));
        });
        Tiles.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasCameras));
        // An audio failure clears a matching pending browser request, tells the policy, shows the
        // error on every tile of that channel in both collections, then re-evaluates audio.
        _audioPlayer.Failed += (channel, error) =>
        {
            if (_browserAudioRequest == channel) _browserAudioRequest = 0;
            _audioPolicy.Failed(channel);
            foreach (var tile in Tiles.Concat(VisibleTiles).Where(t => t.Channel == channel))
                tile.AudioHint = error;
            UpdateAudio();
        };
        LoadSettings();
        // A 100 ms background tick; _lastTourTick is set so the first tick measures from
        // construction.
        _tourTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background,
            (_, _) => TickTour());
        _lastTourTick = Stopwatch.GetTimestamp();
        SyncTourTimer();
        StartPolling();
        RefreshSavedLayoutsAsync();
        HookWalls();
    }

    public void SetActive(bool active)
    {
        // Repeating the current state does nothing. Leaving the wall happens before _isActive
        // changes.
        if (_isActive == active) return;
        if (!active) LeaveWall();
        if (UiPlatform.IsBrowser)
            RemoteWalls.Instance.Watch(this, active);

        _isActive = active;
        // The old polling token is cancelled and disposed in both directions, so reactivating
        // never leaves two polling loops running.
        _polling?.Cancel();
        _polling?.Dispose();
        _polling = null;
        // Tour timing restarts from this moment on either transition.
        _lastTourTick = Stopwatch.GetTimestamp();

        if (active)
        {
            StartPolling();
            SyncTourTimer();
            RefreshSavedLayoutsAsync();
        }
        else
        {
            // The timer stops and any open layout editor and tile picker close while hidden.
            _tourTimer.Stop();
            CloseLayoutEditor();
            CloseTilePicker();
        }

        // Keeping RTSP streams alive in the background starves Home's real-time
        // task. Tile identity survives, so returning restores lazily.
        if (!active)
        {
            StopAudio();
            foreach (var tile in Tiles)
            {
                tile.LiveUri = null;
                tile.MainUri = null;
            }
        }
        // Runs after _isActive is updated, so the page is rebuilt with the new state.
        UpdatePage();
    }

    // The gateway now owns access, so the wall is the catalogue the gateway
    // returned for this user. A role alone names a default, not the grant: a
    // viewer's token passes the route, and only the catalogue is theirs.
    public void ApplyAccess(string? role, IReadOnlyCollection<int> channels)
    {
        // Access is not filtered here once live sources exist.
        if (HasSources) return;
        if (UiPlatform.IsBrowser && role is null)
        {
            // No session at all (refused, or still starting): nothing to show,
            // however many cameras came back. Whatever could still be playing —
            // a startup that raced a logout, or a refreshed token after one —
            // has to go as well.
            StopAudio();
            Focused = null;
            Tiles.Clear();
            UpdateColumns();
            return;
        }
        // Admins, and a null or empty channel list, leave the tiles as they are.
        if (role == "admin" || channels is null || channels.Count == 0) return;
        var permitted = channels.ToHashSet();
        // Snapshotted with ToArray because tiles are removed while iterating. Each removed tile
        // also loses its URIs, focus and context selection.
        foreach (var tile in Tiles.Where(t => !permitted.Contains(t.Channel)).ToArray())
        {
            tile.LiveUri = null;
            tile.MainUri = null;
            Tiles.Remove(tile);
            if (Focused == tile) Focused = null;
            if (SelectedForContext == tile) SelectedForContext = null;
        }
        // Sorts in place by channel with Move, keeping the tile instances. For [3,1,2], step 0
        // moves 1 to the front giving [1,3,2], and step 1 moves 2 giving [1,2,3].
        for (var targetIndex = 0; targetIndex < Tiles.Count; targetIndex++)
        {
            var tile = Tiles.OrderBy(t => t.Channel).ElementAt(targetIndex);
            var currentIndex = Tiles.IndexOf(tile);
            if (currentIndex != targetIndex) Tiles.Move(currentIndex, targetIndex);
        }
        Shell.Workspace?.RefreshCameraPositions(Tiles.ToDictionary(t => t.CameraId, t => t.Channel));
        UpdateSummary();
        UpdateColumns();
    }

    [RelayCommand]
    private void SetLayout(int tiles)
    {
        // Counts that are not presets are ignored.
        if (!LiveGridLayouts.IsPreset(tiles)) return;
        CloseTilePicker();
        // A hand-picked count goes back to the main stream and stops audio, the tour and focus.
        UseSubStream = false;
        StopAudio();
        StopTour();
        Focused = null;
        // Choosing a count arranges the wall by hand: the saved layout and
        // any candidate preview no longer describe the picture.
        SelectedSavedLayout = AllCameras;
        _wallShape = null;
        foreach (var shape in WallShapes) shape.IsSelected = false;
        Layout = tiles;
        SelectedDenseLayout = tiles > 24 ? tiles : null;
        // Always restarts on the first page and saves before the columns are recomputed.
        PageIndex = 0;
        SaveSettings();
        UpdateColumns();
    }

    // Returns to the full camera grid. Tours exist inside a multi-tile
    // layout, so reaching for a single tile ends the tour instead of
    // competing with the timer.
    [RelayCommand]
    private void ToggleFocus(LiveTileViewModel? tile)
    {
        StopTour();
        // Focuses the Tiles instance with the same channel only when nothing is focused and the
        // tile has a positive channel; any other call clears focus.
        Focused = Focused is null && tile?.Channel > 0 ? Tiles.FirstOrDefault(t => t.Channel == tile.Channel) : null;
    }

    [RelayCommand]
    private void FocusSelected()
    {
        StopTour();
        // With no context selection nothing matches, so focus clears.
        Focused = Tiles.FirstOrDefault(t => t.Channel == SelectedForContext?.Channel);
    }

    [RelayCommand]
    private void FocusChannel(LiveTileViewModel? tile)
    {
        StopTour();
        SelectedForContext = tile;
        Focused = Tiles.FirstOrDefault(t => t.Channel == tile?.Channel);
    }

    public void EnterTileFullscreen(int channel)
    {
        // Records the fullscreen channel, what was focused before and whether a tour was running,
        // for LeftFullscreen.
        _tileFullscreen = (channel, Focused?.Channel, TourEnabled);
        FocusChannel(Tiles.FirstOrDefault(t => t.Channel == channel));
    }

    public void LeftFullscreen()
    {
        if (_tileFullscreen is not { } returnState) return;
        _tileFullscreen = null;
        // If focus has moved to another camera since, that choice is left alone.
        if (Focused?.Channel != returnState.Channel) return;
        Focused = returnState.ReturnTo is { } previous ? Tiles.FirstOrDefault(t => t.Channel == previous) : null;

        // Pausing a tour to open a camera is normal, but an empty selection is
        // not. Restart the tour rather than leaving the layout stopped.
        if (returnState.ResumeTour && Focused is null && !TourEnabled) ToggleTour();
    }

    private void StartPolling()
    {
        // One token serves both loops, and SetActive cancels it. Neither call is awaited.
        _polling = new CancellationTokenSource();
        PollAsync(_polling.Token);
        PollMotionBoxesAsync(_polling.Token);
    }
}
