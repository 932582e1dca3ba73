/*
 * Builds, in code rather than markup, the item controls for a workspace view: a badge-and-title
 * row, layout selector buttons with the horizontal panel that holds them, and a wrapping panel for
 * tags. Each control binds to its own DataContext, which these builders never set, so it is
 * inherited from wherever the control is placed. Layout buttons also reach the element named Root
 * to use its DataContext's command and selected layout.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class WorkspaceView : UserControl
{
    private Control BuildBadgeItem()
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };

        var badgeText = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            FontSize = 12,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        // Binding with a path but no source reads Badge from the inherited DataContext, so the
        // same builder works for any item exposing Badge and Title.
        badgeText.Bind(TextBlock.TextProperty, new Binding("Badge"));

        var badge = new Border
        {
            MinWidth = 28,
            Height = 20,
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(6, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Child = badgeText
        };
        // A dynamic resource binding lets the badge colour follow changes to the TintTeal resource
        // at runtime.
        badge.Bind(Border.BackgroundProperty, new DynamicResourceExtension("TintTeal"));
        panel.Children.Add(badge);

        var title = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        panel.Children.Add(title);

        return panel;
    }

    private Panel BuildLayoutPanel()
    {
        return new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 2
        };
    }

    private Control BuildLayoutButton()
    {
        var button = new Button
        {
            MinWidth = 34,
            Padding = new Thickness(7, 5)
        };
        button.Classes.Add("segment");
        // The button's DataContext is the layout item itself, so ElementName Root is needed to
        // reach the view model's command; the pathless binding below passes the whole item as the
        // parameter.
        button.Bind(Button.CommandProperty, new Binding("DataContext.SelectLayoutCommand") { ElementName = "Root" });
        button.Bind(Button.CommandParameterProperty, new Binding());
        ToolTip.SetTip(button, "تعداد کاشی\u200Cهای بازپخش هم\u200Cزمان");
        AutomationProperties.SetName(button, "چیدمان بازپخش");

        // The converter gets the item and the current SelectedLayout and sets the segment's active
        // state; if the resource is not found, Converter stays null.
        var selected = new MultiBinding
        {
            Converter = this.FindResource("LayoutSelected") as IMultiValueConverter
        };
        selected.Bindings.Add(new Binding());
        selected.Bindings.Add(new Binding("DataContext.SelectedLayout") { ElementName = "Root" });
        button.Bind(DesignState.ActiveProperty, selected);

        // One converter serves both children, and its parameter chooses between icon data and
        // digit text.
        var presentation = this.FindResource("Presentation") as IValueConverter;

        var content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4
        };

        var icon = new Symbol();
        icon.Bind(Symbol.DataProperty, new Binding
        {
            Converter = presentation,
            ConverterParameter = "layout-icon"
        });
        content.Children.Add(icon);

        var digits = new TextBlock
        {
            FontSize = 11
        };
        digits.Bind(TextBlock.TextProperty, new Binding
        {
            Converter = presentation,
            ConverterParameter = "digits"
        });
        content.Children.Add(digits);

        button.Content = content;
        return button;
    }

    private Panel BuildTagPanel()
    {
        return new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            ItemSpacing = 14,
            LineSpacing = 4
        };
    }
}
