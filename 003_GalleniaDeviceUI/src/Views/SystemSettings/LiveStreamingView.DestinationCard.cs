/*
 * Builds in code the card for one live-streaming destination, and binds every changing part by
 * path to whatever object becomes the card's data context. BuildDestinationCard stacks a header, a
 * stats strip, a camera-warning row, an error banner, action buttons, a delete-confirmation strip,
 * an action-error line and a test-result panel. Stat, Icon and ActionButton build the repeated
 * pieces. Colours, icons, fonts and templates come from style classes and from resource keys
 * looked up through WithResource, so the card needs styles and resources defined higher in the
 * tree. Which parts show, and which are enabled, is driven entirely by boolean bindings rather
 * than by code.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
namespace Gallenia.Device.UI.Views.SystemSettings;
public partial class LiveStreamingView : UserControl
{
    /// <summary>
    /// Returns a new tree on each call and sets no data context. Its bindings resolve only once a
    /// destination object flows in from where the caller places the card. The method is static and
    /// touches no instance state.
    /// </summary>
    private static Control BuildDestinationCard()
    {
        var brandMark = new ContentControl { Width = 30, Height = 30 };
        // The content is the whole Platform object, and the "BrandMark" template chosen in the
        // next line decides how it is drawn inside the 30x30 box.
        brandMark.Bind(ContentControl.ContentProperty, new Binding("Platform"));
        WithResource(brandMark, ContentControl.ContentTemplateProperty, "BrandMark");
        var brandTile = new Border
        {
            Width = 56,
            Height = 56,
            CornerRadius = new CornerRadius(16),
            VerticalAlignment = VerticalAlignment.Center,
            Child = brandMark
        };
        // The tile colour follows the platform's own accent brush, so each platform gets its own
        // backdrop behind the mark.
        brandTile.Bind(Border.BackgroundProperty, new Binding("Platform.AccentBrush"));

        var title = new TextBlock { FontWeight = FontWeight.Bold, FontSize = 17 };
        title.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        var platformName = new TextBlock { VerticalAlignment = VerticalAlignment.Bottom };
        platformName.Classes.Add("muted");
        platformName.Bind(TextBlock.TextProperty, new Binding("PlatformName"));
        var summary = new TextBlock { FontSize = 12, TextWrapping = TextWrapping.Wrap };
        summary.Classes.Add("muted");
        summary.Bind(TextBlock.TextProperty, new Binding("Summary"));
        // The WrapPanel lets the platform name drop below the title when the middle column is too
        // narrow for both.
        var titleBlock = new StackPanel
        {
            Spacing = 4,
            VerticalAlignment = VerticalAlignment.Center,
            Children =
            {
                new WrapPanel { Orientation = Orientation.Horizontal, ItemSpacing = 10, Children = { title, platformName } },
                summary
            }
        };
        // Column 1 is the star column of the "Auto,*,Auto" header grid below, so the title block
        // takes whatever width the brand tile and status chip leave.
        Grid.SetColumn(titleBlock, 1);

        var dot = new Ellipse();
        dot.Classes.Add("ls-dot");
        // Each flag toggles its own class on the dot. Nothing makes the flags exclusive, so if two
        // are true at once, both classes apply and style precedence decides the look.
        dot.BindClass("live", new Binding("IsLive"), null!);
        dot.BindClass("starting", new Binding("IsStarting"), null!);
        dot.BindClass("attention", new Binding("HasError"), null!);
        var statusText = new TextBlock { FontWeight = FontWeight.SemiBold };
        statusText.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        var chip = new Border
        {
            VerticalAlignment = VerticalAlignment.Center,
            Padding = new Thickness(12, 6, 12, 6),
            Child = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 7, Children = { dot, statusText } }
        };
        Grid.SetColumn(chip, 2);
        chip.Classes.Add("chip");
        // The chip repeats the dot's three flags as its own classes and adds "muted" for IsIdle,
        // so the chip and the dot change state together.
        chip.BindClass("success", new Binding("IsLive"), null!);
        chip.BindClass("warning", new Binding("IsStarting"), null!);
        chip.BindClass("danger", new Binding("HasError"), null!);
        chip.BindClass("muted", new Binding("IsIdle"), null!);

        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            ColumnSpacing = 14,
            Children = { brandTile, titleBlock, chip }
        };

        // The encoder and reconnect stats appear only while IsRunning and HasReconnects are true.
        // They pass 13 as a font-size override, while the four always-visible stats keep the size
        // set by their style.
        var encoderStat = Stat("انکودر", "EncoderText", 13);
        encoderStat.Bind(Visual.IsVisibleProperty, new Binding("IsRunning"));
        var reconnectStat = Stat("اتصال دوباره", "ReconnectText", 13);
        reconnectStat.Bind(Visual.IsVisibleProperty, new Binding("HasReconnects"));
        var statsStrip = new Border
        {
            Child = new WrapPanel
            {
                Orientation = Orientation.Horizontal,
                ItemSpacing = 34,
                LineSpacing = 8,
                Children =
                {
                    Stat("مدت پخش", "DurationText"),
                    Stat("بیت\u200Cریت (kbps)", "BitrateText"),
                    Stat("فریم در ثانیه", "FpsText"),
                    Stat("حجم ارسال\u200Cشده", "SentText"),
                    encoderStat,
                    reconnectStat
                }
            }
        };
        statsStrip.Classes.Add("ls-strip");

        var cameraText = new TextBlock { FontSize = 12, TextWrapping = TextWrapping.Wrap };
        Grid.SetColumn(cameraText, 1);
        cameraText.Bind(TextBlock.TextProperty, new Binding("CameraWarningText"));
        // The icon sits in the Auto column and the text wraps in the star column. The whole row is
        // hidden unless HasCameraWarning is true.
        var cameraRow = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            ColumnSpacing = 8,
            Children = { Icon("IconCameraOff", "small"), cameraText }
        };
        cameraRow.Bind(Visual.IsVisibleProperty, new Binding("HasCameraWarning"));

        var errorIcon = Icon("IconWarning", "danger");
        // Top alignment keeps the icon level with the first line when the title wraps onto several
        // lines.
        errorIcon.VerticalAlignment = VerticalAlignment.Top;
        var errorTitle = new TextBlock { FontWeight = FontWeight.SemiBold, TextWrapping = TextWrapping.Wrap };
        Grid.SetColumn(errorTitle, 1);
        errorTitle.Bind(TextBlock.TextProperty, new Binding("ErrorTitle"));
        WithResource(errorTitle, TextBlock.ForegroundProperty, "Danger");
        var errorMessage = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 13 };
        errorMessage.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
        var detailsButton = new Button { HorizontalAlignment = HorizontalAlignment.Left, Content = "جزئیات فنی" };
        detailsButton.Classes.AddRange(new[] { "ghost", "compact" });
        // The button only runs the toggle command. Whether the details are shown comes back
        // through ShowErrorDetails, so the button holds no state of its own.
        detailsButton.Bind(Button.CommandProperty, new Binding("ToggleErrorDetailsCommand"));
        detailsButton.Bind(Visual.IsVisibleProperty, new Binding("HasErrorDetails"));
        // The details text is selectable and forced left-to-right and left-aligned, whatever flow
        // direction it inherits, and it uses the FontTechnical resource.
        var details = new SelectableTextBlock
        {
            FontSize = 11,
            FlowDirection = FlowDirection.LeftToRight,
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Left
        };
        details.Bind(TextBlock.TextProperty, new Binding("ErrorDetails"));
        details.Bind(Visual.IsVisibleProperty, new Binding("ShowErrorDetails"));
        WithResource(details, TextBlock.FontFamilyProperty, "FontTechnical");
        var banner = new Border
        {
            Child = new StackPanel
            {
                Spacing = 5,
                Children =
                {
                    new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                        ColumnSpacing = 10,
                        Children = { errorIcon, errorTitle }
                    },
                    errorMessage,
                    detailsButton,
                    details
                }
            }
        };
        banner.Classes.Add("ls-banner");
        // The banner's visibility uses ShowErrorBanner, a separate flag from the HasError that
        // colours the chip, so the two can differ.
        banner.Bind(Visual.IsVisibleProperty, new Binding("ShowErrorBanner"));

        var startButton = ActionButton("IconPlay", "شروع پخش", "StartCommand", "primary", "compact");
        startButton.Bind(Visual.IsVisibleProperty, new Binding("IsIdle"));
        // The "!" prefix negates the bound value, so start, stop and test are disabled while
        // IsBusy is true. The edit and delete buttons have no such binding.
        startButton.Bind(InputElement.IsEnabledProperty, new Binding("!IsBusy"));
        var stopButton = ActionButton("IconPause", "توقف پخش", "StopCommand", "compact");
        stopButton.Bind(Visual.IsVisibleProperty, new Binding("IsRunning"));
        stopButton.Bind(InputElement.IsEnabledProperty, new Binding("!IsBusy"));
        var testButton = ActionButton("IconNetwork", "آزمایش اتصال", "TestCommand", "compact");
        testButton.Bind(InputElement.IsEnabledProperty, new Binding("!IsBusy"));
        var editButton = ActionButton("IconEdit", "ویرایش مقصد", "EditCommand", "ghost", "compact");
        var deleteButton = ActionButton("IconTrash", "حذف مقصد", "RequestDeleteCommand", "ghost", "compact");
        // This is the complement of the confirmation strip's IsConfirmingDelete binding, so the
        // delete button and the strip swap places.
        deleteButton.Bind(Visual.IsVisibleProperty, new Binding("!IsConfirmingDelete"));
        var actions = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            ItemSpacing = 8,
            LineSpacing = 6,
            Children = { startButton, stopButton, testButton, editButton, deleteButton }
        };

        var confirmText = new TextBlock
        {
            Text = "این مقصد و کلید پخش آن حذف می\u200Cشود و پخش در جریان متوقف می\u200Cشود.",
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center
        };
        var keepButton = new Button { Content = "نه، بماند" };
        Grid.SetColumn(keepButton, 1);
        keepButton.Classes.AddRange(new[] { "ghost", "compact" });
        keepButton.Bind(Button.CommandProperty, new Binding("CancelDeleteCommand"));
        var confirmDeleteButton = new Button { Content = "بله، حذف شود" };
        Grid.SetColumn(confirmDeleteButton, 2);
        confirmDeleteButton.Classes.AddRange(new[] { "danger", "compact" });
        confirmDeleteButton.Bind(Button.CommandProperty, new Binding("ConfirmDeleteCommand"));
        // In "*,Auto,Auto" the message fills column 0 and wraps, while the keep and confirm
        // buttons take their natural width in columns 1 and 2.
        var confirmStrip = new Border
        {
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"),
                ColumnSpacing = 8,
                Children = { confirmText, keepButton, confirmDeleteButton }
            }
        };
        confirmStrip.Classes.Add("ls-strip");
        confirmStrip.Bind(Visual.IsVisibleProperty, new Binding("IsConfirmingDelete"));

        var actionError = new TextBlock { TextWrapping = TextWrapping.Wrap };
        actionError.Bind(TextBlock.TextProperty, new Binding("ActionError"));
        // The text and its visibility come from two separate properties, ActionError and
        // HasActionError.
        actionError.Bind(Visual.IsVisibleProperty, new Binding("HasActionError"));
        WithResource(actionError, TextBlock.ForegroundProperty, "Danger");

        var testPanel = new ContentControl();
        // The TestResult object is drawn by the "StreamTestPanel" template. The surrounding group,
        // with its dismiss button, shows only while HasTestResult is true.
        testPanel.Bind(ContentControl.ContentProperty, new Binding("TestResult"));
        WithResource(testPanel, ContentControl.ContentTemplateProperty, "StreamTestPanel");
        var dismissTestButton = new Button { Content = "بستن نتیجهٔ آزمایش", HorizontalAlignment = HorizontalAlignment.Left };
        dismissTestButton.Classes.AddRange(new[] { "ghost", "compact" });
        dismissTestButton.Bind(Button.CommandProperty, new Binding("DismissTestResultCommand"));
        var testResult = new StackPanel { Spacing = 6, Children = { testPanel, dismissTestButton } };
        testResult.Bind(Visual.IsVisibleProperty, new Binding("HasTestResult"));

        // The children's order is the top-to-bottom order on screen, and hidden children take no
        // space. The 14-unit bottom margin separates cards placed one after another.
        var card = new Border
        {
            Margin = new Thickness(0, 0, 0, 14),
            Padding = new Thickness(22, 18, 22, 18),
            Child = new StackPanel
            {
                Spacing = 12,
                Children = { header, statsStrip, cameraRow, banner, actions, confirmStrip, actionError, testResult }
            }
        };
        card.Classes.AddRange(new[] { "glass", "settings-card" });
        return card;
    }

    /// <summary>
    /// Builds a caption with fixed text over a value bound to valuePath. The font size is set only
    /// when valueFontSize has a value, so for example Stat(..., "EncoderText", 13) gets 13, and a
    /// null leaves the size to the "ls-stat-value" style.
    /// </summary>
    private static StackPanel Stat(string label, string valuePath, double? valueFontSize = null)
    {
        var caption = new TextBlock { Text = label };
        caption.Classes.Add("ls-stat-label");
        var value = new TextBlock();
        value.Bind(TextBlock.TextProperty, new Binding(valuePath));
        value.Classes.Add("ls-stat-value");
        if (valueFontSize is double size)
            value.FontSize = size;
        return new StackPanel { Spacing = 1, Children = { caption, value } };
    }

    /// <summary>
    /// The Symbol's Data is bound to the resource named by resourceKey, and the class picks a style
    /// variant such as "small" or "danger".
    /// </summary>
    private static Symbol Icon(string resourceKey, string className)
    {
        var icon = new Symbol();
        WithResource(icon, Symbol.DataProperty, resourceKey);
        icon.Classes.Add(className);
        return icon;
    }

    /// <summary>
    /// All entries of classes are added to the button, so ActionButton(..., "primary", "compact")
    /// gets both classes. The command is resolved by path on the card's data context, and the icon
    /// always gets the "small" class.
    /// </summary>
    private static Button ActionButton(string iconKey, string text, string commandPath, params string[] classes)
    {
        var caption = new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center };
        var button = new Button
        {
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 7,
                Children = { Icon(iconKey, "small"), caption }
            }
        };
        button.Classes.AddRange(classes);
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        return button;
    }

    /// <summary>
    /// Binds to the resource's observable rather than reading it once. The property therefore picks
    /// up the value when the control is attached to a tree where the key resolves, and it follows
    /// later changes to that resource. It returns the target for chaining, though callers here
    /// ignore the result.
    /// </summary>
    private static T WithResource<T>(T target, AvaloniaProperty property, string resourceKey) where T : StyledElement
    {
        target.Bind(property, target.GetResourceObservable(resourceKey));
        return target;
    }
}
