/*
 * Builds the alarm editor form in code as a tree of Avalonia controls. Nearly every value,
 * command, list and visibility flag is bound by path to the DataContext the tree inherits, so the
 * view keeps no alarm state of its own. BuildAlarmEditor stacks a title and six inset sections:
 * identity, trigger, cameras, schedule, delivery and repeat. The camera section also nests the
 * zone-drawing panel. Small factory helpers such as Bound, Check, CommandButton, Stack and Muted
 * each create a control, attach a binding and add style classes. One NameScope made at the root is
 * passed down, so that key controls can be looked up by name after the tree is built.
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
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class AlarmsView : UserControl
{
    /// <summary>
    /// Returns the whole editor as one StackPanel. Every section resolves its bindings against
    /// whatever DataContext this panel receives from its host.
    /// </summary>
    private Control BuildAlarmEditor()
    {
        // A tree built in code gets no name registrations from the Name property alone. Each named
        // control below is therefore registered in this scope by hand, and the scope is attached
        // to the root so lookups from inside the tree can find them.
        var scope = new NameScope();
        var root = new StackPanel { Spacing = 12 };
        NameScope.SetNameScope(root, scope);

        var title = Bound(new TextBlock(), TextBlock.TextProperty, "Title");
        title.Classes.Add("section-title");
        root.Children.Add(title);

        root.Children.Add(Inset(BuildIdentitySection(scope)));
        root.Children.Add(Inset(BuildTriggerSection()));

        var cameras = Inset(BuildCameraSection(scope));
        // The binding is on the inset border rather than on the inner panel. When UsesCameras is
        // false, the whole camera block disappears, including the zone-drawing panel appended at
        // its end.
        cameras.Bind(Visual.IsVisibleProperty, new Binding("UsesCameras"));
        root.Children.Add(cameras);

        root.Children.Add(Inset(BuildScheduleSection()));
        root.Children.Add(Inset(BuildDeliverySection()));
        root.Children.Add(Inset(BuildRepeatSection()));
        return root;
    }

    /// <summary>
    /// Takes the scope only to register the name box. All other controls in this section are found
    /// through their bindings.
    /// </summary>
    private static Control BuildIdentitySection(INameScope scope)
    {
        var nameLabel = Label("نام هشدار");
        nameLabel.VerticalAlignment = VerticalAlignment.Center;

        // MaxLength limits what the box accepts, typed or pasted, to 60 characters before the text
        // is written back to Name.
        var nameBox = Bound(new TextBox
        {
            Name = "AlarmNameBox",
            MaxLength = 60,
            Watermark = "مثلاً: نفوذ شبانه به راه\u200Cپله و دفتر"
        }, TextBox.TextProperty, "Name");
        nameBox.Classes.Add("a-input");
        Grid.SetColumn(nameBox, 1);
        scope.Register("AlarmNameBox", nameBox);

        // The Auto column sizes to the label, and the star column gives the rest of the row to the
        // box. The label stays in column 0 because no column is set on it.
        var nameRow = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            ColumnSpacing = 12,
            Children = { nameLabel, nameBox }
        };

        var severityLabel = Label("اهمیت:");
        severityLabel.VerticalAlignment = VerticalAlignment.Center;
        severityLabel.Margin = new Thickness(0, 0, 12, 0);

        // The three radio buttons share a parent and have no GroupName, so Avalonia makes them
        // mutually exclusive. Checking one unchecks the others, and each change goes back through
        // its own bool path.
        var severity = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            Children =
            {
                severityLabel,
                SeverityOption("عادی", "IsNormal"),
                SeverityOption("مهم", "IsImportant"),
                SeverityOption("بحرانی", "IsCritical")
            }
        };

        return Stack(10, nameRow, severity,
            Muted("هشدار عادی در «ساعت\u200Cهای سکوت» ویسپا نگه داشته می\u200Cشود؛ مهم و بحرانی همیشه فرستاده می\u200Cشوند."));
    }

    /// <summary>
    /// Binds IsChecked with its default two-way mode. The view model's flag sets the initial
    /// choice, and a click writes the flag back.
    /// </summary>
    private static RadioButton SeverityOption(string content, string checkedPath)
    {
        var option = Bound(new RadioButton { Content = content }, ToggleButton.IsCheckedProperty, checkedPath);
        option.Classes.Add("severity");
        return option;
    }

    /// <summary>
    /// Builds one list entry per trigger group. The template ignores its arguments and returns a
    /// fresh control, whose bindings resolve against the group item that becomes its DataContext.
    /// </summary>
    private Control BuildTriggerSection()
    {
        var groups = Bound(new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<AlarmTriggerGroup>((_, _) => BuildTriggerGroupItem())
        }, ItemsControl.ItemsSourceProperty, "TriggerGroups");

        return Stack(8, Step("چه اتفاقی؟"),
            Muted("هر کدام از رویدادهای انتخاب\u200Cشده رخ دهد، هشدار داده می\u200Cشود."),
            groups);
    }

    /// <summary>
    /// Lays out, from top to bottom: a header with a selection summary, an all-cameras switch, the
    /// chosen-camera chips, search and filters, folders, bulk actions, an empty-result note, the
    /// paged gallery, and the zone editor.
    /// </summary>
    private Control BuildCameraSection(INameScope scope)
    {
        var selectionText = Bound(new TextBlock { Name = "CameraSelectionText", FontWeight = FontWeight.SemiBold },
            TextBlock.TextProperty, "SelectionText");
        scope.Register("CameraSelectionText", selectionText);

        var selectionChip = new Border { VerticalAlignment = VerticalAlignment.Center, Child = selectionText };
        selectionChip.Classes.Add("chip");
        // The header grid is star then Auto. The chip takes column 1, and the title stack stays in
        // column 0 so it can use all remaining width.
        Grid.SetColumn(selectionChip, 1);

        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 12,
            Children =
            {
                Stack(3, Step("کدام دوربین\u200Cها؟"), Muted("روی تصویر هر دوربین بزنید تا انتخاب شود.")),
                selectionChip
            }
        };

        var allCameras = Check("همهٔ دوربین\u200Cها (دوربین\u200Cهایی هم که بعداً اضافه شوند)", "AllCameras");

        // The chips panel and each chip come from builder methods. SelectedTray supplies the
        // items, and a separate TrayMore chip is placed beside the list.
        var chosenList = Bound(new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => BuildSelectedCameraChipsPanel()),
            ItemTemplate = new FuncDataTemplate<AlarmCameraTile>((_, _) => BuildSelectedCameraChip())
        }, ItemsControl.ItemsSourceProperty, "SelectedTray");

        var moreText = Bound(new TextBlock(), TextBlock.TextProperty, "TrayMore");
        var moreChip = new Border
        {
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 4, 0, 0),
            Child = moreText
        };
        moreChip.Classes.Add("chip");
        // IsNotNull counts an empty string as a value. The chip hides only when
        // TrayMore is null; an empty string would show an empty chip.
        moreChip.Bind(Visual.IsVisibleProperty, new Binding("TrayMore") { Converter = ObjectConverters.IsNotNull });

        // HasTray hides the whole row, list and extra chip together, independently of the chip's
        // own visibility.
        var chosen = new WrapPanel { Orientation = Orientation.Horizontal, Children = { chosenList, moreChip } };
        chosen.Bind(Visual.IsVisibleProperty, new Binding("HasTray"));

        var searchIcon = Icon("IconSearch");
        searchIcon.Margin = new Thickness(10, 0, 2, 0);
        var searchBox = Bound(new TextBox
        {
            Name = "CameraSearchBox",
            Watermark = "جست\u200Cوجوی نام، نشانی IP یا شمارهٔ کانال",
            InnerLeftContent = searchIcon
        }, TextBox.TextProperty, "CameraSearch");
        searchBox.Classes.Add("a-input");
        // The watermark is not a name for assistive technology, so an explicit automation name is
        // given to the search box.
        AutomationProperties.SetName(searchBox, "جست\u200Cوجوی دوربین");
        scope.Register("CameraSearchBox", searchBox);

        // All three segments run the same ShowCamerasCommand and differ only by their string
        // parameter. Each one highlights itself through the "active" class bound to its own Filter
        // flag.
        var filters = new Border
        {
            Padding = new Thickness(3),
            CornerRadius = new CornerRadius(10),
            VerticalAlignment = VerticalAlignment.Center,
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 2,
                Children =
                {
                    FilterButton("فعال\u200Cها", "live", "FilterLive"),
                    FilterButton("انتخاب\u200Cشده\u200Cها", "selected", "FilterSelected"),
                    FilterButton("همه", "all", "FilterAll")
                }
            }
        };
        filters.Classes.Add("segmented");
        // The search box stays in column 0 and takes the star width, while the filter segment sits
        // in the Auto column.
        Grid.SetColumn(filters, 1);

        var searchRow = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 10,
            RowSpacing = 8,
            Children = { searchBox, filters }
        };
        Adapt.SetCollapse(searchRow, "narrow:1");

        var folders = Bound(new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => BuildFolderChoicesPanel()),
            ItemTemplate = new FuncDataTemplate<AlarmFolderChoice>((_, _) => BuildFolderChoice())
        }, ItemsControl.ItemsSourceProperty, "Folders");
        folders.Bind(Visual.IsVisibleProperty, new Binding("HasFolders"));

        var bulk = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Children =
            {
                CommandButton("انتخاب همهٔ دوربین\u200Cهای این فهرست", "SelectShownCommand", "compact"),
                CommandButton("پاک کردن انتخاب", "ClearCamerasCommand", "ghost", "compact")
            }
        };

        // The text is fixed. Only IsVisible is bound, so NoGalleryMatches alone decides whether
        // the note shows.
        var empty = Bound(new TextBlock
        {
            Text = "دوربینی با این جست\u200Cوجو یا فیلتر پیدا نشد",
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0, 10, 0, 10)
        }, Visual.IsVisibleProperty, "NoGalleryMatches");
        empty.Classes.Add("muted");

        // PageTiles feeds the gallery, and the pager below moves between pages through commands.
        // This control only renders the tiles it is given.
        var gallery = Bound(new ItemsControl
        {
            Name = "CameraGallery",
            ItemsPanel = new FuncTemplate<Panel?>(() => BuildCameraGalleryPanel()),
            ItemTemplate = new FuncDataTemplate<AlarmCameraTile>((_, _) => BuildCameraTile())
        }, ItemsControl.ItemsSourceProperty, "PageTiles");
        // Registered so that code outside the tree builder can reach the gallery control by name.
        scope.Register("CameraGallery", gallery);

        var pageText = Bound(new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontWeight = FontWeight.SemiBold,
            MinWidth = 60,
            TextAlignment = TextAlignment.Center
        }, TextBlock.TextProperty, "GalleryPageText");

        // The previous and next buttons are enabled by their own CanGo flags. The whole pager
        // hides when HasGalleryPages is false.
        var pager = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            HorizontalAlignment = HorizontalAlignment.Center,
            Children =
            {
                PageButton("صفحهٔ قبل", "PreviousGalleryPageCommand", "CanGoPrevious", "IconPrevious"),
                pageText,
                PageButton("صفحهٔ بعد", "NextGalleryPageCommand", "CanGoNext", "IconNext")
            }
        };
        pager.Bind(Visual.IsVisibleProperty, new Binding("HasGalleryPages"));

        var zoneHint = Muted("برای دوربین انتخاب\u200Cشده\u200Cای که ناحیه ندارد، کل تصویر پاییده می\u200Cشود. ناحیه\u200Cها مال دوربین\u200Cاند و هشدارهای دیگر هم می\u200Cتوانند از آن\u200Cها استفاده کنند.");
        zoneHint.Bind(Visual.IsVisibleProperty, new Binding("UsesZones"));

        return Stack(8, header, allCameras, chosen, searchRow, folders, bulk, empty, gallery, pager, zoneHint,
            BuildZoneDrawing(scope));
    }

    /// <summary>
    /// Builds the panel for drawing motion boxes on one camera's frame. It is shown only while
    /// IsDrawing is true, and its finish and cancel buttons are bound to FinishZonesCommand and
    /// CloseZonesCommand.
    /// </summary>
    private Control BuildZoneDrawing(INameScope scope)
    {
        var cameraName = new TextBlock { FontWeight = FontWeight.Bold };
        // When Drawing is null the path cannot resolve, and the fallback is used instead of
        // leaving the text unset.
        cameraName.Bind(TextBlock.TextProperty, new Binding("Drawing.Name") { FallbackValue = "" });
        var heading = Stack(4, cameraName,
            Muted("ناحیه را از فهرست انتخاب کنید و روی تصویر بکشید؛ هر ناحیه تا ۱۶ کادر. کلیک راست روی کادر آن را پاک می\u200Cکند."));

        // Fixed to left-to-right so an inherited right-to-left flow direction does not mirror the
        // canvas and the boxes drawn on it.
        var canvas = new MotionFenceCanvas { FlowDirection = FlowDirection.LeftToRight, MinHeight = 300 };
        canvas.Bind(MotionFenceCanvas.FrameProperty, new Binding("DrawingFrame"));
        // Two-way, so boxes drawn or removed on the canvas are written back to CurrentBoxes instead
        // of only being read from it.
        canvas.Bind(MotionFenceCanvas.RegionsProperty, new Binding("CurrentBoxes") { Mode = BindingMode.TwoWay });
        // Without a current zone the canvas accepts no input. A user must add or pick a zone in
        // the list before drawing.
        canvas.Bind(InputElement.IsEnabledProperty, new Binding("HasCurrentZone"));

        var zoneRows = Bound(new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<AlarmZoneRow>((_, _) => BuildZoneRow())
        }, ItemsControl.ItemsSourceProperty, "DrawingZones");

        // Only the clear button is gated by HasCurrentZone. Adding a zone and refreshing the frame
        // stay available, subject to their commands' own state.
        var tools = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            ItemSpacing = 6,
            LineSpacing = 6,
            Children =
            {
                CommandButton("ناحیهٔ جدید", "AddZoneCommand", "compact"),
                Bound(CommandButton("پاک کردن کادرها", "ClearZoneCommand", "compact"), InputElement.IsEnabledProperty, "HasCurrentZone"),
                CommandButton("تازه\u200Cسازی تصویر", "RefreshFrameCommand", "compact")
            }
        };

        var error = Bound(new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 12 }, TextBlock.TextProperty, "DrawingError");
        // GetResourceObservable follows the Danger resource, so the error colour updates if the
        // resource changes after the tree is built.
        error.Bind(TextBlock.ForegroundProperty, error.GetResourceObservable("Danger"));

        var finish = CommandButton("تأیید ناحیه\u200Cها", "FinishZonesCommand", "primary", "compact");
        // Named and registered so the confirm button can be found through the scope, for example
        // to move focus to it.
        finish.Name = "FinishZonesButton";
        scope.Register("FinishZonesButton", finish);

        var actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Children = { finish, CommandButton("انصراف", "CloseZonesCommand", "compact") }
        };

        var side = Stack(8, zoneRows, tools, error, actions);
        Grid.SetColumn(side, 1);

        // The canvas takes the star column, and the side list gets a fixed 260-pixel column.
        var body = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,260"),
            ColumnSpacing = 16,
            RowSpacing = 12,
            Children = { canvas, side }
        };
        // Row 1 of the inner grid places the body below the heading.
        Grid.SetRow(body, 1);
        Adapt.SetCollapse(body, "narrow:1");

        var drawing = new Border
        {
            Name = "ZoneDrawing",
            Padding = new Thickness(14),
            Child = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,Auto"),
                RowSpacing = 12,
                Children = { heading, body }
            }
        };
        drawing.Classes.Add("a-panel");
        drawing.Bind(Visual.IsVisibleProperty, new Binding("IsDrawing"));
        scope.Register("ZoneDrawing", drawing);
        return drawing;
    }

    /// <summary>
    /// Schedule rows use a template looked up once, at build time, from the view's resources. If
    /// the key is missing or is not an IDataTemplate, the as cast gives null and the rows get the
    /// ItemsControl's default presentation.
    /// </summary>
    private Control BuildScheduleSection()
    {
        var rows = Bound(new ItemsControl
        {
            ItemTemplate = this.FindResource("AlarmScheduleRow") as IDataTemplate
        }, ItemsControl.ItemsSourceProperty, "Schedule");

        var times = Stack(6,
            Muted("به وقت تهران؛ پایان زودتر از آغاز یعنی تا صبح روز بعد (مثلاً ۱۹:۰۰ تا ۰۷:۰۰)"),
            rows);
        // The leading "!" negates the bool, so the time rows show only while Always is unchecked.
        times.Bind(Visual.IsVisibleProperty, new Binding("!Always"));

        return Stack(8, Step("چه زمانی؟"),
            Check("همیشه", "Always"),
            times,
            Check("فقط وقتی سیستم مسلح است", "ArmedOnly"),
            Muted("با دکمهٔ «مسلح / غیرمسلح» بالای صفحه، این هشدار بی\u200Cآنکه ساعتش را عوض کنید روشن و خاموش می\u200Cشود."));
    }

    /// <summary>
    /// Builds three delivery channels, each with a checkbox and an indented options block whose
    /// visibility follows that same checkbox: Melbelia, Live and App.
    /// </summary>
    private Control BuildDeliverySection()
    {
        // The checkbox can only be toggled when MelbeliaLicensed is true. The note below shows the
        // reverse condition, so exactly one of the two cues applies.
        var messenger = Bound(Check("پیام در ویسپا", "Melbelia"), InputElement.IsEnabledProperty, "MelbeliaLicensed");

        var needsModule = new TextBlock { Text = "نیاز به ماژول ویسپا", FontSize = 12 };
        needsModule.Classes.Add("muted");
        needsModule.Bind(Visual.IsVisibleProperty, new Binding("!MelbeliaLicensed"));

        var noRecipients = Muted("گیرنده\u200Cای ذخیره نشده است؛ در کارت «ویسپا» همین صفحه گیرنده اضافه کنید.");
        noRecipients.Bind(Visual.IsVisibleProperty, new Binding("NoMelbeliaRecipients"));

        var recipients = Bound(new ItemsControl
        {
            ItemTemplate = this.FindResource("ChoiceChip") as IDataTemplate,
            ItemsPanel = new FuncTemplate<Panel?>(() => BuildRecipientsPanel())
        }, ItemsControl.ItemsSourceProperty, "MelbeliaChoices");
        recipients.Bind(Visual.IsVisibleProperty, new Binding("ShowMelbeliaChoices"));

        var snapshot = Bound(Check("تصویر لحظهٔ رویداد همراه پیام", "Photo"), Visual.IsVisibleProperty, "UsesPicture");

        var clipLabel = Label("کلیپ پس از رویداد");
        clipLabel.VerticalAlignment = VerticalAlignment.Center;

        // Clips supplies the options and Clip holds the selection. SelectedItem binds two-way by
        // default, so picking an entry writes it back to Clip.
        var clip = new ComboBox
        {
            Height = 38,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            ItemTemplate = new FuncDataTemplate<AlertClipChoice>((_, _) => BuildClipChoice())
        };
        Grid.SetColumn(clip, 1);
        clip.Bind(ItemsControl.ItemsSourceProperty, new Binding("Clips"));
        clip.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("Clip"));

        var clipRow = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,180"),
            ColumnSpacing = 12,
            Children = { clipLabel, clip }
        };
        clipRow.Bind(Visual.IsVisibleProperty, new Binding("ShowClip"));
        Adapt.SetCollapse(clipRow, "phone:1");

        var messengerOptions = Stack(6,
            Check("همهٔ گیرندگان ذخیره\u200Cشده", "MelbeliaAll"),
            noRecipients,
            recipients,
            snapshot,
            clipRow);
        // Options for this channel appear only while its Melbelia checkbox is checked. The 24-unit
        // left margin indents them under that checkbox.
        messengerOptions.Bind(Visual.IsVisibleProperty, new Binding("Melbelia"));
        messengerOptions.Margin = new Thickness(24, 0, 0, 0);

        var liveOptions = Stack(6,
            Muted("کاشی دوربین چند ثانیه بزرگ می\u200Cشود و حاشیه\u200Cاش چشمک می\u200Cزند؛ اگر دوربین روی صفحه نباشد، اعلان کوچکی در گوشه نشان داده می\u200Cشود."),
            Check("با بوق کوتاه", "LiveSound"));
        liveOptions.Bind(Visual.IsVisibleProperty, new Binding("Live"));
        liveOptions.Margin = new Thickness(24, 0, 0, 0);

        var pushNote = Muted("به گوشی\u200Cهایی که با این دستگاه جفت شده\u200Cاند و کاربرشان این دوربین را می\u200Cبیند؛ دستگاه باید به سرور Gallenia وصل باشد. هشدار بحرانی با صدای آژیر می\u200Cآید.");
        pushNote.Margin = new Thickness(24, 0, 0, 0);
        pushNote.Bind(Visual.IsVisibleProperty, new Binding("App"));

        return Stack(8, Step("کجا خبر داده شود؟"),
            Muted("هر هشدار همیشه در «هشدارهای اخیر» همین صفحه ثبت می\u200Cشود."),
            messenger,
            needsModule,
            messengerOptions,
            Check("نمای زنده (رابط محلی و وب)", "Live"),
            liveOptions,
            Check("اعلان در اپ گوشی (Gallenia)", "App"),
            pushNote);
    }

    /// <summary>
    /// Builds the repeat limits and the extra filter fields. Every value is bound as text, so any
    /// conversion to numbers or lists is left to the binding target.
    /// </summary>
    private static Control BuildRepeatSection()
    {
        var dailyCap = Field("سقف روزانه", "Cap");
        Grid.SetColumn(dailyCap, 1);

        var limits = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            ColumnSpacing = 12,
            RowSpacing = 10,
            Children = { Field("فاصلهٔ تکرار برای هر دوربین، ثانیه", "Cooldown"), dailyCap }
        };
        Adapt.SetCollapse(limits, "phone:1");

        // Visibility is bound on the StackPanel that Field returns, so the label and the box hide
        // together.
        var offline = Bound(Field("هشدار پس از چند دقیقه قطعی", "OfflineMinutes"), Visual.IsVisibleProperty, "ShowOffline");
        var faces = Bound(Field("گروه\u200Cهای افراد آشنا؛ خالی یعنی همه", "FaceGroupsText", "کارکنان، خانواده"), Visual.IsVisibleProperty, "ShowGroups");
        var plates = Bound(Field("فهرست پلاک؛ جداشده با ویرگول، خالی یعنی همه", "Plates"), Visual.IsVisibleProperty, "ShowPlates");

        return Stack(10, Step("تکرار"), limits, offline, faces, plates);
    }

    /// <summary>
    /// Returns the label stacked above a text box bound to textPath. A null watermark leaves the
    /// box without placeholder text.
    /// </summary>
    private static StackPanel Field(string label, string textPath, string? watermark = null)
    {
        var box = Bound(new TextBox { Watermark = watermark }, TextBox.TextProperty, textPath);
        box.Classes.Add("a-input");
        return Stack(5, Label(label), box);
    }

    /// <summary>
    /// A segmented-filter button: one shared command, a filter string as its parameter, and the
    /// "active" class toggled by activePath.
    /// </summary>
    private static Button FilterButton(string content, string filter, string activePath)
    {
        var button = CommandButton(content, "ShowCamerasCommand", "segment", "compact");
        button.CommandParameter = filter;
        button.BindClass("active", new Binding(activePath), null!);
        return button;
    }

    /// <summary>
    /// The button shows only an icon. The tip string is therefore used both as its tooltip and as
    /// its automation name, so it still has a readable label.
    /// </summary>
    private Button PageButton(string tip, string commandPath, string enabledPath, string iconKey)
    {
        var icon = Icon(iconKey);
        icon.Directional = true;
        var button = Bound(CommandButton(icon, commandPath, "icon", "subtle"), InputElement.IsEnabledProperty, enabledPath);
        ToolTip.SetTip(button, tip);
        AutomationProperties.SetName(button, tip);
        return button;
    }

    /// <summary>
    /// Copies the resource found under key into the symbol's Data with SetValue, not with a
    /// binding. A later change to that resource is not picked up.
    /// </summary>
    private Symbol Icon(string key)
    {
        var symbol = new Symbol();
        symbol.SetValue(Symbol.DataProperty, this.FindResource(key));
        symbol.Classes.Add("small");
        return symbol;
    }

    /// <summary>
    /// content is typed as object so the same helper serves text buttons and icon buttons. The
    /// classes given are added after the command binding.
    /// </summary>
    private static Button CommandButton(object content, string commandPath, params string[] classes)
    {
        var button = Bound(new Button { Content = content }, Button.CommandProperty, commandPath);
        button.Classes.AddRange(classes);
        return button;
    }

    private static CheckBox Check(string content, string checkedPath) =>
        Bound(new CheckBox { Content = content }, ToggleButton.IsCheckedProperty, checkedPath);

    /// <summary>
    /// Wraps a section with 14 units of padding and the "a-inset" class. BuildAlarmEditor uses it
    /// for every top-level section.
    /// </summary>
    private static Border Inset(Control child)
    {
        var border = new Border { Padding = new Thickness(14), Child = child };
        border.Classes.Add("a-inset");
        return border;
    }

    /// <summary>
    /// Adds children in argument order, which is the top-to-bottom order on screen.
    /// </summary>
    private static StackPanel Stack(double spacing, params Control[] children)
    {
        var panel = new StackPanel { Spacing = spacing };
        panel.Children.AddRange(children);
        return panel;
    }

    private static TextBlock Step(string text)
    {
        var block = new TextBlock { Text = text };
        block.Classes.Add("step");
        return block;
    }

    private static TextBlock Label(string text)
    {
        var block = new TextBlock { Text = text };
        block.Classes.Add("label");
        return block;
    }

    /// <summary>
    /// Small wrapping helper text. The fixed 12-point size keeps hints visually below labels and
    /// steps.
    /// </summary>
    private static TextBlock Muted(string text)
    {
        var block = new TextBlock { Text = text, FontSize = 12, TextWrapping = TextWrapping.Wrap };
        block.Classes.Add("muted");
        return block;
    }

    /// <summary>
    /// Applies a binding with the property's default mode and returns the same instance, so it can
    /// wrap a control inside an initializer. TextBox.Text and IsChecked therefore write back, while
    /// TextBlock.Text only reads.
    /// </summary>
    private static T Bound<T>(T target, AvaloniaProperty property, string path) where T : AvaloniaObject
    {
        target.Bind(property, new Binding(path));
        return target;
    }
}
