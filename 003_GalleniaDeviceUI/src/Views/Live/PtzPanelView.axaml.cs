using System;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.Live;

/// <summary>
/// The motion panel of the camera page. The zoom buttons, Home and the preset section are
/// shown only when the camera supports them (see the ViewModel). The arrow keys nudge
/// pan/tilt (up/down/left/right arrows). The direction buttons start motion on a held press
/// and stop it on release, so holding a
/// direction keeps moving for exactly as long as the operator holds it. A short-tap guard
/// preserves the older tap-to-nudge behaviour for touch/accessibility users.
/// </summary>
public partial class PtzPanelView : UserControl
{
    private Action? _stopInteractions;
    private Key? _arrowDown;  // direction key currently held

    /// <summary>Raised when the operator closes/dismisses the panel (close button or Esc).</summary>
    public event Action? CloseRequested;

    public PtzPanelView()
    {
        InitializeComponent();
        // The press-hold buttons, the arrow keys, focus loss and the joystick drive the motion.
        WireDirection(Up, 0, 1);
        WireDirection(Down, 0, -1);
        WireDirection(Left, -1, 0);
        WireDirection(Right, 1, 0);
        WireZoom(ZoomIn, 1);
        WireZoom(ZoomOut, -1);
        AddHandler(KeyDownEvent, OnDirectionKey, RoutingStrategies.Tunnel);
        AddHandler(KeyUpEvent, OnDirectionKeyUp, RoutingStrategies.Tunnel);
        LostFocus += OnFocusWithinLost;
        Joystick.Moved += OnJoystickMoved;
        Joystick.Released += OnJoystickReleased;
    }

    private LivePtzViewModel? Model => DataContext as LivePtzViewModel;

    /// <summary>
    /// The host's single backstop-stop path: tears down any pending/held press on the
    /// L/R/U/D buttons, releases a held arrow key, and stops the ViewModel's held motion
    /// or zoom. Idempotent; last-stop-wins is the ViewModel's contract.
    /// </summary>
    public void StopMotion()
    {
        // Pending presses are cancelled before Release, so no delayed press can start motion after
        // this stop.
        _stopInteractions?.Invoke();
        _arrowDown = null;
        Model?.Release();
    }

    private static bool IsArrow(Key key) =>
        key is Key.Left or Key.Right or Key.Up or Key.Down;

    /// <summary>
    /// Nudge once on the first arrow keydown; keyup clears the held key. Windows auto-repeats
    /// key messages while the key is held, so only the first keydown nudges.
    /// </summary>
    private void OnDirectionKey(object? sender, KeyEventArgs e)
    {
        if (!IsArrow(e.Key))
        {
            return;
        }

        // The focused preset-name text-box keeps its own caret/edit keys.
        if (e.Source is TextBox or Slider)
        {
            // The speed slider likewise keeps the arrow keys for stepping its value.
            return;
        }

        // Arrows are consumed even when ignored as auto-repeat, so they never reach other
        // handlers.
        e.Handled = true;
        if (_arrowDown == e.Key)
        {
            return;  // auto-repeat: ignore (we already track the physical hold)
        }

        // A different arrow pressed while one is held counts as a new key and nudges again.
        _arrowDown = e.Key;
        var (pan, tilt) = e.Key switch
        {
            Key.Up => (0, 1),
            Key.Down => (0, -1),
            Key.Left => (-1, 0),
            _ => (1, 0),
        };

        _ = Model?.NudgeAsync(pan, tilt);
    }

    /// <summary>Arrow keyup: forget the held key so the next keydown nudges again.</summary>
    private void OnDirectionKeyUp(object? sender, KeyEventArgs e)
    {
        if (IsArrow(e.Key))
        {
            _arrowDown = null;
            e.Handled = true;
        }
    }

    /// <summary>Keyboard focus left the panel: drop the held key and stop any motion.</summary>
    private void OnFocusWithinLost(object? sender, RoutedEventArgs e)
    {
        // Stop only when focus has left the whole panel, not when it moves between its children.
        if (!IsKeyboardFocusWithin)
        {
            _arrowDown = null;
            Model?.Release();
        }
    }

    /// <summary>The joystick reports a continuous move.</summary>
    private void OnJoystickMoved(CameraPtzMove move)
    {
        Model?.Move(move);
    }

    /// <summary>The joystick was let go.</summary>
    private void OnJoystickReleased()
    {
        Model?.Release();
    }

