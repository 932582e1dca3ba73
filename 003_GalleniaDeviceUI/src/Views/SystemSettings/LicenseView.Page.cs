/*
 * Builds the device license settings page in code. InitializeComponent first calls AddStyles, then
 * stores the license entry template. It then stacks a header, a channel summary with feature
 * tiles, a license item table, online and offline license cards, issue banners, a manual bundle
 * input and action buttons. Each part binds by path to the view model in DataContext. AddStyles
 * registers class-keyed styles through the Rule, Value and Dynamic helpers. The template builders
 * then assign those classes to the elements they create.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class LicenseView : UserControl
{
    /// <summary>
    /// Sections appear top to bottom in the order of the final StackPanel's Children list. The
    /// bundle input and install button bind to LicenseManual while the sync button binds to
    /// "!LicenseManual", so only one of those two buttons shows at a time. The six named elements
    /// go into the NameScope before Complete is called, because Avalonia rejects registrations on a
    /// completed scope. FlowDirection follows the LocFlow resource, so the page can switch
    /// direction when that resource changes.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();

        this[!FlowDirectionProperty] = new DynamicResourceExtension("LocFlow");

        AddStyles();

        var licenseEntry = CreateLicenseEntryTemplate();
        Resources.Add("LicenseEntry", licenseEntry);

        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            ColumnSpacing = 12,
            Children =
            {
                new Border
                {
                    Classes = { "icon-badge" },
                    Child = new Symbol
                    {
                        [Symbol.DataProperty] = AppResource("IconKey"),
                        Classes = { "large" },
                    },
                },
                new StackPanel
                {
                    [Grid.ColumnProperty] = 1,
                    Spacing = 4,
                    VerticalAlignment = VerticalAlignment.Center,
                    Children =
                    {
                        new TextBlock { Text = "مجوز دستگاه", Classes = { "section-title" } },
                        new TextBlock { Text = "قابلیت\u200Cها و کانال\u200Cهای فعال این دستگاه", Classes = { "muted" }, FontSize = 13 },
                    },
                },
                new StackPanel
                {
                    [Grid.ColumnProperty] = 2,
                    Spacing = 2,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Children =
                    {
                        new TextBlock { Text = "شناسهٔ دستگاه", Classes = { "muted" }, FontSize = 11 },
                        new SelectableTextBlock
                        {
                            [!TextBlock.TextProperty] = new Binding("License.DeviceSerial") { FallbackValue = "" },
                            Classes = { "latin" },
                            FontSize = 13,
                            FontWeight = FontWeight.SemiBold,
                        },
                    },
                },
            },
        };

        var hero = new Border
        {
            Name = "LicenseChannelsHero",
            Classes = { "lic-hero" },
            Margin = new Thickness(0, 0, 0, 8),
            Child = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Spacing = 0,
                Children =
                {
                    new TextBlock
                    {
                        Text = "کانال فعال",
                        Classes = { "muted" },
                        FontSize = 14,
                        FontWeight = FontWeight.SemiBold,
                        HorizontalAlignment = HorizontalAlignment.Center,
                    },
                    new TextBlock
                    {
                        [!TextBlock.TextProperty] = new Binding("LicenseChannelsText"),
                        FontSize = 80,
                        FontWeight = FontWeight.Bold,
                        [!TextBlock.ForegroundProperty] = new DynamicResourceExtension("GalleniaTealBrush"),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(0, -4, 0, -6),
                    },
                    new TextBlock
                    {
                        [!TextBlock.TextProperty] = new Binding("LicenseChannelsDetail"),
                        Classes = { "muted" },
                        FontSize = 12,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        TextAlignment = TextAlignment.Center,
                        TextWrapping = TextWrapping.Wrap,
                    },
                },
            },
        };

        var featureList = new ItemsControl
        {
            Name = "LicenseFeatureList",
            [!ItemsControl.ItemsSourceProperty] = new Binding("LicenseFeatureTiles"),
            ItemsPanel = new FuncTemplate<Panel?>(() => new WrapPanel()),
            ItemTemplate = new FuncDataTemplate<LicenseFeatureTile>((_, _) => BuildFeatureTile()),
        };

        var channels = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("250,*"),
            ColumnSpacing = 16,
            Children =
            {
                hero,
                new StackPanel
                {
                    [Grid.ColumnProperty] = 1,
                    Spacing = 10,
                    Children =
                    {
                        new Grid
                        {
                            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                            Children =
                            {
                                new TextBlock
                                {
                                    Text = "قابلیت\u200Cها",
                                    FontWeight = FontWeight.SemiBold,
                                    VerticalAlignment = VerticalAlignment.Center,
                                },
                                new TextBlock
                                {
                                    [Grid.ColumnProperty] = 1,
                                    [!TextBlock.TextProperty] = new Binding("LicenseFeaturesSummary"),
                                    Classes = { "muted" },
                                    FontSize = 12,
                                    VerticalAlignment = VerticalAlignment.Center,
                                },
                            },
                        },
                        featureList,
                    },
                },
            },
        };
        Adapt.SetCollapse(channels, "phone:1;narrow:1");

        var itemList = new ItemsControl
        {
            Name = "LicenseItemList",
            [!ItemsControl.ItemsSourceProperty] = new Binding("LicenseItemRows"),
            ItemTemplate = new FuncDataTemplate<LicenseItemRow>((_, _) => BuildItemRow()),
        };

        var items = new Border
        {
            Classes = { "glass-row" },
            Padding = new Thickness(14, 10, 14, 10),
            Child = new StackPanel
            {
                Spacing = 2,
                Children =
                {
                    new TextBlock
                    {
                        Text = "مجوزها",
                        FontWeight = FontWeight.SemiBold,
                        Margin = new Thickness(0, 2, 0, 8),
                    },
                    new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitions("44,*,84,84,120,92"),
                        ColumnSpacing = 8,
                        Margin = new Thickness(0, 0, 0, 6),
                        Children =
                        {
                            new TextBlock { Text = "ردیف", Classes = { "lic-th" }, HorizontalAlignment = HorizontalAlignment.Center },
                            new TextBlock { [Grid.ColumnProperty] = 1, Text = "مورد", Classes = { "lic-th" } },
                            new StackPanel
                            {
                                [Grid.ColumnProperty] = 2,
                                Orientation = Orientation.Horizontal,
                                Spacing = 5,
                                HorizontalAlignment = HorizontalAlignment.Center,
                                Children =
                                {
                                    new Ellipse { Classes = { "lic-dot", "online" } },
                                    new TextBlock { Text = "آنلاین", Classes = { "lic-th" } },
                                },
                            },
                            new StackPanel
                            {
                                [Grid.ColumnProperty] = 3,
                                Orientation = Orientation.Horizontal,
                                Spacing = 5,
                                HorizontalAlignment = HorizontalAlignment.Center,
                                Children =
                                {
                                    new Ellipse { Classes = { "lic-dot", "offline" } },
                                    new TextBlock { Text = "آفلاین", Classes = { "lic-th" } },
                                },
                            },
                            new TextBlock { [Grid.ColumnProperty] = 4, Text = "ظرفیت", Classes = { "lic-th" } },
                            new TextBlock
                            {
                                [Grid.ColumnProperty] = 5,
                                Text = "وضعیت",
                                Classes = { "lic-th" },
                                HorizontalAlignment = HorizontalAlignment.Center,
                            },
                        },
                    },
                    itemList,
                },
            },
        };

        var onlineCard = new Border
        {
            Name = "OnlineLicensesCard",
            Classes = { "glass-row", "lic-box" },
            VerticalAlignment = VerticalAlignment.Top,
            Child = new StackPanel
            {
                Spacing = 10,
                Children =
                {
                    new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                        ColumnSpacing = 10,
                        Children =
                        {
                            new Border
                            {
                                Classes = { "lic-kind", "online" },
                                Child = new Symbol
                                {
                                    [Symbol.DataProperty] = AppResource("IconCloud"),
                                    Classes = { "small" },
                                },
                            },
                            new StackPanel
                            {
                                [Grid.ColumnProperty] = 1,
                                Spacing = 1,
                                VerticalAlignment = VerticalAlignment.Center,
                                Children =
                                {
                                    new TextBlock { Text = "مجوزهای آنلاین", FontWeight = FontWeight.SemiBold },
                                    new TextBlock { Text = "دریافت\u200Cشده از سرور لایسنس", Classes = { "muted" }, FontSize = 11 },
                                },
                            },
                            new Border
                            {
                                [Grid.ColumnProperty] = 2,
                                Classes = { "chip" },
                                Child = new TextBlock
                                {
                                    [!TextBlock.TextProperty] = new Binding("OnlineLicensesSummary"),
                                },
                            },
                        },
                    },
                    new TextBlock
                    {
                        Text = "مجوز آنلاینی ثبت نشده است",
                        Classes = { "muted" },
                        FontSize = 12,
                        [!IsVisibleProperty] = new Binding("NoOnlineLicenses"),
                        Margin = new Thickness(0, 4, 0, 4),
                    },
                    new ItemsControl
                    {
                        [!ItemsControl.ItemsSourceProperty] = new Binding("OnlineLicenses"),
                        ItemTemplate = licenseEntry,
                    },
                },
            },
        };

        var usbList = new ItemsControl
        {
            Name = "LicenseUsbList",
            [!ItemsControl.ItemsSourceProperty] = new Binding("LicenseUsbKeys"),
            ItemTemplate = new FuncDataTemplate<LicenseUsbCard>((_, _) => BuildUsbCard()),
        };

        var offlineCard = new Border
        {
            [Grid.ColumnProperty] = 1,
            Name = "OfflineLicensesCard",
            Classes = { "glass-row", "lic-box" },
            VerticalAlignment = VerticalAlignment.Top,
            Child = new StackPanel
            {
                Spacing = 10,
                Children =
                {
                    new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                        ColumnSpacing = 10,
                        Children =
                        {
                            new Border
                            {
                                Classes = { "lic-kind", "offline" },
                                Child = new Symbol
                                {
                                    [Symbol.DataProperty] = AppResource("IconUsb"),
                                    Classes = { "small" },
                                },
                            },
                            new StackPanel
                            {
                                [Grid.ColumnProperty] = 1,
                                Spacing = 1,
                                VerticalAlignment = VerticalAlignment.Center,
                                Children =
                                {
                                    new TextBlock { Text = "مجوزهای آفلاین", FontWeight = FontWeight.SemiBold },
                                    new TextBlock { Text = "فلش USB متصل به دستگاه", Classes = { "muted" }, FontSize = 11 },
                                },
                            },
                            new Border
                            {
                                [Grid.ColumnProperty] = 2,
                                Classes = { "chip" },
                                Child = new TextBlock
                                {
                                    [!TextBlock.TextProperty] = new Binding("OfflineLicensesSummary"),
                                },
                            },
                        },
                    },
                    new TextBlock
                    {
                        Text = "هیچ فلش مجوزی به دستگاه وصل نیست",
                        Classes = { "muted" },
                        FontSize = 12,
                        [!IsVisibleProperty] = new Binding("NoUsbKeys"),
                        Margin = new Thickness(0, 4, 0, 4),
                    },
                    usbList,
                    new StackPanel
                    {
                        Spacing = 6,
                        [!IsVisibleProperty] = new Binding("HasOtherOfflineLicenses"),
                        Children =
                        {
                            new TextBlock { Text = "سایر مجوزهای آفلاین", Classes = { "muted" }, FontSize = 11 },
                            new ItemsControl
                            {
                                [!ItemsControl.ItemsSourceProperty] = new Binding("OtherOfflineLicenses"),
                                ItemTemplate = licenseEntry,
                            },
                        },
                    },
                },
            },
        };

        var licenses = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            ColumnSpacing = 14,
            Children = { onlineCard, offlineCard },
        };
        Adapt.SetCollapse(licenses, "phone:1;narrow:1");

        var blockedIssues = new ItemsControl
        {
            [!ItemsControl.ItemsSourceProperty] = new Binding("License.Issues") { FallbackValue = null },
            [!IsVisibleProperty] = new Binding("LicenseHasIssues"),
            ItemTemplate = new FuncDataTemplate<LicenseIssue>((_, _) => BuildIssueBanner()),
        };

        var bundleInput = new StackPanel
        {
            Spacing = 4,
            [!IsVisibleProperty] = new Binding("LicenseManual"),
            Children =
            {
                new TextBlock { Text = "افزودن بستهٔ مجوز", FontWeight = FontWeight.SemiBold },
                new TextBlock { Text = "متن بسته را در کادر زیر جای\u200Cگذاری کنید.", Classes = { "muted" }, FontSize = 12 },
                new TextBox
                {
                    [!TextBox.TextProperty] = new Binding("LicensePackText"),
                    AcceptsReturn = true,
                    MinHeight = 72,
                    Height = 72,
                    Classes = { "latin" },
                    VerticalContentAlignment = VerticalAlignment.Top,
                },
            },
        };

        var actions = new WrapPanel
        {
            Children =
            {
                new Button
                {
                    Classes = { "compact" },
                    [!Button.CommandProperty] = new Binding("ActivateDemoCommand"),
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 10, 6),
                    [!IsVisibleProperty] = new Binding("License.DemoAvailable") { FallbackValue = "False" },
                    Content = new TextBlock
                    {
                        Text = "فعال\u200Cسازی لایسنس دمو",
                        VerticalAlignment = VerticalAlignment.Center,
                    },
                },
                new Button
                {
                    Classes = { "primary", "compact" },
                    [!Button.CommandProperty] = new Binding("SyncLicenseCommand"),
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 10, 6),
                    [!IsVisibleProperty] = new Binding("!LicenseManual"),
                    Content = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 8,
                        Children =
                        {
                            new Symbol
                            {
                                [Symbol.DataProperty] = AppResource("IconRefresh"),
                                Classes = { "small" },
                            },
                            new TextBlock
                            {
                                Text = "بررسی دوباره با سرور لایسنس",
                                [!TextBlock.ForegroundProperty] = new DynamicResourceExtension("OnAccent"),
                            },
                        },
                    },
                },
                new Button
                {
                    Classes = { "primary", "compact" },
                    [!Button.CommandProperty] = new Binding("InstallPackCommand"),
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 10, 6),
                    [!IsVisibleProperty] = new Binding("LicenseManual"),
                    Content = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 8,
                        Children =
                        {
                            new Symbol
                            {
                                [Symbol.DataProperty] = AppResource("IconDownload"),
                            },
                            new TextBlock
                            {
                                Text = "نصب بستهٔ مجوز",
                                [!TextBlock.ForegroundProperty] = new DynamicResourceExtension("OnAccent"),
                            },
                        },
                    },
                },
                new TextBlock
                {
                    [!TextBlock.TextProperty] = new Binding("LicensePackResult"),
                    Classes = { "muted" },
                    FontSize = 13,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextWrapping = TextWrapping.Wrap,
                    MaxWidth = 420,
                },
            },
        };

        Content = new ScrollViewer
        {
            Content = new StackPanel
            {
                Spacing = 16,
                Margin = new Thickness(0, 0, 12, 0), // clear of the scroll bar, which lies over the end edge
                Children = { header, channels, items, licenses, blockedIssues, bundleInput, actions },
            },
        };

        nameScope.Register("LicenseChannelsHero", hero);
        nameScope.Register("LicenseFeatureList", featureList);
        nameScope.Register("LicenseItemList", itemList);
        nameScope.Register("OnlineLicensesCard", onlineCard);
        nameScope.Register("OfflineLicensesCard", offlineCard);
        nameScope.Register("LicenseUsbList", usbList);
        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Later styles win when two rules of equal specificity set the same property, so state rules
    /// are added after the base rule they refine.
    /// </summary>
    private void AddStyles()
    {
        // MinHeight of 150 keeps the hero box tall even when the detail line is empty.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-hero"),
            Dynamic(Border.BackgroundProperty, "TintTeal"),
            Dynamic(Border.BorderBrushProperty, "AccentEdge"),
            Value(Border.BorderThicknessProperty, new Thickness(1.5)),
            Value(Border.CornerRadiusProperty, new CornerRadius(20)),
            Value(Decorator.PaddingProperty, new Thickness(20, 16, 20, 16)),
            Value(Layoutable.MinHeightProperty, 150d)));

        // Tiles have a fixed 148 by 128 size. Their 8-pixel end and bottom margin provides the
        // gaps inside the feature WrapPanel, which has no spacing of its own.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-tile"),
            Value(Border.CornerRadiusProperty, new CornerRadius(16)),
            Value(Decorator.PaddingProperty, new Thickness(14, 12, 14, 12)),
            Value(Border.BorderThicknessProperty, new Thickness(1.5)),
            Value(Layoutable.WidthProperty, 148d),
            Value(Layoutable.HeightProperty, 128d),
            Value(Layoutable.MarginProperty, new Thickness(0, 0, 8, 8))));

        // The on and off state classes pick success or danger brushes for the tile background and
        // edge.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-tile").Class("on"),
            Dynamic(Border.BackgroundProperty, "SuccessBanner"),
            Dynamic(Border.BorderBrushProperty, "SuccessEdge")));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-tile").Class("off"),
            Dynamic(Border.BackgroundProperty, "DangerBanner"),
            Dynamic(Border.BorderBrushProperty, "DangerBannerEdge")));

        // Every Symbol inside an on tile is stroked with Success unless a more specific rule below
        // overrides it.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-tile").Class("on").Descendant().OfType<Symbol>(),
            Dynamic(Symbol.StrokeProperty, "Success")));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-tile").Class("off").Descendant().OfType<Symbol>(),
            Dynamic(Symbol.StrokeProperty, "Danger")));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-tile").Class("on").Descendant().OfType<TextBlock>().Class("lic-status"),
            Dynamic(TextBlock.ForegroundProperty, "Success")));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-tile").Class("off").Descendant().OfType<TextBlock>().Class("lic-status"),
            Dynamic(TextBlock.ForegroundProperty, "Danger")));

        // A 28 by 28 box with corner radius 14 renders as a circle.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-mark"),
            Value(Layoutable.WidthProperty, 28d),
            Value(Layoutable.HeightProperty, 28d),
            Value(Border.CornerRadiusProperty, new CornerRadius(14)),
            Value(Border.BorderThicknessProperty, new Thickness(2)),
            Value(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top)));

        // Inside an on tile the mark is filled solid; inside an off tile only its ring is
        // coloured.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-tile").Class("on").Descendant().OfType<Border>().Class("lic-mark"),
            Dynamic(Border.BackgroundProperty, "Success"),
            Dynamic(Border.BorderBrushProperty, "Success")));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-tile").Class("off").Descendant().OfType<Border>().Class("lic-mark"),
            Value(Border.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)),
            Dynamic(Border.BorderBrushProperty, "Danger")));

        // Both this rule and the tile-wide Symbol rule match the icon inside the mark. This rule
        // has the longer selector and is added later, so the icon takes OnAccent and stays visible
        // on the solid Success fill.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-tile").Class("on").Descendant().OfType<Border>().Class("lic-mark").Descendant().OfType<Symbol>(),
            Dynamic(Symbol.StrokeProperty, "OnAccent")));

        Styles.Add(Rule(x => x.OfType<TextBlock>().Class("lic-th"),
            Value(TextBlock.FontSizeProperty, 12d),
            Value(TextBlock.FontWeightProperty, FontWeight.SemiBold),
            Dynamic(TextBlock.ForegroundProperty, "TextMuted"),
            Value(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

        // Only the top edge gets a 1-pixel border, so stacked rows show a single divider line
        // between them.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-tr"),
            Dynamic(Border.BorderBrushProperty, "RowEdge"),
            Value(Border.BorderThicknessProperty, new Thickness(0, 1, 0, 0)),
            Value(Decorator.PaddingProperty, new Thickness(0, 9, 0, 9))));

        // These 8-pixel dots are used in the table header beside the online and offline column
        // titles.
        Styles.Add(Rule(x => x.OfType<Ellipse>().Class("lic-dot"),
            Value(Layoutable.WidthProperty, 8d),
            Value(Layoutable.HeightProperty, 8d),
            Value(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

        Styles.Add(Rule(x => x.OfType<Ellipse>().Class("lic-dot").Class("online"),
            Dynamic(Shape.FillProperty, "GalleniaTealBrush")));

        Styles.Add(Rule(x => x.OfType<Ellipse>().Class("lic-dot").Class("offline"),
            Dynamic(Shape.FillProperty, "IconBlue")));

        // The count text style has an online or offline variant that reuses the same teal and blue
        // as the header dots.
        Styles.Add(Rule(x => x.OfType<TextBlock>().Class("lic-count"),
            Value(TextBlock.FontSizeProperty, 18d),
            Value(TextBlock.FontWeightProperty, FontWeight.Bold)));

        Styles.Add(Rule(x => x.OfType<TextBlock>().Class("lic-count").Class("online"),
            Dynamic(TextBlock.ForegroundProperty, "GalleniaTealBrush")));

        Styles.Add(Rule(x => x.OfType<TextBlock>().Class("lic-count").Class("offline"),
            Dynamic(TextBlock.ForegroundProperty, "IconBlue")));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-box"),
            Value(Decorator.PaddingProperty, new Thickness(14, 12, 14, 12))));

        // A 32 by 32 box with radius 10 gives a rounded square behind each card's kind icon.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-kind"),
            Value(Layoutable.WidthProperty, 32d),
            Value(Layoutable.HeightProperty, 32d),
            Value(Border.CornerRadiusProperty, new CornerRadius(10))));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-kind").Class("online"),
            Dynamic(Border.BackgroundProperty, "TintTeal")));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-kind").Class("online").Descendant().OfType<Symbol>(),
            Dynamic(Symbol.StrokeProperty, "GalleniaTealBrush")));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-kind").Class("offline"),
            Dynamic(Border.BackgroundProperty, "TintMuted")));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-kind").Class("offline").Descendant().OfType<Symbol>(),
            Dynamic(Symbol.StrokeProperty, "IconBlue")));

        // The base USB style assumes a valid key and uses success colours throughout.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-usb"),
            Value(Border.CornerRadiusProperty, new CornerRadius(14)),
            Value(Decorator.PaddingProperty, new Thickness(12)),
            Value(Border.BorderThicknessProperty, new Thickness(1.5)),
            Dynamic(Border.BorderBrushProperty, "SuccessEdge"),
            Dynamic(Border.BackgroundProperty, "SuccessBanner")));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-usb").Descendant().OfType<Symbol>(),
            Dynamic(Symbol.StrokeProperty, "Success")));

        // The invalid rule is added after the base rule, so its danger brushes replace the success
        // ones whenever the invalid class is present.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-usb").Class("invalid"),
            Dynamic(Border.BorderBrushProperty, "DangerBannerEdge"),
            Dynamic(Border.BackgroundProperty, "DangerBanner")));

        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-usb").Class("invalid").Descendant().OfType<Symbol>(),
            Dynamic(Symbol.StrokeProperty, "Danger")));

        // Uses the same top-divider scheme as table rows, with slightly tighter padding.
        Styles.Add(Rule(x => x.OfType<Border>().Class("lic-entry"),
            Dynamic(Border.BorderBrushProperty, "RowEdge"),
            Value(Border.BorderThicknessProperty, new Thickness(0, 1, 0, 0)),
            Value(Decorator.PaddingProperty, new Thickness(0, 8, 0, 8))));
    }

    /// <summary>
    /// The selector function is handed to the Style constructor, and each setter is then appended
    /// in argument order.
    /// </summary>
    private static Style Rule(Func<Selector?, Selector> selector, params Setter[] setters)
    {
        var style = new Style(selector);
        foreach (var setter in setters)
            style.Setters.Add(setter);
        return style;
    }

    /// <summary>
    /// Fixed setter: the value is assigned as given and does not follow resource or theme changes.
    /// </summary>
    private static Setter Value(AvaloniaProperty property, object? value) => new(property, value);

    /// <summary>
    /// The setter's value is a DynamicResourceExtension, so the property re-resolves whenever the
    /// keyed resource changes, for example on a theme switch.
    /// </summary>
    private static Setter Dynamic(AvaloniaProperty property, string key) => new(property, new DynamicResourceExtension(key));

    /// <summary>
    /// Resolves the key once, when the tree is built, so later resource changes are not picked up.
    /// It yields null when there is no current Application or the key is not found.
    /// </summary>
    private static object? AppResource(string key) => Application.Current?.FindResource(key);
}
