/*
 * Code-behind that runs the view model's CancelCommand when Escape is pressed and moves keyboard
 * focus to LayoutName each time the view becomes visible.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.Live;

public partial class LayoutEditorView : UserControl
{
    public LayoutEditorView()
    {
        InitializeComponent();

        // Tunnel routing lets the view see Escape before focused child controls can handle it.
        AddHandler(
            KeyDownEvent,
            (_, e) =>
            {
                if (e.Key != Key.Escape || DataContext is not SavedLayoutEditorViewModel viewModel)
                    return;

                viewModel.CancelCommand.Execute(null);
                e.Handled = true;
            },
            RoutingStrategies.Tunnel
        );

        PropertyChanged += (_, e) =>
        {
            if (e.Property != IsVisibleProperty || !IsVisible)
                return;

            Dispatcher.UIThread.Post(() =>
            {
                // Checked again because the view may be hidden before the posted action runs.
                if (IsVisible)
                    LayoutName.Focus();
            });
        };
    }
}
