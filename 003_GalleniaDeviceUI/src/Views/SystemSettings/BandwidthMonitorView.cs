/*
 * Builds in code the visual for one camera entry in the bandwidth list: a button whose content is
 * a four-column grid holding a preview, identity text, current rates and a history chart. Every
 * displayed value comes from a binding against the row's DataContext, so one tree can serve any
 * camera item, and the method keeps no state of its own. A click runs a SelectCommand reached
 * through the item's Parent property, passing the item itself.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Views.SystemSettings
{
    /// <summary>
    /// System &gt; Bandwidth Monitor — camera capture throughput.
    /// </summary>
    public partial class BandwidthMonitorView : UserControl
    {
        /// <summary>
        /// One selectable camera row: preview, name/address/warning,
        /// current RX/TX rates and the RX/TX history sparkline.
        /// </summary>
        internal static Control BuildCameraRow()
        {
            var button = new Button { Margin = new Thickness(0, 0, 0, 8) };
            button.Classes.Add("bw-cam");
            // The "selected" style class is added while IsSelected is true and removed when it
            // turns false.
            button.BindClass("selected", new Binding("IsSelected"), null);
            button.Bind(Button.CommandProperty, new Binding("Parent.SelectCommand"));
            // An empty binding path yields the whole DataContext, so the command receives the
            // camera item itself.
            button.Bind(Button.CommandParameterProperty, new Binding());
            button.Bind(AutomationProperties.NameProperty, new Binding("Name"));

            // Column widths are 140 px for the preview, the remaining width for the text, the
            // rates' own width, and 120 px for the sparkline.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("140,*,Auto,120"),
                ColumnSpacing = 14,
                Margin = new Thickness(0, 0, 12, 0)
            };
            button.Content = grid;

            // Preview frame
            var shot = new Border
            {
                CornerRadius = new CornerRadius(14, 0, 0, 14),
                Height = 79
            };
            shot.Classes.Add("bw-shot");
            grid.Children.Add(shot);

            // A Panel overlays its children in the same area, so the thumbnail, placeholder and
            // REC badge share the preview frame.
            var shotPanel = new Panel();
            shot.Child = shotPanel;

            var thumbnail = new Image { Stretch = Stretch.UniformToFill };
            thumbnail.Bind(Image.SourceProperty, new Binding("Thumbnail"));
            // This and the placeholder's binding on "!HasThumbnail" are inverses, so only one of
            // the two is visible at a time.
            thumbnail.Bind(Visual.IsVisibleProperty, new Binding("HasThumbnail"));
            shotPanel.Children.Add(thumbnail);

            var placeholder = new Symbol
            {
                Stroke = new ImmutableSolidColorBrush(0xFF556070),
                Width = 26,
                Height = 26
            };
            // The icon geometry follows the "IconCamera" resource through an observable, so the
            // binding updates if that resource changes.
            placeholder.Bind(Symbol.DataProperty, placeholder.GetResourceObservable("IconCamera"));
            placeholder.Bind(Visual.IsVisibleProperty, new Binding("!HasThumbnail"));
            shotPanel.Children.Add(placeholder);

            var recLabel = new TextBlock { Text = "REC" };
            recLabel.Classes.Add("latin");

            var recording = new Border
            {
                Background = new ImmutableSolidColorBrush(0xE6DC2626),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(5),
                Child = recLabel
            };
            recording.Classes.Add("bw-osd");
            // The red REC badge sits at the top-right of the preview only while IsRecording is
            // true.
            recording.Bind(Visual.IsVisibleProperty, new Binding("IsRecording"));
            shotPanel.Children.Add(recording);

            // Name, address and warning
            var info = new StackPanel
            {
                Spacing = 2,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(info, 1);
            grid.Children.Add(info);

            // Ellipsis trimming keeps long names inside the star column instead of pushing the
            // rates aside.
            var name = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            name.Bind(TextBlock.TextProperty, new Binding("Name"));
            info.Children.Add(name);

            var address = new TextBlock
            {
                TextTrimming = TextTrimming.CharacterEllipsis,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            address.Classes.Add("latin");
            address.Classes.Add("bw-label");
            address.Bind(TextBlock.TextProperty, new Binding("Address"));
            info.Children.Add(address);

            var warning = new TextBlock { FontSize = 11.5 };
            warning.Bind(TextBlock.TextProperty, new Binding("WarningText"));
            // The colour comes from the "Warning" resource, and the line takes no space unless
            // HasWarning is true.
            warning.Bind(TextBlock.ForegroundProperty, warning.GetResourceObservable("Warning"));
            warning.Bind(Visual.IsVisibleProperty, new Binding("HasWarning"));
            info.Children.Add(warning);

            // Current rates
            var rates = new StackPanel
            {
                Spacing = 2,
                VerticalAlignment = VerticalAlignment.Center,
                FlowDirection = FlowDirection.LeftToRight
            };
            Grid.SetColumn(rates, 2);
            grid.Children.Add(rates);

            var down = new TextBlock { FontWeight = FontWeight.Bold };
            down.Classes.Add("latin");
            // The arrow is a fixed Run, and only the following Run is bound, so rate updates never
            // replace the arrow; its colour matches the sparkline's first series.
            down.Inlines!.Add(new Run { Text = "↓ ", Foreground = new ImmutableSolidColorBrush(0xFF1FB8D3) });
            var downValue = new Run();
            downValue.Bind(Run.TextProperty, new Binding("RxText"));
            down.Inlines.Add(downValue);
            rates.Children.Add(down);

            var up = new TextBlock { FontWeight = FontWeight.Bold };
            up.Classes.Add("latin");
            // The TX arrow uses the same colour as the sparkline's second series.
            up.Inlines!.Add(new Run { Text = "↑ ", Foreground = new ImmutableSolidColorBrush(0xFFF2683F) });
            var upValue = new Run();
            upValue.Bind(Run.TextProperty, new Binding("TxText"));
            up.Inlines.Add(upValue);
            rates.Children.Add(up);

            // History
            var sparkline = new DualSparkline
            {
                Height = 34,
                VerticalAlignment = VerticalAlignment.Center,
                FirstBrush = new ImmutableSolidColorBrush(0xFF1FB8D3),
                SecondBrush = new ImmutableSolidColorBrush(0xFFF2683F)
            };
            Grid.SetColumn(sparkline, 3);
            // RX history feeds the first series and TX the second, matching the arrow colours in
            // the rates column.
            sparkline.Bind(DualSparkline.FirstProperty, new Binding("RxHistory"));
            sparkline.Bind(DualSparkline.SecondProperty, new Binding("TxHistory"));
            grid.Children.Add(sparkline);

            // The button is the root, and the caller supplies the DataContext that all of these
            // bindings resolve against.
            return button;
        }
    }
}
