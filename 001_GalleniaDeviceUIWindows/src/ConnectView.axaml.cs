/*
 * Rescans the LAN for devices off the UI thread and shows them in DevicesList, restoring a
 * selection: the previous pick first, then the serial in _entry, then a lone device. A failed scan
 * shows as an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Gallenia.Device.UI.Windows.Remote;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// Launcher card + connection lifecycle.
/// </summary>
public sealed partial class ConnectView : UserControl
{
    /// <summary>Scans the LAN for devices and fills DevicesList, keeping the previous or remembered selection.</summary>
    private async Task ScanDevicesAsync()
    {
        // Previous selection, keyed by serial.
        var prev = (DevicesList.SelectedItem as DiscoveredDevice)?.Serial;
        // prev is read before this line because clearing the source also clears the selection.
        DevicesList.ItemsSource = null;
        ScanText.Text = ViewerText.Get("scan.running");
        ScanText.IsVisible = true;

        IReadOnlyList<DiscoveredDevice> found;
        // Any scan failure counts as finding nothing, so the empty-result text appears.
        try { found = await Task.Run(() => LanDiscovery.ScanAsync(CancellationToken.None)); }
        catch { found = Array.Empty<DiscoveredDevice>(); }

        DevicesList.ItemsSource = found;
        var pick = _entry?.Serial;
        DevicesList.SelectedItem = found.FirstOrDefault(d => d.Serial == prev) ??
                                   found.FirstOrDefault(d => d.Serial == pick) ??
                                   (found.Count == 1 ? found[0] : null);
        // If any device is found, the status line is blanked and hidden.
        ScanText.Text = found.Count == 0 ? ViewerText.Get("scan.empty") : "";
        ScanText.IsVisible = found.Count == 0;
    }
}
