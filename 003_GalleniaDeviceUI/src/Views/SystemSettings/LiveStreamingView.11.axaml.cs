/*
 * Builds the code-behind for a live-streaming settings view and assembles a stream status strip in
 * code. The constructor loads the markup, creates a LiveStreamingViewModel from the shared
 * Presentation services and makes it the DataContext. BuildStreamStatusStrip lays out a brand
 * badge, text details and running stats. Its text comes from bindings by property path, made with
 * BoundText and BuildStat. Those paths resolve against the inherited DataContext, so the strip
 * only shows values once it sits inside this view's tree.
 */
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services.Navigation;
using Gallenia.Device.UI.Views.Shell;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class LiveStreamingView : UserControl
{
    /// <summary>
    /// Bitrate labels are kept as display strings in a fixed order, so an index into this array
    /// picks a label.
    /// </summary>
    private static readonly string[] BitrateSteps =
    {
        "1 Mbps", "1/5 Mbps", "2 Mbps", "2/5 Mbps", "3 Mbps", "3/5 Mbps", "4 Mbps", "4/5 Mbps", "5 Mbps",
        "6 Mbps", "7 Mbps", "8 Mbps", "9 Mbps", "10 Mbps"
    };

    /// <summary>
    /// Resolution labels are display text; the first entry is the automatic choice.
    /// </summary>
    private static readonly string[] ResolutionOptions =
    {
        "Auto (HD MP4)",
        "1920 × 1080 (پشتیبانی‌نشده)",
        "1280 × 720 (پشتیبانی‌نشده)",
        "960 × 540 (پشتیبانی‌نشده)",
        "896 × 504 (8:4.5، پشتیبانی‌نشده)",
        "864 × 486 (16:9)",
        "848 × 480 (WVGA)",
        "832 × 468 (16:9)",
        "640 × 360 (نسبت 16:9)",
        "512 × 288 (16:9)",
        "432 × 240 (WQVGA)",
        "400 × 224 (16:9)",
        "384 × 216 (16:9)",
        "320 × 180 (16:9)",
        "320 × 160 (16:9)",
        "320 × 128 (16:9)",
        "N/A",
        "أصلی",
        "1920 × 1200 (پشتیبانی‌نشده)"
    };
    /// <summary>
    /// Matches "duration: h:mm:ss" case-insensitively, with an optional fraction after a dot or
    /// comma; "Duration: 01:02:03.50" gives groups "01", "02", "03" and "50", and with no fraction
    /// group 4 is unmatched.
    /// </summary>
    private static readonly Regex DurationRegex = new(@"duration\s*:\s*(\d{1,2}):(\d{2}):(\d{2})(?:[\.,](\d+))?", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    private readonly LiveStreamingViewModel _vm;

    public LiveStreamingView()
    {
        // Markup must load first so that resources and named parts exist before the view model and
        // bindings are attached.
        InitializeComponent();
        _vm = new LiveStreamingViewModel(
            Presentation.CurrentPageService,
            Presentation.ModalService,
            Presentation.DataContext);
        // Assigning the view model here lets both the markup bindings and the code-built bindings
        // below resolve against it.
        DataContext = _vm;
    }

    private Control BuildStreamStatusStrip()
    {
        var strip = new Border
        {
            Margin = new Thickness(0, 0, 0, 8),
            Padding = new Thickness(14, 10, 14, 10)
        };
        strip.Classes.Add("ls-strip");

        // Three columns: the badge takes its natural width, the details fill the remaining space
        // and the stats hug the right edge.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            ColumnSpacing = 14
        };
        strip.Child = grid;

        var badge = new Border
        {
            Width = 40,
            Height = 40,
            CornerRadius = new CornerRadius(12)
        };
        // A nested path: the badge colour follows the AccentBrush of the current Platform object.
        badge.Bind(Border.BackgroundProperty, new Binding("Platform.AccentBrush"));
        badge.VerticalAlignment = VerticalAlignment.Top;
        grid.Children.Add(badge);

        var mark = new ContentControl
        {
            Width = 22,
            Height = 22
        };
        mark.Bind(ContentControl.ContentProperty, new Binding("Platform"));
        // FindResource searches upward from this control; if BrandMark is missing or isn't an
        // IDataTemplate, the cast yields null.
        mark.ContentTemplate = this.FindResource("BrandMark") as IDataTemplate;
        badge.Child = mark;

        var details = new StackPanel { Spacing = 3 };
        Grid.SetColumn(details, 1);
        grid.Children.Add(details);

        var header = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            ItemSpacing = 10
        };
        details.Children.Add(header);

        var title = BoundText("Title");
        title.FontWeight = FontWeight.SemiBold;
        header.Children.Add(title);

        var status = BoundText("StatusText", 12, "muted");
        status.VerticalAlignment = VerticalAlignment.Bottom;
        header.Children.Add(status);

        var bitrate = BoundText("BitrateText", 12, "muted");
        bitrate.VerticalAlignment = VerticalAlignment.Bottom;
        header.Children.Add(bitrate);

        var target = BoundText("TargetUrl", 12);
        target.TextWrapping = TextWrapping.Wrap;
        details.Children.Add(target);

        var info = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            ItemSpacing = 10
        };
        details.Children.Add(info);

        info.Children.Add(BoundText("ResolutionText", 11, "muted"));
        info.Children.Add(BoundText("FpsText", 11, "muted"));

        var dropped = BoundText("DroppedFramesText", 11, "muted");
        // The dropped-frames text is hidden unless HasDroppedFrames is true.
        dropped.Bind(Visual.IsVisibleProperty, new Binding("HasDroppedFrames"));
        info.Children.Add(dropped);

        var stats = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 22,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(stats, 2);
        grid.Children.Add(stats);

        stats.Children.Add(BuildStat("مدت پخش", "DurationText"));
        stats.Children.Add(BuildStat("حجم ارسال\u200Cشده", "SentBytesText"));

        var liveDot = new Ellipse();
        liveDot.Classes.Add("ls-dot");
        liveDot.Classes.Add("live");
        // The dot gets its look from the "ls-dot" and "live" style classes and is shown only while
        // IsLive is true.
        liveDot.Bind(Visual.IsVisibleProperty, new Binding("IsLive"));
        ToolTip.SetTip(liveDot, "اکنون در حال پخش");
        stats.Children.Add(liveDot);

        return strip;
    }

    /// <summary>
    /// Stacks a fixed caption above a value bound to valuePath, and styles the two parts with the
    /// stat classes.
    /// </summary>
    private static StackPanel BuildStat(string label, string valuePath)
    {
        var stat = new StackPanel { Spacing = 1 };

        var caption = new TextBlock { Text = label };
        caption.Classes.Add("ls-stat-label");
        stat.Children.Add(caption);

        stat.Children.Add(BoundText(valuePath, null, "ls-stat-value"));
        return stat;
    }

    /// <summary>
    /// A null fontSize leaves the size to styles or defaults; for example, BoundText("FpsText", 11,
    /// "muted") binds Text to FpsText, adds "muted" and sets size 11.
    /// </summary>
    private static TextBlock BoundText(string path, double? fontSize = null, params string[] classes)
    {
        var text = new TextBlock();
        text.Bind(TextBlock.TextProperty, new Binding(path));
        foreach (var cssClass in classes)
            text.Classes.Add(cssClass);
        if (fontSize.HasValue)
            text.FontSize = fontSize.Value;
        return text;
    }
}
