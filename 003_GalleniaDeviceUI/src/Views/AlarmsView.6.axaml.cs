/*
 * Loads the view's XAML and, when a rule row is pressed, selects that rule in the main view
 * model's alarms and focuses the row.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class AlarmsView : UserControl
{
    public AlarmsView()
        => AvaloniaXamlLoader.Load(this);

    private void OnAlarmRowPointerPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
    {
        e.Handled = true;

        // If either pattern fails, nothing is selected, but the press stays handled.
        if (sender is Border { DataContext: AlarmRuleViewModel rule } row
            && DataContext is MainWindowViewModel { Alarms: { } alarms })
        {
            alarms.SelectedRule = rule;
            row.Focus();
        }
    }
}
