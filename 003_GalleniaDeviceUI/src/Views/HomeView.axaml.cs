/*
 * Reacts to events on a home screen made of a video stage, a toolbar, a fading exit hint and a
 * pan-tilt-zoom panel. A timer dims the hint, and pointer movement brings it back. Hiding the view
 * stops the timer and cancels any running motions. The panel handlers position, focus or close the
 * panel.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views.Live;
using Avalonia;
using AvaloniaPoint = Avalonia.Point;
using AvaloniaVisual = Avalonia.Visual;

namespace Gallenia.Device.UI.Views;

public partial class HomeView : UserControl
{
    public static readonly StyledProperty<bool> WideToolbarProperty =
        AvaloniaProperty.Register<HomeView, bool>(nameof(WideToolbar), true);

    void HintTimer(object? sender, EventArgs e)
    {
        _hintTimer.Stop();
        // The hint stays fully visible while it has keyboard focus or the pointer over it.
        if (ExitHint.IsKeyboardFocusWithin || ExitHint.IsPointerOver) return;
        ExitHint.Opacity = 0.45;
    }

    void VisibilityChanged(bool visible)
    {
        if (visible) ApplyFullscreen(false);
        else
        {
            _hintTimer.Stop();
            // Either motion may be null when nothing is running, so both cancels are
            // null-conditional.
            _stageMotion?.Cancel();
            _ptzMotion?.Cancel();
        }
    }

    void StageReleased(object? sender, PointerReleasedEventArgs e)
    {
        _tileDragStart = null;
    }

    void MenuClosed() => ClosePtz(true);

    void StageLayoutUpdated(object? sender, EventArgs e)
    {
        // Skipped while the panel is closing, so layout passes don't move a panel being dismissed.
        if (_ptz is not null && !_ptzClosing) PositionPtz();
    }

    void StagePointerMoved(object? sender, PointerEventArgs e)
    {
        _lastPointer = e.GetPosition(this);
        RevealExitHint();
    }

    /// <summary>
    /// Losing pointer capture ends the hold, just as a release would.
    /// </summary>
    void PtzCaptureLost(object? sender, PointerCaptureLostEventArgs e) => StopPtzHold();

    void ToolbarLayoutUpdated(object? sender, EventArgs e) => FitToolbar();

    void PtzOpened()
    {
        if (_ptz is null) return;
        PositionPtz();
        PtzPanel.Focus();
    }

    bool FocusedVideoSurface(Control control) => control == VideoStage;
}
