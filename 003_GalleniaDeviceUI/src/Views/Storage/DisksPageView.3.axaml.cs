/*
 * Builds the templates this disks page uses in code: a tile panel that lays items out in a grid, a
 * two-column label/value row and a wrapped note row. The templates are static and shared, and each
 * use builds fresh controls whose bindings resolve against the item set as their DataContext.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.Contracts.Storage;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels.Storage;
using Gallenia.Device.UI.Views.Common;

namespace Gallenia.Device.UI.Views.Storage;

public partial class DisksPageView : UserControl
{
    private static readonly FuncTemplate<Panel?> TilePanelTemplate = new(BuildTilePanel);

    /// <summary>
    /// The item argument is ignored; the row reads Label and Value through bindings on its
    /// DataContext.
    /// </summary>
    private static readonly FuncDataTemplate<object> DetailRowTemplate = new((item, _) => BuildDetailRow());

    private static readonly FuncDataTemplate<object> NoteRowTemplate = new((item, _) => BuildNoteRow());

    private static Panel BuildTilePanel()
    {
        var tileGrid = new TileGrid();
        // Template priority lets a local value set on the panel still override these defaults.
        tileGrid.SetValue(TileGrid.MinTileWidthProperty, 220d, BindingPriority.Template);
        tileGrid.SetValue(TileGrid.MaxColumnsProperty, 4, BindingPriority.Template);
        tileGrid.SetValue(TileGrid.SpacingProperty, 4d, BindingPriority.Template);
        return tileGrid;
    }

    private static Control BuildDetailRow()
    {
        // The star column gives the label all spare width and the auto column fits the value, so
        // long labels trim with an ellipsis instead of pushing the value out.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(0, GridUnitType.Auto))
            },
            ColumnSpacing = 8
        };

        var labelText = new TextBlock
        {
            FontSize = 12,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        labelText.Bind(TextBlock.TextProperty, new Binding("Label"));
        grid.Children.Add(labelText);

        var valueText = new TextBlock();
        Grid.SetColumn(valueText, 1);
        valueText.Bind(TextBlock.TextProperty, new Binding("Value"));
        valueText.Classes.Add("muted");
        grid.Children.Add(valueText);

        return grid;
    }

    private static Control BuildNoteRow()
    {
        var border = new Border
        {
            Margin = new Thickness(0, 3, 0, 3)
        };
        border.Classes.Add("glass-row");

        var noteText = new TextBlock
        {
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        };
        // A binding with no path targets the item itself, so each note item is shown directly as
        // its text.
        noteText.Bind(TextBlock.TextProperty, new Binding());
        border.Child = noteText;

        return border;
    }
}
