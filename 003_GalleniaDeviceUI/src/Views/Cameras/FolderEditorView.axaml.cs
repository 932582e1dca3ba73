/*
 * Gives the folder editor panel keyboard behaviour: Tab cycles inside it, the first visible text
 * box or combo box takes focus each time the panel is shown, and Escape closes it through the
 * workspace view model.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.UI.ViewModels;
using System.Linq;

namespace Gallenia.Device.UI.Views.Cameras;

/// <summary>
/// Create / rename a (nested) folder.
/// </summary>
public partial class FolderEditorView : UserControl
{
    public FolderEditorView() { InitializeComponent(); KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Cycle);
        PropertyChanged += (_, change) =>
        {
            if (change.Property != Visual.IsVisibleProperty || !IsVisible) return;
            // Posting at Loaded priority defers focus until the newly shown descendants have been
            // laid out.
            Dispatcher.UIThread.Post(() =>
            {
                // The panel or an ancestor may be hidden again before this callback runs.
                if (!IsEffectivelyVisible) return;
                (this.GetVisualDescendants().OfType<Control>()
                     .FirstOrDefault(c => c.IsEffectivelyVisible
                                          && c is TextBox or ComboBox))?.Focus();
            }, DispatcherPriority.Loaded);
        };
        // Tunnel routing lets the panel see Escape before its child controls do.
        AddHandler(KeyDownEvent, (_, e) =>
        {
            // Escape is left alone while the model is busy or when the data context is not a
            // WorkspaceViewModel.
            if (e.Key != Key.Escape || DataContext is not WorkspaceViewModel { Busy: false } vm) return;
            vm.CloseFolderCommand.Execute(null);
            e.Handled = true;
        }, RoutingStrategies.Tunnel, handledEventsToo: false);
    }
}
