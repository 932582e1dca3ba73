using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class BandwidthMonitorView : UserControl
{
}
