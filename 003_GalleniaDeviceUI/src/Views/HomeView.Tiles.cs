/*
 * Handles pointer and keyboard input on the live video tiles of the home view: it opens and closes
 * a per-tile context menu, carries out the menu's actions, toggles focus and fullscreen, and runs
 * the PTZ overlay. OpenMenu builds a LiveTileMenuViewModel that stays in _menu until CloseMenu
 * disposes it, and OnMenuAction reads that model and sends each action string to the home or shell
 * view models. OpenPtz records a layout context and posts PositionPtz, which saves tile z-order
 * and opacity into _ptzVisuals and scales the owning tile toward the PTZ cell; ClosePtz puts
 * everything back. OnDisplayChanged closes the menu or the PTZ overlay when the displayed layout
 * no longer matches what they were opened for.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using System.Threading;

namespace Gallenia.Device.UI.Views;

public partial class HomeView : UserControl
{
    /// <summary>
    /// Original ZIndex and Opacity of every control PositionPtz changes, so ClosePtz can restore
    /// them; while it is non-empty PositionPtz returns early, so the layout is applied only once
    /// per session.
    /// </summary>
    readonly List<(Control Control, int Z, double Opacity)> _ptzVisuals = [];

    /// <summary>
    /// Walks up from the hit visual through its ancestors and opens the menu for the nearest tile
    /// border. A grid "Tile" supplies its own LiveTileViewModel, while "FocusedTile" uses the
    /// home's focused tile. Returns false for a null source or when no tile is found.
    /// </summary>
    bool TryOpenMenuAt(Visual? source, Point menuPoint)
    {
        foreach (var visual in source?.GetSelfAndVisualAncestors() ?? Array.Empty<Visual>())
        {
            if (visual is Border { Name: "Tile" } tile && tile.DataContext is LiveTileViewModel concurrentTile)
            { OpenMenu(concurrentTile, tile, menuPoint); return true; }
            if (visual is Border { Name: "FocusedTile" } focused && _home?.Focused is { } single)
            { OpenMenu(single, focused, menuPoint); return true; }
        }
        return false;
    }
    void OnTileDoubleTapped(object? s, TappedEventArgs e)
    {
        // Double-taps on header buttons are swallowed so they do not also toggle focus.
        if (IsHeaderButton(e.Source)) { e.Handled = true; return; }
        if (_home is { } h && (s as Control)?.DataContext is LiveTileViewModel t)
            h.ToggleFocusCommand.Execute(t);
    }
    void OnTileTapped(object? s, TappedEventArgs e)
    {
        // A single tap acts only on a tile that shows an alarm pop-up and has a camera. It clears
        // the alarm and toggles fullscreen for that channel.
        if (IsHeaderButton(e.Source)
            || (s as Control)?.DataContext is not LiveTileViewModel t
            || !t.AlarmPop || !t.HasCamera)
            return;

        t.ClearAlarm();
        ToggleTileFullscreen(t.Channel);
        e.Handled = true;
    }
    void OnFocusedDoubleTapped(object? s, TappedEventArgs e)
    {
        if (IsHeaderButton(e.Source))
        {
            e.Handled = true;
            return;
        }
        // Runs the focus toggle with no tile argument, unlike the grid handler, which passes the
        // tapped tile.
        _home?.ToggleFocusCommand.Execute(null);
    }
    // The platform's context-menu key (Shift+F10 or VK_APPS).
    static bool MenuKey(KeyEventArgs e) => e.Key == Key.Apps
        || (e.Key == Key.F10 && e.KeyModifiers.HasFlag(KeyModifiers.Shift));
    void OnTileKeyDown(object? s, KeyEventArgs e)
    {
        // With no pointer position, the keyboard menu is anchored at the centre of the tile that
        // has the key event.
        if (MenuKey(e) && s is Control owner && owner.DataContext is LiveTileViewModel tile)
        { OpenMenu(tile, owner, MenuAnchor(owner, owner)); e.Handled = true; }
    }
    void OnFocusedKeyDown(object? s, KeyEventArgs e)
    {
        if (MenuKey(e) && s is Control owner && _home?.Focused is { } single)
        { OpenMenu(single, owner, MenuAnchor(owner, owner)); e.Handled = true; }
    }
    /// <summary>
    /// Returns the centre of target in MenuCoordinates space. When TranslatePoint returns null it
    /// falls back to the owner's centre, and then to the centre of MenuCoordinates itself. For
    /// example, a 320x180 target gives the local point (160, 90) before translation.
    /// </summary>
    Point MenuAnchor(Control target, Control owner)
    {
        Point Midpoint(Control value) => new(value.Bounds.Width / 2, value.Bounds.Height / 2);
        return target.TranslatePoint(Midpoint(target), MenuCoordinates)
            ?? owner.TranslatePoint(Midpoint(owner), MenuCoordinates)
            ?? Midpoint(MenuCoordinates);
    }
    void OnRemoveTile(object? s, RoutedEventArgs e)
    {
        if ((s as Button)?.DataContext is LiveTileViewModel tile)
            _home?.RemoveTile(tile);
        e.Handled = true;
    }
    /// <summary>
    /// The menu closes without restoring focus, because the tile picker opens next.
    /// </summary>
    void OnAddTile(object? s, RoutedEventArgs e)
    { if ((s as Button)?.DataContext is LiveTileViewModel tile) { CloseMenu(false); _home?.OpenTilePicker(tile); } e.Handled = true; }

    void OpenMenu(LiveTileViewModel tile, Control owner, Point position)
    {
        // Opening is refused while PTZ is showing, while the tile picker or a shell dialog is
        // open, or when permissions fail. Channel 0 needs live-camera edit rights, and a positive
        // channel needs access to that channel.
        if (PtzLayer.IsVisible || _home is null || _home.IsTilePickerOpen || _shell is null || _shell.IsDialogOpen
            || (tile.Channel == 0 && !_shell.CanEditLiveCameras)
            || (tile.Channel > 0 && !_shell.CanAccessLiveChannel(tile.Channel)))
            return;
        // Any earlier menu is disposed first without moving focus back.
        CloseMenu(false);
        _menuOwner = owner;
        MenuLayer.Anchor = position;
        // The last argument tells the menu whether a save-file dialog is available.
        _menu = new LiveTileMenuViewModel(_shell, tile, _topLevel?.StorageProvider.CanSave == true);
        TileMenu.DataContext = _menu;
        TileMenu.IsEnabled = true;
        _home.IsTileMenuOpen = true;
        MenuLayer.IsHitTestVisible = true;
        MenuLayer.IsVisible = true;
        // Captures this menu instance so the posted focus call does nothing if the menu was closed
        // or replaced before render-priority work runs.
        var opened = _menu;
        Dispatcher.UIThread.Post(() =>
        { if (ReferenceEquals(opened, _menu)) TileMenu.FocusFirst(); },
            DispatcherPriority.Render);
        // Camera details load in the background, and the task is not awaited.
        _ = _menu.LoadCameraAsync();
    }
    void OnOutsideMenuPressed(object? s, PointerPressedEventArgs e)
    {
        // Any press whose source is not TileMenu or inside it closes the menu, including a press
        // that has no visual source.
        if (e.Source is not Visual source
            || (source != TileMenu && !source.GetVisualAncestors().Contains(TileMenu)))
        { CloseMenu(); e.Handled = true; }
    }
    void CloseMenu(bool restoreFocus = true)
    {
        if (MenuLayer is null) return;
        // Focus is restored only when the menu was actually showing, so repeated calls do not pull
        // focus away.
        bool menuWasVisible = MenuLayer.IsVisible;
        MenuLayer.IsHitTestVisible = false;
        MenuLayer.IsVisible = false;
        TileMenu.IsEnabled = false;
        if (_home is not null) _home.IsTileMenuOpen = false;
        _menu?.Dispose();
        _menu = null;
        TileMenu.DataContext = null;
        if (restoreFocus && menuWasVisible)
        {
            // Focus goes back to the tile that opened the menu if it is still visible, and
            // otherwise to this view.
            if (_menuOwner?.IsEffectivelyVisible == true) _menuOwner.Focus();
            else Focus();
        }
        _menuOwner = null;
    }
    async void OnMenuAction(string action)
    {
        // Ignores calls when no menu is open or the action string is empty.
        if (_shell is null || _menu is not { } menu || action == "") return;
        switch (action)
        {
            case "fullscreen":
                ToggleTileFullscreen(menu.Channel);
                CloseMenu();
                break;
            case "ptz":
                // PTZ info and the owner are read before CloseMenu clears _menuOwner.
                var ptz = menu.Ptz;
                var owner = _menuOwner;
                CloseMenu(false);
                // The overlay opens only for an owner that is still on screen and only when PTZ
                // data exists. Otherwise execution falls through to a normal close.
                if (owner is { IsEffectivelyVisible: true } && ptz is not null)
                {
                    OpenPtz(menu.Channel, menu.Title ?? "", ptz, owner);
                    return;
                }
                CloseMenu();
                break;
            case "change" or "add":
                // "change" and "add" keep the menu open and clear its snapshot status before the
                // picker opens.
                menu.SnapshotStatus = "";
                _home?.OpenTilePicker(menu.Tile); break;
            case "playback":
                CloseMenu();
                _home?.OpenPlaybackForTile(menu.Channel);
                break;
            case "instant":
                CloseMenu();
                // Instant playback covers the ten seconds up to now.
                _home?.OpenPlaybackForTile(menu.Channel, new PlaybackRange(DateTimeOffset.Now.AddSeconds(-10), DateTimeOffset.Now, true));
                break;
            case "range-1" or "range-3" or "range-7" or "range-month":
                var now = DateTimeOffset.Now;
                // For example, "range-3" gives a start of now minus three days, while
                // "range-month" subtracts one calendar month.
                var from = action switch { "range-1" => now.AddDays(-1), "range-3" => now.AddDays(-3), "range-7" => now.AddDays(-7), _ => now.AddMonths(-1) };
                CloseMenu();
                _home?.OpenPlaybackForTile(menu.Channel, new PlaybackRange(from, now));
                break;
            case "range-apply":
                // When ReadPlaybackRange returns null, the menu stays open.
                if (menu.ReadPlaybackRange() is not { } range) break;
                CloseMenu();
                _home?.OpenPlaybackForTile(menu.Channel, range);
                break;
            case "edit":
                CloseMenu();
                _shell.OpenCameraEditorFor(menu.Channel);
                break;
            case "login":
                CloseMenu();
                _shell.ShowLoginForLive();
                break;
            case "focus":
                _home?.ToggleFocusCommand.Execute(menu.Tile);
                CloseMenu();
                break;
            case "remove":
                _home?.RemoveTile(menu.Tile); CloseMenu(); break;
            case "snapshot":
                // The snapshot action leaves the menu open so its status text can be shown.
                await SaveSnapshotAsync(menu);
                break;
        }
    }
    /// <summary>
    /// Toggles the shell's live fullscreen. When entering, the home is first told which channel to
    /// show. If the shell did not switch, LeftFullscreen undoes that choice.
    /// </summary>
    void ToggleTileFullscreen(int channel)
    {
        if (_shell is not { } shell || _home is not { } home)
            return;
        if (shell.LiveFullscreen)
            shell.ExitLiveFullscreenCommand.Execute(null);
        else
        {
            home.EnterTileFullscreen(channel);
            shell.ToggleLiveFullscreenCommand.Execute(null);
            if (!shell.LiveFullscreen) home.LeftFullscreen();
        }
    }
    /// <summary>
    /// Closes any current PTZ and records the owner and a (columns, page, focused channel) snapshot
    /// for OnDisplayChanged. It then builds the view model, shows the layer and closes the menu
    /// while keeping IsTileMenuOpen true during PTZ. Presets load in the background, and
    /// positioning is posted at Loaded priority so the layer's bounds are measured first.
    /// </summary>
    void OpenPtz(int channel, string title, CameraPtzInfo ptz, Control owner)
    { if (_home is null) return; ClosePtz(false); _ptzOwner = owner; _ptzContext = (_home.Columns, _home.PageIndex, _home.Focused?.Channel ?? 0); _ptz = new LivePtzViewModel(_home, channel, ptz, title); PtzPanel.DataContext = _ptz; PtzLayer.DataContext = _ptz; PtzLayer.IsVisible = true; CloseMenu(false); _home.IsTileMenuOpen = true; _ = _ptz.LoadPresetsAsync(); Dispatcher.UIThread.Post(PositionPtz, DispatcherPriority.Loaded); }
    void OnDisplayChanged()
    {
        // The menu closes when its camera is no longer on its channel among the tiles. An empty
        // camera id skips this check.
        if (_menu is { CameraId: var cameraId } && cameraId != Guid.Empty
            && (_home is null || !_home.Tiles.Any(t => t.CameraId == cameraId && t.Channel == _menu.Channel)))
            CloseMenu(false);
        if (_ptz is null)
            return;
        // PTZ closes when the view model no longer owns the channel or the columns, page or
        // focused channel differ from those recorded at open.
        if (_home is null || !_ptz.OwnsCurrentChannel
            || _ptzContext != (_home.Columns, _home.PageIndex, _home.Focused?.Channel ?? 0))
        { ClosePtz(false); return; }
        // PTZ also closes when its channel is not displayed or the owner now shows another
        // channel. A "FocusedTile" owner is checked against the home's focused channel.
        if (_home?.DisplayedChannels.Contains(_ptz.Channel) != true
            || (_ptzOwner?.Name == "FocusedTile" ? _home.Focused?.Channel : (_ptzOwner?.DataContext as LiveTileViewModel)?.Channel) != _ptz.Channel)
        { ClosePtz(false); return; }
        PositionPtz();
    }

    void PositionPtz()
    {
        // Waits until the owner, the layer and its destination each have a width of at least 1. A
        // later OnDisplayChanged call retries.
        if (_ptzOwner is not { } owner || _ptzVisuals.Count > 0 || owner.Bounds.Width < 1 || PtzLayer.Bounds.Width < 1 || PtzLayer.Destination.Bounds.Width < 1) return;
        // Isolate the, possibly overlapping, camera that owns the PTZ session.
        foreach (var tile in VideoStage.GetVisualDescendants().OfType<Border>().Where(b => b.Name is "Tile" or "FocusedTile")) { _ptzVisuals.Add((tile, tile.ZIndex, tile.Opacity)); if (tile != owner) tile.Opacity = .16; }
        // Each ancestor below VideoStage is raised to the top z-index so the owner draws above its
        // siblings. It is saved once, even if it was already recorded as a tile.
        foreach (var ancestor in owner.GetSelfAndVisualAncestors().OfType<Control>().TakeWhile(c => c != VideoStage))
        { if (!_ptzVisuals.Any(v => v.Control == ancestor)) _ptzVisuals.Add((ancestor, ancestor.ZIndex, ancestor.Opacity)); ancestor.ZIndex = int.MaxValue; }
        // Dims the toolbar, blocks input to the page and unclips the stage so the scaled tile can
        // extend beyond it.
        LiveToolbar.Opacity = .20; LivePage.IsHitTestVisible = false; VideoStage.ClipToBounds = false;
        var cell = PtzLayer.Destination;
        // Match the camera's own 16:9 fill frame (not its raw feed ratio) and give the panel extra room.
        double w = Math.Min(cell.Bounds.Width, (PtzLayer.Bounds.Height - 64) * 16 / 9);
        if (w < 1) w = Math.Max(1, PtzLayer.Bounds.Width * .66);
        double h = w * 9 / 16;
        var sourcePos = owner.TranslatePoint(default, LiveRoot) ?? default;
        var targetPos = cell.TranslatePoint(default, PtzLayer) ?? default;
        // The uniform scale fits the owner inside w by h. For example, a 320x180 owner scaled to
        // 640x360 gives 2.0.
        _ptzScale = Math.Min(w / owner.Bounds.Width, h / owner.Bounds.Height);
        // Measured from the right side of LiveRoot. Example: root width 1280, source X 100, target
        // X 400, cell width 800 and w 640 give 1280 - 100 - (400 + 720) = 60.
        _ptzX = LiveRoot.Bounds.Width - sourcePos.X - (targetPos.X + (cell.Bounds.Width + w) / 2);
        // Centres the scaled height in the cell: target Y plus half the spare height, minus the
        // source's Y.
        _ptzY = targetPos.Y + (cell.Bounds.Height - h) / 2 - sourcePos.Y;
        // With an absolute top-left origin, scaling grows from the tile's corner, and the
        // translation then moves that corner.
        owner.RenderTransformOrigin = new RelativePoint(0, 0, RelativeUnit.Absolute);
        owner.RenderTransform = Transform(_ptzScale, _ptzX, _ptzY);
        // ClosePtz cancels this token to stop an opening animation that is still running.
        _ptzMotion = new CancellationTokenSource();
        _ = AnimatePtzAsync(owner, false, _ptzMotion.Token);
    }
    /// <summary>
    /// Scale comes before translate, so the offsets are in unscaled parent pixels.
    /// </summary>
    static TransformGroup Transform(double scale, double x, double y)
    { var g = new TransformGroup(); g.Children.Add(new ScaleTransform(scale, scale)); g.Children.Add(new TranslateTransform(x, y)); return g; }
    async Task AnimatePtzAsync(Control owner, bool closing, CancellationToken ct)
    {
        // Lite mode skips the animation.
        if (DisplayModeService.Instance.IsLite) return;
        // Also linked to the display mode's motion token, so either source can cancel the run.
        using var motion = CancellationTokenSource.CreateLinkedTokenSource(ct, Gallenia.Device.UI.Services.DisplayModeService.Instance.MotionToken);
        var animation = new Animation
        {
            Duration = TimeSpan.FromMilliseconds(250),
            Easing = new CubicEaseOut()
        };
        // Builds start and end keyframes. In closing mode the destination values sit at the start
        // instead of the end, so the same code animates out or back.
        foreach (bool isEnd in new[] { false, true })
        {
            bool atDestination = closing ? !isEnd : isEnd;
            animation.Children.Add(new KeyFrame
            {
                Cue = new Cue(isEnd ? 1d : 0d),
                Setters =
                {
                    new Setter(ScaleTransform.ScaleXProperty, atDestination ? _ptzScale : 1.0),
                    new Setter(ScaleTransform.ScaleYProperty, atDestination ? _ptzScale : 1.0),
                    new Setter(TranslateTransform.XProperty, atDestination ? _ptzX : 0.0),
                    new Setter(TranslateTransform.YProperty, atDestination ? _ptzY : 0.0)
                }
            });
        }
        try
        {
            await animation.RunAsync(owner, motion.Token);
            // After an uncancelled run, the PTZ panel's visuals are redrawn. Cancellation is
            // swallowed below.
            if (!ct.IsCancellationRequested)
                foreach (var v in PtzPanel.GetVisualDescendants()) v.InvalidateVisual();
        }
        catch (OperationCanceledException) { }
    }
    async void ClosePtz(bool animate = false)
    {
        // Stops the opening animation before any closing animation starts.
        _ptzMotion?.Cancel(); _ptzMotion?.Dispose(); _ptzMotion = null;
        if (animate && _ptzOwner is not null) await AnimatePtzAsync(_ptzOwner, true, default);
        // Restores the saved z-order and opacity, then clears the list so PositionPtz can run for
        // the next session.
        foreach (var v in _ptzVisuals)
        { v.Control.ZIndex = v.Z; v.Control.Opacity = v.Opacity; }
        _ptzVisuals.Clear();
        if (_ptzOwner is not null) _ptzOwner.RenderTransform = null;
        PtzLayer.IsVisible = false; LiveToolbar.Opacity = 1; LivePage.IsHitTestVisible = true;
        VideoStage.ClipToBounds = true; PtzPanel.Focus(); _ptz = null; PtzPanel.DataContext = null; if (_home is not null) _home.IsTileMenuOpen = false; _ptzOwner = null;
    }

    async Task SaveSnapshotAsync(LiveTileMenuViewModel menu)
    {
        // In the browser, the snapshot bytes go straight to the platform save call with a
        // generated file name, without a picker.
        if (UiPlatform.IsBrowser)
        {
            if (_shell is null || !menu.CanSnapshot || menu.SnapshotBusy)
                return;
            menu.SnapshotBusy = true;
            var current = _shell.Session;
            try
            {
                byte[] jpeg = await (_home?.AgentFor(menu.Channel) ?? _shell.Agent)
                    .GetCameraSnapshotAsync(LiveChannels.Device(menu.Channel));
                // The result is dropped if the session changed while the image was being fetched.
                if (!ReferenceEquals(current, _shell.Session))
                    return;
                await UiPlatform.Current.SaveAsync(_topLevel,
                    $"Gallenia-{LiveChannels.Device(menu.Channel)}-{DateTime.Now:yyyyMMdd-HHmmss}.jpg",
                    "image/jpeg", jpeg);
                menu.SnapshotStatus = "عکس ذخیره شد.";
            }
            catch (Exception)
            {
                menu.SnapshotStatus = "ذخیرهٔ عکس انجام نشد.";
            }
            finally
            {
                menu.SnapshotBusy = false;
            }
            return;
        }
        if (_shell is null)
            return;
        // The desktop path needs a storage provider that can save, and it refuses while another
        // snapshot is busy.
        if (_topLevel?.StorageProvider is not { CanSave: true } storage
            || !menu.CanSnapshot || menu.SnapshotBusy)
            return;
        menu.SnapshotBusy = true;
        var session = _shell.Session;
        try
        {
            var bytes = await (_home?.AgentFor(menu.Channel) ?? _shell.Agent)
                .GetCameraSnapshotAsync(LiveChannels.Device(menu.Channel));
            // After the fetch, it stops if the menu was closed or replaced or the session changed.
            if (!ReferenceEquals(_menu, menu) || !ReferenceEquals(session, _shell.Session))
                return;
            var file = await storage.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "ذخیرهٔ عکس لحظه‌ای",
                SuggestedFileName = $"camera-{LiveChannels.Device(menu.Channel)}-{DateTime.Now:yyyyMMdd-HHmmss}.jpg",
                DefaultExtension = "jpg",
                FileTypeChoices =
                [
                    new FilePickerFileType("JPEG") { Patterns = ["*.jpg"] }
                ]
            });
            // Checks again after the picker, which may stay open for some time. A cancelled picker
            // returns null.
            if (file is null || !ReferenceEquals(session, _shell.Session)
                || !_shell.CanAccessLiveChannel(menu.Channel))
                return;
            await using var stream = await file.OpenWriteAsync();
            await stream.WriteAsync(bytes);
            menu.SnapshotStatus = "عکس ذخیره شد.";
        }
        catch (Exception)
        {
            // A failure in the fetch, the picker or the write sets the failure status, and the
            // finally block always clears the busy flag.
            menu.SnapshotStatus = "دریافت یا ذخیرهٔ عکس انجام نشد.";
        }
        finally
        {
            menu.SnapshotBusy = false;
        }
    }
}
