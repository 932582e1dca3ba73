using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform;
using Avalonia.VisualTree;
using Gallenia.Device.UI.Views;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// The custom title bar. The window is borderless and chrome-less, so the top chrome's
/// empty spots are the drag area, and the caption buttons sit in the main view's slot.
/// Left double-click toggles maximize.
/// </summary>
internal static class ViewerChrome
{
    /// <summary>
    /// Makes the window chrome-less, hooks dragging, and keeps the content inside the work area when maximized.
    /// </summary>
    public static void Apply(Window window)
    {
        window.ExtendClientAreaToDecorationsHint = true;
        window.ExtendClientAreaChromeHints = Avalonia.Platform.ExtendClientAreaChromeHints.NoChrome;

        window.ExtendClientAreaTitleBarHeightHint = -1;

        // As a bubble handler without handled events, it never sees presses that buttons and other
        // controls already marked handled.
        window.AddHandler(InputElement.PointerPressedEvent, OnPressed, RoutingStrategies.Bubble);

        window.PropertyChanged += (_, e) =>
        {
            // The margin depends on state, off-screen margin, size and position, so any change to
            // one of them runs Fit again.
            if (e.Property == Window.WindowStateProperty ||
                e.Property == Window.OffScreenMarginProperty ||
                e.Property == TopLevel.ClientSizeProperty) Fit(window);
        };

        window.PositionChanged += (_, __) => Fit(window);

        window.Opened += (_, __) => Fit(window);
    }

    /// <summary>
    /// Compensates maximizing past the work area: the window's OffScreenMargin by default;
    /// WorkingArea/scaling when there is no margin.
    /// </summary>
    static void Fit(Window window)
    {
        if (window.Content is not Control root) return;

        var e = default(Thickness);

        if (window.WindowState == WindowState.Maximized)
        {
            e = window.OffScreenMargin;

            // This runs only when the platform reports no off-screen margin. The overhang past the
            // work area is then derived from the screen.
            if (e == default)
            {
                var s = window.Screens.ScreenFromWindow(window);

                if (s is not null)
                {
                    var d = window.RenderScaling;
                    var w = s.WorkingArea;
                    var po = window.Position;
                    var c = window.ClientSize;

                    // Pixels are divided by scaling to get DIPs. For example, at scaling 2,
                    // position X -16, a work area of 0..1920 and a client width of 976 (1952 px),
                    // left = (0 - -16) / 2 = 8 and right = (-16 + 1952 - 1920) / 2 = 8.
                    e = new Thickness(
                        Math.Max(0, (w.X - po.X) / d),
                        Math.Max(0, (w.Y - po.Y) / d),
                        Math.Max(0, (po.X + c.Width * d - w.Right) / d),
                        Math.Max(0, (po.Y + c.Height * d - w.Bottom) / d));
                }
            }
        }

        // Assigning only on change avoids a needless layout pass.
        if (root.Margin != e) root.Margin = e;
    }

    /// <summary>
    /// The window controls in the main view's slot above the sidebar.
    /// </summary>
    public static void Attach(MainView view)
    {
        var h = view.FindControl<ContentControl>("WindowControlsSlot");

        if (h is null) return;

        h.Content = new WindowCaptionButtons();

        h.IsVisible = true;
    }

    /// <summary>
    /// Normal and Maximized swap. FullScreen is left unchanged, and a null window does nothing.
    /// </summary>
    public static void ToggleMaximized(Window? window) =>
        window?.WindowState = window.WindowState == WindowState.Maximized
            ? WindowState.Normal
            : window.WindowState == WindowState.FullScreen ? window.WindowState : WindowState.Maximized;

    /// <summary>
    /// Drag (single click) / toggle max (double click) from a bubble handler on the window.
    /// </summary>
    static void OnPressed(object? sender, PointerPressedEventArgs e)
    {
        // Full screen has no drag area or double-click toggle.
        if (sender is not Window w || w.WindowState == WindowState.FullScreen) return;

        var p = e.GetCurrentPoint(w);

        if (!p.Properties.IsLeftButtonPressed || !InEmptyHeader(w, e)) return;

        e.Handled = true;

        if (e.ClickCount == 2) ToggleMaximized(w);

        else w.BeginMoveDrag(e);
    }

    internal static bool InEmptyHeader(Window window, PointerEventArgs e)
    {
        // 1) Click source chain: buttons, combobox, slider, list rows, scrollbar, textbox, thumbs
        //    are never drag targets.
        for (Visual? v = e.Source as Visual; v is not null && v != window; v = v.GetVisualParent())
        {
            // The walk stops at the window, so only controls between the click source and the
            // window count.
            if (v is Button or ComboBox or TextBox or Slider or MenuItem or ListBoxItem
                or Avalonia.Controls.Primitives.ScrollBar or Avalonia.Controls.Primitives.Thumb or SelectableTextBlock) return false;
        }

        // 2) The visible TopChrome grid, its margins included, is the drag area.
        var grid = window.GetVisualDescendants().OfType<Grid>().FirstOrDefault(g => g.Name == "TopChrome" && g.IsEffectivelyVisible);

        // With no visible TopChrome, there is no drag area.
        if (grid is null) return false;

        var y = e.GetPosition(grid).Y;

        // Y is measured relative to the grid. For example, with Margin.Top 8, height 40 and
        // Margin.Bottom 0, y from -9 to 40 counts.
        return y >= -grid.Margin.Top - 1 && y <= grid.Bounds.Height + grid.Margin.Bottom;
    }
}
