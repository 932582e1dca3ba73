/*
 * Builds one volume card entirely in code: a button whose parts each bind to a property of the
 * card's data context, so the same tree works for any disk item placed in it. BuildDiskButton
 * assembles the header, the usage bar, the rates and sparkline, and the chip row top to bottom in
 * one StackPanel. The three static helpers give chips and rate labels a shared shape. Theme
 * colours come from resource lookups rather than fixed brushes, apart from the up/down accent pair
 * and the badge tint.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

// Card for one volume: a selectable button with the icon badge, the name and
// kind, the size chip, a ShareBar of used/free space, the up/down rates with
// their sparkline, and a row of status chips (usage, detail, file system,
// estimated, disconnected, asleep).
public partial class DiskMonitorView : UserControl
{
    private static readonly IBrush UpBrush = new ImmutableSolidColorBrush(0xFF1FB8D3);
    private static readonly IBrush DownBrush = new ImmutableSolidColorBrush(0xFFF2683F);
    /// <summary>
    /// ARGB value: the same cyan as UpBrush with alpha 0x26 (38 of 255, about 15%), so the badge is
    /// a faint tint of the up colour.
    /// </summary>
    private static readonly IBrush BadgeBrush = new ImmutableSolidColorBrush(0x261FB8D3);

    private Control BuildDiskButton()
    {
        var button = new Button();
        button.Classes.Add("bw-disk");
        // Adds the "selected" style class only while IsSelected is true and removes it when it
        // turns false.
        button.BindClass("selected", new Binding("IsSelected"), null);
        button.Bind(Button.CommandProperty, new Binding("Owner.SelectCommand"));
        // A Binding with no path binds to the data context itself, so the select command receives
        // the whole disk item as its parameter.
        button.Bind(Button.CommandParameterProperty, new Binding());
        // Gives screen readers the volume name, since the button content is a layout of several
        // elements rather than one caption.
        button.Bind(AutomationProperties.NameProperty, new Binding("Name"));

        var content = new StackPanel { Spacing = 9 };
        button.Content = content;

        // Header: icon badge, name and kind, size chip.
        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            ColumnSpacing = 10
        };

        var icon = new Symbol { Stroke = UpBrush, Width = 22, Height = 22 };
        icon.Bind(Symbol.DataProperty, new Binding("Icon"));
        var badge = new Border
        {
            Width = 42,
            Height = 42,
            CornerRadius = new CornerRadius(12),
            Background = BadgeBrush,
            Child = icon
        };
        badge.Classes.Add("bw-badge");
        header.Children.Add(badge);

        var titles = new StackPanel { Spacing = 1, VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(titles, 1);
        var title = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            TextTrimming = TextTrimming.CharacterEllipsis,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        title.Bind(TextBlock.TextProperty, new Binding("Name"));
        // The converter is fetched once, when the card is built, and is not tracked afterwards; if
        // the lookup fails or the resource is not an IValueConverter, `as` leaves Converter null.
        title.BindClass("latin", new Binding("Name")
        {
            Converter = this.FindResource("IsTechnicalText") as IValueConverter
        }, null);
        titles.Children.Add(title);
        var kind = new TextBlock();
        kind.Bind(TextBlock.TextProperty, new Binding("Kind"));
        kind.Classes.Add("bw-label");
        titles.Children.Add(kind);
        header.Children.Add(titles);

        var size = new TextBlock { FontSize = 11 };
        size.Bind(TextBlock.TextProperty, new Binding("SizeText"));
        size.Classes.Add("latin");
        var sizeChip = BuildChip(size);
        Grid.SetColumn(sizeChip, 2);
        header.Children.Add(sizeChip);
        content.Children.Add(header);

        // Used / free labels over the share bar.
        var usage = new StackPanel { Spacing = 4 };
        var usageLabels = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        var used = new TextBlock { HorizontalAlignment = HorizontalAlignment.Left };
        used.Bind(TextBlock.TextProperty, new Binding("UsedText"));
        used.Classes.Add("latin");
        used.Classes.Add("bw-label");
        usageLabels.Children.Add(used);
        var free = new TextBlock();
        Grid.SetColumn(free, 1);
        free.Bind(TextBlock.TextProperty, new Binding("FreeText"));
        free.Classes.Add("bw-label");
        usageLabels.Children.Add(free);
        usage.Children.Add(usageLabels);

        // The ShareBar and its track share the 7px height, and ClipToBounds keeps the bar's
        // segments inside the track's rounded outline.
        var share = new ShareBar { Height = 7 };
        share.Bind(ShareBar.SegmentsProperty, new Binding("Segments"));
        var track = new Border
        {
            Height = 7,
            CornerRadius = new CornerRadius(4),
            ClipToBounds = true,
            Child = share
        };
        // GetResourceObservable keeps the track colour following the "RowEdge" resource, so a
        // theme change repaints it without rebuilding the card.
        track.Bind(Border.BackgroundProperty, track.GetResourceObservable("RowEdge"));
        usage.Children.Add(track);
        content.Children.Add(usage);

        // Up / down rates.
        var rates = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            ColumnSpacing = 8,
            FlowDirection = FlowDirection.LeftToRight
        };
        rates.Children.Add(BuildRateText("↑ ", UpBrush, "UpRateText", 0));
        rates.Children.Add(BuildRateText("↓ ", DownBrush, "DownRateText", 1));
        content.Children.Add(rates);

        var trend = new DualSparkline { Height = 30 };
        trend.Bind(DualSparkline.FirstProperty, new Binding("UpHistory"));
        trend.Bind(DualSparkline.SecondProperty, new Binding("DownHistory"));
        trend.FirstBrush = UpBrush;
        trend.SecondBrush = DownBrush;
        content.Children.Add(trend);

        // Status chips.
        var chips = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            ItemSpacing = 6,
            LineSpacing = 4
        };

        var usageText = new TextBlock { FontSize = 11 };
        // The fixed label and the space are separate runs, so only the bound value run changes
        // when UsageText updates.
        usageText.Inlines!.Add(new Run("اشغال"));
        usageText.Inlines.Add(new Run(" "));
        var usageValue = new Run();
        usageValue.Bind(Run.TextProperty, new Binding("UsageText"));
        usageText.Inlines.Add(usageValue);
        var usageChip = BuildChip(usageText);
        usageChip.Bind(Visual.IsVisibleProperty, new Binding("HasUsage"));
        chips.Children.Add(usageChip);

        var detail = new TextBlock { FontSize = 11 };
        detail.Bind(TextBlock.TextProperty, new Binding("DetailText"));
        var detailChip = BuildChip(detail);
        detailChip.Bind(Visual.IsVisibleProperty, new Binding("HasDetail"));
        chips.Children.Add(detailChip);

        var fileSystem = new TextBlock { FontSize = 11 };
        fileSystem.Bind(TextBlock.TextProperty, new Binding("FileSystemText"));
        // Unlike the other chips, the file-system chip has no visibility binding and always shows.
        chips.Children.Add(BuildChip(fileSystem));

        // Each state chip is hidden until its flag is true; "Warning" or "Danger" picks both the
        // text colour and the border colour.
        chips.Children.Add(BuildStateChip("تخمینی", "Warning", "IsEstimated"));
        chips.Children.Add(BuildStateChip("قطع", "Danger", "IsDisconnected"));
        chips.Children.Add(BuildStateChip("در خواب", "Warning", "IsAsleep"));
        content.Children.Add(chips);

        return button;
    }

    /// <summary>
    /// Builds one rate cell: a coloured arrow run followed by a value run bound to path, placed in
    /// the given grid column. For example, ("↓ ", DownBrush, "DownRateText", 1) puts an orange
    /// arrow and the bound down rate in the right column.
    /// </summary>
    private static TextBlock BuildRateText(string arrow, IBrush arrowBrush, string path, int column)
    {
        var text = new TextBlock { FontSize = 14, FontWeight = FontWeight.Bold };
        Grid.SetColumn(text, column);
        text.Classes.Add("latin");
        text.Inlines!.Add(new Run(arrow) { Foreground = arrowBrush });
        var value = new Run();
        value.Bind(Run.TextProperty, new Binding(path));
        text.Inlines.Add(value);
        return text;
    }

    /// <summary>
    /// Wraps any control in a Border carrying the "bw-chip" class, so styling, not this code,
    /// decides how a chip looks.
    /// </summary>
    private static Border BuildChip(Control child)
    {
        var chip = new Border { Child = child };
        chip.Classes.Add("bw-chip");
        return chip;
    }

    /// <summary>
    /// Label foreground and chip border both follow the same resource key, so they keep matching
    /// across theme changes; visiblePath names the boolean property that shows the chip.
    /// </summary>
    private static Border BuildStateChip(string text, string brushKey, string visiblePath)
    {
        var label = new TextBlock { Text = text, FontSize = 11 };
        label.Bind(TextBlock.ForegroundProperty, label.GetResourceObservable(brushKey));
        var chip = BuildChip(label);
        chip.Bind(Border.BorderBrushProperty, chip.GetResourceObservable(brushKey));
        chip.Bind(Visual.IsVisibleProperty, new Binding(visiblePath));
        return chip;
    }
}
