/*
 * Lets the home page borrow its camera grid to arrange a wall display identified by a port.
 * Entering a wall saves the page's own board, slot overrides and hidden cameras, then loads the
 * wall's board; leaving restores them. Local edits go through QueueBoardPush, which posts one
 * background FlushBoard; that call captures the board and sends it with WallHost.SetBoard only
 * when its signature-plus-page key differs from _pushedSignature. WallHost events flow back the
 * other way: Changed rebuilds the wall choices, BoardReplaced reloads the board and PageChanged
 * follows the page, while _applyingBoard keeps those incoming changes from being pushed back.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Walls;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class HomeViewModel : PageViewModel
{
    /// <summary>
    /// Raises the grid text and hint properties and marks the preset shape that equals _wallShape;
    /// when no wall is targeted, every shape is deselected.
    /// </summary>
    private void NotifyWallGrid()
    {
        OnPropertyChanged(nameof(WallColumnsText));
        OnPropertyChanged(nameof(WallRowsText));
        OnPropertyChanged(nameof(WallTilesText));
        OnPropertyChanged(nameof(WallHint));
        foreach (var shape in WallShapes)
            shape.IsSelected = IsWallTarget && _wallShape is var (columns, rows, big)
                                            && shape.Columns == columns && shape.Rows == rows && shape.Big == big;
    }

    // فرمان‌های چیدن شبکه در دیوار
    [RelayCommand]
    private void StepWallGrid(string? step)
    {
        // The step must be exactly two characters: 'c' first changes columns and any other first
        // character changes rows, while '+' second adds one and any other character subtracts one.
        if (!IsWallTarget || step is not { Length: 2 }) return;
        // یک ستون/ردیف کم یا زیاد می‌شود، در بازۀ ۱ تا سقف دیوار
        var columns = Math.Max(1, Columns);
        var rows = Math.Max(1, GridRows);
        if (step[0] == 'c') columns += step[1] == '+' ? 1 : -1;
        else rows += step[1] == '+' ? 1 : -1;
        // With WallPreviewTiles at 16 and 16 columns, "c+" stays at 16. A stepped shape always
        // passes big as 0.
        ApplyWallShape(Math.Clamp(columns, 1, WallPreviewTiles),
            Math.Clamp(rows, 1, WallPreviewTiles));
    }

    public bool WallNamesOnly
    {
        get
        {
            var port = WallTarget;
            // WallHost.OnGpu returning null counts as false.
            return port is not null && PageSize > WallPreviewTiles && WallHost.OnGpu(port) == true;
        }
    }

    public string WallHint
    {
        get
        {
            // A null target or an unknown port gives an empty hint.
            var wall = WallHost.Walls.FirstOrDefault(w => w.Port == WallTarget);
            if (wall is null) return "";
            // The live-image notice applies only to a connected wall arranged by names whose
            // preview is missing or not yet fresh.
            if (wall.Connected && WallNamesOnly
                && (WallPreview is null || !WallPreview.Fresh))
                return Loc.T("در چیدمان‌های بزرگ، تصویر زنده فقط روی خود دیوار است");
            return wall.Connected
                ? string.Format(Loc.T("هر تغییر همین حالا روی «{0}» دیده و ذخیره می‌شود"), Loc.T(wall.Name))
                : string.Format(Loc.T("نمایشگر «{0}» وصل نیست؛ چیدمان ذخیره می‌شود و با وصل شدن نمایش داده می‌شود"), Loc.T(wall.Name));
        }
    }

    // دیوار را فقط مدیر دستگاه یا حساب عملیاتیِ بدون محدودیت دوربین (جز در مرورگر) می‌چیند
    public bool CanEditWalls =>
        Shell.Session is { } s && (s.Role == "admin" ||
                                   (!UiPlatform.IsBrowser && s.Role == "operator" && s.CameraIds is null &&
                                    s.Channels.Count == 0));

    private void HookWalls()
    {
        // _wallsHooked makes the event subscriptions happen once, and the viewer platform never
        // subscribes.
        if (_wallsHooked || UiPlatform.IsViewer) return;
        _wallsHooked = true;
        WallHost.Changed += RefreshWallChoices;
        WallHost.PageChanged += FollowWallPage;
        WallHost.BoardReplaced += ReloadWallBoard;
        WallManager.Instance.DemandChanged += WriteLiveDemand;
        if (UiPlatform.IsBrowser)
        {
            // The agent provider returns null while no session exists.
            RemoteWalls.Instance.Attach(() => Shell.Session is null ? null : Shell.Agent);
            RemoteWalls.Instance.Watch(this, _isActive);
        }

        RefreshWallChoices();
    }

    // گزینه‌های دیوار با حالت اتصال هر نمایشگر
    private void RefreshWallChoices()
    {
        var walls = WallHost.Walls;
        var target = WallTarget;
        // A target that disappeared from the wall list is left first, so the page's own board is
        // restored before the choices are rebuilt.
        if (target is not null && !walls.Any(w => w.Port == target))
            LeaveWall();
        // With no walls there are no choices at all, not even the local one; otherwise the first
        // entry, with a null port, stands for this display.
        WallChoices = walls.Count > 0
            ?
            [
                new WallChoice(null, UiPlatform.IsBrowser ? "این مرورگر" : "این نمایشگر",
                    null, true) { IsSelected = WallTarget is null },
                .. walls.Select(w => new WallChoice(w.Port, w.Name,
                        w.Connected ? w.Monitor ?? w.PortLabel : "وصل نیست", w.Connected)
                    { IsSelected = w.Port == WallTarget })
            ]
            : [];
        OnPropertyChanged(nameof(WallHint));
        // A change in whether the target must be arranged by names needs the page to be rebuilt.
        if (WallTarget is not null && WallNamesOnly != _wallNamesOnlyShown)
            UpdatePage();
    }

    private void SyncWallPreview()
    {
        // A preview is wanted only while the page is active and arranging by names.
        var want = _wallNamesOnlyShown && _isActive ? WallTarget : null;
        if (want == _previewPort) return;
        if (_previewPort is { } old)
        {
            // The handler is detached before the preview is dropped, so the old preview can no
            // longer raise WallHint.
            if (WallPreview is { } p) p.Changed -= OnWallPreviewChanged;
            WallPreview = null;
            WallHost.StopPreview(old);
        }
        _previewPort = want;
        _previewFresh = false;
        if (want is null) return;
        WallPreview = WallHost.StartPreview(want);
        if (WallPreview is not null) WallPreview.Changed += OnWallPreviewChanged;
        else _previewPort = null;
        OnPropertyChanged(nameof(WallHint));
    }

    private void OnWallPreviewChanged()
    {
        var fresh = WallPreview is { Fresh: true };
        // WallHint is raised only when freshness flips, not on every Changed event.
        if (fresh == _previewFresh) return;
        _previewFresh = fresh;
        OnPropertyChanged(nameof(WallHint));
    }

    public bool ArrangingByName => _wallNamesOnlyShown;

    [RelayCommand]
    private void SelectWall(WallChoice? choice)
    {
        if (choice is null) return;
        WallMessage = null;
        if (choice.Port is null)
        {
            LeaveWall();
            return;
        }
        // Choosing the wall already targeted does nothing.
        if (choice.Port == WallTarget) return;
        if (!CanEditWalls)
        {
            if (Shell.Session is null && Shell.IsLocalConsole)
            {
                // On a local console with no session, the port is remembered for
                // ResumeWallAfterLogin and the login is shown.
                _wallAfterLogin = choice.Port;
                Shell.ShowLoginForLive();
                return;
            }
            WallMessage = "چیدن دیوار با حساب مدیر دستگاه انجام می‌شود.";
            return;
        }
        EnterWall(choice.Port);
    }

    // پس از ورود از کنسول، چینش همان دیواری که کاربر خواسته آغاز می‌شود
    internal void ResumeWallAfterLogin()
    {
        var port = _wallAfterLogin;
        // The pending port is cleared first, so it is used at most once.
        _wallAfterLogin = null;
        if (port is null || Shell.Session is null) return;
        Dispatcher.UIThread.Post(() =>
        {
            // The role and the wall's presence are checked again, because either may have changed
            // during login.
            if (CanEditWalls && WallHost.Walls.Any(w => w.Port == port)) EnterWall(port);
            else WallMessage = "چیدن دیوار با حساب مدیر دستگاه انجام می‌شود.";
        });
    }

    [RelayCommand]
    private void SendToWall(WallChoice? choice)
    {
        var port = choice?.Port;
        // Sending works only from the page's own board, not while another wall is being arranged.
        if (port is null || IsWallTarget) return;
        if (!CanEditWalls)
        {
            if (Shell.Session is null && Shell.IsLocalConsole)
            {
                Shell.ShowLoginForLive();
                return;
            }
            WallMessage = "چیدن دیوار با حساب مدیر دستگاه انجام می‌شود.";
            return;
        }
        WallMessage = null;
        var target = CaptureBoard();
        // وقتی یک تصویر بزرگ شده است، فقط همان فرستاده می‌شود
        if (Focused is { } focus)
        {
            // A focused tile is sent alone as a one-slot layout. Every other tile's camera is
            // hidden, and the tour interval is kept.
            target = new WallBoard { Layout = 1, OriginalAspect = OriginalAspect, IntervalSeconds = target.IntervalSeconds };
            target.Slots[0] = focus.CameraId;
            foreach (var other in Tiles.Where(t => t.CameraId != focus.CameraId))
                target.Hidden.Add(other.CameraId);
        }
        // This wall is not the target, so _pushedSignature is left untouched.
        WallHost.SetBoard(port, target);
        ShowPlacementNote(string.Format(Loc.T("روی «{0}» نمایش داده شد"), Loc.T(choice!.Title)));
    }

    [RelayCommand]
    private void SetWallShape(WallShape? shape)
    {
        if (shape is null || !IsWallTarget) return;
        ApplyWallShape(shape.Columns, shape.Rows, shape.Big);
    }

    private void ApplyWallShape(int columns, int rows, int big = 0)
    {
        CloseTilePicker();
        Focused = null;
        SelectedSavedLayout = AllCameras;
        // A big-tile count is kept only when BoardMath.BigFits accepts it for this grid; otherwise
        // it becomes 0.
        _wallShape = (columns, rows, BoardMath.BigFits(columns, rows, big) ? big : 0);
        PageIndex = 0;
        UpdateColumns();
        NotifyWallGrid();
    }

    // چیدمان خودِ برنامه کنار گذاشته نمی‌شود: وصل شدن به دیوار عاریت است
    private void EnterWall(string port)
    {
        // The page's own board is saved only on the first entry. Switching between walls instead
        // flushes pending edits to the old wall and resumes its tour.
        if (WallTarget is null)
        {
            _mainBoard = CaptureBoard();
            // Deep copies keep edits made on the wall out of the saved dictionaries.
            _mainSlots = _slotOverrides.ToDictionary(p => p.Key, p => new Dictionary<int, Guid>(p.Value));
            _mainHidden = _hiddenGridCameras.ToDictionary(p => p.Key, p => new HashSet<Guid>(p.Value));
        }
        else
        {
            FlushBoard();
            WallHost.ResumeTour(WallTarget);
        }
        _slotOverrides.Clear();
        _hiddenGridCameras.Clear();
        var board = WallHost.Board(port);
        board.Page = WallHost.PageOf(port);
        // همان چیدمانی که از پیش روی دیوار بود، هل‌دادنِ دوباره نمی‌خواهد
        _pushedSignature = board.Signature() + "|" + board.Page;
        WallTarget = port;
        ApplyBoard(board, true);
        // Recomputed from what the page actually holds after applying, so only real edits differ
        // from it later.
        _pushedSignature = BoardKey(CaptureBoard());
    }

    public void LeaveWall()
    {
        if (WallTarget is not { } port) return;
        FlushBoard();
        WallHost.ResumeTour(port);
        WallTarget = null;
        _wallShape = null;
        _slotOverrides.Clear();
        _hiddenGridCameras.Clear();
        // A null saved set restores nothing.
        foreach (var (key, value) in _mainSlots ?? [])
            _slotOverrides[key] = value;
        foreach (var (key, value) in _mainHidden ?? [])
            _hiddenGridCameras[key] = value;
        // With no saved board, a default WallBoard is applied.
        var board = _mainBoard ?? new WallBoard();
        _mainBoard = null;
        _mainSlots = null;
        _mainHidden = null;
        ApplyBoard(board, false);
        NotifyCustomized();
    }

    private WallBoard CaptureBoard()
    {
        var named = NamedLayout;
        // The grid shape is recorded only for the unnamed layout. Slots and hidden cameras come
        // from the entry keyed by the named layout's id, or Guid.Empty for all cameras, and the
        // interval falls back to 10 seconds.
        var board = new WallBoard
        {
            Layout = Layout,
            Columns = named is null ? _wallShape?.Columns ?? 0 : 0,
            Rows = named is null ? _wallShape?.Rows ?? 0 : 0,
            Big = named is null ? _wallShape?.Big ?? 0 : 0,
            Named = named,
            Slots = new Dictionary<int, Guid>(_slotOverrides.GetValueOrDefault(named?.Id ?? Guid.Empty) ?? []),
            Hidden = new HashSet<Guid>(_hiddenGridCameras.GetValueOrDefault(named?.Id ?? Guid.Empty) ?? []),
            OriginalAspect = OriginalAspect,
            Tour = TourEnabled,
            IntervalSeconds = SelectedTourInterval?.Seconds ?? 10,
            Page = PageIndex
        };
        return board;
    }

    private void ApplyBoard(WallBoard board, bool wall)
    {
        // The flag stays set for every setter below, so QueueBoardPush and ReloadWallBoard ignore
        // them; finally resets it even if a step throws.
        _applyingBoard = true;
        try
        {
            CloseTilePicker();
            Focused = null;
            StopAudio();
            CancelTourPreload();
            // چیدمانی که هنوز در فهرست نیامده باشد، به فهرست افزوده می‌شود
            if (board.Named is { } incoming && SavedLayouts.All(view => view.Id != incoming.Id))
                SavedLayouts = [.. SavedLayouts, incoming];
            // The First call relies on the layout having been added just above.
            SelectedSavedLayout = board.Named is null ? AllCameras :
                SavedLayouts.First(view => view.Id == board.Named.Id);
            // Only wall boards overwrite the slot and hidden entries; LeaveWall has already
            // restored the page's own entries before this runs.
            if (wall)
            {
                var id = board.Named?.Id ?? Guid.Empty;
                _slotOverrides[id] = new Dictionary<int, Guid>(board.Slots);
                _hiddenGridCameras[id] = [.. board.Hidden];
            }
            _wallShape = wall && board.Named is null && board.Columns > 0 && board.Rows > 0
                ? (board.Columns, board.Rows, board.Big)
                : null;
            foreach (var shape in WallShapes)
                shape.IsSelected = _wallShape is var (columns, rows, big)
                                   && shape.Columns == columns && shape.Rows == rows && shape.Big == big;
            Layout = board.Layout;
            // A dense layout is selected only for the unnamed layout without a custom shape and
            // above 24 tiles.
            SelectedDenseLayout = board.Named is null && _wallShape is null && Layout > 24
                ? Layout
                : null;
            OriginalAspect = board.OriginalAspect;
            // The nearest interval wins; for example, intervals of 5, 10 and 30 seconds with 12
            // requested give 10.
            SelectedTourInterval = TourIntervals.MinBy(i => Math.Abs(i.Seconds - board.IntervalSeconds))
                                   ?? TourIntervals[1];
            TourEnabled = board.Tour;
            PageIndex = board.Page;
            UpdateColumns();
            NotifyCustomized();
        }
        finally
        {
            _applyingBoard = false;
        }
    }

    /// <summary>
    /// Adding the page to the key makes a page change alone count as a change.
    /// </summary>
    private static string BoardKey(WallBoard board)
        => board.Signature() + "|" + board.Page;

    private void QueueBoardPush()
    {
        // Grid notifications are raised even when no push is queued.
        if (WallTarget is not null) NotifyWallGrid();
        // Many edits in a row collapse into one background flush.
        if (WallTarget is null || _applyingBoard || _pushQueued) return;
        _pushQueued = true;
        Dispatcher.UIThread.Post(FlushBoard, DispatcherPriority.Background);
    }

    private void FlushBoard()
    {
        // Enter and leave also call this directly; with nothing queued, it sends nothing.
        if (!_pushQueued) return;
        _pushQueued = false;
        if (WallTarget is not { } port || _applyingBoard) return;
        var board = CaptureBoard();
        var key = BoardKey(board);
        // A board that matches the last one sent or received is not sent again.
        if (key == _pushedSignature) return;
        _pushedSignature = key;
        WallHost.SetBoard(port, board);
    }

    private void ReloadWallBoard(string port)
    {
        // Reloads are ignored while a local push is pending or a board is being applied, so they
        // cannot overwrite local edits.
        if (port != WallTarget || _pushQueued || _applyingBoard) return;
        var board = WallHost.Board(port);
        board.Page = WallHost.PageOf(port);
        if (BoardKey(board) == _pushedSignature) return;
        ApplyBoard(board, true);
        _pushedSignature = BoardKey(CaptureBoard());
    }

    private void FollowWallPage(string port)
    {
        if (port != WallTarget) return;
        var page = WallHost.PageOf(port);
        // Pages at or beyond PageCount are ignored.
        if (page == PageIndex || page >= PageCount) return;
        // The flag keeps the followed page from being queued as a local edit.
        _applyingBoard = true;
        try
        {
            PageIndex = page;
            UpdatePage();
        }
        finally
        {
            _applyingBoard = false;
        }

        // Without a queued push, the followed page becomes the known state, so it is not sent back
        // to the wall.
        if (!_pushQueued) _pushedSignature = BoardKey(CaptureBoard());
    }
}
