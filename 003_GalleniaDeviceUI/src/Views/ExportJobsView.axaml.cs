using Avalonia.Controls;

namespace Gallenia.Device.UI.Views;

public partial class ExportJobsView : UserControl
{
    /// <summary>
    /// DataContext must be the WorkspaceViewModel, which holds the export jobs; the XAML compiles
    /// its bindings against that type.
    /// </summary>
    public ExportJobsView()
    {
        InitializeComponent();
    }
}
