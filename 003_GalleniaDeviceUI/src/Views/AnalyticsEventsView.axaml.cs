/*
 * Handles input for the analytics events view. Tapping an event row, or pressing Enter or Space on
 * the selected row, opens its detail unless it is a plate. Flipping a camera row's channel or
 * attendance toggle hands the new state to the row's owner, then sets the toggle to the value the
 * row holds afterwards.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.VisualTree;

namespace Gallenia.Device.UI.Views;

public partial class AnalyticsEventsView : UserControl
{
    private void OnOpenEvent(object? sender, Avalonia.Input.TappedEventArgs e)
    {
        // Taps on or inside a button are left to that button, so they don't also open the detail.
        if (e.Source is Avalonia.Visual source
            && source.GetSelfAndVisualAncestors().OfType<Button>().Any())
        {
            return;
        }

        if (sender is Control { DataContext: ViewModels.AnalyticsEventViewModel item } && !item.IsPlate)
        {
            item.OpenDetailCommand.Execute(null);
            e.Handled = true;
        }
    }

    private void OnEventKeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
    {
        // The keyboard path uses the list's selected item, not the control under the pointer.
        if ((e.Key == Avalonia.Input.Key.Enter || e.Key == Avalonia.Input.Key.Space)
            && e.Source is not Button
            && sender is ListBox { SelectedItem: ViewModels.AnalyticsEventViewModel item }
            && !item.IsPlate)
        {
            item.OpenDetailCommand.Execute(null);
            e.Handled = true;
        }
    }

    private async void OnAttendanceToggled(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // Does nothing when the toggle already matches the row's value.
        if (sender is not ToggleButton { DataContext: ViewModels.AnalyticsCameraViewModel row } toggle
            || toggle.IsChecked == row.AttendanceEnabled)
        {
            return;
        }

        await row.Owner.ChangeAttendanceChannelAsync(row, toggle.IsChecked == true);
        // If the change didn't take effect, this puts the toggle back to the row's state.
        toggle.SetCurrentValue(ToggleButton.IsCheckedProperty, row.AttendanceEnabled);
    }

    private async void OnChannelToggled(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (sender is not ToggleButton { DataContext: ViewModels.AnalyticsCameraViewModel row } toggle
            || toggle.IsChecked == row.Enabled)
        {
            return;
        }

        await row.Owner.ChangeChannelAsync(row, toggle.IsChecked == true);
        toggle.SetCurrentValue(ToggleButton.IsCheckedProperty, row.Enabled);
    }
}
