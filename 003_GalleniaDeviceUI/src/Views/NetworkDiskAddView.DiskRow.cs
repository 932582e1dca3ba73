/*
 * Builds in code the template for one entry in the network disk list: a header with three bound
 * text fields and a status chip, a wrapping status line, and a ping and connect-time strip. Each
 * shown value comes from a binding resolved against the row's DataContext, so one method serves
 * every item. The "latin", "muted", "label" and similar entries are style classes for styles to
 * match; the method sets no colors itself.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace Gallenia.Device.UI.Views;

public partial class NetworkDiskAddView : UserControl
{
    /// <summary>
    /// Static and parameterless, so it holds no view state; each call creates a new control tree,
    /// as a template needs one tree per item.
    /// </summary>
    private static Control BuildDiskRow()
    {
        var name = new TextBlock { FontWeight = FontWeight.SemiBold };
        name.Bind(TextBlock.TextProperty, new Binding("Adapter"));

        var host = new TextBlock();
        host.Bind(TextBlock.TextProperty, new Binding("Source"));
        host.Classes.Add("latin");
        host.Classes.Add("muted");

        var path = new TextBlock();
        path.Bind(TextBlock.TextProperty, new Binding("Role"));
        path.Classes.Add("latin");
        path.Classes.Add("muted");

        var header = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };
        header.Children.Add(name);
        header.Children.Add(host);
        header.Children.Add(path);

        var selectedChip = new Border
        {
            Padding = new Thickness(8, 2, 8, 2),
            Child = new TextBlock
            {
                Text = "مسیر انتخاب\u200Cشده",
                FontSize = 12
            }
        };
        // Column 1 is the Auto column defined below, so the chip gets only its own width, while
        // the header, left in column 0, gets the star column with the remaining width.
        Grid.SetColumn(selectedChip, 1);
        selectedChip.Classes.Add("chip");
        selectedChip.Classes.Add("success");
        // The chip is visible only while the bound Selected value is true.
        selectedChip.Bind(Visual.IsVisibleProperty, new Binding("Selected"));

        var headerGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 10
        };
        headerGrid.Children.Add(header);
        headerGrid.Children.Add(selectedChip);

        var status = new TextBlock { TextWrapping = TextWrapping.Wrap };
        status.Bind(TextBlock.TextProperty, new Binding("Route"));
        // The muted and danger classes each follow their own boolean, Reachable and Unreachable,
        // independently of each other.
        status.BindClass("muted", new Binding("Reachable"), null);
        status.BindClass("danger", new Binding("Unreachable"), null);

        var pingLabel = new TextBlock { Text = "پینگ" };
        pingLabel.Classes.Add("label");
        var pingValue = new TextBlock();
        pingValue.Bind(TextBlock.TextProperty, new Binding("Ping"));
        pingValue.Classes.Add("latin");
        var ping = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6
        };
        ping.Children.Add(pingLabel);
        ping.Children.Add(pingValue);

        var connectLabel = new TextBlock { Text = "زمان اتصال" };
        connectLabel.Classes.Add("label");
        var connectValue = new TextBlock();
        connectValue.Bind(TextBlock.TextProperty, new Binding("Connect"));
        connectValue.Classes.Add("latin");
        var connect = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6
        };
        connect.Children.Add(connectLabel);
        connect.Children.Add(connectValue);

        var metrics = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            ItemSpacing = 18,
            LineSpacing = 4
        };
        // Ping and connect time are shown only while Reachable is true; otherwise the whole strip
        // is hidden, not just emptied.
        metrics.Bind(Visual.IsVisibleProperty, new Binding("Reachable"));
        metrics.Children.Add(ping);
        metrics.Children.Add(connect);

        var content = new StackPanel { Spacing = 8 };
        content.Children.Add(headerGrid);
        content.Children.Add(status);
        content.Children.Add(metrics);

        // The 8-unit bottom margin separates stacked rows.
        var row = new Border
        {
            Padding = new Thickness(12, 12, 12, 12),
            Margin = new Thickness(0, 0, 0, 8),
            Child = content
        };
        row.Classes.Add("glass-row");
        return row;
    }
}
