using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>Cloud account and connection, speed test, support logs and graphics check; the DataContext is the workspace.</summary>
public partial class CloudView : UserControl
{
    public CloudView() => InitializeComponent();
}
