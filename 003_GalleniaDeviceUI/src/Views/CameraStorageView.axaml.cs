using Avalonia.Controls;

namespace Gallenia.Device.UI.Views;

public partial class CameraStorageView : UserControl
{
    /// <summary>
    /// Bindings are compiled against WorkspaceViewModel, so the DataContext must be one.
    /// </summary>
    public CameraStorageView()
    {
        InitializeComponent();
    }
}
