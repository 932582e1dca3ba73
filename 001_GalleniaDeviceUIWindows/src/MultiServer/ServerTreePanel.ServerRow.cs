/*
 * Builds one server row of a multi-server tree panel in code, as a bordered four-column grid. The
 * columns hold an expand chevron, an avatar with a status dot, name, route and status text, and
 * row buttons. Every changing value and style class is a binding with a string path and no source,
 * so the row shows whatever its inherited DataContext supplies. The three buttons share the one
 * OnRowButton handler, and each is given its own Tag string. Icon resources are looked up while
 * the row is being built, so the panel must be able to resolve them when this method runs.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using System;

namespace Gallenia.Device.UI.Windows.MultiServer;

public partial class ServerTreePanel : UserControl
{
    /// <summary>
    /// Creates a fresh control tree on every call and caches nothing. The caller owns the returned
    /// row and attaches it, and the row's DataContext feeds every binding below.
    /// </summary>
    private Control BuildServerRow()
    {
        var row = new Border();
        row.Classes.Add("tree-row");
        row.Classes.Add("server");
        // BindClass adds or removes the named style class as the bound value changes. The
        // selected, hovered and dragging looks come from styles keyed on these classes.
        row.BindClass("selected", new Binding("Selected"), null);
        row.BindClass("hovered", new Binding("IsHovered"), null);
        row.BindClass("dragging", new Binding("Dragging"), null);
        row.Padding = new Thickness(4, 6, 4, 6);
        // Binds to a resource observable, so the background follows later changes to the Clear
        // resource. The icons below use FindResource, which reads their data only once.
        row.Bind(Border.BackgroundProperty, this.GetResourceObservable("Clear"));

        // Column widths are a fixed 16 pixels for the chevron, auto for the avatar, star for the
        // text and auto for the buttons. The text column takes whatever width the other three
        // leave.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(16, GridUnitType.Pixel)),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                new ColumnDefinition(GridLength.Auto),
            },
            ColumnSpacing = 6,
        };
        row.Child = grid;

        // Expand / collapse chevron
        var chevronHost = new Panel();
        // No column is set, so the chevron host sits in column 0.
        grid.Children.Add(chevronHost);
        // When HasChildren is false the chevron is hidden. Column 0 keeps its fixed 16 pixels, so
        // avatars still line up with rows that have children.
        chevronHost.Bind(Visual.IsVisibleProperty, new Binding("HasChildren"));

        var chevronCollapsed = new Symbol();
        chevronHost.Children.Add(chevronCollapsed);
        chevronCollapsed.Classes.Add("chevron");
        chevronCollapsed.SetValue(Symbol.DataProperty, this.FindResource("IconNext"));
        chevronCollapsed.Directional = true;
        // The "!" path negates Expanded. Because of this, only one of the two stacked chevrons
        // shows at a time.
        chevronCollapsed.Bind(Visual.IsVisibleProperty, new Binding("!Expanded"));

        var chevronExpanded = new Symbol();
        chevronHost.Children.Add(chevronExpanded);
        chevronExpanded.Classes.Add("chevron");
        chevronExpanded.SetValue(Symbol.DataProperty, this.FindResource("IconChevronDown"));
        chevronExpanded.Bind(Visual.IsVisibleProperty, new Binding("Expanded"));

        // Avatar with status dot
        var avatarHost = new Panel();
        // A fixed 34 by 34 box gives the bottom-right status dot a stable corner over the avatar.
        grid.Children.Add(avatarHost);
        Grid.SetColumn(avatarHost, 1);
        avatarHost.Width = 34;
        avatarHost.Height = 34;

        var avatar = new Border();
        avatarHost.Children.Add(avatar);
        avatar.Classes.Add("server-avatar");
        avatar.BindClass("muted", new Binding("IsMuted"), null);
        avatar.Bind(Border.BackgroundProperty, new Binding("AvatarBackground"));
        avatar.Bind(Border.BorderBrushProperty, new Binding("AvatarBorderBrush"));
        avatar.HorizontalAlignment = HorizontalAlignment.Center;
        avatar.VerticalAlignment = VerticalAlignment.Center;

        var shortName = new TextBlock();
        avatar.Child = shortName;
        shortName.Bind(TextBlock.TextProperty, new Binding("Short"));
        shortName.Classes.Add("server-short");
        shortName.Bind(TextBlock.ForegroundProperty, new Binding("AvatarForeground"));

        // The dot is added after the avatar in the same Panel, so it draws on top of it.
        var statusDot = new Ellipse();
        avatarHost.Children.Add(statusDot);
        statusDot.Classes.Add("status-dot");
        // The warning, danger and muted classes are bound on their own and can hold together. The
        // styles then decide which one shows.
        statusDot.BindClass("warning", new Binding("IsWarning"), null);
        statusDot.BindClass("danger", new Binding("IsDanger"), null);
        statusDot.BindClass("muted", new Binding("IsMuted"), null);
        statusDot.HorizontalAlignment = HorizontalAlignment.Right;
        statusDot.VerticalAlignment = VerticalAlignment.Bottom;

        // Name, route and status caption
        var info = new StackPanel();
        grid.Children.Add(info);
        Grid.SetColumn(info, 2);
        info.Spacing = 3;
        info.VerticalAlignment = VerticalAlignment.Center;

        var name = new TextBlock();
        info.Children.Add(name);
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        name.Classes.Add("tree-server-name");

        // Inner grid for the details line, with an auto-width route chip on the left and the
        // caption in the star column.
        var details = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
            },
            ColumnSpacing = 6,
        };
        info.Children.Add(details);

        var route = new Border();
        details.Children.Add(route);
        route.Classes.Add("route-mini");
        // The local class comes from RouteKind through a converter, while the cloud class reads
        // IsCloud directly.
        route.BindClass("local", new Binding("RouteKind") { Converter = ServerTreeConverters.IsLocal }, null);
        route.BindClass("cloud", new Binding("IsCloud"), null);
        route.Bind(Visual.IsVisibleProperty, new Binding("HasRoute"));

        var routeContent = new StackPanel();
        route.Child = routeContent;
        routeContent.Orientation = Orientation.Horizontal;
        routeContent.Spacing = 3;

        var routeIcons = new Panel();
        routeContent.Children.Add(routeIcons);

        var cloudIcon = new Symbol();
        routeIcons.Children.Add(cloudIcon);
        cloudIcon.SetValue(Symbol.DataProperty, this.FindResource("IconCloud"));
        // The cloud and network icons overlap in one Panel, and their IsCloud and !IsCloud
        // bindings keep only one visible.
        cloudIcon.Bind(Visual.IsVisibleProperty, new Binding("IsCloud"));

        var networkIcon = new Symbol();
        routeIcons.Children.Add(networkIcon);
        networkIcon.SetValue(Symbol.DataProperty, this.FindResource("IconNetwork"));
        networkIcon.Bind(Visual.IsVisibleProperty, new Binding("!IsCloud"));

        var routeText = new TextBlock();
        routeContent.Children.Add(routeText);
        routeText.Bind(TextBlock.TextProperty, new Binding("RouteText"));
        // The text comes from RouteText, but the font is picked by converting RouteLabel, a
        // different property.
        routeText.Bind(TextBlock.FontFamilyProperty, new Binding("RouteLabel") { Converter = ServerTreeConverters.RouteFont });

        var caption = new TextBlock();
        details.Children.Add(caption);
        Grid.SetColumn(caption, 1);
        caption.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        caption.Classes.Add("tree-caption");
        caption.BindClass("warning", new Binding("IsWarning"), null);
        caption.BindClass("danger", new Binding("IsDanger"), null);

        // Row actions
        var actions = new StackPanel();
        grid.Children.Add(actions);
        Grid.SetColumn(actions, 3);
        actions.Orientation = Orientation.Horizontal;
        actions.Spacing = 2;
        actions.VerticalAlignment = VerticalAlignment.Center;

        // The action button and the reconnect button share this one slot. Their visibility comes
        // from HasAction and CanReconnect.
        var actionHost = new Panel();
        actions.Children.Add(actionHost);
        actionHost.VerticalAlignment = VerticalAlignment.Center;

        var actionButton = new Button();
        actionHost.Children.Add(actionButton);
        actionButton.Classes.Add("ghost");
        actionButton.Classes.Add("compact");
        actionButton.Padding = new Thickness(8, 2, 8, 2);
        actionButton.MinHeight = 24;
        actionButton.FontSize = 11.5;
        actionButton.Bind(Visual.IsVisibleProperty, new Binding("HasAction"));
        actionButton.Bind(ContentControl.ContentProperty, new Binding("ActionText"));
        actionButton.Tag = "action";
        // Handling both Direct and Bubble routing sends clicks to the shared OnRowButton handler.
        // The Tag set just above is the only thing on this button that sets it apart from the
        // other two.
        actionButton.AddHandler(Button.ClickEvent, OnRowButton, RoutingStrategies.Direct | RoutingStrategies.Bubble);

        var reconnectButton = new Button();
        actionHost.Children.Add(reconnectButton);
        reconnectButton.Classes.Add("icon");
        reconnectButton.Classes.Add("small");
        reconnectButton.Classes.Add("subtle");
        reconnectButton.Width = 28;
        reconnectButton.Height = 28;
        reconnectButton.MinWidth = 28;
        reconnectButton.MinHeight = 28;
        reconnectButton.Bind(Visual.IsVisibleProperty, new Binding("CanReconnect"));
        // The tooltip and the automation name use the same text, so screen readers announce what
        // the tooltip shows.
        ToolTip.SetTip(reconnectButton, "اتصال دوباره");
        reconnectButton.Tag = "reconnect";
        reconnectButton.AddHandler(Button.ClickEvent, OnRowButton, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        AutomationProperties.SetName(reconnectButton, "اتصال دوباره");

        var reconnectIcon = new Symbol();
        reconnectButton.Content = reconnectIcon;
        reconnectIcon.SetValue(Symbol.DataProperty, this.FindResource("IconRefresh"));
        reconnectIcon.Classes.Add("small");

        // The menu button is added to the actions stack and not to the shared slot. It has no
        // visibility binding, so it shows on every row.
        var menuButton = new Button();
        actions.Children.Add(menuButton);
        menuButton.Classes.Add("icon");
        menuButton.Classes.Add("small");
        menuButton.Classes.Add("subtle");
        menuButton.Classes.Add("server-menu");
        menuButton.Width = 28;
        menuButton.Height = 28;
        menuButton.MinWidth = 28;
        menuButton.MinHeight = 28;
        ToolTip.SetTip(menuButton, "گزینه\u200Cهای سرور");
        menuButton.Tag = "menu";
        menuButton.AddHandler(Button.ClickEvent, OnRowButton, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        AutomationProperties.SetName(menuButton, "گزینه\u200Cهای سرور");

        var menuIcon = new Symbol();
        menuButton.Content = menuIcon;
        menuIcon.SetValue(Symbol.DataProperty, this.FindResource("IconMore"));
        menuIcon.Classes.Add("small");

        // Returns the outer Border, which holds all the controls built above.
        return row;
    }
}
