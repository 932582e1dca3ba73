/*
 * Builds parts of the wizard's item templates in code instead of markup: a wrap panel and a
 * two-column grid for laying out item lists, and a template that turns each network entry into a
 * row. A row is a "glass-row" border holding an icon, the entry's Name shown through converters
 * taken from resources, and a nested list of its Ipv4Addresses, each shown as Latin text.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views;

public partial class WizardView : UserControl
{
    private static FuncTemplate<Panel?> CreateWrapItemsPanel() =>
        new(() => new WrapPanel());

    /// <summary>
    /// The item and parameter are ignored; the row's bindings resolve against the data context it
    /// inherits from its item container.
    /// </summary>
    private IDataTemplate CreateNetworkRowTemplate() =>
        new FuncDataTemplate<object>((_, _) => CreateNetworkRow());

    private Control CreateNetworkRow()
    {
        var row = new Border
        {
            Margin = new Thickness(0, 0, 10, 0),
            Padding = new Thickness(14, 8, 14, 8)
        };
        row.Classes.Add("glass-row");

        var content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 12
        };
        row.Child = content;

        var icon = new Symbol();
        icon.SetValue(Symbol.DataProperty, this.FindResource("IconNetwork"));
        icon.Classes.Add("small");
        content.Children.Add(icon);

        var title = new TextBlock();
        title.Bind(TextBlock.TextProperty, new Binding("Name")
        {
            Converter = (IValueConverter?)this.FindResource("PersianAwareDisplayText")
        });
        title.FontWeight = FontWeight.Bold;
        // Adds the "latin" class to the name whenever the IsTechnicalText converter returns true
        // for it.
        title.BindClass("latin", new Binding("Name")
        {
            Converter = (IValueConverter?)this.FindResource("IsTechnicalText")
        }, null);
        content.Children.Add(title);

        var values = new ItemsControl();
        values.Bind(ItemsControl.ItemsSourceProperty, new Binding("Ipv4Addresses"));
        // Keeps addresses in left-to-right order even inside a right-to-left layout.
        values.FlowDirection = FlowDirection.LeftToRight;
        values.ItemTemplate = CreateValueTemplate();
        content.Children.Add(values);

        return row;
    }

    private static IDataTemplate CreateValueTemplate() =>
        new FuncDataTemplate<string>((_, _) =>
        {
            var text = new TextBlock();
            // A binding with no path binds to the string item itself.
            text.Bind(TextBlock.TextProperty, new Binding());
            text.Classes.Add("latin");
            return text;
        });

    private static FuncTemplate<Panel?> CreateTwoColumnItemsPanel() =>
        new(() => new UniformGrid { Columns = 2 });
}
