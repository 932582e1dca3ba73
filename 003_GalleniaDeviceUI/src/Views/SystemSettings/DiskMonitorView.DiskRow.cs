/*
 * Builds, in code, the control for one disk entry: a four-column grid holding an icon badge, a
 * title and subtitle, a status chip and a right-aligned value. Every per-disk value comes from
 * bindings by property name with no source set, so they resolve against the DataContext the row
 * inherits. Each call returns a new tree, and the row keeps no state of its own.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class DiskMonitorView : UserControl
{
    private Control BuildDiskRow()
    {
        // Only column 1 is star-sized, so it absorbs width changes while the badge, chip and value
        // keep their natural sizes, and long titles trim with an ellipsis instead.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            },
            ColumnSpacing = 10.0,
            Margin = new Thickness(0.0, 5.0, 0.0, 5.0)
        };

        var badge = new Border
        {
            Width = 32.0,
            Height = 32.0,
            CornerRadius = new CornerRadius(10.0)
        };
        badge.Classes.Add("bw-badge");
        // Binding to the resource observable lets the badge fill follow later changes to RowFill,
        // such as a theme switch.
        badge.Bind(Border.BackgroundProperty, badge.GetResourceObservable("RowFill"));

        var symbol = new Symbol
        {
            Width = 17.0,
            Height = 17.0
        };
        symbol.Bind(Symbol.DataProperty, new Binding("Icon"));
        symbol.Bind(Symbol.StrokeProperty, new Binding("AccentBrush"));
        badge.Child = symbol;
        grid.Children.Add(badge);

        var textPanel = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(textPanel, 1);

        var title = new TextBlock
        {
            FontSize = 13.0,
            FontWeight = FontWeight.SemiBold,
            TextTrimming = TextTrimming.CharacterEllipsis,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        // The converter is looked up once, when the row is built, and turns each Title value into
        // the flag that adds or removes the latin class.
        var latinBinding = new Binding("Title")
        {
            Converter = this.FindResource("IsTechnicalText") as IValueConverter
        };
        title.BindClass("latin", latinBinding, null);
        textPanel.Children.Add(title);

        var subtitle = new TextBlock
        {
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        subtitle.Bind(TextBlock.TextProperty, new Binding("Subtitle"));
        subtitle.Classes.Add("bw-label");
        textPanel.Children.Add(subtitle);
        grid.Children.Add(textPanel);

        var chip = new Border();
        Grid.SetColumn(chip, 2);
        chip.Classes.Add("bw-chip");
        chip.Bind(Border.BorderBrushProperty, new Binding("StatusBrush"));

        var chipText = new TextBlock
        {
            FontSize = 11.0
        };
        chipText.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        // StatusBrush feeds both the chip border and its text, so the two colours always match.
        chipText.Bind(TextBlock.ForegroundProperty, new Binding("StatusBrush"));
        chip.Child = chipText;
        grid.Children.Add(chip);

        // The minimum width and right alignment line values up across stacked rows.
        var value = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            FontSize = 13.0,
            MinWidth = 70.0,
            VerticalAlignment = VerticalAlignment.Center,
            TextAlignment = TextAlignment.Right
        };
        Grid.SetColumn(value, 3);
        value.Bind(TextBlock.TextProperty, new Binding("ValueText"));
        value.Classes.Add("latin");
        grid.Children.Add(value);

        return grid;
    }
}
