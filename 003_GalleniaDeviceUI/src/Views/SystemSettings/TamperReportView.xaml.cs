/*
 * Builds a tile grid preset to tiles at least 200 wide, at most five columns and 12 spacing.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class TamperReportView : UserControl
{
    private static TileGrid BuildTilePanel()
    {
        var grid = new TileGrid();
        grid.BeginInit();
        // Template priority lets local values set later on the returned grid override these
        // defaults.
        grid.SetValue(TileGrid.MinTileWidthProperty, 200d, BindingPriority.Template);
        grid.SetValue(TileGrid.MaxColumnsProperty, 5, BindingPriority.Template);
        grid.SetValue(TileGrid.SpacingProperty, 12d, BindingPriority.Template);
        grid.EndInit();
        return grid;
    }
}
