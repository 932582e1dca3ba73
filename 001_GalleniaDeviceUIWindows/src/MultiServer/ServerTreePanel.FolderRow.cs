/*
 * Builds in code the visual template for one server-tree row, a bordered grid whose style classes,
 * indent, icons and texts are all bound to the row's data context. The first two columns each
 * stack two symbols with opposite boolean bindings, so only one of each pair shows at a time.
 * CreateSymbol supplies those symbols from application resources.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Windows.MultiServer;

public partial class ServerTreePanel : UserControl
{
    private static Control BuildFolderRow()
    {
        var row = new Border();
        row.Classes.Add("tree-row");
        row.Classes.Add("leaf");
        // Selected, IsHovered and Dragging only toggle style classes, so the row's look comes from
        // styles on tree-row.
        row.BindClass("selected", new Binding("Selected"), null);
        row.BindClass("hovered", new Binding("IsHovered"), null);
        row.BindClass("dragging", new Binding("Dragging"), null);
        // Bound as a resource observable, so the background follows later changes to the Clear
        // resource.
        row.Bind(Border.BackgroundProperty, row.GetResourceObservable("Clear"));

        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("16,Auto,*,Auto"),
            ColumnSpacing = 7
        };
        grid.Bind(Layoutable.MarginProperty, new Binding("IndentMargin"));
        row.Child = grid;

        var chevrons = new Panel();
        // Hidden when there are no children, but the fixed column still reserves its width, so
        // names stay aligned.
        chevrons.Bind(Visual.IsVisibleProperty, new Binding("HasChildren"));
        chevrons.Children.Add(CreateSymbol("chevron", "IconNext", "!Expanded", true));
        chevrons.Children.Add(CreateSymbol("chevron", "IconChevronDown", "Expanded", false));
        grid.Children.Add(chevrons);

        var icons = new Panel();
        Grid.SetColumn(icons, 1);
        icons.Children.Add(CreateSymbol("tree-icon", "IconFolder", "!IsServer", false));
        icons.Children.Add(CreateSymbol("tree-icon", "IconGrid", "IsServer", false));
        grid.Children.Add(icons);

        var name = new TextBlock();
        Grid.SetColumn(name, 2);
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        name.Classes.Add("tree-name");
        grid.Children.Add(name);

        var caption = new TextBlock();
        Grid.SetColumn(caption, 3);
        caption.Bind(TextBlock.TextProperty, new Binding("Caption"));
        caption.Classes.Add("tree-caption");
        grid.Children.Add(caption);

        return row;
    }

    private static Symbol CreateSymbol(string className, string iconKey, string visibilityPath, bool directional)
    {
        var symbol = new Symbol();
        symbol.Classes.Add(className);
        // With no current application or no matching resource, the symbol is still returned, just
        // without data.
        if (Application.Current != null && Application.Current.TryGetResource(iconKey, null, out var icon))
            symbol.SetValue(Symbol.DataProperty, icon);
        if (directional)
            symbol.Directional = true;
        // Paths starting with "!" are negated by the binding, which gives each pair its opposite
        // visibility.
        symbol.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));
        return symbol;
    }
}
