using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.Cameras;

/// <summary>
/// نمای پوشه‌های دوربین. DataContext از WorkspaceViewModel می‌آید.
/// </summary>
public partial class CameraFoldersView : UserControl
{
    /// <summary>
    /// Loads the markup; its compiled bindings expect a WorkspaceViewModel DataContext.
    /// </summary>
    public CameraFoldersView() => InitializeComponent();
}
