/*
 * Builds the visual tree for one tamper-report tile in code and exposes it as a data template.
 * Each changing part is bound by property path to the item the tile shows: snapshot, camera name,
 * status text and brushes, score bar widths, detail text and commands. BuildTile stacks a preview
 * area above a content column. BuildTrack makes each score bar, whose inner fill width comes from
 * a bound value. The bindings resolve against the tile's DataContext, so the item must expose
 * these property names.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class TamperReportView : UserControl
{
    /// <summary>
    /// Both lambda parameters are ignored and each call builds a fresh tile, so the item reaches
    /// the controls only through the DataContext the template host assigns.
    /// </summary>
    public static readonly FuncDataTemplate<object> TileTemplate = new((_, _) => BuildTile());

    private static Control BuildTile()
    {
        var tile = new Border();
        tile.Classes.Add("t-tile");
        // BindClass adds the "alert" style class while IsAlert is true and removes it otherwise,
        // so styles that target the alert class apply only then.
        tile.BindClass("alert", new Binding("IsAlert"), null);

        var body = new StackPanel();
        tile.Child = body;

        var preview = new Border
        {
            Background = new ImmutableSolidColorBrush(0xFF0B0F17)
        };
        body.Children.Add(preview);

        var previewPanel = new Panel();
        preview.Child = previewPanel;

        // The Viewbox scales an empty 160 by 90 border uniformly, so the preview takes a 16:9
        // height from the width it is given even before a snapshot arrives.
        previewPanel.Children.Add(new Viewbox
        {
            Stretch = Stretch.Uniform,
            Child = new Border { Width = 160, Height = 90 }
        });

        // Added after the Viewbox, the image shares the same Panel cell and draws over it;
        // UniformToFill crops the snapshot to cover that area instead of letterboxing it.
        var snapshot = new Image { Stretch = Stretch.UniformToFill };
        snapshot.Bind(Image.SourceProperty, new Binding("Snapshot"));
        previewPanel.Children.Add(snapshot);

        // Added last, the caption draws above the snapshot and shows only while IsNight is true.
        var nightCaption = new Border
        {
            Background = new ImmutableSolidColorBrush(0xBF06101C),
            Child = new TextBlock { Text = "حالت شب" }
        };
        nightCaption.Classes.Add("t-cap");
        nightCaption.Bind(Visual.IsVisibleProperty, new Binding("IsNight"));
        previewPanel.Children.Add(nightCaption);

        var content = new StackPanel
        {
            Margin = new Thickness(10, 8, 10, 10),
            Spacing = 6
        };
        body.Children.Add(content);

        var title = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        title.Bind(TextBlock.TextProperty, new Binding("CameraName"));
        content.Children.Add(title);

        var statusPill = new Border();
        statusPill.Classes.Add("t-pill");
        statusPill.Bind(Border.BackgroundProperty, new Binding("StatusBrush"));
        var statusText = new TextBlock();
        statusText.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        statusText.Bind(TextBlock.ForegroundProperty, new Binding("StatusForeground"));
        statusPill.Child = statusText;
        content.Children.Add(statusPill);

        // Labels sit in the Auto column and bars in the star column; the whole score block is
        // hidden when HasScores is false.
        var scores = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            RowDefinitions = new RowDefinitions("Auto,Auto"),
            ColumnSpacing = 8,
            RowSpacing = 4
        };
        scores.Bind(Visual.IsVisibleProperty, new Binding("HasScores"));
        content.Children.Add(scores);

        var detailLabel = new TextBlock { Text = "جزئیات", FontSize = 11 };
        detailLabel.Classes.Add("t-label");
        scores.Children.Add(detailLabel);

        // Row defaults to 0, so only the column is set for this first bar.
        var detailTrack = BuildTrack("DiffBarWidth", 0xFF1FB8D3);
        Grid.SetColumn(detailTrack, 1);
        scores.Children.Add(detailTrack);

        var similarityLabel = new TextBlock { Text = "شباهت", FontSize = 11 };
        Grid.SetRow(similarityLabel, 1);
        similarityLabel.Classes.Add("t-label");
        scores.Children.Add(similarityLabel);

        var similarityTrack = BuildTrack("SimilarityBarWidth", 0xFF9D8CFF);
        Grid.SetRow(similarityTrack, 1);
        Grid.SetColumn(similarityTrack, 1);
        scores.Children.Add(similarityTrack);

        var detail = new TextBlock { FontSize = 11 };
        detail.Bind(TextBlock.TextProperty, new Binding("DetailText"));
        detail.Classes.Add("t-label");
        content.Children.Add(detail);

        var actions = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            ItemSpacing = 6,
            LineSpacing = 4
        };
        content.Children.Add(actions);

        // Label and command both come from the item, so this one button carries whatever action
        // the item offers.
        var actionButton = new Button { FontSize = 11.5 };
        actionButton.Classes.Add("compact");
        actionButton.Bind(ContentControl.ContentProperty, new Binding("ActionLabel"));
        actionButton.Bind(Button.CommandProperty, new Binding("ActionCommand"));
        actions.Children.Add(actionButton);

        var rebaselineButton = new Button
        {
            FontSize = 11.5,
            Content = "تصویر مرجع تازه"
        };
        rebaselineButton.Classes.Add("compact");
        rebaselineButton.Bind(Button.CommandProperty, new Binding("RebaselineCommand"));
        // The button is hidden rather than disabled when CanRebaseline is false.
        rebaselineButton.Bind(Visual.IsVisibleProperty, new Binding("CanRebaseline"));
        actions.Children.Add(rebaselineButton);

        return tile;
    }

    /// <summary>
    /// The track is a fixed 90-unit, left-aligned border. Its left-aligned fill takes its width
    /// from the bound path, so a bound width of 45 covers half the track. fillColor is a packed
    /// ARGB value used for the fill brush.
    /// </summary>
    private static Border BuildTrack(string widthPath, uint fillColor)
    {
        var track = new Border
        {
            Width = 90,
            HorizontalAlignment = HorizontalAlignment.Left
        };
        track.Classes.Add("t-track");

        var fill = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Left,
            CornerRadius = new CornerRadius(3),
            Background = new ImmutableSolidColorBrush(fillColor)
        };
        fill.Bind(Layoutable.WidthProperty, new Binding(widthPath));
        track.Child = fill;

        return track;
    }
}
