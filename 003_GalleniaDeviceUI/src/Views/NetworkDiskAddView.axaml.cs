/*
 * Builds a modal dialog for adding or editing a network disk (an SMB share or an FTP server).
 * Every input, visibility switch and button is bound by path string to properties and commands on
 * the DataContext. BuildLayout stacks a header, the input form, a busy indicator, a list of tested
 * paths, four result banners and a button row inside a scrollable card that sits over a scrim. The
 * section builders share one NameScope: each named control is registered as it is created, and the
 * scope is attached to the view and completed only after every section has been added. Small
 * static helpers give repeated controls a common shape.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

/// <summary>
/// فرم افزودن یا ویرایش هارد شبکه (پوشهٔ اشتراکی SMB یا سرور FTP):
/// نشانی، نام کاربری و رمز، درگاه و فضای قابل استفاده، حالت اتصال داده،
/// مسیر شبکه (خودکار یا کارت اصلی/جایگزین)، پیام‌های نتیجه و دکمه‌های تست/ذخیره/انصراف.
/// </summary>
public partial class NetworkDiskAddView : UserControl
{
    /// <summary>
    /// Builds the whole visual tree when the view is constructed. The bindings resolve later,
    /// against whatever DataContext the view is given.
    /// </summary>
    public NetworkDiskAddView()
    {
        BuildLayout();
    }

    private void BuildLayout()
    {
        // One scope collects the named controls from every section, so they can be looked up by
        // name from the view. All Register calls must happen before the scope is completed at the
        // end of this method.
        var names = new NameScope();
        // Flow direction follows the LocFlow resource through an observable, so a change to that
        // resource flips the layout without rebuilding it.
        Bind(FlowDirectionProperty, this.GetResourceObservable("LocFlow"));

        var scrim = new Border { Padding = new Thickness(24) };
        // The background tracks the ModalScrim resource through an observable instead of being
        // read once.
        scrim.Bind(Border.BackgroundProperty, scrim.GetResourceObservable("ModalScrim"));
        Content = scrim;

        // The card is capped at 640 by 820 on large windows and can stretch narrower on small
        // ones. The scrim's 24 padding plus this 12 margin keep at least 36 units of scrim visible
        // on each side.
        var card = new Border
        {
            Margin = new Thickness(12),
            MaxWidth = 640,
            MaxHeight = 820,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center,
        };
        card.Classes.Add("glass");
        card.Classes.Add("modal");
        // Cycle keeps Tab focus inside the card, wrapping from the last control back to the first
        // instead of moving to content behind the scrim.
        KeyboardNavigation.SetTabNavigation(card, KeyboardNavigationMode.Cycle);
        scrim.Child = card;

        var root = new StackPanel { Spacing = 18 };
        // Disabling horizontal scrolling makes wrapped text wrap at the card's width. Vertical
        // scrolling lets the content grow past the card's 820 height limit.
        card.Child = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            Content = root,
        };

        root.Children.Add(BuildHeader());
        root.Children.Add(BuildForm(names));
        root.Children.Add(BuildBusyPanel());
        root.Children.Add(BuildPathsPanel(names));
        // The result, warning and error banners appear whenever their string is non-null. The done
        // banner instead uses the boolean NetworkDiskAdded and shows text from a separate path.
        root.Children.Add(Banner("success", NotNull("NetworkDiskResult"), "NetworkDiskResult"));
        root.Children.Add(Banner("warning", NotNull("NetworkDiskWarning"), "NetworkDiskWarning"));
        root.Children.Add(Banner("success", new Binding("NetworkDiskAdded"), "NetworkDiskDoneText"));
        root.Children.Add(Banner("danger", NotNull("NetworkDiskError"), "NetworkDiskError"));
        root.Children.Add(BuildButtons(names));

        // The scope is attached and completed only here, after every section builder has
        // registered its controls.
        NameScope.SetNameScope(this, names);
        names.Complete();
    }

    private static Control BuildHeader()
    {
        var header = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), ColumnSpacing = 12 };

        var badge = new Border();
        badge.Classes.Add("icon-badge");
        badge.Classes.Add("large");
        var icon = new Symbol();
        // The icon geometry is looked up once, when the view is built. If there is no current
        // application or the IconServer resource is missing, the symbol is left without data and
        // nothing fails.
        if (Application.Current?.TryFindResource("IconServer", out var iconData) == true)
            icon.SetValue(Symbol.DataProperty, iconData);
        icon.Classes.Add("large");
        badge.Child = icon;
        header.Children.Add(badge);

        var titles = new StackPanel { Spacing = 4, VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(titles, 1);
        // The title and intro are bound rather than fixed, so the view model supplies their text.
        var title = new TextBlock { [!TextBlock.TextProperty] = new Binding("NetworkDiskTitle") };
        title.Classes.Add("title");
        titles.Children.Add(title);
        var subtitle = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            [!TextBlock.TextProperty] = new Binding("NetworkDiskIntro"),
        };
        subtitle.Classes.Add("muted");
        titles.Children.Add(subtitle);
        header.Children.Add(titles);

        return header;
    }

    private static Control BuildForm(NameScope names)
    {
        // "!NetworkDiskBusy" is a negating binding. Every input in the form is disabled while a test or
        // save runs, and the whole form is hidden when IsFormVisible is false.
        var form = new StackPanel
        {
            Spacing = 14,
            [!Visual.IsVisibleProperty] = new Binding("NetworkDiskFormVisible"),
            [!InputElement.IsEnabledProperty] = new Binding("!NetworkDiskBusy"),
        };

        // The collapse string is passed unchanged to Adapt through TwoColumns.
        var typeGrid = TwoColumns(12, "phone:1");
        // The SMB/FTP choice is hidden entirely when CanChooseNetworkDiskKind is false.
        typeGrid[!Visual.IsVisibleProperty] = new Binding("CanChooseNetworkDiskKind");
        // Each radio button binds its checked state two-way to its own boolean, so the view model
        // receives the SMB and FTP choices as two separate flags.
        typeGrid.Children.Add(Choice(names, "NetworkDiskSmbChoice", "NetworkDiskIsSmb", 0,
            "پوشهٔ اشتراکی (SMB)", "ویندوز، ذخیره\u200Cساز شبکه (NAS)", "پوشهٔ اشتراکی (SMB)"));
        typeGrid.Children.Add(Choice(names, "NetworkDiskFtpChoice", "NetworkDiskIsFtp", 1,
            "سرور FTP", "هر سروری که FTP دارد", "سرور FTP"));
        form.Children.Add(typeGrid);

        var addressLabel = new TextBlock { [!TextBlock.TextProperty] = new Binding("NetworkDiskAddressLabel") };
        addressLabel.Classes.Add("label");
        // The address allows at most 400 characters. The latin flag forces left-to-right entry
        // inside the right-to-left form.
        var addressBox = Field(names, "NetworkDiskAddressBox", "NetworkDiskAddress", 400, latin: true);
        // The watermark and the accessible name are bound to the same view-model texts as the
        // visible label and hint, so they change together.
        addressBox[!TextBox.WatermarkProperty] = new Binding("NetworkDiskAddressHint");
        addressBox[!AutomationProperties.NameProperty] = new Binding("NetworkDiskAddressLabel");
        var address = new StackPanel { Spacing = 6 };
        address.Children.Add(addressLabel);
        address.Children.Add(addressBox);
        form.Children.Add(address);

        var credentials = TwoColumns(14, "phone:1;narrow:2");
        var userBox = Field(names, "NetworkDiskUserBox", "NetworkDiskUsername", 104, latin: true);
        AutomationProperties.SetName(userBox, "نام کاربری");
        credentials.Children.Add(Labeled("نام کاربری", userBox, 0));
        // Input is masked with PasswordChar, and the password may be up to 256 characters long.
        var passwordBox = Field(names, "NetworkDiskPasswordBox", "NetworkDiskPassword", 256, latin: true);
        passwordBox.PasswordChar = '•';
        passwordBox[!TextBox.WatermarkProperty] = new Binding("NetworkDiskPasswordHint");
        AutomationProperties.SetName(passwordBox, "رمز عبور");
        credentials.Children.Add(Labeled("رمز عبور", passwordBox, 1));
        form.Children.Add(credentials);

        form.Children.Add(BuildFtpPanel(names));
        form.Children.Add(BuildRoutePanel(names));

        // latin is false here, so the display name keeps the view's flow direction for
        // right-to-left text.
        var nameBox = Field(names, "NetworkDiskNameBox", "NetworkDiskName", 40, latin: false);
        AutomationProperties.SetName(nameBox, "نام نمایشی");
        var displayName = new StackPanel { Spacing = 6 };
        displayName.Children.Add(Label("نام نمایشی (اختیاری)"));
        displayName.Children.Add(nameBox);
        form.Children.Add(displayName);

        var changeWarning = Note("اگر نشانی یا پوشه را عوض کنید، ضبط\u200Cهای پوشهٔ قبلی دیگر در بازپخش دیده نمی\u200Cشوند، مگر این\u200Cکه همان پوشه به نشانی تازه منتقل شده باشد. هنگام ذخیره، ضبط روی این هارد چند ثانیه قطع می\u200Cشود.");
        // This warning is shown only while an existing disk is being edited (NetworkDiskEditing).
        changeWarning[!Visual.IsVisibleProperty] = new Binding("NetworkDiskEditing");
        form.Children.Add(changeWarning);

        form.Children.Add(Note("دستگاه از هر کارت شبکه (اول شبکهٔ دوربین\u200Cها، بعد شبکهٔ اینترنت) تأخیر رسیدن به سرور را می\u200Cسنجد و مسیر مستقیم\u200Cتر و سریع\u200Cتر را برای ضبط انتخاب می\u200Cکند. بهتر است پوشه فقط برای این دستگاه باشد."));

        return form;
    }

    private static Control BuildFtpPanel(NameScope names)
    {
        // The port, capacity and data-mode fields are shown only when NetworkDiskIsFtp is true.
        var ftp = new StackPanel { Spacing = 14, [!Visual.IsVisibleProperty] = new Binding("NetworkDiskIsFtp") };

        var limits = TwoColumns(14, "phone:1;narrow:2");
        // A five-character limit fits the largest port number, 65535. The watermark 21 is the
        // standard FTP control port. The value stays text here; any parsing happens in the bound
        // property.
        var portBox = Field(names, "NetworkDiskPortBox", "NetworkDiskPort", 5, latin: true);
        portBox.Watermark = "21";
        AutomationProperties.SetName(portBox, "درگاه (پورت)");
        limits.Children.Add(Labeled("درگاه (پورت)", portBox, 0));
        // A seven-character limit allows values up to 9,999,999 gigabytes.
        var capacityBox = Field(names, "NetworkDiskCapacityBox", "NetworkDiskCapacityGb", 7, latin: true);
        capacityBox.Watermark = "500";
        AutomationProperties.SetName(capacityBox, "فضای قابل استفاده (گیگابایت)");
        limits.Children.Add(Labeled("فضای قابل استفاده (گیگابایت)", capacityBox, 1));
        ftp.Children.Add(limits);

        ftp.Children.Add(Note("سرور FTP فضای آزاد خود را اعلام نمی\u200Cکند؛ دستگاه حداکثر همین مقدار را پر می\u200Cکند و بعد طبق سیاست ضبط، قدیمی\u200Cترین ضبط\u200Cها را پاک می\u200Cکند. مقداری کمتر از فضای آزاد واقعی سرور بدهید."));

        var modeGrid = TwoColumns(12, "phone:1");
        // Passive and active use the same pattern as the disk kind: two separate booleans, each
        // bound two-way.
        modeGrid.Children.Add(Choice(names, "NetworkDiskPassiveChoice", "NetworkDiskPassive", 0,
            "پسیو (پیشنهادی)", "دستگاه به سرور وصل می\u200Cشود؛ برای بیشتر شبکه\u200Cها و سرورهای پشت NAT", "پسیو"));
        modeGrid.Children.Add(Choice(names, "NetworkDiskActiveChoice", "NetworkDiskActive", 1,
            "اکتیو", "سرور به دستگاه وصل می\u200Cشود؛ وقتی درگاه\u200Cهای پسیو سرور بسته است", "اکتیو"));
        var mode = new StackPanel { Spacing = 6 };
        mode.Children.Add(Label("حالت اتصال داده"));
        mode.Children.Add(modeGrid);
        ftp.Children.Add(mode);

        return ftp;
    }

    private static Control BuildRoutePanel(NameScope names)
    {
        var route = new StackPanel { Spacing = 8 };
        route.Children.Add(Label("مسیر شبکه"));

        var routeGrid = TwoColumns(12, "phone:1");
        // Automatic and manual routing are each bound to their own flag, and the manual flag also
        // controls whether the adapter section below is shown.
        routeGrid.Children.Add(Choice(names, "NetworkDiskAutoPathChoice", "NetworkDiskAutoPath", 0,
            "خودکار", "دستگاه مستقیم\u200Cترین و سریع\u200Cترین کارت را انتخاب می\u200Cکند", "مسیر خودکار"));
        routeGrid.Children.Add(Choice(names, "NetworkDiskManualPathChoice", "NetworkDiskManualPath", 1,
            "انتخاب کارت", "کارت اصلی و کارت جایگزین را خودتان تعیین کنید", "انتخاب کارت شبکه"));
        route.Children.Add(routeGrid);

        // The adapter, latency and failback controls appear only while NetworkDiskManualPath is
        // true.
        var manual = new StackPanel { Spacing = 12, [!Visual.IsVisibleProperty] = new Binding("NetworkDiskManualPath") };

        var adapters = TwoColumns(14, "phone:1;narrow:2");
        // The primary adapter list comes from NetworkDiskAdapters, while the failover list comes
        // from the separate NetworkDiskFailoverOptions, so the two lists can hold different items.
        var primaryBox = AdapterBox(names, "NetworkDiskPrimaryBox", "NetworkDiskAdapters", "NetworkDiskPrimary");
        primaryBox.PlaceholderText = "انتخاب کنید";
        AutomationProperties.SetName(primaryBox, "کارت اصلی");
        adapters.Children.Add(Labeled("کارت اصلی", primaryBox, 0));
        var failoverBox = AdapterBox(names, "NetworkDiskFailoverBox", "NetworkDiskFailoverOptions", "NetworkDiskFailover");
        AutomationProperties.SetName(failoverBox, "کارت جایگزین");
        adapters.Children.Add(Labeled("کارت جایگزین (اختیاری)", failoverBox, 1));
        manual.Children.Add(adapters);

        var failover = TwoColumns(14, "phone:1;narrow:2");
        // A four-character limit caps the latency threshold at 9999 milliseconds. The watermark
        // shows 100.
        var latencyBox = Field(names, "NetworkDiskLatencyBox", "NetworkDiskMaxLatency", 4, latin: true);
        latencyBox.Watermark = "100";
        AutomationProperties.SetName(latencyBox, "حد تأخیر کارت اصلی");
        failover.Children.Add(Labeled("حد تأخیر کارت اصلی (میلی\u200Cثانیه)", latencyBox, 0));
        // The checkbox is aligned to the bottom of its grid cell because it has no label above it;
        // this lines it up with the latency box in the other column.
        var failbackBox = new CheckBox
        {
            Name = "NetworkDiskFailbackBox",
            VerticalAlignment = VerticalAlignment.Bottom,
            [!ToggleButton.IsCheckedProperty] = new Binding("NetworkDiskFailback"),
            Content = "برگشت خودکار به کارت اصلی",
        };
        // Setting Name does not add the control to the scope; this Register call is what makes it
        // findable by name.
        names.Register("NetworkDiskFailbackBox", failbackBox);
        Grid.SetColumn(failbackBox, 1);
        failover.Children.Add(failbackBox);
        manual.Children.Add(failover);

        manual.Children.Add(Note("اگر کارت اصلی به سرور نرسد یا سه بار پشت سر هم (حدود ۴۵ ثانیه) تأخیرش از این حد بیشتر باشد، هارد به کارت جایگزین می\u200Cرود و وقتی کارت اصلی دو دقیقه سالم بماند برمی\u200Cگردد. هارد FTP بدون قطع ضبط جابه\u200Cجا می\u200Cشود؛ پوشهٔ اشتراکی چند ثانیه دوباره وصل می\u200Cشود."));
        route.Children.Add(manual);

        return route;
    }

    private static Control BuildBusyPanel()
    {
        // The busy panel is visible exactly while NetworkDiskBusy is true, which is when the
        // form's inputs are disabled.
        var busy = new StackPanel { Spacing = 8, [!Visual.IsVisibleProperty] = new Binding("NetworkDiskBusy") };
        busy.Children.Add(new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            [!TextBlock.TextProperty] = new Binding("NetworkDiskBusyText"),
        });
        // The bar is indeterminate because no progress value is bound.
        busy.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 4 });
        return busy;
    }

    private static Control BuildPathsPanel(NameScope names)
    {
        // The tested paths list appears only when HasNetworkDiskPaths is true. Each NetworkDiskPathRow shows
        // as a path row.
        var paths = new StackPanel { Spacing = 8, [!Visual.IsVisibleProperty] = new Binding("HasNetworkDiskPaths") };
        paths.Children.Add(Label("مسیرهای بررسی\u200Cشده"));
        var list = new ItemsControl
        {
            Name = "NetworkDiskPathList",
            [!ItemsControl.ItemsSourceProperty] = new Binding("NetworkDiskPaths"),
            ItemTemplate = new FuncDataTemplate<NetworkDiskPathRow>((_, _) => BuildDiskRow()),
        };
        names.Register("NetworkDiskPathList", list);
        paths.Children.Add(list);
        return paths;
    }

    private static Control BuildButtons(NameScope names)
    {
        // A WrapPanel moves buttons onto a new line when the card is too narrow, with 6 units
        // between lines.
        var buttons = new WrapPanel { Orientation = Orientation.Horizontal, ItemSpacing = 12, LineSpacing = 6 };

        var test = new Button
        {
            Name = "NetworkDiskTestButton",
            Content = "تست اتصال",
            [!Button.CommandProperty] = new Binding("TestNetworkDiskCommand"),
            [!Visual.IsVisibleProperty] = new Binding("NetworkDiskFormVisible"),
        };
        test.Classes.Add("secondary");
        names.Register("NetworkDiskTestButton", test);
        buttons.Children.Add(test);

        var confirm = new Button
        {
            Name = "NetworkDiskConfirmButton",
            [!ContentControl.ContentProperty] = new Binding("NetworkDiskConfirmText"),
            [!Button.CommandProperty] = new Binding("AddNetworkDiskCommand"),
            [!Visual.IsVisibleProperty] = new Binding("NetworkDiskFormVisible"),
        };
        confirm.Classes.Add("primary");
        names.Register("NetworkDiskConfirmButton", confirm);
        buttons.Children.Add(confirm);

        var cancel = new Button
        {
            Name = "NetworkDiskCancelButton",
            [!ContentControl.ContentProperty] = new Binding("NetworkDiskDismissText"),
            [!Button.CommandProperty] = new Binding("CloseNetworkDiskCommand"),
        };
        cancel.Classes.Add("ghost");
        names.Register("NetworkDiskCancelButton", cancel);
        buttons.Children.Add(cancel);

        return buttons;
    }

    /// <summary>
    /// Creates two equal star-sized columns with the same row and column spacing, then hands the
    /// collapse rule to Adapt.
    /// </summary>
    private static Grid TwoColumns(double spacing, string collapse)
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            ColumnSpacing = spacing,
            RowSpacing = spacing,
        };
        Adapt.SetCollapse(grid, collapse);
        return grid;
    }

    /// <summary>
    /// Creates a card-styled radio button with a bold title and a muted hint, places it in the
    /// given column and registers it. MinHeight 0 lets its height follow its content, and the
    /// automation name is set separately from the visible title.
    /// </summary>
    private static RadioButton Choice(NameScope names, string name, string isCheckedPath, int column,
        string title, string hint, string automationName)
    {
        var content = new StackPanel { Spacing = 4 };
        content.Children.Add(new TextBlock { Text = title, FontWeight = FontWeight.Bold });
        content.Children.Add(Note(hint));

        var choice = new RadioButton
        {
            Name = name,
            MinHeight = 0,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            [!ToggleButton.IsCheckedProperty] = new Binding(isCheckedPath) { Mode = BindingMode.TwoWay },
            Content = content,
        };
        choice.Classes.Add("role-card");
        AutomationProperties.SetName(choice, automationName);
        Grid.SetColumn(choice, column);
        names.Register(name, choice);
        return choice;
    }

    /// <summary>
    /// Creates a text box bound two-way to textPath, with a maximum length and a 40-unit minimum
    /// height. Latin fields get the latin class and left-to-right flow. Every field is registered
    /// under its name.
    /// </summary>
    private static TextBox Field(NameScope names, string name, string textPath, int maxLength, bool latin)
    {
        var box = new TextBox
        {
            Name = name,
            [!TextBox.TextProperty] = new Binding(textPath) { Mode = BindingMode.TwoWay },
            MaxLength = maxLength,
            MinHeight = 40,
        };
        if (latin)
        {
            box.Classes.Add("latin");
            box.FlowDirection = FlowDirection.LeftToRight;
        }
        names.Register(name, box);
        return box;
    }

    /// <summary>
    /// Creates a stretched combo box whose items and selection come from two separate paths. Each
    /// NetworkDiskAdapterOption is shown by its Label property. No binding mode is set for the
    /// selection, so the property's default mode applies.
    /// </summary>
    private static ComboBox AdapterBox(NameScope names, string name, string itemsPath, string selectedPath)
    {
        var box = new ComboBox
        {
            Name = name,
            [!ItemsControl.ItemsSourceProperty] = new Binding(itemsPath),
            [!SelectingItemsControl.SelectedItemProperty] = new Binding(selectedPath),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            MinHeight = 40,
            ItemTemplate = new FuncDataTemplate<NetworkDiskAdapterOption>((_, _) => new TextBlock
            {
                [!TextBlock.TextProperty] = new Binding("Label"),
            }),
        };
        names.Register(name, box);
        return box;
    }

    /// <summary>
    /// Puts a label above a field and places the wrapper panel, not the field itself, in the given
    /// grid column.
    /// </summary>
    private static StackPanel Labeled(string label, Control field, int column)
    {
        var panel = new StackPanel { Spacing = 6 };
        Grid.SetColumn(panel, column);
        panel.Children.Add(Label(label));
        panel.Children.Add(field);
        return panel;
    }

    private static TextBlock Label(string text)
    {
        var block = new TextBlock { Text = text };
        block.Classes.Add("label");
        return block;
    }

    /// <summary>
    /// Creates the small, muted, wrapping text used for hints inside choices and for the
    /// explanatory notes.
    /// </summary>
    private static TextBlock Note(string text)
    {
        var block = new TextBlock { Text = text, FontSize = 12, TextWrapping = TextWrapping.Wrap };
        block.Classes.Add("muted");
        return block;
    }

    /// <summary>
    /// The IsNotNull converter turns the bound value into a visibility flag, so an empty string
    /// still counts as present.
    /// </summary>
    private static Binding NotNull(string path) =>
        new Binding(path) { Converter = ObjectConverters.IsNotNull };

    /// <summary>
    /// The visibility binding is supplied by the caller, so a banner can be driven either by a null
    /// check or by a boolean. The kind string becomes a style class next to banner.
    /// </summary>
    private static Border Banner(string kind, IBinding visible, string textPath)
    {
        var banner = new Border
        {
            [!Visual.IsVisibleProperty] = visible,
            Child = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                [!TextBlock.TextProperty] = new Binding(textPath),
            },
        };
        banner.Classes.Add("banner");
        banner.Classes.Add(kind);
        return banner;
    }
}
