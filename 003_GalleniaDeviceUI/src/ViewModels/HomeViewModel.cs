using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.UI.Services;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Walls;
using System.Net.Http.Json;
using System.Text.Json;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class HomeViewModel : PageViewModel
{
    bool _startupMuted;
    [ObservableProperty]
    private SavedLayoutEditorViewModel? _layoutEditor;
    [ObservableProperty]
    private bool _isLayoutEditorOpen;
    [ObservableProperty]
    private string? _savedLayoutMessage;
    bool _loadingSavedLayouts;
    bool _createLayoutAfterLogin;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsTilePickerOpen))]
    private LiveTilePickerViewModel? _tilePicker;
    [ObservableProperty] private string? _placementNote, _placementQuestion;
    System.Action? _pendingPlacement;
    IDisposable? _noteTimer;
    const int MaxConcurrentLiveStreams = 128;

    [ObservableProperty]
    private bool _originalAspect;
    [ObservableProperty]
    private bool _tourEnabled;
    [ObservableProperty]
    private int _pageIndex;
    [ObservableProperty]
    private double _tourProgress;
    readonly DispatcherTimer _tourTimer;
    CancellationTokenSource? _tourPreloadCancellation;
    long _lastTourTick;
    double _tourElapsed;
    bool _settingsLoaded;
    [ObservableProperty]
    private int _layout;
    [ObservableProperty]
    private int? _selectedDenseLayout;
    [ObservableProperty]
    private LiveTileViewModel? _focused;
    [ObservableProperty]
    private string? _focusedSource;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(QualityLabel), nameof(QualityHint))]
    private bool _useSubStream;
    [ObservableProperty]
    private LiveTileViewModel? _selectedForContext;
    CancellationTokenSource? _polling;
    int _browserAudioRequest;
    (int Channel, int? ReturnTo, bool ResumeTour)? _tileFullscreen;
    int _overlayTick;
    int _pollTick;

    object? _ownNamesSession;
    int _ownNamesTick;
    bool _ownNamesLoaded;

    Dictionary<Guid, int>? _acceptedOrder;
    (int Columns, int Rows, int Big)? _wallShape;
    bool _applyingBoard, _pushQueued, _wallsHooked;
    WallBoard? _mainBoard;
    Dictionary<Guid, Dictionary<int, Guid>>? _mainSlots;
    Dictionary<Guid, HashSet<Guid>>? _mainHidden;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsWallTarget), nameof(IsMainTarget),
        nameof(WallHint), nameof(ShowSendToWall))]
    private string? _wallTarget;
    [ObservableProperty]
    private string? _wallMessage;
    public const int WallPreviewTiles = 16;
    string? _wallAfterLogin;
    bool _wallNamesOnlyShown;
    DispatcherTimer? _wallTimer;
    [ObservableProperty]
    private IWallPreview? _wallPreview;
    string? _previewPort;
    bool _previewFresh;

    public bool StartupAudioMuted => _startupMuted;

    internal void RefreshStartupCameras()
    {
        try
        {
            ApplyRefresh(ReadArray(System.IO.Path.Combine(RunDir, "streams.json")),
                ReadArray(System.IO.Path.Combine(RunDir, "recorder.json")));
        }
        catch (Exception)
        {
        }
    }

    public void ApplyStartup(StartupSettings settings)
    {
        LeaveWall();
        StopAudio();
        _audioPolicy.Reset();
        // Audio starts muted unless the settings ask for single-camera audio.
        _startupMuted = !settings.PlaySingleAudio;
        if (settings.SavedView is { } saved)
        {
            // Keep the startup view selectable even when the list does not hold it yet.
            if (!SavedLayouts.Any(view => view.Id == saved.Id))
                SavedLayouts = [.. SavedLayouts, saved];
            // Cannot fail, because the view was added above when it was missing.
            SelectedSavedLayout = SavedLayouts.First(view => view.Id == saved.Id);
        }
        else SetLayout(settings.Layout == 0 ? Layout : settings.Layout);
        // GridPage counts from 1. Values below 1 land on the first page and values past the end
        // land on the last.
        PageIndex = Math.Clamp(settings.GridPage - 1, 0, PageCount - 1);
        if (IsSingleView && settings.CameraId is { } id)
        {
            var tile = Tiles.FirstOrDefault(t => t.CameraId == id && Shell.CanAccessLiveChannel(t.Channel));
            // In single view each page holds one camera, so the page index is the camera's slot
            // in the layout's order.
            var order = LayoutTiles();
            var byId = Tiles.ToDictionary(t => t.CameraId);
            var slot = tile is null ? -1 : Enumerable.Range(0, SlotCount(order)).FirstOrDefault(i => SlotCamera(order, byId, i) == tile, -1);
            if (slot >= 0) PageIndex = slot / PageSize;
        }
        // TourIntervalSeconds must match exactly one offered interval, or Single throws.
        SelectedTourInterval = TourIntervals.Single(t => t.Seconds == settings.TourIntervalSeconds);
        UpdatePage();
    }

    /// <summary>True while an alarm flash is popped out somewhere.</summary>
    public bool AlarmHold => VisibleTiles.Any(t => t.AlarmPop);

    /// <summary>
    /// Flashes the camera named by an incoming alarm. While a single camera is
    /// focused the flash goes to that camera, provided the alarm belongs
    /// to it; otherwise it goes to that camera wherever it sits on the current
    /// page. Returns False when the alarm is not for a visible camera, in which
    /// case it must not consume the alarm.
    /// </summary>
    public bool ShowAlarm(AlarmLiveEvent alarm, string text)
    {
        // Declines while inactive, while other servers' cameras are shown, or for a channel of
        // zero or less.
        if (!_isActive || HasSources || alarm.Channel <= 0) return false;
        var focused = Focused;
        if (focused is not null)
        {
            // A focused view shows only its own camera, so alarms for other channels are left
            // unconsumed.
            if (focused.Channel != alarm.Channel) return false;
            _ = FlashAsync(focused, alarm, text, pop: false, origin: RelativePoint.Center);
            return true;
        }

        var index = -1;
        for (var i = 0; i < VisibleTiles.Count; i++)
        {
            if (VisibleTiles[i].Channel != alarm.Channel) continue;
            index = i;
            break;
        }
        if (index < 0) return false;

        var tile = VisibleTiles[index];
        var columns = Math.Max(1, Columns);
        // Ceiling division. 10 tiles in 4 columns give 3 rows.
        var rows = Math.Max(1, (VisibleTiles.Count + columns - 1) / columns);
        // Only one tile per page grows over the grid; while another tile is
        // already popped out, this one stays in its own cell.
        var pop = alarm.Severity != "normal" && columns > 1
                  && !System.Linq.Enumerable.Any(VisibleTiles, t => t.AlarmPop && t != tile);
        // Origin is the tile's relative position in the grid, so the flash grows out of its own
        // cell. With 8 tiles in 4 columns, index 5 sits in column 1 of 0..3 and row 1 of 0..1,
        // giving (0.33, 1.0). A single column or row uses 0.5, the centre.
        var origin = new RelativePoint(
            columns > 1 ? (double)(index % columns) / (columns - 1) : 0.5,
            rows > 1 ? (double)(index / columns) / (rows - 1) : 0.5,
            RelativeUnit.Relative);
        tile.AlarmPopLarge = columns >= 4;
        _ = FlashAsync(tile, alarm, text, pop, origin);
        return true;
    }

    /// <summary>
    /// Brings an alarm's camera into view: turns to the page that holds it, or
    /// focuses it alone when no page does. Returns false when this station shows
    /// other servers' cameras or the camera is unknown here, leaving the alarm
    /// alarm-only.
    /// </summary>
    public bool OpenAlarmCamera(AlarmLiveEvent alarm, string text)
    {
        if (HasSources || alarm.Channel <= 0) return false;
        var tile = Tiles.FirstOrDefault(t => t.Channel == alarm.Channel);
        if (tile is null) return false;

        LeaveWall();
        StopTour();
        var order = LayoutTiles();
        var byId = Tiles.ToDictionary(t => t.CameraId);
        var perPage = Math.Max(1, PageSize);
        var index = -1;
        // Scans every slot of every page and stops at the first slot holding the alarm's channel.
        // With 9 slots per page, slot 20 is on page 2, counted from zero.
        for (var i = 0; i < PageCount * perPage && index < 0; i++)
            if (SlotCamera(order, byId, i)?.Channel == alarm.Channel)
                index = i;
        if (index >= 0) PickPage(index / perPage);
        else FocusChannel(tile);

        // Its result still decides whether the alarm is consumed, for example while this page is
        // inactive.
        return ShowAlarm(alarm, text);
    }

    /// <summary>
    /// Clears every popped-out flash on the current page at once - operator
    /// dismissal of an alert. Returns whether anything was showing.
    /// </summary>
    public bool DismissAlarms()
    {
        // Taken as a snapshot first, so the result reflects what was popped before clearing.
        var shown = VisibleTiles.Where(t => t.AlarmPop).ToArray();
        foreach (var tile in shown) tile.ClearAlarm();
        return shown.Length > 0;
    }

    static async Task FlashAsync(LiveTileViewModel tile, AlarmLiveEvent alarm, string text,
        bool pop, RelativePoint origin)
    {
        // Each flash bumps the version. After every delay, a flash whose version is no longer
        // current stops, so only the newest alarm changes the tile.
        var version = ++tile.AlarmVersion;
        // If an earlier flash is still fading, restart it so a fresh alarm
        // always plays rather than jumping to its tail end.
        if (tile.AlarmOn)
        {
            tile.AlarmOn = false;
            // The brief off period lets the off state show before the flash turns on again. A
            // newer flash arriving during the wait takes over.
            await Task.Delay(60);
            if (version != tile.AlarmVersion) return;
        }

        tile.AlarmLevel = alarm.Severity;
        tile.AlarmText = text;
        tile.AlarmOrigin = origin;
        // A popped alarm lifts its tile over the grid; otherwise the tile stays
        // in its cell, raised above its neighbours.
        tile.AlarmZ = pop ? 20 : Math.Max(tile.AlarmZ, 1);
        // A non-popping flash keeps a pop already in progress rather than pulling the tile back
        // into its cell.
        tile.AlarmPop = pop || tile.AlarmPop;
        tile.AlarmOn = true;
        // Timeline: the pop lasts AlarmEffect, the glow fades for 320 ms more, then the tile drops
        // back to its normal layer.
        await Task.Delay(AlarmEffect);
        if (version != tile.AlarmVersion) return;
        tile.AlarmPop = false;
        await Task.Delay(320);
        if (version != tile.AlarmVersion) return;
        tile.AlarmOn = false;
        tile.AlarmZ = 0;
    }

    bool LocalLayouts => HasSources && UiPlatform.Current.ReadLocalLayouts() is not null;

    public bool CanManageSavedLayouts => LocalLayouts || Shell.IsAdmin;

    public bool CanCreateSavedLayout => LocalLayouts
                                        || (Shell.Session is { } session
                                            ? UserFeatures.Effective(session.Role, session.Features).CreateViews
                                            : Shell.IsLocalConsole);

    public string SavedLayoutCreateHint => LocalLayouts
        ? "ساخت چیدمان در این رایانه"
        : Shell.Session is null && Shell.IsLocalConsole
            ? "برای ساخت نمای ذخیره\u200Cشده وارد شوید"
            : CanCreateSavedLayout ? "ساخت چیدمان" : "برای این حساب مجوز ساخت نما فعال نیست";

    /// <summary>
    /// A view with an empty id is never editable.
    /// </summary>
    public bool CanEditSavedLayout => CanManageSavedLayouts && SelectedSavedLayout?.Id is { } id && id != Guid.Empty;
    SavedLiveView? NamedLayout => SelectedSavedLayout is { Id: var id } layout && id != Guid.Empty ? layout : null;

    /// <summary>Tiles to arrange: the camera list in channel order for a new view,
    /// otherwise exactly the cameras saved in the chosen named view. A stored
    /// camera whose id no longer exists is skipped.</summary>
    IReadOnlyList<LiveTileViewModel> LayoutTiles()
    {
        if (NamedLayout is not { } named)
        {
            var available = WallTarget is null
                ? Tiles
                : System.Linq.Enumerable.Where(Tiles, tile => tile.State != "disabled-license");
            return [.. System.Linq.Enumerable.OrderBy(available, tile => tile.Channel)];
        }
        var byId = Tiles.ToDictionary(tile => tile.CameraId);
        // Keeps the saved order and drops ids that no longer match a camera.
        return [.. named.CameraIds.Select(id => byId.GetValueOrDefault(id)).OfType<LiveTileViewModel>()];
    }

    internal void UpdateSavedLayoutAccess()
    {
        if (LocalLayouts)
        {
            OnPropertyChanged(nameof(CanManageSavedLayouts));
            OnPropertyChanged(nameof(CanCreateSavedLayout));
            OnPropertyChanged(nameof(SavedLayoutCreateHint));
            NotifySavedLayoutCommands();
            if (_isActive) _ = RefreshSavedLayoutsAsync();
            return;
        }
        // Access changed and the list is not local, so only the all-cameras entry stays listed
        // until the refresh below fills in what the current access allows.
        CloseLayoutEditor();
        SavedLayouts = [AllCameras];
        SelectedSavedLayout = AllCameras;
        OnPropertyChanged(nameof(CanManageSavedLayouts));
        OnPropertyChanged(nameof(CanCreateSavedLayout));
        OnPropertyChanged(nameof(SavedLayoutCreateHint));
        NotifySavedLayoutCommands();
        if (_isActive) _ = RefreshSavedLayoutsAsync();
        OnPropertyChanged(nameof(CanEditWalls));
        WallMessage = null;
        // Resume a wall action that began signed-out.
        ResumeWallAfterLogin();
        // Finish a layout creation that was waiting for a login.
        if (_createLayoutAfterLogin && Shell.Session is not null)
        {
            _createLayoutAfterLogin = false;
            // Deferred to the UI queue; if the new account may not create views,
            // say so rather than doing nothing at all.
            Dispatcher.UIThread.Post(() =>
            {
                if (CanCreateSavedLayout) _ = OpenLayoutEditorAsync(null);
                else SavedLayoutMessage = "برای ساخت نما با حساب مدیر یا حساب دارای مجوز ساخت نما وارد شوید.";
            });
        }
    }

    void NotifySavedLayoutCommands()
    {
        OnPropertyChanged(nameof(CanEditSavedLayout));
        EditLayoutCommand.NotifyCanExecuteChanged();
        DeleteLayoutCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand]
    private Task CreateLayoutAsync()
    {
        // Signed out with no local store: only the local console can sign in here, and the flag
        // resumes creation once a session exists.
        if (Shell.Session is null && !LocalLayouts)
        {
            if (!Shell.IsLocalConsole) return Task.CompletedTask;
            _createLayoutAfterLogin = true;
            Shell.ShowLoginForLive();
            return Task.CompletedTask;
        }
        return OpenLayoutEditorAsync(null);
    }

    [RelayCommand(CanExecute = nameof(CanEditSavedLayout))]
    private Task EditLayoutAsync() => OpenLayoutEditorAsync(NamedLayout);

    IReadOnlyList<Gallenia.Device.Contracts.CameraInfo> LocalLayoutCameras()
        => [.. Tiles.Where(tile => tile.ServerKey is not null).Select(tile =>
            new CameraInfo(tile.Channel,
                (tile.ServerName ?? SourceOf(tile.Channel)?.Name) + " · " + (tile.CameraName ?? tile.Title),
                tile.Host, null, false, true, true, null, tile.State, null, null, 0, false, false,
                tile.CameraId, ServerFolderId(tile.ServerKey), true, true, null))];

    Gallenia.Device.Contracts.CameraGroup[] LocalLayoutFolders()
        => [.. (Sources ?? [])
            .Select((source, index) => new Gallenia.Device.Contracts.CameraGroup(
                ServerFolderId(source.Key), source.Name, null, index))];

    // Folder id under which a server's cameras are grouped in a local layout.
    static Guid ServerFolderId(string serverKey)
        => LiveChannels.CameraKey(serverKey, Guid.Empty);

    SavedLiveView SaveLocalLayout(SavedLiveView draft)
    {
        // An empty id marks a new view; it gets a fresh id before it is stored.
        var saved = draft.Id == Guid.Empty
            ? draft with { Id = Guid.NewGuid() }
            : draft;
        // Without a local store the list starts empty. An existing id is replaced in place, and a
        // new id is appended.
        var views = (UiPlatform.Current.ReadLocalLayouts() ?? []).ToList();
        var index = views.FindIndex(item => item.Id == saved.Id);
        if (index >= 0) views[index] = saved;
        else views.Add(saved);
        UiPlatform.Current.WriteLocalLayouts(views);
        return saved;
    }

    public void CloseLayoutEditor()
    {
        IsLayoutEditorOpen = false;
        LayoutEditor = null;
    }
}
