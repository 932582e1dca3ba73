/*
 * Builds this view's item templates in code rather than markup. Two panel templates lay items out
 * in a TileGrid with a 260-pixel minimum tile width and differ only in column limit and spacing. A
 * data template builds one row per item, with an icon badge, label, value and unit. Because the
 * templates are static, every instance of the view shares them, while each call to a template
 * builds new controls.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Converters;

namespace Gallenia.Device.UI.Views.SystemSettings
{
    public partial class DiskMonitorView : UserControl
    {
        private static readonly IsTechnicalTextConverter TechnicalTextConverter = new IsTechnicalTextConverter();

        /// <summary>
        /// Compact layout allows at most 2 columns with 4 spacing; the wide one below allows 3
        /// columns with 12 spacing.
        /// </summary>
        private static readonly FuncTemplate<Panel> CompactTilePanel = new FuncTemplate<Panel>(() => CreateTileGrid(2, 4));

        private static readonly FuncTemplate<Panel> WideTilePanel = new FuncTemplate<Panel>(() => CreateTileGrid(3, 12));

        /// <summary>
        /// The item and scope arguments are ignored; each row binds to its DataContext by property
        /// name, so any item exposing Icon, IconBrush, Label, Value and Unit works.
        /// </summary>
        private static readonly FuncDataTemplate<object> DiskRowTemplate = new FuncDataTemplate<object>((item, scope) => CreateDiskRow());

        private static Panel CreateTileGrid(int maxColumns, double spacing)
        {
            var tileGrid = new TileGrid();
            // Template priority lets local values set on the panel override these defaults.
            tileGrid.SetValue(TileGrid.MinTileWidthProperty, 260d, BindingPriority.Template);
            tileGrid.SetValue(TileGrid.MaxColumnsProperty, maxColumns, BindingPriority.Template);
            tileGrid.SetValue(TileGrid.SpacingProperty, spacing, BindingPriority.Template);
            return tileGrid;
        }

        private static Control CreateDiskRow()
        {
            var badgeIcon = new Symbol { Width = 17, Height = 17 };
            badgeIcon.Bind(Symbol.DataProperty, new Binding("Icon"));
            badgeIcon.Bind(Symbol.StrokeProperty, new Binding("IconBrush"));

            var badge = new Border
            {
                Width = 30,
                Height = 30,
                CornerRadius = new CornerRadius(9, 9, 9, 9),
                Child = badgeIcon
            };
            badge.Classes.Add("bw-badge");
            // A dynamic resource is looked up at runtime and follows later changes to RowFill,
            // unlike a one-time lookup.
            badge.Bind(Border.BackgroundProperty, new DynamicResourceExtension("RowFill"));

            var label = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            Grid.SetColumn(label, 1);
            label.Bind(TextBlock.TextProperty, new Binding("Label"));

            var value = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                VerticalAlignment = VerticalAlignment.Center
            };
            value.Classes.Add("latin");
            Grid.SetColumn(value, 2);
            value.Bind(TextBlock.TextProperty, new Binding("Value"));

            // MinWidth 34 reserves the same width for short units, so value columns tend to line
            // up across rows.
            var unit = new TextBlock
            {
                MinWidth = 34,
                VerticalAlignment = VerticalAlignment.Center
            };
            unit.Classes.Add("bw-label");
            Grid.SetColumn(unit, 3);
            unit.Bind(TextBlock.TextProperty, new Binding("Unit"));

            // The star column gives the label the leftover width, which is what lets its ellipsis
            // trimming take effect; the other columns size to content.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto"),
                ColumnSpacing = 10
            };
            grid.Children.Add(badge);
            grid.Children.Add(label);
            grid.Children.Add(value);
            grid.Children.Add(unit);

            var row = new Border { Child = grid };
            row.Classes.Add("bw-row");
            return row;
        }
    }
}
