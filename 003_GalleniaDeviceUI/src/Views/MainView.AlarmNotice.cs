/*
 * Builds an alarm notice card in code: a severity stripe, a thumbnail or camera placeholder, and a
 * content area with icon, title, close button, detail text, time and a live-view button. Most
 * controls bind to properties of the DataContext the returned card inherits. The close and
 * live-view buttons take their commands from the DataContext of the element named MainRoot,
 * through MainRootBinding, and pass the card's own DataContext as the parameter.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class MainView : UserControl
{
    /// <summary>
    /// Prefixes the path with "DataContext." and resolves ElementName "MainRoot" in this view's
    /// name scope, which is held by weak reference. For example, "CloseAlarmNoticeCommand" reads
    /// MainRoot.DataContext.CloseAlarmNoticeCommand rather than a property of the notice item.
    /// </summary>
    private Binding MainRootBinding(string path) =>
        new Binding("DataContext." + path)
        {
            ElementName = "MainRoot",
            NameScope = new WeakReference<INameScope?>(NameScope.GetNameScope(this)),
        };

    /// <summary>
    /// Each call returns a new, independent card, so several notices can be built from the same
    /// view.
    /// </summary>
    private Control BuildAlarmNotice()
    {
        var stripe = new Border();
        stripe.Classes.Add("notice-stripe");
        // The "critical" and "normal" classes follow the two boolean properties, so the stripe can
        // be styled per severity.
        stripe.BindClass("critical", new Binding("Critical"), null!);
        stripe.BindClass("normal", new Binding("Normal"), null!);

        var placeholder = new Symbol();
        placeholder.SetValue(Symbol.DataProperty, this.FindResource("IconCamera"));
        placeholder.Classes.Add("muted");
        placeholder.HorizontalAlignment = HorizontalAlignment.Center;
        placeholder.VerticalAlignment = VerticalAlignment.Center;
        // Visibility is bound to HasThumbnail and its negation, so the placeholder and the
        // snapshot share one Panel and only one of them shows at a time.
        placeholder.Bind(IsVisibleProperty, new Binding("!HasThumbnail"));

        var snapshot = new Image();
        snapshot.Bind(Image.SourceProperty, new Binding("Thumbnail"));
        snapshot.Stretch = Stretch.UniformToFill;
        snapshot.Bind(IsVisibleProperty, new Binding("HasThumbnail"));

        // A 112 by 63 frame is 16:9, since 63 × 16 / 9 = 112. UniformToFill crops the image to
        // fill it.
        var still = new Border
        {
            Width = 112,
            Height = 63,
            Margin = new Thickness(10, 10, 0, 10),
            VerticalAlignment = VerticalAlignment.Top,
            Child = new Panel { Children = { placeholder, snapshot } },
        };
        still.Classes.Add("notice-still");
        // The outer grid's columns are Auto,Auto,*: the stripe sits in column 0, the still in
        // column 1, and the content takes the remaining width in column 2.
        Grid.SetColumn(still, 1);

        var severityIcon = new Symbol();
        severityIcon.SetValue(Symbol.DataProperty, this.FindResource("IconShield"));
        severityIcon.Classes.Add("small");
        severityIcon.BindClass("danger", new Binding("Critical"), null!);
        severityIcon.BindClass("warning", new Binding("Important"), null!);

        // MaxWidth with CharacterEllipsis truncates long titles so they cannot push the close
        // button out of its Auto column.
        var title = new TextBlock
        {
            FontWeight = FontWeight.SemiBold,
            FontSize = 13.5,
            TextTrimming = TextTrimming.CharacterEllipsis,
            MaxWidth = 170,
        };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));

        var header = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center,
            Children = { severityIcon, title },
        };

        var closeIcon = new Symbol();
        closeIcon.Classes.Add("small");
        closeIcon.SetValue(Symbol.DataProperty, this.FindResource("IconClose"));

        var closeButton = new Button
        {
            Width = 24,
            Height = 24,
            MinWidth = 0,
            MinHeight = 0,
            Padding = new Thickness(2),
            Content = closeIcon,
        };
        closeButton.Classes.Add("icon");
        closeButton.Classes.Add("small");
        closeButton.Classes.Add("subtle");
        Grid.SetColumn(closeButton, 1);
        closeButton.Bind(Button.CommandProperty, MainRootBinding("CloseAlarmNoticeCommand"));
        // An empty Binding passes the card's own DataContext, which tells the root command which
        // alarm to act on.
        closeButton.Bind(Button.CommandParameterProperty, new Binding());
        ToolTip.SetTip(closeButton, "بستن");
        // The button shows only an icon, so the tooltip and the automation name give it a readable
        // label.
        AutomationProperties.SetName(closeButton, "بستن اعلان هشدار");

        var message = new TextBlock
        {
            FontSize = 12.5,
            TextTrimming = TextTrimming.CharacterEllipsis,
            Margin = new Thickness(0, 2, 0, 0),
        };
        message.Classes.Add("muted");
        message.Bind(TextBlock.TextProperty, new Binding("Detail"));
        Grid.SetRow(message, 1);
        // The detail text spans both columns of row 1, below the header and the close button.
        Grid.SetColumnSpan(message, 2);

        var time = new TextBlock
        {
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
        };
        time.Classes.Add("muted");
        time.Bind(TextBlock.TextProperty, new Binding("Time"));

        var liveButton = new Button { Content = "مشاهدهٔ زنده" };
        liveButton.Classes.Add("primary");
        liveButton.Classes.Add("compact");
        Grid.SetColumn(liveButton, 1);
        // When HasCamera is false the button is hidden, and the time stays in the star-sized
        // column.
        liveButton.Bind(IsVisibleProperty, new Binding("HasCamera"));
        liveButton.Bind(Button.CommandProperty, MainRootBinding("OpenAlarmNoticeCommand"));
        liveButton.Bind(Button.CommandParameterProperty, new Binding());

        var footer = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Margin = new Thickness(0, 6, 0, 0),
            Children = { time, liveButton },
        };
        Grid.SetRow(footer, 2);
        Grid.SetColumnSpan(footer, 2);

        // Row 0 holds the header and the close button, row 1 the message, and row 2 the footer.
        var content = new Grid
        {
            Margin = new Thickness(10, 8, 8, 8),
            RowDefinitions = new RowDefinitions("Auto,Auto,Auto"),
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Children = { header, closeButton, message, footer },
        };
        Grid.SetColumn(content, 2);

        var notice = new Border
        {
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*"),
                Children = { stripe, still, content },
            },
        };
        notice.Classes.Add("alarm-notice");
        return notice;
    }
}
