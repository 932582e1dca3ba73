/*
 * Builds, in code rather than markup, the visual card for one Wi‑Fi network. All of its bindings
 * are relative paths, so they resolve against whatever data context the card inherits or is given.
 * A two-column grid places signal bars on the left across both rows, a header with the network
 * name and status chips on the top right, and security, band and quality details below it. Styles
 * pick up state through classes that are toggled by bound flags such as "connected", "strong" and
 * "on".
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public sealed partial class NetworkView : UserControl
{
    public NetworkView()
    {
        // Loads the markup half of this partial control.
        InitializeComponent();
    }

    private Control BuildWifiNetworkCard()
    {
        var card = new Border();
        card.Classes.Add("wifi-card");
        // The "connected" class is added while IsConnected is true and removed when it is false,
        // so styles can restyle the whole card.
        card.BindClass("connected", new Binding("IsConnected"), null);
        card.Bind(AutomationProperties.NameProperty, new Binding("Ssid"));

        var layout = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            RowDefinitions = new RowDefinitions("Auto,Auto"),
            ColumnSpacing = 12,
            RowSpacing = 8
        };
        card.Child = layout;

        // Left-to-right is forced so the bars always rise from short to tall, even if an ancestor
        // lays out right-to-left and would otherwise mirror them.
        var bars = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 3,
            VerticalAlignment = VerticalAlignment.Center,
            FlowDirection = FlowDirection.LeftToRight
        };
        Grid.SetRowSpan(bars, 2);
        bars.Classes.Add("wifi-bars");
        bars.BindClass("strong", new Binding("IsStrong"), null);
        bars.BindClass("medium", new Binding("IsMedium"), null);
        bars.BindClass("weak", new Binding("IsWeak"), null);
        bars.Bind(ToolTip.TipProperty, new Binding("SignalDescription"));
        layout.Children.Add(bars);

        // Each bar's "on" class follows its own flag. Children are appended in call order, so the
        // call order below is the on-screen order.
        void AddBar(double height, string path)
        {
            var bar = new Border { Height = height };
            bar.BindClass("on", new Binding(path), null);
            bars.Children.Add(bar);
        }

        // The heights grow by 5 per step (7, 12, 17, 22), giving four ascending bars.
        AddBar(7, "Bar1On");
        AddBar(12, "Bar2On");
        AddBar(17, "Bar3On");
        AddBar(22, "Bar4On");

        // The star column lets the name take whatever width the two auto-sized chips leave over.
        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"),
            ColumnSpacing = 6
        };
        Grid.SetColumn(header, 1);
        layout.Children.Add(header);

        var name = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            FontSize = 14,
            TextTrimming = TextTrimming.CharacterEllipsis,
            VerticalAlignment = VerticalAlignment.Center
        };
        name.Bind(TextBlock.TextProperty, new Binding("Ssid"));
        // The name is trimmed with an ellipsis when space runs short, so the tooltip shows the
        // full SSID.
        name.Bind(ToolTip.TipProperty, new Binding("Ssid"));
        header.Children.Add(name);

        var connectedChip = new Border { Padding = new Thickness(6, 1, 6, 1) };
        Grid.SetColumn(connectedChip, 1);
        connectedChip.Classes.Add("chip");
        connectedChip.Classes.Add("success");
        connectedChip.Bind(Visual.IsVisibleProperty, new Binding("IsConnected"));
        connectedChip.Child = new TextBlock { Text = "متصل", FontSize = 11 };
        header.Children.Add(connectedChip);

        var savedChip = new Border { Padding = new Thickness(6, 1, 6, 1) };
        // Sits in the header's third column, beside the connected chip, so both can show at once.
        Grid.SetColumn(savedChip, 2);
        savedChip.Classes.Add("chip");
        savedChip.Bind(Visual.IsVisibleProperty, new Binding("IsSaved"));
        var savedText = new TextBlock { Text = "ذخیره\u200Cشده", FontSize = 11 };
        // A dynamic resource binding, so the text brush follows later changes to that resource.
        savedText.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("GalleniaTealBrush"));
        savedChip.Child = savedText;
        header.Children.Add(savedChip);

        var details = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10
        };
        Grid.SetRow(details, 1);
        Grid.SetColumn(details, 1);
        layout.Children.Add(details);

        var security = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4
        };
        details.Children.Add(security);

        var lockIcon = new Symbol { Width = 13, Height = 13 };
        // The icon geometry is looked up once, when the card is built. Later changes to the
        // resource do not reach it.
        lockIcon.SetValue(Symbol.DataProperty, this.FindResource("IconLock"));
        lockIcon.Bind(Visual.IsVisibleProperty, new Binding("IsSecured"));
        security.Children.Add(lockIcon);

        var unlockIcon = new Symbol { Width = 13, Height = 13 };
        unlockIcon.SetValue(Symbol.DataProperty, this.FindResource("IconUnlock"));
        // The "!" negates the bound value, so exactly one of the lock and unlock icons is visible.
        unlockIcon.Bind(Visual.IsVisibleProperty, new Binding("!IsSecured"));
        security.Children.Add(unlockIcon);

        var securityText = new TextBlock
        {
            FontSize = 11,
            VerticalAlignment = VerticalAlignment.Center
        };
        securityText.Bind(TextBlock.TextProperty, new Binding("SecurityLabel"));
        securityText.Classes.Add("muted");
        security.Children.Add(securityText);

        var band = new TextBlock
        {
            FontSize = 11,
            VerticalAlignment = VerticalAlignment.Center
        };
        band.Bind(TextBlock.TextProperty, new Binding("BandLabel"));
        band.Classes.Add("latin");
        band.Classes.Add("muted");
        details.Children.Add(band);

        var quality = new TextBlock
        {
            FontSize = 11,
            FontWeight = FontWeight.SemiBold,
            VerticalAlignment = VerticalAlignment.Center
        };
        // These are the same three class names used on the bars, so one set of styles can colour
        // both alike.
        quality.Classes.Add("wifi-quality");
        quality.BindClass("strong", new Binding("IsStrong"), null);
        quality.BindClass("medium", new Binding("IsMedium"), null);
        quality.BindClass("weak", new Binding("IsWeak"), null);

        // The text is made of three runs: the quality label, a fixed separator and the percentage.
        // For example, "Good" and "72%" render as "Good · 72%".
        var qualityRun = new Run();
        qualityRun.Bind(Run.TextProperty, new Binding("QualityLabel"));
        quality.Inlines!.Add(qualityRun);
        quality.Inlines.Add(new Run { Text = " · " });
        var signalRun = new Run();
        signalRun.Bind(Run.TextProperty, new Binding("SignalPercentText"));
        quality.Inlines.Add(signalRun);
        details.Children.Add(quality);

        return card;
    }
}
