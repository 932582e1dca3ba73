using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.Info;

public partial class DeviceInfoView : UserControl
{
    public DeviceInfoView()
    {
        InitializeComponent();
    }
}
