/*
 * Avalonia user control whose content is defined in XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Gallenia.Device.UI.Views;

public partial class WorkspaceView : UserControl
{
    /// <summary>
    /// Builds the control's visual tree from its associated XAML.
    /// </summary>
    public WorkspaceView() => AvaloniaXamlLoader.Load(this);
}
