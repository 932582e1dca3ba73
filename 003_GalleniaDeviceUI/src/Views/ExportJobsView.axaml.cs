using Avalonia.Controls;

namespace Gallenia.Device.UI.Views;

public partial class ExportJobsView : UserControl
{
    /// <summary>
    /// DataContext must be an ExportJobsViewModel, since the XAML compiles its bindings against
    /// that type.
    /// </summary>
    public ExportJobsView()
    {
        InitializeComponent();
    }
}
