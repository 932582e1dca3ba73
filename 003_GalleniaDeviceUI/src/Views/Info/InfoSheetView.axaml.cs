/*
 * An Avalonia control whose owner listens to CloseRequested, raised by an Escape key press or the
 * close-button click handler; the control does not close itself.
 */
using System;

using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace Gallenia.Device.UI.Views.Info;

public partial class InfoSheetView : UserControl
{
    public event EventHandler? CloseRequested;

    public InfoSheetView()
    {
        this.InitializeComponent();
        // Tunnel routing lets this handler see Escape before any focused child control does, and
        // marking it handled keeps it from reaching them.
        AddHandler(KeyDownEvent, (_, e) =>
        {
            if (e.Key != Key.Escape)
                return;
            CloseRequested?.Invoke(this, EventArgs.Empty);
            e.Handled = true;
        }, RoutingStrategies.Tunnel);
    }
    public void FocusCloseButton() => CloseButton.Focus();

    private void OnCloseClick(object? sender, RoutedEventArgs e)
        => CloseRequested?.Invoke(this, EventArgs.Empty);
}