    /// <summary>
    /// Press-hold directional button: a mouse press starts continuous motion after a short
    /// hold; releasing inside that window still performs one legacy short nudge.
    /// Enter/Space perform one nudge.
    /// </summary>
    private void WireDirection(Button button, int pan, int tilt)
    {
        CancellationTokenSource? press = null;
        bool held = false;
        void CancelPress()
        {
            press?.Cancel();
            press?.Dispose();
            press = null;
            held = false;
        }

        void StopMotion()
        {
            CancelPress();
            Model?.Release();
        }

        // Each wired button adds its own CancelPress here, so the view's StopMotion cancels the
        // pending presses of all buttons.
        _stopInteractions += () => CancelPress();

        button.AddHandler(Avalonia.Input.InputElement.PointerPressedEvent, async (_, e) =>
        {
            if (!e.GetCurrentPoint(button).Properties.IsLeftButtonPressed)
            {
                return;
            }

            // Cancels any earlier pending press and stops held motion before a new press begins.
            StopMotion();
            button.Focus();
            e.Pointer.Capture(button);
            e.Handled = true;
            press = new CancellationTokenSource();
            var token = press;
            try
            {
                // 220 ms is the hold threshold. Releasing sooner gives one nudge; holding longer
                // starts continuous motion.
                await System.Threading.Tasks.Task.Delay(220, token.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            // Only the press that started this wait may start motion. A release, a stop or a newer
            // press in the meantime has nulled or replaced `press`.
            if (ReferenceEquals(press, token))
            {
                held = true;
                Model?.Direction(pan, tilt);
            }
        }, RoutingStrategies.Tunnel, true);
        button.AddHandler(Avalonia.Input.InputElement.PointerReleasedEvent, (_, e) =>
        {
            // Read before StopMotion, which nulls `press` and clears `held`. A press still pending
            // with no motion started counts as a short tap.
            var shortPress = press != null && !held;
            StopMotion();
            // Dropping capture raises PointerCaptureLost, which runs StopMotion again. With
            // `press` already null, that second call changes nothing.
            e.Pointer.Capture(null);
            e.Handled = true;
            if (shortPress)
            {
                // The nudge is sent after the Release, so it is not cut short by the stop.
                _ = Model?.NudgeAsync(pan, tilt);
            }
        }, RoutingStrategies.Tunnel, true);
        // Leaving the button, losing capture or losing focus before release also drops the pending
        // nudge.
        button.PointerExited += (_, _) => StopMotion();
        button.PointerCaptureLost += (_, _) => StopMotion();
        button.LostFocus += (_, _) => StopMotion();
        button.AddHandler(Avalonia.Input.InputElement.KeyDownEvent, (_, e) =>
        {
            if (e.Key is Key.Enter or Key.Space)
            {
                _ = Model?.NudgeAsync(pan, tilt);
                e.Handled = true;
            }
        }, RoutingStrategies.Tunnel, true);
    }

    /// <summary>
    /// Press-and-hold zoom button: mouse down or Space/Enter starts a continuous zoom,
    /// stopped on release/key-up/leave/focus-loss.
    /// </summary>
    private void WireZoom(Button button, int direction)
    {
        button.AddHandler(Avalonia.Input.InputElement.PointerPressedEvent, (_, e) =>
        {
            if (!e.GetCurrentPoint(button).Properties.IsLeftButtonPressed)
            {
                return;
            }

            button.Focus();
            e.Pointer.Capture(button);
            Model?.Zoom(direction);
            e.Handled = true;
        }, RoutingStrategies.Tunnel, true);
        button.AddHandler(Avalonia.Input.InputElement.PointerReleasedEvent, (_, e) =>
        {
            Model?.Release();
            e.Pointer.Capture(null);
            e.Handled = true;
        }, RoutingStrategies.Tunnel, true);
        button.PointerCaptureLost += (_, _) => Model?.Release();
        button.PointerExited += (_, _) => Model?.Release();
        button.AddHandler(Avalonia.Input.InputElement.KeyDownEvent, (_, e) =>
        {
            if (e.Key is Key.Space or Key.Enter)
            {
                Model?.Zoom(direction);
                e.Handled = true;
            }
        }, RoutingStrategies.Tunnel, true);
        button.AddHandler(Avalonia.Input.InputElement.KeyUpEvent, (_, e) =>
        {
            if (e.Key is Key.Space or Key.Enter)
            {
                Model?.Release();
                e.Handled = true;
            }
        }, RoutingStrategies.Tunnel, true);
        button.LostFocus += (_, _) => Model?.Release();
    }

    /// <summary>
    /// Defensive backstop: if the panel is detached without any
    /// pointer-up/focus-loss/close event reaching a button, still stop,
    /// so the camera never keeps moving behind a hidden panel.
    /// </summary>
    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        // Stop is sent while the ViewModel is still reachable through DataContext.
        StopMotion();
        base.OnDetachedFromVisualTree(e);
    }

    private void OnClose(object? sender, RoutedEventArgs e)
    {
        CloseRequested?.Invoke();
        e.Handled = true;
    }

    /// <summary>Esc closes the panel (keyboard accessibility).</summary>
    private void OnPanelKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            CloseRequested?.Invoke();
            e.Handled = true;
        }
    }
}
