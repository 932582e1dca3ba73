/*
 * Builds a view whose layout comes from its paired XAML, plus static helpers that make light and
 * dark background brushes and report entry controls. One helper is a two-column label/value row,
 * the other a single text line, each bound by path to its inherited DataContext.
 */
namespace Gallenia.Device.UI.Views.SystemSettings;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

public partial class TopologyReportView : UserControl
{
    public TopologyReportView() => AvaloniaXamlLoader.Load(this);

    private static IBrush CreateLightBackgroundBrush() =>
        new SolidColorBrush { Color = Color.FromUInt32(0xFFF6F8FC) };

    private static IBrush CreateDarkBackgroundBrush() =>
        new SolidColorBrush { Color = Color.FromUInt32(0xFF0B1220) };

    private static Control BuildReportRow()
    {
        // Label column sizes to its text; the value takes the remaining width, 12 units apart.
        var row = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            ColumnSpacing = 12,
            Margin = new Thickness(0, 3),
        };

        var label = new TextBlock();
        row.Children.Add(label);
        label.Bind(TextBlock.TextProperty, new Binding("Label"));
        label.Classes.Add("n-label");

        var value = new TextBlock();
        row.Children.Add(value);
        // Label stays in column 0 by default.
        Grid.SetColumn(value, 1);
        value.Bind(TextBlock.TextProperty, new Binding("Value"));
        value.FontWeight = FontWeight.SemiBold;
        value.TextWrapping = TextWrapping.Wrap;
        // Right alignment plus wrapping keeps long values flush right.
        value.HorizontalAlignment = HorizontalAlignment.Right;
        value.TextAlignment = TextAlignment.Right;

        return row;
    }

    private static Control BuildReportLine()
    {
        var line = new TextBlock();
        line.Bind(TextBlock.TextProperty, new Binding("Text"));
        return line;
    }
}
