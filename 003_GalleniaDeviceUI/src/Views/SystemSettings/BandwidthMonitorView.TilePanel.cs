/*
 * Supplies the items panel template for the bandwidth tiles: each time the template is built,
 * CreateTilePanel returns a new TileGrid set up with a minimum tile width, a column cap and
 * spacing.
 */
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class BandwidthMonitorView : UserControl
{
    // Items panel for the bandwidth tiles: responsive grid, up to four columns.
    private static readonly ITemplate<Panel?> TilePanelTemplate = new FuncTemplate<Panel?>(CreateTilePanel);

    private static Panel? CreateTilePanel()
    {
        // A new panel is created on every call because a panel instance can have only one parent
        // control.
        var panel = new TileGrid();
        panel.SetValue(TileGrid.MinTileWidthProperty, 220d);
        panel.SetValue(TileGrid.MaxColumnsProperty, 4);
        panel.SetValue(TileGrid.SpacingProperty, 12d);
        return panel;
    }
}
