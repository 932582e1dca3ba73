/*
 * Code-behind for a storage-preparation panel: Escape asks the workspace view model to close it,
 * and each time the panel becomes visible, keyboard focus moves to the erase input or the cancel
 * button.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace Gallenia.Device.UI.Views;

public partial class StoragePrepareView : UserControl
{
    public StoragePrepareView()
    {
        InitializeComponent();
        // Tunnel routing lets this handler see Escape before child controls such as the text input
        // do.
        this.AddHandler(KeyDownEvent, (_, e) =>
        {
            if (e.Key == Key.Escape && DataContext is ViewModels.WorkspaceViewModel workspace)
            {
                if (workspace.CanDismissStorage)
                {
                    workspace.CloseStoragePrepareCommand.Execute(null);
                }

                // Escape is consumed even when dismissal is blocked, so outer handlers never
                // receive it.
                e.Handled = true;
            }
        }, Avalonia.Interactivity.RoutingStrategies.Tunnel, false);
        PropertyChanged += (_, e) =>
        {
            if (e.Property != Visual.IsVisibleProperty || !IsVisible)
            {
                return;
            }

            // Posting runs the focus change after the visibility change has been processed.
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                if (DataContext is ViewModels.WorkspaceViewModel workspace &&
                    workspace.PrepareDisk is { RequiresConfirmation: true } &&
                    workspace.StorageConfirmVisible)
                {
                    StorageEraseInput.Focus();
                }
                else
                {
                    StorageCancelButton.Focus();
                }
            });
        };
    }
}
