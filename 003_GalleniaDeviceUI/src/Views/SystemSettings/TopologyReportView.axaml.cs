using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class TopologyReportView : UserControl
{
    public TopologyReportView()
    {
        // Loads the XAML that creates Guide and Map, so it must run before any handler.
        InitializeComponent();
    }

    private void XYFocus_OnGotFocus(object? sender, GotFocusEventArgs e)
    {
        // Only directional (arrow-key) focus scrolls the item into view; pointer and Tab focus
        // leave scrolling alone.
        if (e.NavigationMethod == NavigationMethod.Directional)
            (e.Source as Control)?.BringIntoView();
    }

    // The help button shows or hides the Guide panel.
    private void GuideToggle_OnClick(object? sender, RoutedEventArgs e) =>
        Guide.IsVisible = !Guide.IsVisible;

    // Focus a device on the map by name ("Sw-0") or uplink ("[l3]").
    public async Task LocateDevice(string name)
    {
        await Map.FocusDeviceAsync(name);
    }
}
