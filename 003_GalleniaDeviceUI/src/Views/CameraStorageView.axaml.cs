using Avalonia.Controls;

namespace Gallenia.Device.UI.Views;

public partial class CameraStorageView : UserControl
{
    /// <summary>
    /// Bindings are compiled against CameraPageViewModel, so the DataContext must be one.
    /// </summary>
    public CameraStorageView()
    {
        InitializeComponent();
    }
}
