/*
 * Builds the alerts page in code. It adds styles, including a templated tick checkbox for the
 * matrix, then assembles panels bound to the data context by property name. Alarms.Licensed
 * switches between the alarms panel and the licence notice, matrix and per-alert rules. Named
 * controls join a name scope attached at the end.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

// Alerts page: the alarms panel (or its licence notice), the per-camera notification matrix
// with search, filter and paging, the device name and quiet hours, per-alert settings,
// the messenger settings and the recent alert history.
public partial class AlertsSettingsView : UserControl {
    public AlertsSettingsView() {
        InitializeComponent();
    }

    private void InitializeComponent() {
        var nameScope = new NameScope();

        this.Bind(FlowDirectionProperty, new DynamicResourceExtension("LocFlow"));

        Styles.Add(new Style(x => x.OfType<Border>().Class("am-head")) {
            Setters = {
                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("AnalyticsInset")),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(12, 12, 12, 12)),
                new Setter(Border.PaddingProperty, new Thickness(0, 2, 0, 2)),
            },
        });
        Styles.Add(new Style(x => x.OfType<Border>().Class("am-row")) {
            Setters = {
                new Setter(Border.CornerRadiusProperty, new CornerRadius(10, 10, 10, 10)),
                new Setter(Border.PaddingProperty, new Thickness(0, 2, 0, 2)),
                new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("RowEdge")),
                new Setter(Border.BorderThicknessProperty, new Thickness(0, 0, 0, 1)),
                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("Clear")),
            },
        });
        Styles.Add(new Style(x => x.OfType<ItemsControl>().Name("AlertMatrixList").Child()
            .OfType<ContentPresenter>().NthChild(2, 0).Descendant().OfType<Border>().Class("am-row")) {
            Setters = {
                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("AnalyticsInset")),
            },
        });
        Styles.Add(new Style(x => x.OfType<Border>().Class("am-row").Class(":pointerover")) {
            Setters = {
                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("TintTeal")),
            },
        });
        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("am-h")) {
            Setters = {
                new Setter(TextBlock.FontSizeProperty, 12d),
                new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("TextSecondary")),
                new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap),
            },
        });
        Styles.Add(new Style(x => x.OfType<CheckBox>().Class("am-tick")) {
            Setters = {
                new Setter(Layoutable.MinWidthProperty, 0d),
                new Setter(Layoutable.MinHeightProperty, 0d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0, 0, 0, 0)),
                new Setter(Layoutable.WidthProperty, 30d),
                new Setter(Layoutable.HeightProperty, 30d),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
                new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<CheckBox>(BuildTickTemplate)),
            },
        });
        Styles.Add(new Style(x => x.OfType<CheckBox>().Class("am-tick").Class(":pointerover")
            .Template().OfType<Border>().Name("Box")) {
            Setters = {
                new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("GalleniaTealBrush")),
            },
        });
        Styles.Add(new Style(x => x.OfType<CheckBox>().Class("am-tick").Class(":focus-visible")
            .Template().OfType<Border>().Name("Box")) {
            Setters = {
                new Setter(Border.BoxShadowProperty, new DynamicResourceExtension("AnalyticsFocus")),
            },
        });
        Styles.Add(new Style(x => Selectors.Or(
            x.OfType<CheckBox>().Class("am-tick").Class(":checked").Template().OfType<Border>().Name("Box"),
            x.OfType<CheckBox>().Class("am-tick").Class(":indeterminate").Template().OfType<Border>().Name("Box"))) {
            Setters = {
                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("GalleniaTealBrush")),
                new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("GalleniaTealBrush")),
            },
        });
        Styles.Add(new Style(x => x.OfType<CheckBox>().Class("am-tick").Class(":checked")
            .Template().OfType<Avalonia.Controls.Shapes.Path>().Name("Check")) {
            Setters = {
                new Setter(IsVisibleProperty, true),
            },
        });
        Styles.Add(new Style(x => x.OfType<CheckBox>().Class("am-tick").Class(":indeterminate")
            .Template().OfType<Border>().Name("Dash")) {
            Setters = {
                new Setter(IsVisibleProperty, true),
            },
        });
        Styles.Add(new Style(x => x.OfType<CheckBox>().Class("am-tick").Class(":disabled")) {
            Setters = {
                new Setter(OpacityProperty, 0.4),
            },
        });

        ((ResourceDictionary)Resources).AddDeferred("ScheduleRow", _ => CreateScheduleRowTemplate());

        var root = new StackPanel { Spacing = 16 };
        Content = root;

        // Page header
        var header = new Grid { ColumnDefinitions = new ColumnDefinitions("40,*,Auto"), ColumnSpacing = 12 };
        root.Children.Add(header);
        header.Children.Add(new Border { Classes = { "icon-badge" }, Child = CreateSymbol("IconBell") });
        var headerText = new StackPanel { Spacing = 4 };
        Grid.SetColumn(headerText, 1);
        headerText.Children.Add(new TextBlock { Text = "هشدارها", Classes = { "section-title" } });
        headerText.Children.Add(new TextBlock {
            Text = "چه اتفاقی، در کدام دوربین، چه ساعتی و به کجا خبر داده شود",
            Classes = { "muted" },
        });
        header.Children.Add(headerText);
        var refreshButton = new Button { Classes = { "ghost", "compact" } };
        Grid.SetColumn(refreshButton, 2);
        refreshButton.Bind(Button.CommandProperty, new Binding("RefreshAlertsCommand"));
        refreshButton.Content = "تازه\u200Cسازی";
        header.Children.Add(refreshButton);

        // Alarms (licensed devices)
        var alarmsHost = new Panel();
        alarmsHost.Bind(IsVisibleProperty, new Binding("Alarms.Licensed"));
        var alarmsPanel = new AlarmsView { Name = "AlarmsPanel" };
        nameScope.Register("AlarmsPanel", alarmsPanel);
        alarmsPanel.Bind(DataContextProperty, new Binding("Alarms"));
        alarmsHost.Children.Add(alarmsPanel);
        root.Children.Add(alarmsHost);

        // Licence notice
        var alarmsLock = new Border { Name = "AlarmsLock", Classes = { "a-inset" }, Padding = new Thickness(14, 14, 14, 14) };
        nameScope.Register("AlarmsLock", alarmsLock);
        alarmsLock.Bind(IsVisibleProperty, new Binding("!Alarms.Licensed"));
        var lockGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 14, RowSpacing = 10 };
        Adapt.SetCollapse(lockGrid, "phone:1");
        alarmsLock.Child = lockGrid;
        lockGrid.Children.Add(new Border { Classes = { "icon-badge" }, Child = CreateSymbol("IconShield") });
        var lockText = new StackPanel { Spacing = 3, VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(lockText, 1);
        lockText.Children.Add(new TextBlock {
            Text = "هشدارهای نام\u200Cدار با ناحیه، زمان\u200Cبندی و مسلح / غیرمسلح",
            FontWeight = FontWeight.Bold,
            TextWrapping = TextWrapping.Wrap,
        });
        lockText.Children.Add(new TextBlock {
            Text = "با ماژول «هشداردهی»؛ مثلاً «اگر شب در راه\u200Cپله انسان دیده شد خبر بده». تا آن زمان اعلان\u200Cهای زیر کار می\u200Cکنند.",
            Classes = { "muted" },
            TextWrapping = TextWrapping.Wrap,
        });
        lockGrid.Children.Add(lockText);
        var licenseButton = new Button { Classes = { "compact" }, Content = "مجوز دستگاه" };
        Grid.SetColumn(licenseButton, 2);
        licenseButton.Bind(Button.CommandProperty, new Binding("Alarms.OpenLicenseCommand"));
        licenseButton.VerticalAlignment = VerticalAlignment.Center;
        lockGrid.Children.Add(licenseButton);
        root.Children.Add(alarmsLock);

        // Per-camera notification matrix
        var matrixPanel = new Border { Classes = { "a-panel" }, Padding = new Thickness(16, 14, 16, 14) };
        matrixPanel.Bind(IsVisibleProperty, new Binding("!Alarms.Licensed"));
        var matrixStack = new StackPanel { Spacing = 12 };
        matrixPanel.Child = matrixStack;

        var matrixHeader = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto"), ColumnSpacing = 12 };
        var matrixTitle = new StackPanel { Spacing = 4 };
        matrixTitle.Children.Add(new TextBlock { Text = "اعلان هر دوربین", Classes = { "section-title" } });
        matrixTitle.Children.Add(new TextBlock {
            Text = "در ردیف هر دوربین، اعلان\u200Cهایی را که می\u200Cخواهید تیک بزنید؛ تیک بالای هر ستون آن اعلان را برای همهٔ دوربین\u200Cها روشن یا خاموش می\u200Cکند.",
            Classes = { "muted" },
            TextWrapping = TextWrapping.Wrap,
        });
        matrixHeader.Children.Add(matrixTitle);
        var saveMatrixButton = new Button { Name = "SaveAlertMatrixButton", Classes = { "primary", "compact" } };
        Grid.SetColumn(saveMatrixButton, 1);
        nameScope.Register("SaveAlertMatrixButton", saveMatrixButton);
        saveMatrixButton.VerticalAlignment = VerticalAlignment.Top;
        saveMatrixButton.Bind(Button.CommandProperty, new Binding("SaveAlertsCommand"));
        saveMatrixButton.Bind(IsEnabledProperty, new Binding("!ModuleBusy"));
        saveMatrixButton.Content = "ذخیره";
        matrixHeader.Children.Add(saveMatrixButton);
        matrixStack.Children.Add(matrixHeader);

        var noCamerasText = new TextBlock { Text = "هنوز دوربینی اضافه نشده است" };
        noCamerasText.Bind(IsVisibleProperty, new Binding("NoAlertCameras"));
        noCamerasText.Classes.Add("muted");
        noCamerasText.HorizontalAlignment = HorizontalAlignment.Center;
        noCamerasText.Margin = new Thickness(0, 12, 0, 12);
        matrixStack.Children.Add(noCamerasText);

        var toolbar = new Grid { ColumnDefinitions = new ColumnDefinitions("*,240,Auto"), ColumnSpacing = 10 };
        toolbar.Bind(IsVisibleProperty, new Binding("!NoAlertCameras"));
        Adapt.SetCollapse(toolbar, "phone:1");
        var searchBox = new TextBox { Name = "AlertSearchBox" };
        nameScope.Register("AlertSearchBox", searchBox);
        searchBox.Bind(TextBox.TextProperty, new Binding("AlertSearch"));
        searchBox.Classes.Add("a-input");
        searchBox.Watermark = "جست\u200Cوجوی نام، نشانی IP یا شمارهٔ کانال";
        AutomationProperties.SetName(searchBox, "جست\u200Cوجوی دوربین");
        var searchIcon = CreateSymbol("IconSearch");
        searchIcon.Classes.Add("small");
        searchIcon.Margin = new Thickness(10, 0, 2, 0);
        searchBox.InnerLeftContent = searchIcon;
        toolbar.Children.Add(searchBox);
        var filterBox = new ComboBox { Name = "AlertFilterBox" };
        nameScope.Register("AlertFilterBox", filterBox);
        Grid.SetColumn(filterBox, 1);
        filterBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("AlertFilters"));
        filterBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("AlertFilter"));
        filterBox.HorizontalAlignment = HorizontalAlignment.Stretch;
        filterBox.Height = 38;
        AutomationProperties.SetName(filterBox, "فیلتر دوربین\u200Cها");
        filterBox.ItemTemplate = new FuncDataTemplate<AlertMatrixFilter>(BuildAlertFilterItem);
        toolbar.Children.Add(filterBox);
        var summaryChip = new Border { Classes = { "chip" }, VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(summaryChip, 2);
        var summaryText = new TextBlock();
        summaryText.Bind(TextBlock.TextProperty, new Binding("AlertMatchText"));
        summaryChip.Child = summaryText;
        toolbar.Children.Add(summaryChip);
        matrixStack.Children.Add(toolbar);

        var noMatchText = new TextBlock { Text = "دوربینی با این جست\u200Cوجو یا فیلتر پیدا نشد" };
        noMatchText.Bind(IsVisibleProperty, new Binding("NoAlertMatches"));
        noMatchText.Classes.Add("muted");
        noMatchText.HorizontalAlignment = HorizontalAlignment.Center;
        noMatchText.Margin = new Thickness(0, 12, 0, 12);
        matrixStack.Children.Add(noMatchText);

        var matrixScroll = new ScrollViewer {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
        };
        matrixScroll.Bind(IsVisibleProperty, new Binding("!NoAlertCameras"));
        var matrixBody = new StackPanel { Spacing = 4, HorizontalAlignment = HorizontalAlignment.Left };
        matrixScroll.Content = matrixBody;

        var columnHeads = new StackPanel { Orientation = Orientation.Horizontal };
        matrixBody.Children.Add(new Border { Classes = { "am-head" }, Child = columnHeads });
        columnHeads.Children.Add(new Border {
            Width = 56,
            Height = 74,
            Child = new TextBlock { Text = "ردیف", Classes = { "am-h" } },
        });
        columnHeads.Children.Add(new Border {
            Width = 84,
            Height = 74,
            Child = new TextBlock { Text = "تصویر", Classes = { "am-h" } },
        });
        columnHeads.Children.Add(new Border {
            Width = 180,
            Height = 74,
            Padding = new Thickness(10, 0, 10, 0),
            Child = new TextBlock {
                Text = "دوربین",
                Classes = { "am-h" },
                HorizontalAlignment = HorizontalAlignment.Stretch,
                TextAlignment = TextAlignment.Start,
            },
        });
        columnHeads.Children.Add(new Border {
            Width = 120,
            Height = 74,
            Padding = new Thickness(6, 0, 6, 0),
            Child = new TextBlock {
                Text = "نشانی IP",
                Classes = { "am-h" },
                HorizontalAlignment = HorizontalAlignment.Stretch,
                TextAlignment = TextAlignment.Start,
            },
        });
        var alertColumns = new ItemsControl();
        alertColumns.Bind(ItemsControl.ItemsSourceProperty, new Binding("AlertMatrixColumns"));
        alertColumns.ItemsPanel = new FuncTemplate<Panel?>(CreateAlertColumnsPanel);
        alertColumns.ItemTemplate = new FuncDataTemplate<AlertRuleRow>(BuildAlertColumnHeader);
        columnHeads.Children.Add(alertColumns);
        var allColumn = new Grid { Width = 76, Height = 74, RowDefinitions = new RowDefinitions("38,36") };
        allColumn.Children.Add(new TextBlock { Text = "همه", Classes = { "am-h" } });
        columnHeads.Children.Add(allColumn);

        var matrixList = new ItemsControl { Name = "AlertMatrixList" };
        nameScope.Register("AlertMatrixList", matrixList);
        matrixList.Bind(ItemsControl.ItemsSourceProperty, new Binding("AlertMatrixPage"));
        matrixList.ItemTemplate = new FuncDataTemplate<AlertMatrixRow>(BuildAlertMatrixRow);
        matrixBody.Children.Add(matrixList);
        matrixStack.Children.Add(matrixScroll);

        var pager = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10, HorizontalAlignment = HorizontalAlignment.Center };
        pager.Bind(IsVisibleProperty, new Binding("HasAlertPages"));
        var previousButton = new Button { Classes = { "icon", "subtle" } };
        previousButton.Bind(Button.CommandProperty, new Binding("PreviousAlertPageCommand"));
        previousButton.Bind(IsEnabledProperty, new Binding("CanPreviousAlertPage"));
        ToolTip.SetTip(previousButton, "صفحهٔ قبل");
        AutomationProperties.SetName(previousButton, "صفحهٔ قبل");
        var previousIcon = CreateSymbol("IconPrevious");
        previousIcon.Classes.Add("small");
        previousIcon.Directional = true;
        previousButton.Content = previousIcon;
        pager.Children.Add(previousButton);
        var pageText = new TextBlock();
        pageText.Bind(TextBlock.TextProperty, new Binding("AlertPageText"));
        pageText.VerticalAlignment = VerticalAlignment.Center;
        pageText.FontWeight = FontWeight.SemiBold;
        pageText.MinWidth = 90;
        pageText.TextAlignment = TextAlignment.Center;
        pager.Children.Add(pageText);
        var nextButton = new Button { Classes = { "icon", "subtle" } };
        nextButton.Bind(Button.CommandProperty, new Binding("NextAlertPageCommand"));
        nextButton.Bind(IsEnabledProperty, new Binding("CanNextAlertPage"));
        ToolTip.SetTip(nextButton, "صفحهٔ بعد");
        AutomationProperties.SetName(nextButton, "صفحهٔ بعد");
        var nextIcon = CreateSymbol("IconNext");
        nextIcon.Classes.Add("small");
        nextIcon.Directional = true;
        nextButton.Content = nextIcon;
        pager.Children.Add(nextButton);
        matrixStack.Children.Add(pager);
        root.Children.Add(matrixPanel);

        // Settings and history
        var lower = new Grid();
        Adapt.SetCollapse(lower, "phone:1");
        lower.ColumnDefinitions = new ColumnDefinitions("3*,2*");
        lower.ColumnSpacing = 20;

        var settingsColumn = new StackPanel { Spacing = 12 };
        var deviceSettings = new StackPanel { Spacing = 10 };
        settingsColumn.Children.Add(new Border { Classes = { "a-inset" }, Child = deviceSettings });
        var deviceNameRow = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), ColumnSpacing = 12 };
        deviceNameRow.Children.Add(new TextBlock {
            Text = "نام دستگاه در پیام",
            VerticalAlignment = VerticalAlignment.Center,
            Classes = { "label" },
        });
        var deviceNameBox = new TextBox();
        Grid.SetColumn(deviceNameBox, 1);
        deviceNameBox.Bind(TextBox.TextProperty, new Binding("AlertDeviceName"));
        deviceNameBox.Classes.Add("a-input");
        deviceNameBox.MaxLength = 80;
        deviceNameRow.Children.Add(deviceNameBox);
        deviceSettings.Children.Add(deviceNameRow);

        var quietHours = new StackPanel { Spacing = 8 };
        deviceSettings.Children.Add(new Expander {
            Header = "ساعت\u200Cهای سکوت",
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Content = quietHours,
        });
        var quietHoursCheck = new CheckBox { Content = "توقف ارسال در این ساعت\u200Cها" };
        quietHoursCheck.Bind(ToggleButton.IsCheckedProperty, new Binding("QuietEnabled"));
        quietHours.Children.Add(quietHoursCheck);
        quietHours.Children.Add(new TextBlock {
            Text = "به وقت تهران؛ پایان زودتر از آغاز یعنی روز بعد",
            Classes = { "muted" },
            TextWrapping = TextWrapping.Wrap,
        });
        var quietHoursList = new ItemsControl();
        quietHoursList.Bind(ItemsControl.ItemsSourceProperty, new Binding("QuietSchedule"));
        quietHoursList.ItemTemplate = (IDataTemplate?)FindStaticResource("ScheduleRow");
        quietHoursList.Bind(IsVisibleProperty, new Binding("QuietEnabled"));
        quietHours.Children.Add(quietHoursList);

        var saveDeviceButton = new Button { Classes = { "primary", "compact" }, HorizontalAlignment = HorizontalAlignment.Left };
        saveDeviceButton.Bind(Button.CommandProperty, new Binding("SaveAlertsCommand"));
        saveDeviceButton.Bind(IsEnabledProperty, new Binding("!ModuleBusy"));
        saveDeviceButton.Bind(IsVisibleProperty, new Binding("Alarms.Licensed"));
        saveDeviceButton.Content = "ذخیرهٔ نام دستگاه و ساعت\u200Cهای سکوت";
        settingsColumn.Children.Add(saveDeviceButton);

        var categoryHeader = new StackPanel { Spacing = 4, Margin = new Thickness(2, 4, 2, 0) };
        categoryHeader.Bind(IsVisibleProperty, new Binding("!Alarms.Licensed"));
        categoryHeader.Children.Add(new TextBlock { Text = "تنظیمات هر اعلان", Classes = { "section-title" } });
        categoryHeader.Children.Add(new TextBlock {
            Text = "زمان\u200Cبندی، فاصلهٔ ارسال و تصویر همراه پیام؛ اعلان\u200Cهای دستگاه را همین\u200Cجا روشن کنید.",
            Classes = { "muted" },
            TextWrapping = TextWrapping.Wrap,
        });
        settingsColumn.Children.Add(categoryHeader);

        var categoryList = new ItemsControl { Name = "AlertCategoryList" };
        nameScope.Register("AlertCategoryList", categoryList);
        categoryList.Bind(ItemsControl.ItemsSourceProperty, new Binding("AlertRules"));
        categoryList.Bind(IsVisibleProperty, new Binding("!Alarms.Licensed"));
        categoryList.ItemTemplate = new FuncDataTemplate<AlertRuleRow>(BuildAlertCategory);
        settingsColumn.Children.Add(categoryList);

        var saveRulesButton = new Button { Name = "SaveAlertRulesButton", Classes = { "primary", "compact" } };
        nameScope.Register("SaveAlertRulesButton", saveRulesButton);
        saveRulesButton.HorizontalAlignment = HorizontalAlignment.Left;
        saveRulesButton.Bind(Button.CommandProperty, new Binding("SaveAlertsCommand"));
        saveRulesButton.Bind(IsEnabledProperty, new Binding("!ModuleBusy"));
        saveRulesButton.Bind(IsVisibleProperty, new Binding("!Alarms.Licensed"));
        saveRulesButton.Content = "ذخیرهٔ قانون\u200Cهای اعلان";
        settingsColumn.Children.Add(saveRulesButton);
        lower.Children.Add(settingsColumn);

        var sideColumn = new StackPanel { Spacing = 16 };
        Grid.SetColumn(sideColumn, 1);
        sideColumn.Children.Add(new Border { Classes = { "a-panel" }, Child = new MelbeliaSettingsView() });
        var history = new StackPanel { Spacing = 12 };
        sideColumn.Children.Add(new Border { Classes = { "a-panel" }, Child = history });
        history.Children.Add(new TextBlock { Text = "هشدارهای اخیر", Classes = { "section-title" } });
        history.Children.Add(new TextBlock { Text = "هشدارها و اعلان\u200Cهای اخیر، با تصویر و وضعیت ارسال", Classes = { "muted" } });
        var noHistoryText = new TextBlock { Text = "هنوز هشداری ثبت نشده است" };
        noHistoryText.Bind(IsVisibleProperty, new Binding("NoAlertHistory"));
        noHistoryText.Classes.Add("muted");
        history.Children.Add(noHistoryText);
        var historyList = new ListBox { Name = "AlertHistoryList" };
        nameScope.Register("AlertHistoryList", historyList);
        historyList.MaxHeight = 560;
        historyList.Bind(ItemsControl.ItemsSourceProperty, new Binding("AlertHistory"));
        historyList.ItemTemplate = new FuncDataTemplate<AlertHistoryRow>(BuildAlertHistoryRow);
        history.Children.Add(historyList);
        lower.Children.Add(sideColumn);
        root.Children.Add(lower);

        // Messages
        var errorText = new TextBlock();
        errorText.Bind(TextBlock.TextProperty, new Binding("ModuleError"));
        errorText.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Danger"));
        errorText.TextWrapping = TextWrapping.Wrap;
        root.Children.Add(errorText);
        var statusText = new TextBlock();
        statusText.Bind(TextBlock.TextProperty, new Binding("ModuleMessage"));
        statusText.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Success"));
        statusText.TextWrapping = TextWrapping.Wrap;
        root.Children.Add(statusText);

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Looks in this control's resource tree first, then in the application's resources, and gives
    /// null when neither holds the key.
    /// </summary>
    private object? FindStaticResource(string key) =>
        this.TryFindResource(key, out var value) ? value : Application.Current?.FindResource(key);

    private Symbol CreateSymbol(string iconKey) {
        var symbol = new Symbol();
        symbol.SetValue(Symbol.DataProperty, FindStaticResource(iconKey));
        return symbol;
    }
}
