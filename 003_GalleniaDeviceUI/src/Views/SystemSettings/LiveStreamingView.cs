/*
 * Builds the live-stream destination card in code as one control tree: a header, then four
 * numbered sections (destination, cameras and layout, quality and audio, test and save), with
 * divider borders between them. Almost every text, list, visibility and enabled state comes from
 * bindings to properties and commands of the data context, so the tree keeps no state of its own.
 * Repeated rows come from ItemsControls whose panels and item templates are made by the numbered
 * Build_ methods. Each section is first built into a local, and the locals are then stacked into
 * the final card in order.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.SystemSettings
{
    public partial class LiveStreamingView : UserControl
    {
        private partial class XamlClosure_43
        {
            /// <summary>
            /// Returns the finished card typed as object. Every
            /// StaticResourceExtension.ProvideValue call here resolves against serviceProvider, so
            /// BrandMark, FontTechnical, StreamTestPanel and the icon resources must be reachable
            /// from it when the method runs. These static lookups happen once, at build time. Each
            /// template lambda also captures serviceProvider and passes it to Build_10 through
            /// Build_24. Those calls therefore resolve resources whenever a panel or item is
            /// realised, which can be well after this method has returned.
            /// </summary>
            public static object Build_9(IServiceProvider serviceProvider)
            {
                // Three-column header: an Auto column for the icon tile, a star column for the
                // titles that takes the spare width, and an Auto column for the close button, with
                // 14 pixels between columns. In entries written [!X] = binding, the leading !
                // makes the indexer set up a binding against the data context. Entries written [X]
                // = value, without the !, assign the value once.
                var header = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                    ColumnSpacing = 14,
                    Children =
                    {
                        new Border
                        {
                            // The 48×48 tile takes its background from
                            // SelectedService.AccentBrush, so choosing another service recolours
                            // it. The inner 28×28 ContentControl shows the selected service object
                            // through the BrandMark template, which leaves (48 − 28) / 2 = 10
                            // pixels around the mark on each side. If SelectedService is null,
                            // both binding paths produce no value.
                            Width = 48,
                            Height = 48,
                            CornerRadius = new CornerRadius(14),
                            [!Border.BackgroundProperty] = new Binding("SelectedService.AccentBrush"),
                            Child = new ContentControl
                            {
                                Width = 28,
                                Height = 28,
                                [!ContentControl.ContentProperty] = new Binding("SelectedService"),
                                [ContentControl.ContentTemplateProperty] = new StaticResourceExtension("BrandMark").ProvideValue(serviceProvider),
                            },
                        },
                        new StackPanel
                        {
                            [Grid.ColumnProperty] = 1,
                            VerticalAlignment = VerticalAlignment.Center,
                            Spacing = 2,
                            Children =
                            {
                                new TextBlock
                                {
                                    // The title is bound to Title. The fixed subtitle below it
                                    // names the four steps in the order the sections appear
                                    // further down. The close button binds CloseCommand, the same
                                    // command as the second button at the bottom of the test
                                    // section, and its tooltip says it closes without saving.
                                    [!TextBlock.TextProperty] = new Binding("Title"),
                                    Classes = { "section-title" },
                                    FontSize = 19,
                                },
                                new TextBlock
                                {
                                    Text = "چهار گام: مقصد، دوربین\u200Cها، کیفیت، آزمایش",
                                    Classes = { "muted" },
                                    FontSize = 12,
                                },
                            },
                        },
                        new Button
                        {
                            [Grid.ColumnProperty] = 2,
                            Classes = { "ghost", "compact" },
                            [!Button.CommandProperty] = new Binding("CloseCommand"),
                            VerticalAlignment = VerticalAlignment.Top,
                            [ToolTip.TipProperty] = "بستن بدون ذخیره",
                            Content = new Symbol
                            {
                                [Symbol.DataProperty] = new StaticResourceExtension("IconClose").ProvideValue(serviceProvider),
                            },
                        },
                    },
                };

                // Step one: the numbered heading, the list of selectable services, a help box, and
                // three connection fields (name, server URL, stream key). The fields have fixed
                // widths of 250, 430 and 330 pixels plus two 14-pixel gaps, 1038 pixels in total,
                // so the WrapPanel moves them onto new lines when the card is narrower than that.
                var destinationStep = new StackPanel
                {
                    Spacing = 12,
                    Children =
                    {
                        new Grid
                        {
                            // Heading layout shared by all four steps: an Auto column for the
                            // ls-step number badge and a star column for the bold title and the
                            // muted subtitle. Between steps, only the digit, the texts and whether
                            // the subtitle is fixed or bound change.
                            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                            ColumnSpacing = 12,
                            Children =
                            {
                                new Border
                                {
                                    // The badge digit is a literal Persian numeral and is not tied
                                    // to any property, so reordering the sections means editing
                                    // these digits by hand.
                                    Classes = { "ls-step" },
                                    Child = new TextBlock { Text = "۱" },
                                },
                                new StackPanel
                                {
                                    [Grid.ColumnProperty] = 1,
                                    Spacing = 2,
                                    Children =
                                    {
                                        new TextBlock
                                        {
                                            // Title and instruction for step one. The instruction
                                            // asks the user to pick a service and paste the stream
                                            // key from that service's dashboard, which is what the
                                            // StreamKey field at the end of this section receives.
                                            Text = "مقصد پخش",
                                            FontWeight = FontWeight.Bold,
                                            FontSize = 16,
                                        },
                                        new TextBlock
                                        {
                                            Text = "سرویس را انتخاب و کلید پخش را از داشبورد آن وارد کنید.",
                                            Classes = { "muted" },
                                            FontSize = 12,
                                        },
                                    },
                                },
                            },
                        },
                        new ItemsControl
                        {
                            [!ItemsControl.ItemsSourceProperty] = new Binding("Services"),
                            ItemsPanel = new FuncTemplate<Panel>(() => (Panel)Build_10(serviceProvider)),
                            ItemTemplate = new FuncDataTemplate<StreamServiceOption>((item, scope) => (Control)Build_11(serviceProvider)),
                        },
                        new Border
                        {
                            Classes = { "ls-help" },
                            Child = new Grid
                            {
                                ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                                ColumnSpacing = 10,
                                Children =
                                {
                                    new Symbol
                                    {
                                        // The help icon is aligned to the top and moved down 2
                                        // pixels so it sits beside the first line of the wrapping
                                        // ServiceHelp text rather than its middle. The service
                                        // list above it uses the same scheme as every ItemsControl
                                        // in this method: Services supplies the items, Build_10
                                        // makes the panel and Build_11 makes one control per
                                        // StreamServiceOption. The template lambda ignores its
                                        // item and scope arguments; each option reaches its
                                        // control as the DataContext set by the item container,
                                        // and that is how bindings inside Build_11 see the option.
                                        [Symbol.DataProperty] = new StaticResourceExtension("IconInfo").ProvideValue(serviceProvider),
                                        Classes = { "small" },
                                        VerticalAlignment = VerticalAlignment.Top,
                                        Margin = new Thickness(0, 2, 0, 0),
                                    },
                                    new TextBlock
                                    {
                                        [Grid.ColumnProperty] = 1,
                                        [!TextBlock.TextProperty] = new Binding("ServiceHelp"),
                                        FontSize = 12,
                                        TextWrapping = TextWrapping.Wrap,
                                    },
                                },
                            },
                        },
                        new WrapPanel
                        {
                            Orientation = Orientation.Horizontal,
                            ItemSpacing = 14,
                            LineSpacing = 12,
                            Children =
                            {
                                new StackPanel
                                {
                                    // Stream name field, 250 pixels wide. MaxLength 60 stops both
                                    // typing and pasting beyond 60 characters. TextBox.Text binds
                                    // two-way by default, so StreamName is updated as the user
                                    // types.
                                    Spacing = 5,
                                    Width = 250,
                                    Children =
                                    {
                                        new TextBlock
                                        {
                                            Text = "نام این پخش",
                                            Classes = { "label" },
                                        },
                                        new TextBox
                                        {
                                            [!TextBox.TextProperty] = new Binding("StreamName"),
                                            MaxLength = 60,
                                        },
                                    },
                                },
                                new StackPanel
                                {
                                    Spacing = 5,
                                    Width = 430,
                                    Children =
                                    {
                                        new TextBlock
                                        {
                                            // Server URL block. The ComboBox and the URL TextBox
                                            // both sit in column 0 and overlap. HasServerOptions
                                            // shows the ComboBox, and the negated path
                                            // !HasServerOptions shows the TextBox, so one input or
                                            // the other appears depending on whether a server list
                                            // is offered. The edit button in the Auto column 1 is
                                            // visible only while CanEditUrl is true. IsUrlReadOnly
                                            // can lock the text box regardless of its visibility.
                                            Text = "آدرس سرور (Stream URL)",
                                            Classes = { "label" },
                                        },
                                        new Grid
                                        {
                                            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                                            ColumnSpacing = 8,
                                            Children =
                                            {
                                                new ComboBox
                                                {
                                                    // Each StreamServerOption is drawn by Build_12.
                                                    // SelectedItem binds two-way by default, so picking
                                                    // an entry writes SelectedServer back. The URL
                                                    // TextBox below is forced to left-to-right and uses
                                                    // the FontTechnical resource, so a Latin rtmp
                                                    // address reads in order and the watermark shows its
                                                    // expected form.
                                                    [!ItemsControl.ItemsSourceProperty] = new Binding("ServerOptions"),
                                                    [!ComboBox.SelectedItemProperty] = new Binding("SelectedServer"),
                                                    [!Visual.IsVisibleProperty] = new Binding("HasServerOptions"),
                                                    HorizontalAlignment = HorizontalAlignment.Stretch,
                                                    ItemTemplate = new FuncDataTemplate<StreamServerOption>((item, scope) => (Control)Build_12(serviceProvider)),
                                                },
                                                new TextBox
                                                {
                                                    [!TextBox.TextProperty] = new Binding("StreamUrl"),
                                                    [!TextBox.IsReadOnlyProperty] = new Binding("IsUrlReadOnly"),
                                                    [!Visual.IsVisibleProperty] = new Binding("!HasServerOptions"),
                                                    FlowDirection = FlowDirection.LeftToRight,
                                                    [TextBox.FontFamilyProperty] = new StaticResourceExtension("FontTechnical").ProvideValue(serviceProvider),
                                                    FontSize = 12,
                                                    Watermark = "rtmp://server/app",
                                                },
                                                new Button
                                                {
                                                    [Grid.ColumnProperty] = 1,
                                                    Classes = { "ghost", "compact" },
                                                    Content = "ویرایش آدرس",
                                                    [!Button.CommandProperty] = new Binding("EditUrlCommand"),
                                                    [!Visual.IsVisibleProperty] = new Binding("CanEditUrl"),
                                                },
                                            },
                                        },
                                    },
                                },
                                new StackPanel
                                {
                                    Spacing = 5,
                                    Width = 330,
                                    Children =
                                    {
                                        new TextBlock
                                        {
                                            // Stream key entry. PasswordChar masks every
                                            // character, and revealPasswordButton is the Avalonia
                                            // theme style class that adds a button to show the
                                            // masked text. The watermark is bound to StreamKeyHint
                                            // rather than fixed, and the box runs left-to-right
                                            // like the URL field.
                                            Text = "کلید پخش (Stream Key)",
                                            Classes = { "label" },
                                        },
                                        new TextBox
                                        {
                                            Classes = { "revealPasswordButton" },
                                            [!TextBox.TextProperty] = new Binding("StreamKey"),
                                            PasswordChar = '●',
                                            [!TextBox.WatermarkProperty] = new Binding("StreamKeyHint"),
                                            FlowDirection = FlowDirection.LeftToRight,
                                            MinHeight = 36,
                                        },
                                    },
                                },
                            },
                        },
                    },
                };

                // Camera area for step two. It is held in a local because it is both passed to
                // Adapt.SetCollapse and placed inside cameraStep. Column 0 (star) holds the search
                // row, the camera list and the show-more button. Column 1 (Auto) holds a 356-pixel
                // preview strip, 20 pixels away from column 0.
                var cameraArea = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                    ColumnSpacing = 20,
                    Children =
                    {
                        new StackPanel
                        {
                            // Search row above the camera list. CameraSearch binds two-way and
                            // CameraCountText sits in the Auto column on the right. The list binds
                            // VisibleCameras, so any filtering by the search text happens in the
                            // view model. The list's panel comes from Build_13 and each
                            // StreamCameraChoice is drawn by Build_14. NoCameraMatches shows the
                            // no-results message. Both flags are separate bool bindings, so
                            // whether they agree with the list's contents depends on the view
                            // model.
                            Spacing = 10,
                            Children =
                            {
                                new Grid
                                {
                                    ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                                    ColumnSpacing = 12,
                                    Children =
                                    {
                                        new TextBox
                                        {
                                            // The search box is capped at 420 pixels wide and
                                            // stretches up to that width. Its icon sits inside the
                                            // box through InnerLeftContent, with 10 pixels on the
                                            // outer side and 4 pixels toward the text.
                                            [!TextBox.TextProperty] = new Binding("CameraSearch"),
                                            Watermark = "جستجوی نام، شماره کانال یا IP",
                                            MaxWidth = 420,
                                            HorizontalAlignment = HorizontalAlignment.Stretch,
                                            InnerLeftContent = new Symbol
                                            {
                                                [Symbol.DataProperty] = new StaticResourceExtension("IconSearch").ProvideValue(serviceProvider),
                                                Classes = { "small" },
                                                Margin = new Thickness(10, 0, 4, 0),
                                                VerticalAlignment = VerticalAlignment.Center,
                                            },
                                        },
                                        new TextBlock
                                        {
                                            [Grid.ColumnProperty] = 1,
                                            [!TextBlock.TextProperty] = new Binding("CameraCountText"),
                                            Classes = { "muted" },
                                            FontSize = 12,
                                            VerticalAlignment = VerticalAlignment.Center,
                                        },
                                    },
                                },
                                new ItemsControl
                                {
                                    [!ItemsControl.ItemsSourceProperty] = new Binding("VisibleCameras"),
                                    ItemsPanel = new FuncTemplate<Panel>(() => (Panel)Build_13(serviceProvider)),
                                    ItemTemplate = new FuncDataTemplate<StreamCameraChoice>((item, scope) => (Control)Build_14(serviceProvider)),
                                },
                                new TextBlock
                                {
                                    Text = "دوربینی با این جستجو پیدا نشد.",
                                    Classes = { "muted" },
                                    [!Visual.IsVisibleProperty] = new Binding("NoCameraMatches"),
                                },
                                new Button
                                {
                                    Classes = { "ghost", "compact" },
                                    HorizontalAlignment = HorizontalAlignment.Center,
                                    [!Button.CommandProperty] = new Binding("ShowMoreCamerasCommand"),
                                    [!Visual.IsVisibleProperty] = new Binding("HasMoreCameras"),
                                    Content = new StackPanel
                                    {
                                        Orientation = Orientation.Horizontal,
                                        Spacing = 8,
                                        Children =
                                        {
                                            new Symbol
                                            {
                                                // Chevron icon and label that form the show-more
                                                // button's content. The button runs
                                                // ShowMoreCamerasCommand and is visible while
                                                // HasMoreCameras is true.
                                                [Symbol.DataProperty] = new StaticResourceExtension("IconChevronDown").ProvideValue(serviceProvider),
                                                Classes = { "small" },
                                            },
                                            new TextBlock
                                            {
                                                Text = "نمایش دوربین\u200Cهای بیشتر",
                                                VerticalAlignment = VerticalAlignment.Center,
                                            },
                                        },
                                    },
                                },
                            },
                        },
                        new Border
                        {
                            [Grid.ColumnProperty] = 1,
                            Classes = { "ls-strip" },
                            Padding = new Thickness(16),
                            VerticalAlignment = VerticalAlignment.Top,
                            Width = 356,
                            Child = new StackPanel
                            {
                                Spacing = 12,
                                Children =
                                {
                                    new TextBlock
                                    {
                                        // Layout preview: a 322×182 box, close to 16:9 since 322 ×
                                        // 9 / 16 ≈ 181. It fits inside the strip's 356-pixel width
                                        // minus 16 pixels of padding on each side, which leaves
                                        // 324. The background uses the VideoBlack dynamic
                                        // resource, so theme changes reach it. The box is forced
                                        // to left-to-right so cell Left offsets count from the
                                        // left edge, and ClipToBounds cuts off any cell that
                                        // extends past its edges.
                                        Text = "پیش\u200Cنمایش چیدمان",
                                        FontWeight = FontWeight.SemiBold,
                                    },
                                    new Border
                                    {
                                        Width = 322,
                                        Height = 182,
                                        [!Border.BackgroundProperty] = new DynamicResourceExtension("VideoBlack"),
                                        CornerRadius = new CornerRadius(10),
                                        HorizontalAlignment = HorizontalAlignment.Center,
                                        FlowDirection = FlowDirection.LeftToRight,
                                        ClipToBounds = true,
                                        Child = new ItemsControl
                                        {
                                            [!ItemsControl.ItemsSourceProperty] = new Binding("PreviewCells"),
                                            ItemsPanel = new FuncTemplate<Panel>(() => (Panel)Build_15(serviceProvider)),
                                            Styles =
                                            {
                                                new Style(selector => selector.OfType<ContentPresenter>())
                                                {
                                                    // Each preview cell is placed by its own Left and
                                                    // Top values. The style targets ContentPresenter
                                                    // because each item is wrapped in a presenter
                                                    // container, and that container is the direct child
                                                    // of the Build_15 panel, which is where Canvas.Left
                                                    // and Canvas.Top are read. The control made by
                                                    // Build_16 is not the panel's child. The bindings
                                                    // resolve against the container's DataContext, the
                                                    // StreamPreviewCell.
                                                    Setters =
                                                    {
                                                        new Setter(Canvas.LeftProperty, new Binding("Left")),
                                                        new Setter(Canvas.TopProperty, new Binding("Top")),
                                                    },
                                                },
                                            },
                                            ItemTemplate = new FuncDataTemplate<StreamPreviewCell>((item, scope) => (Control)Build_16(serviceProvider)),
                                        },
                                    },
                                    new StackPanel
                                    {
                                        Spacing = 5,
                                        Children =
                                        {
                                            new TextBlock
                                            {
                                                // Column count picker: ColumnOptions fills the
                                                // ComboBox, SelectedColumns binds two-way, and
                                                // Build_17 draws each option. Below it, the bound
                                                // LayoutHint text and a second list of
                                                // SelectedCameras (panel from Build_18, items from
                                                // Build_19) show the current selection inside the
                                                // strip. The same StreamCameraChoice type is
                                                // therefore drawn by two different templates in this
                                                // step.
                                                Text = "تعداد ستون\u200Cها",
                                                Classes = { "label" },
                                            },
                                            new ComboBox
                                            {
                                                [!ItemsControl.ItemsSourceProperty] = new Binding("ColumnOptions"),
                                                [!ComboBox.SelectedItemProperty] = new Binding("SelectedColumns"),
                                                HorizontalAlignment = HorizontalAlignment.Stretch,
                                                ItemTemplate = new FuncDataTemplate<StreamColumnsOption>((item, scope) => (Control)Build_17(serviceProvider)),
                                            },
                                        },
                                    },
                                    new TextBlock
                                    {
                                        [!TextBlock.TextProperty] = new Binding("LayoutHint"),
                                        Classes = { "muted" },
                                        FontSize = 12,
                                    },
                                    new ItemsControl
                                    {
                                        [!ItemsControl.ItemsSourceProperty] = new Binding("SelectedCameras"),
                                        ItemsPanel = new FuncTemplate<Panel>(() => (Panel)Build_18(serviceProvider)),
                                        ItemTemplate = new FuncDataTemplate<StreamCameraChoice>((item, scope) => (Control)Build_19(serviceProvider)),
                                    },
                                },
                            },
                        },
                    },
                };
                // Applies the Adapt collapse setting to the whole camera area, so it covers both
                // columns together. The string is passed as written.
                Adapt.SetCollapse(cameraArea, "phone:1;narrow:1");

                // Step two places the shared heading layout above cameraArea. A control can have
                // only one parent, so cameraArea is added here and nowhere else.
                var cameraStep = new StackPanel
                {
                    Spacing = 12,
                    Children =
                    {
                        new Grid
                        {
                            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                            ColumnSpacing = 12,
                            Children =
                            {
                                new Border
                                {
                                    Classes = { "ls-step" },
                                    Child = new TextBlock { Text = "۲" },
                                },
                                new StackPanel
                                {
                                    [Grid.ColumnProperty] = 1,
                                    Spacing = 2,
                                    Children =
                                    {
                                        new TextBlock
                                        {
                                            // The subtitle says cameras are laid out side by side
                                            // in the order they are selected, up to nine. The text
                                            // is fixed rather than bound, so it does not follow
                                            // any limit the view model applies.
                                            Text = "دوربین\u200Cها و چیدمان",
                                            FontWeight = FontWeight.Bold,
                                            FontSize = 16,
                                        },
                                        new TextBlock
                                        {
                                            Text = "دوربین\u200Cها به ترتیب انتخاب کنار هم چیده می\u200Cشوند؛ حداکثر ۹ دوربین.",
                                            Classes = { "muted" },
                                            FontSize = 12,
                                        },
                                    },
                                },
                            },
                        },
                        cameraArea,
                    },
                };

                // Step three: encoding presets, an optional passthrough note, encoder choice,
                // audio source and two option checkboxes, then an advanced block that is visible
                // only while ShowAdvanced is true.
                var qualityStep = new StackPanel
                {
                    Spacing = 12,
                    Children =
                    {
                        new Grid
                        {
                            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                            ColumnSpacing = 12,
                            Children =
                            {
                                new Border
                                {
                                    Classes = { "ls-step" },
                                    Child = new TextBlock { Text = "۳" },
                                },
                                new StackPanel
                                {
                                    [Grid.ColumnProperty] = 1,
                                    Spacing = 2,
                                    Children =
                                    {
                                        new TextBlock
                                        {
                                            // Unlike the subtitles of the other three steps, this
                                            // one is bound to QualityHint, so its text comes from
                                            // the view model rather than being fixed.
                                            Text = "کیفیت و صدا",
                                            FontWeight = FontWeight.Bold,
                                            FontSize = 16,
                                        },
                                        new TextBlock
                                        {
                                            [!TextBlock.TextProperty] = new Binding("QualityHint"),
                                            Classes = { "muted" },
                                            FontSize = 12,
                                        },
                                    },
                                },
                            },
                        },
                        new ItemsControl
                        {
                            [!ItemsControl.ItemsSourceProperty] = new Binding("Presets"),
                            ItemsPanel = new FuncTemplate<Panel>(() => (Panel)Build_20(serviceProvider)),
                            ItemTemplate = new FuncDataTemplate<StreamPresetOption>((item, scope) => (Control)Build_21(serviceProvider)),
                        },
                        new Grid
                        {
                            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                            ColumnSpacing = 8,
                            [!Visual.IsVisibleProperty] = new Binding("ShowPassthroughHint"),
                            Children =
                            {
                                new Symbol
                                {
                                    // Info note shown while ShowPassthroughHint is true. Its fixed
                                    // text says the no-conversion option works only when a single
                                    // H.264 camera is selected, because several cameras must be
                                    // re-encoded into one picture. The preset cards above come
                                    // from Presets, with the panel from Build_20 and items from
                                    // Build_21.
                                    [Symbol.DataProperty] = new StaticResourceExtension("IconInfo").ProvideValue(serviceProvider),
                                    Classes = { "small" },
                                    VerticalAlignment = VerticalAlignment.Top,
                                },
                                new TextBlock
                                {
                                    [Grid.ColumnProperty] = 1,
                                    Text = "«بدون تبدیل» فقط وقتی یک دوربین H.264 انتخاب شده باشد فعال می\u200Cشود؛ برای چند دوربین تصویر باید دوباره انکود شود.",
                                    Classes = { "muted" },
                                    FontSize = 12,
                                    TextWrapping = TextWrapping.Wrap,
                                },
                            },
                        },
                        new StackPanel
                        {
                            Spacing = 6,
                            Children =
                            {
                                new TextBlock
                                {
                                    // Encoder choices come from Encoders, with one Build_23
                                    // control per StreamEncoderOption inside the Build_22 panel.
                                    // This ItemsControl binds no selected item, so any selection
                                    // state lives in the items or in the templates' own bindings.
                                    Text = "انکود تصویر",
                                    Classes = { "label" },
                                },
                                new ItemsControl
                                {
                                    [!ItemsControl.ItemsSourceProperty] = new Binding("Encoders"),
                                    ItemsPanel = new FuncTemplate<Panel>(() => (Panel)Build_22(serviceProvider)),
                                    ItemTemplate = new FuncDataTemplate<StreamEncoderOption>((item, scope) => (Control)Build_23(serviceProvider)),
                                },
                            },
                        },
                        new WrapPanel
                        {
                            Orientation = Orientation.Horizontal,
                            ItemSpacing = 18,
                            LineSpacing = 10,
                            Children =
                            {
                                new StackPanel
                                {
                                    // Audio source picker, 330 pixels wide. It is filled from
                                    // AudioOptions, writes SelectedAudio back two-way, and draws
                                    // each StreamAudioOption with Build_24.
                                    Spacing = 5,
                                    Width = 330,
                                    Children =
                                    {
                                        new TextBlock
                                        {
                                            Text = "صدای پخش",
                                            Classes = { "label" },
                                        },
                                        new ComboBox
                                        {
                                            [!ItemsControl.ItemsSourceProperty] = new Binding("AudioOptions"),
                                            [!ComboBox.SelectedItemProperty] = new Binding("SelectedAudio"),
                                            HorizontalAlignment = HorizontalAlignment.Stretch,
                                            ItemTemplate = new FuncDataTemplate<StreamAudioOption>((item, scope) => (Control)Build_24(serviceProvider)),
                                        },
                                    },
                                },
                                new StackPanel
                                {
                                    Spacing = 8,
                                    VerticalAlignment = VerticalAlignment.Bottom,
                                    Children =
                                    {
                                        new CheckBox
                                        {
                                            // Both checkboxes are aligned to the bottom, level
                                            // with the audio box, and IsChecked binds two-way by
                                            // default. The first writes AutoResume, meaning
                                            // streaming resumes after the device powers on. The
                                            // second writes ShowAdvanced, the same property that
                                            // makes the advanced block visible, so ticking it
                                            // reveals that block immediately.
                                            Content = "پس از روشن شدن دستگاه، پخش خودکار ادامه یابد",
                                            [!CheckBox.IsCheckedProperty] = new Binding("AutoResume"),
                                        },
                                        new CheckBox
                                        {
                                            Content = "تنظیمات پیشرفته",
                                            [!CheckBox.IsCheckedProperty] = new Binding("ShowAdvanced"),
                                        },
                                    },
                                },
                            },
                        },
                        new WrapPanel
                        {
                            Orientation = Orientation.Horizontal,
                            ItemSpacing = 14,
                            LineSpacing = 8,
                            [!Visual.IsVisibleProperty] = new Binding("ShowAdvanced"),
                            Children =
                            {
                                new StackPanel
                                {
                                    // Advanced video bitrate in kbps. MaxLength 5 allows five
                                    // characters, which for a plain number means at most 99999.
                                    // The text is bound directly to VideoBitrate, so converting it
                                    // to a number and rejecting bad input are left to the binding
                                    // and the view model. The watermark says an empty box keeps
                                    // the selected preset's default, and BitrateHint adds bound
                                    // guidance in smaller type. Next to it, Use25Fps switches to
                                    // 25 frames per second instead of 30.
                                    Spacing = 5,
                                    Width = 220,
                                    Children =
                                    {
                                        new TextBlock
                                        {
                                            Text = "بیت\u200Cریت تصویر (kbps)",
                                            Classes = { "label" },
                                        },
                                        new TextBox
                                        {
                                            [!TextBox.TextProperty] = new Binding("VideoBitrate"),
                                            Watermark = "پیش\u200Cفرض کیفیت انتخاب\u200Cشده",
                                            FlowDirection = FlowDirection.LeftToRight,
                                            MaxLength = 5,
                                        },
                                        new TextBlock
                                        {
                                            [!TextBlock.TextProperty] = new Binding("BitrateHint"),
                                            Classes = { "muted" },
                                            FontSize = 11,
                                        },
                                    },
                                },
                                new CheckBox
                                {
                                    Content = "۲۵ فریم در ثانیه (به\u200Cجای ۳۰)",
                                    [!CheckBox.IsCheckedProperty] = new Binding("Use25Fps"),
                                    VerticalAlignment = VerticalAlignment.Center,
                                },
                            },
                        },
                    },
                };

                // Step four: start a connection test, show its result or an error, then save or
                // close, with a responsibility notice beside the buttons.
                var testStep = new StackPanel
                {
                    Spacing = 12,
                    Children =
                    {
                        new Grid
                        {
                            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                            ColumnSpacing = 12,
                            Children =
                            {
                                new Border
                                {
                                    Classes = { "ls-step" },
                                    Child = new TextBlock { Text = "۴" },
                                },
                                new StackPanel
                                {
                                    [Grid.ColumnProperty] = 1,
                                    Spacing = 2,
                                    Children =
                                    {
                                        new TextBlock
                                        {
                                            // The fixed subtitle says the test sends about nine
                                            // seconds of real video to the service and explains
                                            // any failure in plain words. Nothing in this tree
                                            // sets that duration.
                                            Text = "آزمایش و ذخیره",
                                            FontWeight = FontWeight.Bold,
                                            FontSize = 16,
                                        },
                                        new TextBlock
                                        {
                                            Text = "آزمایش، حدود ۹ ثانیه تصویر واقعی به سرویس می\u200Cفرستد و اگر خطایی باشد، دلیلش را به زبان ساده نشان می\u200Cدهد.",
                                            Classes = { "muted" },
                                            FontSize = 12,
                                            TextWrapping = TextWrapping.Wrap,
                                        },
                                    },
                                },
                            },
                        },
                        new WrapPanel
                        {
                            Orientation = Orientation.Horizontal,
                            ItemSpacing = 12,
                            LineSpacing = 8,
                            Children =
                            {
                                new Button
                                {
                                    // The test button has both a command and an IsEnabled binding
                                    // to CanTest, so it can be used only while CanTest is true, in
                                    // addition to whatever the command reports as executable. The
                                    // TestWithCameras checkbox beside it chooses camera video
                                    // instead of a test image for the run.
                                    Classes = { "compact" },
                                    [!Button.CommandProperty] = new Binding("TestCommand"),
                                    [!InputElement.IsEnabledProperty] = new Binding("CanTest"),
                                    Content = new StackPanel
                                    {
                                        Orientation = Orientation.Horizontal,
                                        Spacing = 8,
                                        Children =
                                        {
                                            new Symbol
                                            {
                                                [Symbol.DataProperty] = new StaticResourceExtension("IconNetwork").ProvideValue(serviceProvider),
                                                Classes = { "small" },
                                            },
                                            new TextBlock
                                            {
                                                Text = "آزمایش اتصال",
                                                VerticalAlignment = VerticalAlignment.Center,
                                            },
                                        },
                                    },
                                },
                                new CheckBox
                                {
                                    Content = "با تصویر دوربین\u200Cها (به\u200Cجای تصویر آزمایشی)",
                                    [!CheckBox.IsCheckedProperty] = new Binding("TestWithCameras"),
                                    VerticalAlignment = VerticalAlignment.Center,
                                },
                            },
                        },
                        new ContentControl
                        {
                            [!ContentControl.ContentProperty] = new Binding("TestResult"),
                            [ContentControl.ContentTemplateProperty] = new StaticResourceExtension("StreamTestPanel").ProvideValue(serviceProvider),
                            [!Visual.IsVisibleProperty] = new Binding("HasTestResult"),
                        },
                        new TextBlock
                        {
                            [!TextBlock.TextProperty] = new Binding("ErrorText"),
                            [!Visual.IsVisibleProperty] = new Binding("HasError"),
                            [!TextBlock.ForegroundProperty] = new DynamicResourceExtension("Danger"),
                            TextWrapping = TextWrapping.Wrap,
                        },
                        new Grid
                        {
                            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*"),
                            ColumnSpacing = 10,
                            Children =
                            {
                                new Button
                                {
                                    // Above this row, TestResult is drawn through the
                                    // StreamTestPanel template while HasTestResult is true, and
                                    // ErrorText appears in the Danger brush while HasError is
                                    // true. The two are bound separately, so both can show at
                                    // once. Save runs SaveCommand and is disabled through the
                                    // negated path !IsBusy whenever IsBusy is true.
                                    Classes = { "primary" },
                                    [!Button.CommandProperty] = new Binding("SaveCommand"),
                                    [!InputElement.IsEnabledProperty] = new Binding("!IsBusy"),
                                    Padding = new Thickness(18, 10, 18, 10),
                                    Content = new StackPanel
                                    {
                                        Orientation = Orientation.Horizontal,
                                        Spacing = 8,
                                        Children =
                                        {
                                            new Symbol
                                            {
                                                // The Auto, Auto, star grid keeps Save and Close
                                                // side by side at their natural widths and gives the
                                                // remaining width to the notice. The notice is
                                                // right-aligned, centred vertically and capped at
                                                // 460 pixels.
                                                [Symbol.DataProperty] = new StaticResourceExtension("IconSave").ProvideValue(serviceProvider),
                                            },
                                            new TextBlock
                                            {
                                                Text = "ذخیرهٔ مقصد پخش",
                                                VerticalAlignment = VerticalAlignment.Center,
                                            },
                                        },
                                    },
                                },
                                new Button
                                {
                                    [Grid.ColumnProperty] = 1,
                                    Classes = { "ghost" },
                                    Content = "بستن بدون ذخیره",
                                    [!Button.CommandProperty] = new Binding("CloseCommand"),
                                },
                                new Grid
                                {
                                    [Grid.ColumnProperty] = 2,
                                    ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                                    ColumnSpacing = 8,
                                    HorizontalAlignment = HorizontalAlignment.Right,
                                    VerticalAlignment = VerticalAlignment.Center,
                                    MaxWidth = 460,
                                    Children =
                                    {
                                        new Symbol
                                        {
                                            // Shield icon and wrapping notice. The notice warns
                                            // that live streaming from a private setting without
                                            // people's consent is forbidden and that the user is
                                            // responsible for what is streamed.
                                            [Symbol.DataProperty] = new StaticResourceExtension("IconShield").ProvideValue(serviceProvider),
                                            Classes = { "small" },
                                            VerticalAlignment = VerticalAlignment.Top,
                                        },
                                        new TextBlock
                                        {
                                            [Grid.ColumnProperty] = 1,
                                            Text = "پخش زنده از محیط خصوصی بدون رضایت افراد ممنوع است؛ مسئولیت محتوای پخش با شماست.",
                                            Classes = { "muted" },
                                            FontSize = 11,
                                            TextWrapping = TextWrapping.Wrap,
                                        },
                                    },
                                },
                            },
                        },
                    },
                };

                // Final card with the glass and settings-card classes, 24 by 22 pixels of padding,
                // and an AccentEdge border brush that follows theme changes. The header and the
                // four step locals are stacked 18 pixels apart with an ls-divider border between
                // consecutive steps, giving eight children in all.
                return new Border
                {
                    Classes = { "glass", "settings-card" },
                    [!Border.BorderBrushProperty] = new DynamicResourceExtension("AccentEdge"),
                    Padding = new Thickness(24, 22, 24, 22),
                    Child = new StackPanel
                    {
                        Spacing = 18,
                        Children =
                        {
                            header,
                            destinationStep,
                            new Border { Classes = { "ls-divider" } },
                            cameraStep,
                            new Border { Classes = { "ls-divider" } },
                            qualityStep,
                            new Border { Classes = { "ls-divider" } },
                            testStep,
                        },
                    },
                };
            }
        }
    }
}
