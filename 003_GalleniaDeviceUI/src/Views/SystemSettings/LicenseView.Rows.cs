using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>The row templates the licence page names: a feature tile, an item row, a USB key card and an issue banner.</summary>
public partial class LicenseView
{
    private static TextBlock Text(string path, params string[] classes)
    {
        var text = new TextBlock { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center };
        text.Bind(TextBlock.TextProperty, new Binding(path));
        foreach (var c in classes) text.Classes.Add(c);
        return text;
    }

    private static Control BuildFeatureTile()
    {
        var icon = new Symbol { Width = 18, Height = 18 };
        icon.Bind(Symbol.DataProperty, new Binding("Icon"));
        var tile = new Border
        {
            Classes = { "lic-feature" },
            Margin = new Thickness(0, 0, 8, 8),
            Padding = new Thickness(10, 6),
            Child = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Children = { icon, Text("Name"), Text("StatusText", "muted") } },
        };
        tile.BindClass("active", new Binding("Active"), null);
        tile.BindClass("inactive", new Binding("Inactive"), null);
        return tile;
    }

    private static Control BuildItemRow()
    {
        var icon = new Symbol { Width = 16, Height = 16 };
        icon.Bind(Symbol.DataProperty, new Binding("Icon"));
        var status = Text("StatusText", "lic-status");
        status.HorizontalAlignment = HorizontalAlignment.Center;
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("44,*,84,84,120,92"),
            ColumnSpacing = 8,
            Margin = new Thickness(0, 3),
            Children =
            {
                Text("Index"),
                new StackPanel { [Grid.ColumnProperty] = 1, Orientation = Orientation.Horizontal, Spacing = 6, Children = { icon, Text("Name") } },
                Cell(Text("OnlineCount"), 2),
                Cell(Text("OfflineCount"), 3),
                Cell(Text("Capacity"), 4),
                Cell(status, 5),
            },
        };
        grid.BindClass("active", new Binding("Active"), null);
        grid.BindClass("grace", new Binding("Grace"), null);
        grid.BindClass("inactive", new Binding("Inactive"), null);
        return grid;
    }

    private static Control Cell(Control control, int column)
    {
        Grid.SetColumn(control, column);
        control.HorizontalAlignment = HorizontalAlignment.Center;
        return control;
    }

    private static Control BuildUsbCard()
    {
        var message = Text("Message", "muted");
        message.Bind(IsVisibleProperty, new Binding("HasMessage"));
        var issued = Text("IssuedText", "muted");
        issued.Bind(IsVisibleProperty, new Binding("HasIssued"));
        var licenses = new ItemsControl { ItemTemplate = CreateLicenseEntryTemplate() };
        licenses.Bind(ItemsControl.ItemsSourceProperty, new Binding("Licenses"));
        var card = new Border
        {
            Classes = { "glass-row", "lic-usb" },
            Padding = new Thickness(12, 10),
            Margin = new Thickness(0, 0, 0, 8),
            Child = new StackPanel
            {
                Spacing = 4,
                Children =
                {
                    new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Children = { Text("Model"), Text("Serial", "latin", "muted"), Text("StatusText", "lic-status") } },
                    message,
                    issued,
                    Text("LicenseCountText", "muted"),
                    licenses,
                },
            },
        };
        card.BindClass("invalid", new Binding("Invalid"), null);
        return card;
    }

    private static Control BuildIssueBanner()
    {
        var text = Text("Message");
        return new Border { Classes = { "banner", "warning" }, Padding = new Thickness(12, 8), Margin = new Thickness(0, 0, 0, 6), Child = text };
    }
}
