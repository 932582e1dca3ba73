/*
 * Builds one history row for a topology-sync report entirely in code, for use as a list item
 * template. Every value comes from a binding by property name, so the row reads its content from
 * the DataContext it inherits from the list item. HasError and IsInProgress switch the error line
 * and the progress block on and off, and ProgressWidth and ProgressText feed the bar and its
 * label. The delete button only forwards the click to the item's DeleteCommand.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>One prior topology-sync report — a compact row in <see cref="SystemSettingsView"/>'s
/// "reports" history list. The row shows an icon, the report's name, its hash and rank, an
/// error line when the sync failed, a progress bar with its label while the sync runs, and a
/// button that deletes the report.</summary>
public partial class TopologyReportView : UserControl
{
    /// <summary>Template that builds one report row.</summary>
    public static readonly IDataTemplate ReportRowTemplate =
        new FuncDataTemplate<object>((_, _) => BuildReportRow());

    /// <summary>
    /// Each call creates a new, independent control tree. The template ignores its parameters, so
    /// the bindings resolve only through the inherited DataContext.
    /// </summary>
    private static Control BuildReportRow()
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            ColumnSpacing = 10,
        };

        var iconBadge = new Border
        {
            Width = 34,
            Height = 34,
            CornerRadius = new CornerRadius(10),
            Background = new ImmutableSolidColorBrush(Color.FromUInt32(0x269D8CFF)),
            VerticalAlignment = VerticalAlignment.Center,
        };
        // If Application.Current is null or has no IconTopology resource, Data stays unset and the
        // 18x18 icon draws nothing. The badge still keeps its 34x34 size.
        var icon = new Symbol();
        if (Application.Current?.TryFindResource("IconTopology", out var iconData) == true)
        {
            icon.SetValue(Symbol.DataProperty, iconData);
        }
        icon.Stroke = new ImmutableSolidColorBrush(Color.FromUInt32(0xFF9D8CFF));
        icon.Width = 18;
        icon.Height = 18;
        iconBadge.Child = icon;
        grid.Children.Add(iconBadge);

        var details = new StackPanel
        {
            Spacing = 1,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // Column 1 is star-sized and takes the width left over from the badge and the button.
        // Together with CharacterEllipsis, this truncates long text instead of pushing the delete
        // button out of the row.
        Grid.SetColumn(details, 1);

        var title = new TextBlock
        {
            FontWeight = FontWeight.SemiBold,
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        title.Bind(TextBlock.TextProperty, new Binding("Name"));
        details.Children.Add(title);

        // HashCode and Rank are bound as separate runs so they share one trimmed line, separated
        // by a literal two-space run.
        var hashRun = new Run();
        hashRun.Bind(Run.TextProperty, new Binding("HashCode"));
        var rankRun = new Run();
        rankRun.Bind(Run.TextProperty, new Binding("Rank"));
        var meta = new TextBlock
        {
            Classes = { "latin", "n-label" },
            FontSize = 11,
            TextTrimming = TextTrimming.CharacterEllipsis,
            Inlines = new InlineCollection { hashRun, new Run("  "), rankRun },
        };
        details.Children.Add(meta);

        var error = new TextBlock { FontSize = 11 };
        error.Bind(TextBlock.TextProperty, new Binding("Error"));
        // A dynamic resource lets the Danger brush follow theme or resource changes at runtime.
        error.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Danger"));
        error.TextWrapping = TextWrapping.Wrap;
        // Visibility follows HasError rather than the Error text itself, so a non-empty Error
        // stays hidden unless HasError is true.
        error.Bind(Visual.IsVisibleProperty, new Binding("HasError"));
        details.Children.Add(error);

        var progress = new StackPanel { Spacing = 2 };
        progress.Bind(Visual.IsVisibleProperty, new Binding("IsInProgress"));

        // The track is fixed at 160 wide and the fill's width is bound directly in pixels.
        // ProgressWidth is therefore a pixel value within 0..160, and 80 fills half the track.
        var track = new Border
        {
            Height = 5,
            Width = 160,
            CornerRadius = new CornerRadius(3),
        };
        track.Bind(Border.BackgroundProperty, new DynamicResourceExtension("RowEdge"));
        // Left alignment keeps the fixed-width track at the start of the progress panel.
        track.HorizontalAlignment = HorizontalAlignment.Left;

        var fill = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            CornerRadius = new CornerRadius(3),
        };
        fill.Bind(Layoutable.WidthProperty, new Binding("ProgressWidth"));
        fill.Background = new ImmutableSolidColorBrush(Color.FromUInt32(0xFFE9AE3F));
        track.Child = fill;
        progress.Children.Add(track);

        var progressLabel = new TextBlock();
        progressLabel.Bind(TextBlock.TextProperty, new Binding("ProgressText"));
        progressLabel.Classes.Add("n-label");
        progressLabel.FontSize = 11;
        progress.Children.Add(progressLabel);

        details.Children.Add(progress);
        grid.Children.Add(details);

        var delete = new Button
        {
            Classes = { "compact" },
            Content = "حذف",
        };
        Grid.SetColumn(delete, 2);
        // The delete action runs entirely through the bound command, and the row holds no deletion
        // logic of its own.
        delete.Bind(Button.CommandProperty, new Binding("DeleteCommand"));
        delete.VerticalAlignment = VerticalAlignment.Center;
        grid.Children.Add(delete);

        // The outer border carries the n-row class, so shared row styling applies around the whole
        // grid.
        return new Border
        {
            Classes = { "n-row" },
            Child = grid,
        };
    }
}
