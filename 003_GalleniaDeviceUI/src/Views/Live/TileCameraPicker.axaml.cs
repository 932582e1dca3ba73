/*
 * Implements a camera-picker overlay that closes on Escape or on a press outside its card, and
 * focuses the search box whenever it becomes visible. Closing goes through the view model's close
 * command.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.UI.ViewModels;
using System.Linq;

namespace Gallenia.Device.UI.Views.Live;

public partial class TileCameraPicker : UserControl
{
    public TileCameraPicker()
    {
        InitializeComponent();

        // Tunnel routing lets the overlay see Escape before focused children such as the search
        // box can consume it.
        AddHandler(KeyDownEvent, (_, e) =>
        {
            if (e.Key == Key.Escape)
                e.Handled = Dismiss();
        }, RoutingStrategies.Tunnel);
        AddHandler(PointerPressedEvent, (_, e) =>
        {
            // A press counts as inside when the card is its source or any visual ancestor of the
            // source.
            if (e.Source is Visual source && !source.GetSelfAndVisualAncestors().Contains(Card))
                e.Handled = Dismiss();
        }, RoutingStrategies.Tunnel);

        PropertyChanged += (_, e) =>
        {
            if (e.Property == IsVisibleProperty && IsVisible)
                Dispatcher.UIThread.Post(() =>
                {
                    if (IsVisible) Search.Focus();
                });
        };
    }

    private bool Dismiss()
    {
        // Returns false, leaving the event unhandled, when the data context is not a
        // LiveTilePickerViewModel.
        if (DataContext is not LiveTilePickerViewModel vm) return false;
        vm.CloseCommand.Execute(null);
        return true;
    }
}
