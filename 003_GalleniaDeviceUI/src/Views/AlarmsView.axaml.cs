using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

/// <summary>
/// Saha Alarmları ekranı.
/// </summary>
public partial class AlarmsView : UserControl
{
    public AlarmsView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Zone denetimi odak aldığında satırın seçim komutunu çalıştır.
    /// </summary>
    private void OnZoneFocus(object? sender, Avalonia.Input.GotFocusEventArgs e)
    {
        // Focus from anything but a control bound to an AlarmZoneRow is ignored.
        if (sender is Control c && c.DataContext is AlarmZoneRow row)
        {
            // Runs on every focus gain and passes no parameter.
            row.ChooseCommand.Execute(null);
        }
    }
}
