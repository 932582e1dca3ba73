/*
 * Builds in code the visual template for one network adapter entry, and the panel that lays those
 * entries out. The entry is a vertical stack of a card and a selection border. The card holds a
 * two-row grid whose text, tooltips, visibility and classes bind by name to properties of the
 * item's data context, so one template serves every adapter.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Avalonia.Threading;

namespace Gallenia.Device.UI.Views.SystemSettings;

public sealed partial class NetworkView : UserControl
{
    /// <summary>
    /// Each call returns a new control tree, and no binding sets a source, so every adapter gets
    /// its own controls that read from whatever data context they receive.
    /// </summary>
    private static Control BuildAdapterItem()
    {
        var root = new StackPanel { Spacing = 6 };

        var card = new Border();
        card.Classes.Add("network-adapter");
        card[!ToolTip.TipProperty] = new Binding("Details");
        root.Children.Add(card);

        // The "*" column takes the remaining width for the header and address, while the Auto
        // column on the right sizes to the status and signal text.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            RowDefinitions = new RowDefinitions("Auto,Auto"),
            RowSpacing = 7,
            ColumnSpacing = 10
        };
        card.Child = grid;

        var header = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        grid.Children.Add(header);

        var dot = new Ellipse();
        dot.Classes.Add("n-dot");
        // Adds the "connected" class only while IsConnected is true, so styles can recolor the dot
        // without code.
        dot.BindClass("connected", new Binding("IsConnected"), null);
        header.Children.Add(dot);

        var name = new TextBlock { FontWeight = FontWeight.SemiBold };
        name[!TextBlock.TextProperty] = new Binding("Name");
        name.Classes.Add("latin");
        header.Children.Add(name);

        var kind = new TextBlock();
        kind[!TextBlock.TextProperty] = new Binding("Kind");
        kind.Classes.Add("label");
        header.Children.Add(kind);

        var primary = new TextBlock { Text = "اصلی" };
        primary.Classes.Add("label");
        // Bound through a resource observable so the foreground follows later changes to
        // GalleniaTealBrush instead of keeping the first lookup.
        primary.Bind(TextBlock.ForegroundProperty, primary.GetResourceObservable("GalleniaTealBrush"));
        // This label shows only for the adapter whose IsPrimary is true.
        primary[!Visual.IsVisibleProperty] = new Binding("IsPrimary");
        header.Children.Add(primary);

        var chip = new Border { Padding = new Thickness(6, 0, 6, 0) };
        chip.Classes.Add("chip");
        // The speed chip is hidden when HasSpeed is false, so no empty chip is drawn.
        chip[!Visual.IsVisibleProperty] = new Binding("HasSpeed");
        header.Children.Add(chip);

        var speed = new TextBlock { FontSize = 12 };
        speed[!TextBlock.TextProperty] = new Binding("SpeedText");
        chip.Child = speed;

        var status = new TextBlock();
        // The row defaults to 0, so the status sits at the top right beside the header.
        Grid.SetColumn(status, 1);
        status[!TextBlock.TextProperty] = new Binding("StatusText");
        status.Classes.Add("label");
        grid.Children.Add(status);

        var address = new TextBlock();
        Grid.SetRow(address, 1);
        address[!TextBlock.TextProperty] = new Binding("IpAddress");
        address.Classes.Add("latin");
        address.Classes.Add("muted");
        address[!ToolTip.TipProperty] = new Binding("AddressDetails");
        grid.Children.Add(address);

        var detail = new TextBlock();
        Grid.SetRow(detail, 1);
        Grid.SetColumn(detail, 1);
        detail[!TextBlock.TextProperty] = new Binding("SignalText");
        detail.Classes.Add("label");
        // Signal text appears only while the adapter is connected.
        detail[!Visual.IsVisibleProperty] = new Binding("IsConnected");
        grid.Children.Add(detail);

        // The selection border has no bindings and is styled only through its class.
        var selection = new Border();
        selection.Classes.Add("n-selection");
        root.Children.Add(selection);

        return root;
    }

    private static Panel BuildAdapterItemsPanel()
    {
        var panel = new WrapPanel();
        // Template priority lets a style or a local value set later override this orientation.
        panel.SetValue(WrapPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
        return panel;
    }
}
