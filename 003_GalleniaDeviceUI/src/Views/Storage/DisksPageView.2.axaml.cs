/*
 * Loads the disks page's markup and provides static factories for two solid brushes, a label
 * template bound to an item's Name, and a tile-grid panel template.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.Storage;

public partial class DisksPageView : UserControl
{
    public DisksPageView()
    {
        // Builds the control tree from the page's XAML when the view is constructed.
        AvaloniaXamlLoader.Load(this);
    }

    private static IBrush CreateTintBrush()
    {
        // FromUInt32 reads the value as packed ARGB, so the top byte is alpha.
        return new SolidColorBrush { Color = Color.FromUInt32(0x1A7A3FD1u) };
    }

    private static IBrush CreateAccentBrush()
    {
        return new SolidColorBrush { Color = Color.FromUInt32(0x29B583FFu) };
    }

    private static IDataTemplate CreateDiskLabelTemplate()
    {
        return new FuncDataTemplate<object>((_, _) =>
        {
            var text = new TextBlock();
            // The path resolves against each item's data context, so any object exposing Name
            // works.
            text.Bind(TextBlock.TextProperty, new Binding("Name"));
            return text;
        });
    }

    private static ITemplate<Panel?> CreateTilePanelTemplate()
    {
        // Each invocation creates a fresh grid.
        return new FuncTemplate<Panel?>(() =>
        {
            var grid = new TileGrid();
            // Template priority lets local values and styles override these defaults.
            grid.SetValue(TileGrid.MinTileWidthProperty, 300d, BindingPriority.Template);
            grid.SetValue(TileGrid.MaxColumnsProperty, 4, BindingPriority.Template);
            grid.SetValue(TileGrid.SpacingProperty, 12d, BindingPriority.Template);
            return grid;
        });
    }
}
