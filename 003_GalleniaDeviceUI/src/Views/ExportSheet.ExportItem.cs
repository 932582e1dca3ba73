/*
 * Builds a selectable row in code: a check box whose content is a two-column grid holding a round
 * avatar and a name above a shorter detail line. Every shown value comes from bindings on the
 * DataContext the control receives, such as Selected, Initial, Avatar, HasAvatar, Name and
 * DisplayId.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Gallenia.Device.UI.Views;

public partial class ExportSheet : UserControl
{
    private static Control BuildExportItem()
    {
        var item = new CheckBox
        {
            Margin = new Thickness(0, 0, 0, 4),
        };
        // The whole row is the check box's content, so clicking the avatar or text also toggles
        // it.
        item.Bind(CheckBox.IsCheckedProperty, new Binding("Selected"));

        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("32,*"),
            ColumnSpacing = 8,
        };
        item.Content = grid;

        // A corner radius of half the 32-pixel size, together with ClipToBounds, crops the
        // contents to a circle.
        var avatarBorder = new Border
        {
            Width = 32,
            Height = 32,
            CornerRadius = new CornerRadius(16),
            ClipToBounds = true,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // Taken as a resource observable so the background follows later changes to
        // AnalyticsInset.
        avatarBorder.Bind(Border.BackgroundProperty, avatarBorder.GetResourceObservable("AnalyticsInset"));
        grid.Children.Add(avatarBorder);

        var avatarPanel = new Panel();
        avatarBorder.Child = avatarPanel;

        var initials = new TextBlock
        {
            FontWeight = FontWeight.SemiBold,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        initials.Bind(TextBlock.TextProperty, new Binding("Initial"));
        // Initials and image share one Panel, and the negated HasAvatar binding shows exactly one
        // of them.
        initials.Bind(Visual.IsVisibleProperty, new Binding("!HasAvatar"));
        avatarPanel.Children.Add(initials);

        var avatar = new Image
        {
            Stretch = Stretch.UniformToFill,
        };
        avatar.Bind(Image.SourceProperty, new Binding("Avatar"));
        avatar.Bind(Visual.IsVisibleProperty, new Binding("HasAvatar"));
        avatarPanel.Children.Add(avatar);

        var textPanel = new StackPanel
        {
            Spacing = 1,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // Column 1 is the star column, so the text takes the width left after the 32-pixel avatar
        // and 8 of spacing.
        Grid.SetColumn(textPanel, 1);
        grid.Children.Add(textPanel);

        var name = new TextBlock();
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        textPanel.Children.Add(name);

        // MaxWidth with character ellipsis shortens a long ID instead of widening the row.
        var detail = new TextBlock
        {
            FontSize = 11,
            TextTrimming = TextTrimming.CharacterEllipsis,
            MaxWidth = 260,
        };
        detail.Bind(TextBlock.TextProperty, new Binding("DisplayId"));
        detail.Classes.Add("latin");
        detail.Classes.Add("muted");
        textPanel.Children.Add(detail);

        return item;
    }
}
