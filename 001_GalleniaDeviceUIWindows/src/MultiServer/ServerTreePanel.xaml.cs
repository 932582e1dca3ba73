/*
 * Builds the visual parts of a server tree panel in code: a leaf row and a vertical items panel.
 * BuildLeafRow puts a three-column grid inside a border: a stack of icons, the name and an
 * optional caption, each bound by path to the row's data context. CreateIcon makes each icon. The
 * look of each state comes from style classes that bindings switch on and off.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Gallenia.Device.UI.Controls;
namespace Gallenia.Device.UI.Windows.MultiServer;
public partial class ServerTreePanel : UserControl
{
    private static Control BuildLeafRow()
    {
        var row = new Border();
        row.Classes.Add("tree-row");
        row.Classes.Add("leaf");
        // BindClass adds the class while the bound value is true and removes it when false, so
        // hover, selection and drag styles follow the item's state.
        row.BindClass("selected", new Binding("Selected"), null);
        row.BindClass("hovered", new Binding("IsHovered"), null);
        row.BindClass("dragging", new Binding("Dragging"), null);
        // The background follows the "Clear" resource and updates if that resource changes.
        row.Bind(Border.BackgroundProperty, row.GetResourceObservable("Clear"));

        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            ColumnSpacing = 7d
        };
        // The indent margin goes on the grid rather than the border, so the row background still
        // spans the full width at every depth.
        grid.Bind(Layoutable.MarginProperty, new Binding("IndentMargin"));
        row.Child = grid;

        // A Panel overlays its children in one cell, so the three icons share column 0 and their
        // visibility bindings decide which ones show.
        var icons = new Panel();
        grid.Children.Add(icons);

        var cameraIcon = CreateIcon("IconCamera", "ShowCameraIcon", false);
        cameraIcon.BindClass("recording", new Binding("IsRecording"), null);
        cameraIcon.BindClass("connected", new Binding("IsConnected"), null);
        cameraIcon.BindClass("switched-off", new Binding("IsSwitchedOff"), null);
        icons.Children.Add(cameraIcon);
        icons.Children.Add(CreateIcon("IconCameraOff", "ShowCameraOffIcon", true));
        icons.Children.Add(CreateIcon("IconLock", "ShowLockIcon", true));

        var name = new TextBlock();
        Grid.SetColumn(name, 1);
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        name.Classes.Add("tree-name");
        // The "!" prefix negates the bound value, so the name is muted when IsAvailable is false.
        name.BindClass("muted", new Binding("!IsAvailable"), null);
        name.BindClass("latin", new Binding("IsLatin"), null);
        grid.Children.Add(name);

        var caption = new TextBlock();
        Grid.SetColumn(caption, 2);
        caption.Bind(TextBlock.TextProperty, new Binding("Caption"));
        caption.Classes.Add("tree-caption");
        caption.Bind(Visual.IsVisibleProperty, new Binding("HasCaption"));
        grid.Children.Add(caption);

        return row;
    }

    private static Symbol CreateIcon(string resourceKey, string visibilityPath, bool muted)
    {
        var icon = new Symbol();
        icon.Classes.Add("tree-icon");
        if (muted)
        {
            icon.Classes.Add("muted");
        }
        // The resource is looked up once, not bound. If there is no current application the icon's
        // data is null.
        icon[Symbol.DataProperty] = Application.Current?.FindResource(resourceKey);
        icon.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));
        return icon;
    }

    private static Panel BuildItemsPanel()
    {
        var panel = new StackPanel();
        // Template priority gives the 10-pixel spacing a default level, so a local value set later
        // overrides it.
        panel.SetValue(StackPanel.SpacingProperty, 10d, BindingPriority.Template);
        return panel;
    }
}
