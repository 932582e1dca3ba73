#nullable disable

#pragma warning disable GEN025 // View event handlers use async/await and touch fields, which static classification misreads as pure.
namespace Gallenia.Device.UI.Views;

using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using static Gallenia.Device.UI.Controls.Responsive;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

/// <summary>
/// Owns the Home page chrome — the many-channel video wall and the page's overlay layers.
/// Everything the page does to the shell goes through ShellViewModel's public members.
/// </summary>
public partial class HomeView : UserControl
{
    // When live fullscreen is entered or left, the shell already holds the new state:
    // follow it so the sidebar, header, toolbar and page margin hide or return too.
    private void OnShellChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ShellViewModel.LiveFullscreen)) ApplyFullscreen(animate: true);
        // Whatever opened the overlay — keyboard, gesture, broadcast, pointer — it is
        // toggled at the shell level, so close it wherever it is Live.
        if (e.PropertyName is nameof(ShellViewModel.Section) or nameof(ShellViewModel.Session)
            or nameof(ShellViewModel.ShowLogin) or nameof(ShellViewModel.ShowRecovery)
            or nameof(ShellViewModel.SystemOperationStarted))
        {
            CloseMenu();
            _home?.CloseTilePicker();
            ClosePtz();
            // A camera left Live: its audio must not keep playing unheard.
            if (_shell?.Section != "live") _home?.StopAudio();
        }
    }

    /// <summary>
    /// Phone is checked first, so it wins when both flags are set.
    /// </summary>
    private static Thickness PageMargin() => State.IsPhone
        ? new Thickness(6, 2, 6, 6)
        : State.IsCompact ? new Thickness(12, 4, 12, 10)
        : new Thickness(24, 8, 24, 24);

    private void OnResponsiveChanged(object sender, PropertyChangedEventArgs e)
    {
        // In fullscreen the margin stays zero; ApplyFullscreen restores the responsive margin on
        // exit.
        if ((e.PropertyName == nameof(State.IsPhone) || e.PropertyName == nameof(State.IsCompact))
            && LivePage is not null && _shell?.LiveFullscreen != true)
            LivePage.Margin = PageMargin();
    }

    private void ApplyFullscreen(bool animate)
    {
        if (LivePage is null) return;
        // The browser client owns the TV: running cage would lock it to kiosk mode.
        if (animate && UiPlatform.IsBrowser) UiPlatform.Current.Fullscreen(_shell?.LiveFullscreen == true);
        CloseMenu(); _home?.CloseTilePicker(); ClosePtz();
        LivePage.Margin = _shell?.LiveFullscreen == true ? new Thickness(0) : PageMargin();
        if (_shell?.LiveFullscreen == true)
        {
            Focus(); RevealExitHint();
        }
        else { _hintTimer?.Stop(); ExitHint.Opacity = .45; }
        if (!animate || VisualRoot is null) return;
        // The previous reveal is cancelled and its source disposed, so quick toggles never run two
        // animations on the stage.
        _stageMotion?.Cancel(); _stageMotion?.Dispose(); _stageMotion = new();
        _ = LiveMotion.RevealAsync(VideoStage, 200, _stageMotion.Token);
    }

    private void RevealExitHint()
    {
        if (_shell?.LiveFullscreen != true) return;
        // Restarting the timer keeps the hint fully visible for a whole interval after each
        // activity.
        ExitHint.Opacity = 1; _hintTimer.Stop(); _hintTimer.Start();
    }
    private void OnExitHintFocus(object sender, GotFocusEventArgs e) => RevealExitHint();
    private void OnExitHintPointer(object sender, PointerEventArgs e) => RevealExitHint();

    private void OnGlobalPointerPressed(object sender, PointerPressedEventArgs e)
    {
        // The evdev mouse press is shown separately because `Release` is already in flight.
        if (IsRightPress(e)) _lastNativeRightPress = Stopwatch.GetTimestamp();
        // The press that closes an open menu is remembered so the tunnel handler, which sees the
        // same event, returns early instead of reopening a menu at that point.
        if (_menu is not null && e.Source is Visual source && source != TileMenu
            && !source.GetVisualAncestors().Contains(TileMenu))
        { _dismissedPointer = e; CloseMenu(true); e.Handled = true; }
    }

    private void OnGlobalKeyDown(object sender, KeyEventArgs e)
    {
        if (_shell?.Section != "live" || _shell.IsDialogOpen) return;
        // Escape dismisses alarms first and exits fullscreen only when there were none to dismiss.
        if (e.Key == Key.Escape && (_home?.DismissAlarms() ?? false)) { e.Handled = true; return; }
        if (e.Key == Key.Escape && _shell.LiveFullscreen)
        { _shell.ExitLiveFullscreenCommand.Execute(null); Focus(); e.Handled = true; return; }
        // In fullscreen, PageUp/PageDown page through the channels, but only while no
        // menu or tile picker has the keyboard.
        if (_shell.LiveFullscreen && !MenuLayer.IsVisible && (_home?.IsTilePickerOpen != true)
            && e.Key is Key.PageUp or Key.PageDown)
        {
            if (e.Key == Key.PageDown) _home?.NextPageCommand.Execute(null);
            else _home?.PreviousPageCommand.Execute(null);
            RevealExitHint(); e.Handled = true;
        }
    }

    // The tile whose tools are open. Tools reveal by hover too, but an evdev mouse press
    // arrives with no pointer motion, so a presented click holds them open for five seconds.
    private Border _toolsOwner;
    private DispatcherTimer _toolsTimer;

    private void ShowTileTools(Border owner)
    {
        // Switching tiles clears the previous owner's class so only one tile shows tools.
        if (_toolsOwner != owner) _toolsOwner?.Classes.Set("tools-open", false);
        _toolsOwner = owner;
        _toolsTimer?.Stop();
        if (owner is null) return;
        owner.Classes.Set("tools-open", true);
        _toolsTimer ??= new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
        // Removing before adding keeps exactly one Tick subscription; Stop then Start restarts the
        // full five seconds.
        _toolsTimer.Tick -= OnToolsTimer; _toolsTimer.Tick += OnToolsTimer; _toolsTimer.Start();
        _ = LoadTilePtzAsync(owner);
    }

    private void OnToolsTimer(object sender, EventArgs e) => ShowTileTools(null);

    // Capture phase: if Avalonia's native right-button event reaches the element first,
    // its handler opens a menu and marks the event handled before the generic surface
    // handler would have learnt about EventEvdev's later press. A tunnel handler on the
    // page is the one route both paths share; the native handler ignores the evdev state.
    private void OnTunnelPointerPressed(object sender, PointerPressedEventArgs e)
    {
        // Tap mode keeps the last-touched tile's tools open; right-click (below) opens
        // the camera menu for that same already-selected tile.
        if (State.TapMode && e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            Border owner = null;
            foreach (Visual v in (e.Source as Visual)?.GetSelfAndVisualAncestors() ?? Array.Empty<Visual>())
                if (v is Border b && b.Name is "Tile" or "FocusedTile") { owner = b; break; }
            ShowTileTools(owner);
        }
        // Evdev's pointer pipeline can assign a different button to the same native
        // right event observed here. Read the concrete right-button state; one stable
        // release identifier remains at the menu handler for coordinate-sampling hardware.
        PointerPointProperties properties = e.GetCurrentPoint(this).Properties;
        // A right press only a global-surface handler resolved left its rest position
        // here; opening at THAT position reproduced the reported "top-left" menu.
        if (e == _dismissedPointer || MenuLayer.IsVisible || PtzLayer.IsVisible || _home?.IsTilePickerOpen == true) return;
        if (IsRightPress(e))
        {
            if (TryOpenMenuAt(e.Source as Visual, e.GetPosition(MenuCoordinates)))
                e.Handled = true;
            return;
        }
        if (!properties.IsLeftButtonPressed || IsHeaderButton(e.Source)) return;
        foreach (var visual in (e.Source as Visual)?.GetSelfAndVisualAncestors() ?? [])
            if (visual is Border tile && visual.Name == "Tile" && visual.DataContext is LiveTileViewModel t)
            { _home?.SelectTile(t); tile.Focus(); return; }
            else if (visual is Border focused && visual.Name == "FocusedTile" && _home?.Focused is { } full)
            { _home.SelectTile(full); focused.Focus(); return; }
    }

    private bool IsRightPress(PointerPressedEventArgs e)
    {
        PointerPointProperties properties = e.GetCurrentPoint(this).Properties;
        // A right press counts only when the update kind says so or right is held without left. A
        // chord with the left button does not open the menu.
        return properties.PointerUpdateKind == PointerUpdateKind.RightButtonPressed
            || properties.IsRightButtonPressed && !properties.IsLeftButtonPressed;
    }

    private static bool IsHeaderButton(object source) =>
        source is Visual v && v.GetSelfAndVisualAncestors().OfType<Button>().Any();

    // The tile's QUICK-MODE speaker toggles ITS OWN channel by direct id, not
    // SelectedChannel. AudioForCurrentViewAsync reads SelectedChannel and only plays it
    // when it is LISTENING. A lone tile is never single-view, so quick mode must select
    // it first — the same select-before-toggle doSetAudio does for a double-click.
    private void OnAudioClick(object sender, RoutedEventArgs e)
    {
        if ((sender as Control)?.DataContext is LiveTileViewModel tile && _home is { } home)
        {
            // Selecting first lets the audio follow the tile; an already selected tile or single
            // view skips it.
            if (home.SelectedForContext?.Channel != tile.Channel && !home.IsSingleView) home.SelectTile(tile);
            home.ToggleAudio(tile.Channel);
        }
        // Marked handled so the click is not also treated as a press on the tile.
        e.Handled = true;
    }

    private void OnIssueAction(object sender, RoutedEventArgs e)
    {
        if ((sender as Control)?.DataContext is LiveTileViewModel tile) _home?.RequestIssueAction(tile);
        e.Handled = true;
    }

    // A tree drag carries its payload as text: the name on the first line, then one
    // "serverKey|deviceId" line per camera.
    private static (string name, (string serverKey, Guid deviceId)[] cameras)? ReadTreeDrag(DragEventArgs e)
    {
        if (e.Data.Get(TreeDragFormat) is not string payload) return null;
        string[] lines = payload.Split('\n');
        // Lines that do not split into exactly two parts or lack a valid Guid are skipped. An
        // empty server key becomes null, so "Lobby\n|<guid>" yields one camera with a null server
        // key.
        var cameras = lines.Skip(1).Select(line => line.Split('|'))
            .Where(p => p.Length == 2 && Guid.TryParse(p[1], out _))
            .Select(p => (serverKey: p[0].Length > 0 ? p[0] : null, deviceId: Guid.Parse(p[1]))).ToArray();
        // The payload is null unless at least one camera line is valid; the name line may be
        // empty.
        return cameras.Length > 0 ? (lines[0], cameras) : null;
    }

    // Tile drag sources and the drop highlight. The highlight clears when the drag
    // leaves the surface, and on drop.
    private void OnTileDragPressed(object sender, PointerPressedEventArgs e)
    {
        // Reset on every press so a start from an earlier press cannot carry over.
        _tileDragStart = null;
        if (_home is not { HasSources: true, Focused: null } home
            || !e.GetCurrentPoint(VideoStage).Properties.IsLeftButtonPressed) return;
        // Presses on buttons or text boxes keep their own behaviour and never start a drag.
        if ((e.Source as Visual)?.GetSelfAndVisualAncestors().Any(v => v is Button or TextBox) == true) return;
        if (((e.Source as Visual)?.GetSelfAndVisualAncestors().OfType<Border>()
            .FirstOrDefault(b => b.Name == "Tile")?.DataContext) is LiveTileViewModel { HasCamera: true } tile
            && !tile.ShowToolbarPtz && home.VisibleTiles.Contains(tile))
            _tileDragStart = (e.GetPosition(VideoStage), tile);
    }

    private async void OnTileDragMoved(object sender, PointerEventArgs e)
    {
        if (_tileDragStart is not (var start, var tile)
            || !e.GetCurrentPoint(VideoStage).Properties.IsLeftButtonPressed) return;
        Point position = e.GetPosition(VideoStage);
        // The drag starts once either axis moves 10 px or more. Moves of 9 px in both axes are
        // treated as a click.
        if (Math.Abs(position.X - start.X) < 10 && Math.Abs(position.Y - start.Y) < 10) return;
        // Cleared before the drag so one press starts at most one drag.
        _tileDragStart = null;
        int fromIndex = _home?.VisibleTiles.IndexOf(tile) ?? -1;
        if (fromIndex < 0) return;
        var payload = new DataObject();
        payload.Set(TileDragFormat,
            fromIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
        await DragDrop.DoDragDrop(e, payload, DragDropEffects.Move);
        // Runs after the drag ends however it ends, so a cancelled drag leaves no highlight.
        ClearDrop();
    }

    private static int? ReadTileDrag(DragEventArgs e) =>
        int.TryParse(e.Data.Get(TileDragFormat) as string, out int index) ? index : null;

    // A tile being moved onto another: the target shows a move or swap label.
    private bool TileDragOver(DragEventArgs e)
    {
        if (ReadTileDrag(e) is not { } fromIndex || _home is null) return false;
        var target = DropTileAt(e);
        int toIndex = target is null ? -1 : _home.VisibleTiles.IndexOf(target);
        // fromIndex may exceed the current count if the list shrank during the drag. Tile moves
        // are also refused onto themselves or while a tile is focused.
        if (toIndex < 0 || toIndex == fromIndex || fromIndex >= _home.VisibleTiles.Count || _home.Focused is not null)
        { e.DragEffects = DragDropEffects.None; ClearDrop(); e.Handled = true; return true; }
        e.DragEffects = DragDropEffects.Move;
        if (_dropTile != target) ClearDrop();
        _dropTile = target;
        var source = _home.VisibleTiles[fromIndex];
        // Labels are 1-based: moving index 0 onto index 2 names tiles 1 and 3.
        target.DropLabel = PersianDisplay.Digits(target.HasCamera
            ? $"رها کنید: جابه\u200Cجایی کاشی {fromIndex + 1} و {toIndex + 1}"
            : $"رها کنید: انتقال به کاشی {toIndex + 1}");
        target.DropDetail = target.HasCamera ? source.DisplayTitle + " ⇄ " + target.DisplayTitle
            : source.DisplayTitle;
        target.DropTarget = true;
        e.Handled = true;
        return true;
    }

    private static LiveTileViewModel DropTileAt(DragEventArgs e) =>
        (e.Source as Visual)?.GetSelfAndVisualAncestors().OfType<Border>().FirstOrDefault(b => b.Name == "Tile")?.DataContext as LiveTileViewModel;

    private void ClearDrop()
    {
        if (_dropTile is { } old) { old.DropTarget = false; old.DropLabel = null; old.DropDetail = null; }
        _dropTile = null;
    }

    private void OnTreeDragOver(object sender, DragEventArgs e)
    {
        // TileDragOver returns true for every tile payload, even rejected ones, so a tile drag
        // never falls through to tree handling.
        if (TileDragOver(e)) return;
        if (ReadTreeDrag(e) is not (var name, var cameras)) return;
        var target = DropTileAt(e);
        int index = target is not null && _home is { } home ? home.VisibleTiles.IndexOf(target) : -1;
        // index is -1 whenever _home is null, so _home is only dereferenced after it is known to
        // be non-null.
        if (index < 0 || _home.Focused is not null)
        { e.DragEffects = DragDropEffects.None; ClearDrop(); return; }
        e.DragEffects = DragDropEffects.Copy;
        if (_dropTile != target) ClearDrop();
        _dropTile = target;
        int cell = index + 1;
        if (cameras.Length == 1)
        {
            // A single camera counts as replacing only when the target holds a different device or
            // server key. Dropping a tile's own camera shows the plain label.
            bool replacing = target.HasCamera && (target.DeviceCameraId != cameras[0].deviceId || target.ServerKey != cameras[0].serverKey);
            target.DropLabel = PersianDisplay.Digits(replacing ? $"رها کنید: جایگزینی در کاشی {cell}" : $"رها کنید: کاشی {cell}");
            target.DropDetail = replacing ? $"{target.DisplayTitle} {(Loc.IsRtl ? "←" : "→")} {name}" : name;
        }
        else
        {
            target.DropLabel = PersianDisplay.Digits($"رها کنید: {cameras.Length} دوربین از کاشی {cell}");
            target.DropDetail = name;
        }
        target.DropTarget = true;
        e.Handled = true;
    }

    private void OnTreeDragLeave(object sender, DragEventArgs e)
    {
        // DragLeave also fires when the pointer crosses a child; only treat it as leaving
        // when the pointer is actually outside the surface bounds.
        var p = e.GetPosition(VideoStage);
        // A point exactly on an edge still counts as inside.
        if (p.X < 0 || p.Y < 0 || p.X > VideoStage.Bounds.Width || p.Y > VideoStage.Bounds.Height) ClearDrop();
    }

    private void OnTreeDrop(object sender, DragEventArgs e)
    {
        if (ReadTileDrag(e) is { } fromIndex)
        {
            // If the drop lands outside any tile, the last highlighted tile is used. It is read
            // before ClearDrop resets it.
            var tile = DropTileAt(e) ?? _dropTile; ClearDrop();
            if (tile is not null && _home is { } home)
            {
                int toIndex = home.VisibleTiles.IndexOf(tile);
                if (toIndex >= 0) home.SwapTiles(fromIndex, toIndex);
            }
            e.Handled = true;
            return;
        }
        var drag = ReadTreeDrag(e);
        var target = DropTileAt(e) ?? _dropTile;
        // Cleared before validation, so even a rejected drop leaves no highlight.
        ClearDrop();
        if (drag is not (var name, var cameras) || target is null || _home is null) return;
        int index = _home.VisibleTiles.IndexOf(target);
        if (index < 0) return;
        if (cameras.Length == 1) _home.PlaceCamera(cameras[0].serverKey, cameras[0].deviceId, index);
        else _home.PlaceCameras(cameras, index);
        e.Handled = true;
    }

    // Each tile's in-place tools: the PTZ toggle appears only on channels that
    // support movement, keeping the arrow pad where the eye already is.
    private void OnTileToolsEnter(object sender, PointerEventArgs e)
    {
        if (sender is Border owner) _ = LoadTilePtzAsync(owner);
    }

    private async Task LoadTilePtzAsync(Border owner)
    {
        if (owner is null || _home?.CanUseOrientation != true || _shell is not { } shell) return;
        var tile = owner.Name == "FocusedTile" ? _home.Focused : owner.DataContext as LiveTileViewModel;
        if (tile is not { HasCamera: true }) return;
        var key = (tile.CameraId, tile.Channel);
        LoginResponse session = shell.Session;
        if (!_tilePtz.TryGetValue(key, out CameraPtzInfo ptz))
        {
            // Only one request per key is in flight; a second hover while it loads returns without
            // setting ShowToolbarPtz. A failed request is not cached, so the next hover retries.
            if (!_tilePtzLoading.Add(key)) return;
            try
            {
                ptz = await _home.AgentFor(key.Channel).GetCameraPtzAsync(LiveChannels.Device(key.Channel));
                // The session was read before the await. A result that arrives after a login
                // change is dropped and not cached.
                if (session != shell.Session) return;
                _tilePtz[key] = ptz;
            }
            catch (Exception) { return; }
            finally { _tilePtzLoading.Remove(key); }
        }
        // Do not stamp a newly assigned camera from the old tile's cached result.
        if (tile.CameraId == key.CameraId && tile.Channel == key.Channel)
            tile.ShowToolbarPtz = ptz?.Supported == true;
    }

    private void TogglePtzArrows(LiveTileViewModel tile, string title, CameraPtzInfo ptz)
    {
        if (_home is null) return;
        bool open = tile.PtzArrowsOpen;
        // open was read before every tile's arrows are closed, so clicking an open pad closes it
        // and opening one closes all others.
        foreach (var each in _home.Tiles.Concat(_home.VisibleTiles)) each.ClosePtzArrows();
        if (!open)
            tile.PtzArrows = new LivePtzViewModel(_home, tile.Channel, ptz, title);
    }

    // After a right press seen only by the evdev reader, wait briefly for the native
    // press; if none came and nothing else opened meanwhile, act at the last pointer position.
    private async void OnEvdevRightButton()
    {
        // Captured before the delay so the checks after it can tell whether anything changed
        // meanwhile.
        var opened = _menu;
        var position = _lastPointer;
        await Task.Delay(70);
        // The native right press wins: if one was recorded within the last 180 ms, this evdev
        // fallback does nothing. It also gives up if a menu opened or closed during the 70 ms
        // wait, or if no pointer position was captured.
        if (Stopwatch.GetElapsedTime(_lastNativeRightPress).TotalMilliseconds < 180
            || VisualRoot is null || !IsEffectivelyVisible || PtzLayer.IsVisible || _home?.IsTilePickerOpen == true
            || opened != _menu || position is not Point p) return;
        var hit = InputExtensions.InputHitTest(this, p) as Visual;
        if (MenuLayer.IsVisible)
        {
            // A press outside the open menu closes it.
            if (hit is null || !hit.GetSelfAndVisualAncestors().Contains(TileMenu)) CloseMenu(true);
            return;
        }
        // TranslatePoint yields null when the two visuals share no root.
        if (this.TranslatePoint(p, MenuCoordinates) is not Point anchor) return;
        TryOpenMenuAt(hit, anchor);
    }
}
