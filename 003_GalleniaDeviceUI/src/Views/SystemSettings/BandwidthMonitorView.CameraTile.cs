/*
 * Builds the visual tree for one camera tile in the bandwidth monitor, entirely in code, as a
 * Button whose bindings all resolve against whatever item is its data context. The top half stacks
 * the snapshot, a placeholder icon, an offline overlay, stream and recording badges and a name
 * caption inside one Panel. The bottom half lists the address, viewer count, download and upload
 * rates, a two-line history chart and a warning line. Each call returns a fresh, unshared tree,
 * and icon resources are looked up from this view at build time.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>
/// Bandwidth monitor with one compact tile per camera. Clicking a tile fires
/// a command on the parent's view-model, with the camera carried in via
/// <c>CommandParameter</c>, so the tile itself has no navigation logic of
/// its own.
/// </summary>
public partial class BandwidthMonitorView : UserControl
{
    /// <summary>
    /// Every binding here has no explicit source, so the caller must give the returned tile a
    /// per-camera item as its data context; nothing is populated until then.
    /// </summary>
    private Control BuildCameraTile()
    {
        var tile = new Button();
        tile.Classes.Add("bw-cam");
        // Toggles the "selected" style class on and off as the item's IsSelected value changes, so
        // selection styling comes from styles rather than from this code.
        tile.BindClass("selected", new Binding("IsSelected"), null);
        // The command is reached through the item's Owner, so one parent command serves every
        // tile.
        tile.Bind(Button.CommandProperty, new Binding("Owner.SelectCommand"));
        // An empty Binding binds to the data context itself, so the command receives the whole
        // camera item as its parameter.
        tile.Bind(Button.CommandParameterProperty, new Binding());
        tile.Bind(AutomationProperties.NameProperty, new Binding("Name"));

        var content = new StackPanel();
        tile.Content = content;

        // Snapshot area
        var shot = new Border
        {
            CornerRadius = new CornerRadius(14, 14, 0, 0),
        };
        shot.Classes.Add("bw-shot");
        content.Children.Add(shot);

        // A Panel draws its children on top of one another in the order they are added. The
        // overlay, badges and caption are added after the image, so they render above it.
        var shotPanel = new Panel();
        shot.Child = shotPanel;

        // The fixed 160x90 frame keeps a 16:9 shape, and the Viewbox scales it uniformly to the
        // tile width. For example, a tile 320 wide gives a scale of 2, so the frame is 180 high.
        var frame = new Border { Width = 160, Height = 90 };
        shotPanel.Children.Add(new Viewbox
        {
            Stretch = Stretch.Uniform,
            Child = frame,
        });

        // UniformToFill crops the snapshot to cover the whole 16:9 frame instead of letterboxing
        // it.
        var snapshot = new Image { Stretch = Stretch.UniformToFill };
        snapshot.Bind(Image.SourceProperty, new Binding("Snapshot"));
        snapshot.Bind(Visual.IsVisibleProperty, new Binding("HasSnapshot"));
        frame.Child = snapshot;

        var placeholder = new Symbol
        {
            Stroke = new ImmutableSolidColorBrush(0xFF556070),
            Width = 34,
            Height = 34,
        };
        placeholder.SetValue(Symbol.DataProperty, this.FindResource("IconCamera"));
        // The "!" prefix negates the bound boolean, so the camera icon and the snapshot image are
        // never visible at the same time.
        placeholder.Bind(Visual.IsVisibleProperty, new Binding("!HasSnapshot"));
        shotPanel.Children.Add(placeholder);

        // Offline overlay
        var offline = new Border
        {
            Background = new ImmutableSolidColorBrush(0x99000000),
        };
        // The semi-transparent overlay dims the snapshot beneath it rather than hiding it.
        offline.Bind(Visual.IsVisibleProperty, new Binding("IsOffline"));
        shotPanel.Children.Add(offline);

        var offlineContent = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 4,
        };
        offline.Child = offlineContent;

        var offlineIcon = new Symbol
        {
            Stroke = new ImmutableSolidColorBrush(0xFFD0D6E0),
            Width = 26,
            Height = 26,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        offlineIcon.SetValue(Symbol.DataProperty, this.FindResource("IconCameraOff"));
        offlineContent.Children.Add(offlineIcon);

        var offlineText = new TextBlock
        {
            Foreground = new ImmutableSolidColorBrush(0xFFD0D6E0),
            FontSize = 12,
        };
        // The same StatusText also feeds the warning line below. Which one shows depends on
        // IsOffline and HasWarning respectively.
        offlineText.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        offlineContent.Children.Add(offlineText);

        // Stream info badge
        var streamBadge = new Border
        {
            Background = new ImmutableSolidColorBrush(0x8C000000),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(7),
        };
        streamBadge.Classes.Add("bw-osd");
        shotPanel.Children.Add(streamBadge);

        var streamText = new TextBlock();
        streamText.Bind(TextBlock.TextProperty, new Binding("StreamInfo"));
        streamText.Classes.Add("latin");
        streamBadge.Child = streamText;

        // Recording badge
        var recBadge = new Border
        {
            Background = new ImmutableSolidColorBrush(0xE6DC2626),
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(7),
        };
        recBadge.Classes.Add("bw-osd");
        recBadge.Bind(Visual.IsVisibleProperty, new Binding("IsRecording"));
        shotPanel.Children.Add(recBadge);

        // The label text is fixed, and only the badge's visibility tracks IsRecording.
        var recText = new TextBlock { Text = "REC" };
        recText.Classes.Add("latin");
        recBadge.Child = recText;

        // Name caption over a fade-to-black gradient
        var caption = new Border
        {
            VerticalAlignment = VerticalAlignment.Bottom,
            Padding = new Thickness(10, 18, 10, 7),
            Background = new LinearGradientBrush
            {
                StartPoint = new RelativePoint(0, 0, RelativeUnit.Relative),
                EndPoint = new RelativePoint(0, 1, RelativeUnit.Relative),
                GradientStops =
                {
                    new GradientStop(Color.FromUInt32(0x00000000), 0),
                    new GradientStop(Color.FromUInt32(0xB3000000), 1),
                },
            },
        };
        shotPanel.Children.Add(caption);

        var captionText = new TextBlock
        {
            Foreground = new ImmutableSolidColorBrush(0xFFFFFFFF),
            FontWeight = FontWeight.Bold,
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        captionText.Bind(TextBlock.TextProperty, new Binding("Name"));
        caption.Child = captionText;

        // Details
        var details = new StackPanel
        {
            Margin = new Thickness(12, 10, 12, 10),
            Spacing = 7,
        };
        content.Children.Add(details);

        // "*,Auto" gives the viewer count only its natural width and leaves the rest to the
        // address, which trims with an ellipsis when it is too long.
        var header = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        details.Children.Add(header);

        var address = new TextBlock
        {
            TextTrimming = TextTrimming.CharacterEllipsis,
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        address.Bind(TextBlock.TextProperty, new Binding("Address"));
        address.Classes.Add("latin");
        address.Classes.Add("bw-label");
        header.Children.Add(address);

        var viewers = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 3,
            Margin = new Thickness(8, 0, 0, 0),
        };
        Grid.SetColumn(viewers, 1);
        header.Children.Add(viewers);

        var viewersIcon = new Symbol { Width = 13, Height = 13 };
        viewersIcon.SetValue(Symbol.DataProperty, this.FindResource("IconUser"));
        viewers.Children.Add(viewersIcon);

        var viewersText = new TextBlock { FontSize = 12 };
        viewersText.Bind(TextBlock.TextProperty, new Binding("ViewerCount"));
        viewers.Children.Add(viewersText);

        // The two equal star columns split the row evenly. Forcing LeftToRight keeps download on
        // the left and upload on the right even under a right-to-left layout.
        var rates = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            ColumnSpacing = 8,
            FlowDirection = FlowDirection.LeftToRight,
        };
        details.Children.Add(rates);

        // Only this Run is bound, so the coloured arrow Run stays fixed while the rate text
        // updates.
        var downRate = new Run();
        downRate.Bind(Run.TextProperty, new Binding("DownRate"));
        var down = new TextBlock
        {
            FontSize = 14,
            FontWeight = FontWeight.Bold,
            Inlines = new InlineCollection
            {
                new Run { Text = "↓ ", Foreground = new ImmutableSolidColorBrush(0xFF1FB8D3) },
                downRate,
            },
        };
        down.Classes.Add("latin");
        rates.Children.Add(down);

        var upRate = new Run();
        upRate.Bind(Run.TextProperty, new Binding("UpRate"));
        var up = new TextBlock
        {
            FontSize = 14,
            FontWeight = FontWeight.Bold,
            Inlines = new InlineCollection
            {
                new Run { Text = "↑ ", Foreground = new ImmutableSolidColorBrush(0xFFF2683F) },
                upRate,
            },
        };
        Grid.SetColumn(up, 1);
        up.Classes.Add("latin");
        rates.Children.Add(up);

        // The chart colours match the arrow colours above, so the first series reads as download
        // history and the second as upload history.
        var history = new DualSparkline
        {
            Height = 30,
            FirstBrush = new ImmutableSolidColorBrush(0xFF1FB8D3),
            SecondBrush = new ImmutableSolidColorBrush(0xFFF2683F),
        };
        history.Bind(DualSparkline.FirstProperty, new Binding("DownHistory"));
        history.Bind(DualSparkline.SecondProperty, new Binding("UpHistory"));
        details.Children.Add(history);

        var warning = new TextBlock { FontSize = 11.5 };
        warning.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        // Taking the foreground from a resource observable lets it follow later changes to the
        // "Warning" resource rather than capturing its value once.
        warning.Bind(TextBlock.ForegroundProperty, warning.GetResourceObservable("Warning"));
        warning.Bind(Visual.IsVisibleProperty, new Binding("HasWarning"));
        details.Children.Add(warning);

        // The Button is returned with the complete subtree already attached, ready to be placed in
        // the parent's item list.
        return tile;
    }
}
