/*
 * Builds, in code, one row of the camera alerts table: a bordered horizontal strip of fixed-width
 * cells for index, snapshot, name with channel, host, a TickStrip of per-cell selections and an
 * all-alerts checkbox. No binding names a source, so each cell reads its property from whatever
 * DataContext the returned row inherits, letting one builder serve every camera. Most brushes come
 * from resource observables, so they follow later resource changes.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class AlertsSettingsView : UserControl
{
    /// <summary>
    /// Returns a new control tree on each call; nothing is cached, so each caller owns its own row
    /// and bindings.
    /// </summary>
    private Control BuildCameraRow()
    {
        var row = new Border();
        row.Classes.Add("am-row");

        var columns = new StackPanel { Orientation = Orientation.Horizontal };
        row.Child = columns;

        var indexCell = new Border { Width = 56, Height = 44 };
        columns.Children.Add(indexCell);
        var indexText = new TextBlock { FontSize = 13 };
        indexCell.Child = indexText;
        indexText.Bind(TextBlock.TextProperty, new Binding("Index"));
        indexText.Classes.Add("am-h");

        // 84 wide less 4+4 padding leaves 76, and 44 high less 2+2 leaves 40, so the 72×40 frame
        // fits with its height exactly filled.
        var snapshotCell = new Border { Width = 84, Height = 44, Padding = new Thickness(4, 2, 4, 2) };
        columns.Children.Add(snapshotCell);
        // ClipToBounds keeps the UniformToFill image, which can overflow the frame, from drawing
        // outside it.
        var snapshotFrame = new Border
        {
            Width = 72,
            Height = 40,
            CornerRadius = new CornerRadius(6),
            ClipToBounds = true
        };
        snapshotCell.Child = snapshotFrame;
        snapshotFrame.Bind(Border.BackgroundProperty, snapshotFrame.GetResourceObservable("AnalyticsInset"));

        // A Panel overlays its children, so the off icon and the image share the same space.
        var snapshotPanel = new Panel();
        snapshotFrame.Child = snapshotPanel;

        var offIcon = new Symbol();
        snapshotPanel.Children.Add(offIcon);
        // FindResource is a one-time lookup, so unlike the observable-bound brushes this icon does
        // not update if the resource is replaced later.
        offIcon.SetValue(Symbol.DataProperty, this.FindResource("IconCameraOff"));
        offIcon.Classes.Add("small");
        offIcon.HorizontalAlignment = HorizontalAlignment.Center;
        offIcon.VerticalAlignment = VerticalAlignment.Center;
        // The "!" prefix negates HasSnapshot, so the icon shows only while the image below is
        // hidden.
        offIcon.Bind(IsVisibleProperty, new Binding("!HasSnapshot"));

        var snapshot = new Image();
        snapshotPanel.Children.Add(snapshot);
        snapshot.Bind(Image.SourceProperty, new Binding("Snapshot"));
        snapshot.Stretch = Stretch.UniformToFill;
        // Pins the picture to left-to-right so a right-to-left direction inherited from the view
        // does not apply to it.
        snapshot.FlowDirection = FlowDirection.LeftToRight;
        snapshot.Bind(IsVisibleProperty, new Binding("HasSnapshot"));

        var nameCell = new Border { Width = 180, Height = 44, Padding = new Thickness(10, 0, 10, 0) };
        columns.Children.Add(nameCell);
        var nameStack = new StackPanel { Spacing = 1, VerticalAlignment = VerticalAlignment.Center };
        nameCell.Child = nameStack;

        var nameText = new TextBlock();
        nameStack.Children.Add(nameText);
        nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
        nameText.FontWeight = FontWeight.SemiBold;
        nameText.FontSize = 13;
        nameText.TextTrimming = TextTrimming.CharacterEllipsis;
        // The name is trimmed to 160 units (180 less 20 padding), so the tooltip carries the full
        // text.
        nameText.Bind(ToolTip.TipProperty, new Binding("Name"));

        var locationText = new TextBlock();
        nameStack.Children.Add(locationText);
        locationText.Bind(TextBlock.TextProperty, new Binding("ChannelText"));
        locationText.Classes.Add("muted");
        locationText.FontSize = 11;

        var addressCell = new Border { Width = 120, Height = 44, Padding = new Thickness(6, 0, 6, 0) };
        columns.Children.Add(addressCell);
        var addressText = new TextBlock();
        addressCell.Child = addressText;
        addressText.Bind(TextBlock.TextProperty, new Binding("HostText"));
        addressText.Classes.Add("latin");
        addressText.Classes.Add("muted");
        addressText.FontSize = 12;
        addressText.VerticalAlignment = VerticalAlignment.Center;
        addressText.TextTrimming = TextTrimming.CharacterEllipsis;

        var ticks = new TickStrip();
        columns.Children.Add(ticks);
        ticks.Bind(TickStrip.ItemsProperty, new Binding("CellItems"));
        ticks.CellWidth = 100;
        ticks.Height = 44;
        // Naming the strip after the camera lets assistive tools tell rows apart; the checkbox
        // below does the same.
        ticks.Bind(AutomationProperties.NameProperty, new Binding("Name"));
        ticks.Bind(TickStrip.AccentProperty, ticks.GetResourceObservable("GalleniaTealBrush"));
        ticks.Bind(TickStrip.EdgeProperty, ticks.GetResourceObservable("InputEdge"));
        ticks.Bind(TickStrip.MarkProperty, ticks.GetResourceObservable("OnAccent"));
        ticks.Bind(TickStrip.FocusBrushProperty, ticks.GetResourceObservable("GalleniaTealBrush"));

        var allCell = new Panel { Width = 76, Height = 44 };
        columns.Children.Add(allCell);
        var allToggle = new CheckBox();
        allCell.Children.Add(allToggle);
        allToggle.Classes.Add("am-tick");
        // IsChecked binds two-way by default, so toggling writes AllSelected back to the row's
        // data.
        allToggle.Bind(CheckBox.IsCheckedProperty, new Binding("AllSelected"));
        // The tooltip is a fixed string, identical on every row.
        ToolTip.SetTip(allToggle, "همهٔ اعلان\u200Cهای این دوربین");
        allToggle.Bind(AutomationProperties.NameProperty, new Binding("Name"));

        return row;
    }
}
