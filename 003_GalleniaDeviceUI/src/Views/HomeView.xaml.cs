/*
 * Builds item controls in code for the home view: a selectable target segment button showing an
 * icon, a name and an optional subtitle, a compact copy-to-wall button, and two horizontal stack
 * panels. Item-level bindings such as IsActive, IsWall, Name and Subtitle resolve against the data
 * context each created control inherits. Commands are instead read from the view's own
 * DataContext.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class HomeView : UserControl
{
    private Control CreateTargetSegment()
    {
        var button = new Button
        {
            Padding = new Thickness(12, 6, 12, 6),
            MinHeight = 38
        };
        button.Classes.Add("segment");
        button.BindClass("active", new Binding("IsActive"), null);
        // Source = this starts the path at the view, so the command comes from the view model and
        // not the item. The empty Binding on the next line passes the item itself as the
        // parameter.
        button.Bind(Button.CommandProperty, new Binding("DataContext.SelectTargetCommand") { Source = this });
        button.Bind(Button.CommandParameterProperty, new Binding());

        // Both icons are always added. Their visibility is bound to IsWall and to its negation, so
        // one or the other shows.
        var displayIcon = new Symbol();
        displayIcon.SetValue(Symbol.DataProperty, this.FindResource("IconDisplay"));
        displayIcon.Bind(Visual.IsVisibleProperty, new Binding("!IsWall"));

        var wallIcon = new Symbol();
        wallIcon.SetValue(Symbol.DataProperty, this.FindResource("IconWall"));
        wallIcon.Bind(Visual.IsVisibleProperty, new Binding("IsWall"));

        var iconPanel = new Panel { VerticalAlignment = VerticalAlignment.Center };
        iconPanel.Children.Add(displayIcon);
        iconPanel.Children.Add(wallIcon);

        var title = new TextBlock
        {
            FontWeight = FontWeight.SemiBold,
            VerticalAlignment = VerticalAlignment.Center
        };
        title.Bind(TextBlock.TextProperty, new Binding("Name"));

        // MaxWidth with CharacterEllipsis trims long subtitles to 150 units instead of widening
        // the segment.
        var subtitle = new TextBlock
        {
            FontSize = 11.5,
            VerticalAlignment = VerticalAlignment.Center,
            MaxWidth = 150,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        subtitle.Bind(TextBlock.TextProperty, new Binding("Subtitle"));
        subtitle.Classes.Add("muted");
        subtitle.Classes.Add("latin");
        // The subtitle is hidden whenever Subtitle is null.
        subtitle.Bind(Visual.IsVisibleProperty, new Binding("Subtitle") { Converter = ObjectConverters.IsNotNull });

        var content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };
        content.Children.Add(iconPanel);
        content.Children.Add(title);
        content.Children.Add(subtitle);

        button.Content = content;
        return button;
    }

    /// <summary>
    /// Returns a new panel on each call, so every caller gets its own instance.
    /// </summary>
    private static StackPanel CreateCopyTargetsPanel()
    {
        return new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4
        };
    }

    private Control CreateCopyToWallButton()
    {
        var button = new Button();
        button.Classes.Add("ghost");
        button.Classes.Add("compact");
        button.Bind(ContentControl.ContentProperty, new Binding("Name"));
        // The tooltip is fixed text and is not bound, unlike the content and command.
        ToolTip.SetTip(button, "چیدمان، دوربین\u200Cها و تایمر این نمایشگر روی این دیوار کپی می\u200Cشود");
        button.Bind(Button.CommandProperty, new Binding("DataContext.CopyToWallCommand") { Source = this });
        button.Bind(Button.CommandParameterProperty, new Binding());
        return button;
    }

    /// <summary>
    /// Spacing of 1 keeps the row tighter than the copy-targets panel, which uses 4.
    /// </summary>
    private static StackPanel CreateCompactRowPanel()
    {
        return new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 1
        };
    }
}
