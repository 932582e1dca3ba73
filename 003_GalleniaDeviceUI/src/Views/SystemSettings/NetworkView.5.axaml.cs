/*
 * Network settings view: Reload starts a scan request without waiting, passes the trimmed output
 * to NetworkVm, then clears IsLoading and resets BodyPanel's loaded flag, which tab clicks also
 * reset.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Gallenia.Device.UI.Services;
using System.Threading.Tasks;

namespace Gallenia.Device.UI.Views.SystemSettings;

public sealed partial class NetworkView : UserControl
{
    private Button? _wiredTab;
    private Button? _wifiTab;

    public NetworkView()
    {
        InitializeComponent();

        // FindControl returns null when no element has that name, so both fields are nullable.
        _wiredTab = this.FindControl<Button>("WiredTab");
        _wifiTab  = this.FindControl<Button>("WifiTab");
    }

    private void OnTabClick(object? sender, RoutedEventArgs e)
    {
        if (sender is not Button btn) return;
        BodyPanel.IsSingletonLoaded = false;
    }

    public void Reload()
    {
        // The task is discarded, so Reload returns before the scan finishes.
        _ = FetchNetworkData();
    }

    private async Task FetchNetworkData()
    {
        try
        {
            var result = await ApiClient.BlockingGet("/apps/cgi-bin/account/account.cgi?cmd=network-scan");
            // The view is left unchanged unless the request succeeded and its output is non-blank.
            if (result.Success && !string.IsNullOrWhiteSpace(result.RawOutput))
            {
                NetworkVm.ParseScanOutput(result.RawOutput!.Trim());

                IsLoading = false;

                _ = LocationService.GetLocalIpListPanel();
                BodyPanel.IsSingletonLoaded = false;
            }
        }
        catch { }
    }
}
