/*
 * Builds one row of the quality report in code: a three-column grid with an icon, a title and
 * description stack, and a status text. Each binding is a plain path resolved against the
 * DataContext the row ends up with, so that context needs Title, Description, Status and
 * IconBrush.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>
/// Kalite raporu davranış sınıfı
/// </summary>
public partial class QualityReportView : UserControl
{
    private Control BuildQualityItem()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            ColumnSpacing = 8,
            Margin = new Thickness(0, 5, 0, 5)
        };

        var icon = new Symbol
        {
            Width = 17,
            Height = 17,
            VerticalAlignment = VerticalAlignment.Center
        };
        // The icon shape comes from a fixed resource, while its stroke follows IconBrush.
        icon.SetValue(Symbol.DataProperty, this.FindResource("IconCameraOff"));
        icon.Bind(Symbol.StrokeProperty, new Binding("IconBrush"));
        grid.Children.Add(icon);

        var textPanel = new StackPanel { Spacing = 0 };
        // Column 1 is the star column, so a long title wraps here instead of pushing the status
        // out of view.
        Grid.SetColumn(textPanel, 1);

        var title = new TextBlock
        {
            FontSize = 12.5,
            TextWrapping = TextWrapping.Wrap
        };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        textPanel.Children.Add(title);

        var description = new TextBlock { FontSize = 11 };
        description.Classes.Add("q-label");
        description.Bind(TextBlock.TextProperty, new Binding("Description"));
        textPanel.Children.Add(description);

        grid.Children.Add(textPanel);

        var status = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        // The status sits in the last Auto column, at the row's right edge.
        Grid.SetColumn(status, 2);
        status.Classes.Add("q-label");
        status.Bind(TextBlock.TextProperty, new Binding("Status"));
        grid.Children.Add(status);

        return grid;
    }
}
