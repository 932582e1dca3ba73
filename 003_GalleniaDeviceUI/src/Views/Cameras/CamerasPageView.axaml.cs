using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.Cameras;

/// <summary>The cameras section: folders, the camera list, the network scan and the camera editor.</summary>
public partial class CamerasPageView : UserControl
{
    public CamerasPageView() => InitializeComponent();
}
