/*
 * Builds the panel's whole visual tree in code. A single root Panel holds two cards: a full card
 * and a narrow rail, whose visibility follows opposite values of Collapsed, so only one of them
 * shows. The full card stacks a header, a search box, a scrolling list of mixed row types with an
 * empty-state caption laid over it, and a footer about local streams. Every binding path is
 * resolved against the DataContext, which is not set here. Named controls go into one NameScope
 * that is attached and completed only after all of them are registered.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Windows.MultiServer;

public partial class ServerTreePanel : UserControl
{
    private void InitializeLayout()
    {
        // The scope is filled as each control is built, and it is attached and completed only at
        // the end of the method. Any new named control must be registered before those final
        // lines, because a completed scope refuses further registrations.
        var scope = new NameScope();

        // FlowDirection tracks the LocFlow resource, so the panel's layout direction changes
        // whenever that resource changes, not just at construction.
        BindResource(this, FlowDirectionProperty, "LocFlow");

        var root = new Panel();
        Content = root;

        // Expanded panel
        var panelCard = new Border
        {
            Name = "PanelCard",
            CornerRadius = new CornerRadius(12)
        };
        scope.Register("PanelCard", panelCard);
        panelCard.Classes.Add("glass");
        // The width is read once and applied only if the resource is a double. If the key is
        // missing or holds another type, the card sizes to its content and later changes to the
        // resource are not picked up.
        if (FindStaticResource("TreePanelWidth") is double panelWidth)
            panelCard.Width = panelWidth;
        // The "!" path negates Collapsed. The rail card binds the plain value, so the two cards
        // take turns in the same cell of the root Panel.
        panelCard.Bind(IsVisibleProperty, new Binding("!Collapsed"));
        root.Children.Add(panelCard);

        // The rows hold the header, the search box, the list and the footer. The star row gives
        // the list all leftover height, so it scrolls instead of pushing the footer away.
        var panelGrid = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto,*,Auto") };
        panelCard.Child = panelGrid;

        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"),
            Margin = new Thickness(14, 8, 6, 6)
        };
        panelGrid.Children.Add(header);

        var titleStack = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            VerticalAlignment = VerticalAlignment.Center
        };
        header.Children.Add(titleStack);

        var titleText = new TextBlock { Text = "سرورها" };
        titleText.Classes.Add("tree-section");
        titleStack.Children.Add(titleText);

        var statusChip = new Border { Padding = new Thickness(6, 1, 6, 1) };
        statusChip.Classes.Add("chip");
        // The two class bindings use opposite values of AllOnline. The chip therefore carries
        // either success or warning, switching as the value changes.
        statusChip.BindClass("success", new Binding("AllOnline"), null!);
        statusChip.BindClass("warning", new Binding("!AllOnline"), null!);
        titleStack.Children.Add(statusChip);

        var statusText = new TextBlock { FontSize = 11 };
        statusText.Bind(TextBlock.TextProperty, new Binding("Summary"));
        statusChip.Child = statusText;

        var addButton = new Button { Name = "AddButton" };
        scope.Register("AddButton", addButton);
        Grid.SetColumn(addButton, 1);
        addButton.Classes.Add("icon");
        addButton.Classes.Add("small");
        addButton.Classes.Add("subtle");
        // The add button exists in both layouts, and the rail copy uses the same CanAddServer
        // binding, so both hide or show together.
        addButton.Bind(IsVisibleProperty, new Binding("CanAddServer"));
        ToolTip.SetTip(addButton, "افزودن سرور");
        AutomationProperties.SetName(addButton, "افزودن سرور");
        var addIcon = CreateSymbol("IconPlus");
        addIcon.Classes.Add("small");
        addButton.Content = addIcon;
        header.Children.Add(addButton);

        var collapseButton = new Button { Name = "CollapseButton" };
        scope.Register("CollapseButton", collapseButton);
        Grid.SetColumn(collapseButton, 2);
        collapseButton.Classes.Add("icon");
        collapseButton.Classes.Add("small");
        collapseButton.Classes.Add("subtle");
        ToolTip.SetTip(collapseButton, "جمع کردن فهرست");
        AutomationProperties.SetName(collapseButton, "جمع کردن فهرست");
        var collapseIcon = CreateSymbol("IconPrevious");
        collapseIcon.Classes.Add("small");
        collapseIcon.Directional = true;
        collapseButton.Content = collapseIcon;
        header.Children.Add(collapseButton);

        var searchBox = new TextBox
        {
            Name = "SearchBox",
            Margin = new Thickness(12, 0, 12, 8),
            Watermark = "جستجوی دوربین یا سرور"
        };
        scope.Register("SearchBox", searchBox);
        Grid.SetRow(searchBox, 1);
        searchBox.Classes.Add("tree-search");
        // Avalonia binds TextBox.Text two-way by default. Typing writes back to Search, and
        // changes to Search from the view model appear in the box.
        searchBox.Bind(TextBox.TextProperty, new Binding("Search"));
        AutomationProperties.SetName(searchBox, "جستجوی دوربین یا سرور");
        searchBox.InnerLeftContent = CreateSymbol("IconSearch");
        panelGrid.Children.Add(searchBox);

        var rowsScroll = new ScrollViewer
        {
            Name = "RowsScroll",
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
        };
        scope.Register("RowsScroll", rowsScroll);
        Grid.SetRow(rowsScroll, 2);
        panelGrid.Children.Add(rowsScroll);

        var rowsList = new ItemsControl
        {
            Name = "RowsList",
            Margin = new Thickness(0, 0, 0, 6),
            Focusable = true,
            ItemsPanel = new FuncTemplate<Panel>(BuildItemsPanel)
        };
        scope.Register("RowsList", rowsList);
        rowsList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Rows"));
        // These templates are matched by item type, so Rows may mix server, folder and camera
        // rows, each getting its own builder. The lambdas ignore the item, so the built controls
        // get their values only through bindings on the DataContext, which Avalonia sets to the
        // item. Items of any other type match none of these three templates.
        rowsList.DataTemplates.Add(new FuncDataTemplate<ServerRow>((_, _) => BuildServerRow()));
        rowsList.DataTemplates.Add(new FuncDataTemplate<FolderRow>((_, _) => BuildFolderRow()));
        rowsList.DataTemplates.Add(new FuncDataTemplate<CameraRow>((_, _) => BuildLeafRow()));
        rowsScroll.Content = rowsList;

        var emptyText = new TextBlock
        {
            Text = "سروری پیدا نشد",
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 24, 0, 0)
        };
        // The caption shares row 2 with the scroll viewer and is added after it, so it draws on
        // top while IsEmpty is true.
        Grid.SetRow(emptyText, 2);
        emptyText.Classes.Add("tree-caption");
        emptyText.Bind(IsVisibleProperty, new Binding("IsEmpty"));
        panelGrid.Children.Add(emptyText);

        // Local stream usage
        var footer = new Border
        {
            BorderThickness = new Thickness(0, 1, 0, 0),
            Padding = new Thickness(14, 8, 14, 10)
        };
        Grid.SetRow(footer, 3);
        BindResource(footer, Border.BorderBrushProperty, "RowEdge");
        panelGrid.Children.Add(footer);

        var footerStack = new StackPanel { Spacing = 5 };
        footer.Child = footerStack;

        var streamHeader = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        footerStack.Children.Add(streamHeader);

        var streamCaption = new TextBlock { Text = "جریان\u200Cهای باز در این رایانه" };
        streamCaption.Classes.Add("tree-caption");
        streamHeader.Children.Add(streamCaption);

        var streamLimitButton = new Button
        {
            Name = "StreamLimitButton",
            Padding = new Thickness(6, 0, 6, 0),
            MinHeight = 0
        };
        scope.Register("StreamLimitButton", streamLimitButton);
        Grid.SetColumn(streamLimitButton, 1);
        streamLimitButton.Classes.Add("subtle");
        streamLimitButton.Classes.Add("compact");
        ToolTip.SetTip(streamLimitButton, "حد جریان\u200Cهای این رایانه");
        AutomationProperties.SetName(streamLimitButton, "حد جریان\u200Cهای این رایانه");
        streamHeader.Children.Add(streamLimitButton);

        var streamLimitText = new TextBlock();
        streamLimitText.Bind(TextBlock.TextProperty, new Binding("StreamsText"));
        streamLimitText.Classes.Add("tree-caption");
        // The warning class is added while StreamsWarning is true and removed when it turns false.
        streamLimitText.BindClass("warning", new Binding("StreamsWarning"), null!);
        BindResource(streamLimitText, TextBlock.ForegroundProperty, "TextSecondary");
        streamLimitButton.Content = streamLimitText;

        // Maximum is 1 and Minimum keeps its default of 0, so StreamsValue is read as a fraction:
        // for example, 0.75 fills three quarters of the bar. Values outside 0 to 1 are clamped by
        // the range control.
        var streamUsageBar = new ProgressBar
        {
            Height = 4,
            MinHeight = 4,
            Maximum = 1,
            CornerRadius = new CornerRadius(2)
        };
        streamUsageBar.Bind(RangeBase.ValueProperty, new Binding("StreamsValue"));
        footerStack.Children.Add(streamUsageBar);

        var streamHint = new TextBlock { TextWrapping = TextWrapping.Wrap };
        streamHint.Bind(TextBlock.TextProperty, new Binding("Footnote"));
        streamHint.Classes.Add("tree-caption");
        footerStack.Children.Add(streamHint);

        // Collapsed rail
        var railCard = new Border
        {
            Name = "RailCard",
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(0)
        };
        scope.Register("RailCard", railCard);
        railCard.Classes.Add("glass");
        // This uses the same one-time lookup as the full card's width, but with the rail's own
        // width resource.
        if (FindStaticResource("TreeRailWidth") is double railWidth)
            railCard.Width = railWidth;
        railCard.Bind(IsVisibleProperty, new Binding("Collapsed"));
        root.Children.Add(railCard);

        var railGrid = new Grid
        {
            Margin = new Thickness(0, 10, 0, 10),
            RowDefinitions = new RowDefinitions("Auto,Auto,*,Auto")
        };
        railCard.Child = railGrid;

        var expandButton = new Button
        {
            Name = "ExpandButton",
            HorizontalAlignment = HorizontalAlignment.Center
        };
        scope.Register("ExpandButton", expandButton);
        expandButton.Classes.Add("icon");
        expandButton.Classes.Add("small");
        expandButton.Classes.Add("subtle");
        ToolTip.SetTip(expandButton, "باز کردن فهرست سرورها");
        AutomationProperties.SetName(expandButton, "باز کردن فهرست سرورها");
        var expandIcon = CreateSymbol("IconNext");
        expandIcon.Classes.Add("small");
        expandIcon.Directional = true;
        expandButton.Content = expandIcon;
        railGrid.Children.Add(expandButton);

        var railSeparator = new Border
        {
            Height = 1,
            Margin = new Thickness(12, 8, 12, 8)
        };
        Grid.SetRow(railSeparator, 1);
        BindResource(railSeparator, Border.BackgroundProperty, "RowEdge");
        railGrid.Children.Add(railSeparator);

        // The rail binds Servers, not Rows, and uses a single ServerRow template. It shows one
        // avatar per server, with no folder or camera rows.
        var railList = new ItemsControl
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            ItemsPanel = new FuncTemplate<Panel>(BuildItemsPanel),
            ItemTemplate = new FuncDataTemplate<ServerRow>((_, _) => BuildServerAvatar())
        };
        Grid.SetRow(railList, 2);
        railList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Servers"));
        railGrid.Children.Add(railList);

        var railAddButton = new Button
        {
            Name = "RailAddButton",
            HorizontalAlignment = HorizontalAlignment.Center
        };
        scope.Register("RailAddButton", railAddButton);
        Grid.SetRow(railAddButton, 3);
        railAddButton.Classes.Add("icon");
        railAddButton.Classes.Add("small");
        railAddButton.Classes.Add("subtle");
        railAddButton.Bind(IsVisibleProperty, new Binding("CanAddServer"));
        ToolTip.SetTip(railAddButton, "افزودن سرور");
        AutomationProperties.SetName(railAddButton, "افزودن سرور");
        var railAddIcon = CreateSymbol("IconPlus");
        railAddIcon.Classes.Add("small");
        railAddButton.Content = railAddIcon;
        railGrid.Children.Add(railAddButton);

        // Attaching the scope makes the registered names findable from this control. Complete then
        // seals the scope, which is why it comes last.
        NameScope.SetNameScope(this, scope);
        scope.Complete();
    }

    /// <summary>
    /// The icon geometry is fetched once through FindStaticResource. If the key is not found, Data
    /// is set to null and the symbol draws nothing.
    /// </summary>
    private Symbol CreateSymbol(string iconKey)
    {
        var symbol = new Symbol();
        symbol.SetValue(Symbol.DataProperty, FindStaticResource(iconKey));
        return symbol;
    }

    /// <summary>
    /// Before the control is attached to a tree, TryFindResource sees only the control's own
    /// resources. That is why a failed lookup falls back to the application's resources. The method
    /// returns null when neither source has the key or when no Application exists.
    /// </summary>
    private object? FindStaticResource(string key)
    {
        if (this.TryFindResource(key, out var value))
            return value;
        return Application.Current?.FindResource(key);
    }

    /// <summary>
    /// GetResourceObservable gives the current value and then pushes new values when the resource
    /// changes or the control moves to another tree. Properties bound this way follow theme
    /// switches, unlike values set from FindStaticResource.
    /// </summary>
    private static void BindResource(Control target, AvaloniaProperty property, string key)
    {
        target.Bind(property, target.GetResourceObservable(key));
    }
}
