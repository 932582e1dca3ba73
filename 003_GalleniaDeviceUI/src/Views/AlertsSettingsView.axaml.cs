/*
 * Backs an Avalonia user control whose content is defined in XAML.
 */
namespace Gallenia.Device.UI.Views;

public partial class AlertsSettingsView : Avalonia.Controls.UserControl
{
    public AlertsSettingsView()
    {
        // Builds the control from its XAML markup at construction.
        global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }
}
