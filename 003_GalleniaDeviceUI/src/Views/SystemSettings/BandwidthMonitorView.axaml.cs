/*
 * Avalonia user control whose code-behind only builds its layout from the paired XAML.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class BandwidthMonitorView : UserControl
{
    public BandwidthMonitorView()
    {
        InitializeComponent();
    }
}
