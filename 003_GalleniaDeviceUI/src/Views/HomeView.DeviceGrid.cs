using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views;

/// <summary>
/// Home page — lays its items out in a responsive aspect grid whose
/// column, row and big-tile counts come from the page's view model.
/// </summary>
public partial class HomeView : UserControl
{
    /// <summary>
    /// Every use of the template builds a fresh grid with its own bindings, so one static template
    /// can serve several item hosts.
    /// </summary>
    public static readonly ITemplate<Panel?> DeviceGridTemplate = new FuncTemplate<Panel?>(BuildDeviceGrid);

    public HomeView()
    {
        InitializeComponent();
    }

    private static Panel BuildDeviceGrid()
    {
        var grid = new AspectGrid();
        // Binds through the element named "Root", so the counts follow that element's DataContext.
        grid.Bind(AspectGrid.ColumnsProperty, new Binding("DataContext.Columns") { ElementName = "Root" });
        grid.Bind(AspectGrid.RowsProperty, new Binding("DataContext.Rows") { ElementName = "Root" });
        grid.Bind(AspectGrid.BigProperty, new Binding("DataContext.Big") { ElementName = "Root" });
        // Adaptive follows the shared responsive state, not the page's view model.
        grid.Bind(AspectGrid.AdaptiveProperty, new Binding("IsAdaptive") { Source = Responsive.State });
        return grid;
    }
}
