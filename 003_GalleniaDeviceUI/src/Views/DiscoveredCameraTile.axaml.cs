namespace Gallenia.Device.UI.Views;

public partial class DiscoveredCameraTile : Avalonia.Controls.UserControl
{
    public DiscoveredCameraTile()
    {
        InitializeComponent();
    }
}
