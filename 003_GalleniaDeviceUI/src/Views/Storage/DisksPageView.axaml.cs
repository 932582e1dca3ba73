using Avalonia.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.Storage;

public partial class DisksPageView : UserControl
{
    public DisksPageView()
    {
        InitializeComponent();
    }

    protected override void OnDetachedFromVisualTree(Avalonia.VisualTreeAttachmentEventArgs e)
    {
        if (DataContext is WorkspaceViewModel workspaceViewModel)
        {
            workspaceViewModel.SetStorageActive(false);
        }

        base.OnDetachedFromVisualTree(e);
    }
}
