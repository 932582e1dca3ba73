/*
 * Loads the control's markup and, when the control leaves the visual tree, turns storage activity
 * off on its workspace view model.
 */
using Avalonia;
using Avalonia.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class NewDisksView : UserControl
{
    public NewDisksView()
    {
        InitializeComponent();
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        // A null or non-workspace DataContext skips the call, but base detach handling still runs.
        if (DataContext is WorkspaceViewModel workspace)
            workspace.SetStorageActive(false);
        base.OnDetachedFromVisualTree(e);
    }
}
