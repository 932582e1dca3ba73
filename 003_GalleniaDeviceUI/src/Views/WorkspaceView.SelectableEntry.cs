/*
 * Builds in code a list row: a checkbox bound two-way-capable to IsSelected, holding a horizontal
 * Name and Value text pair. The bindings name no source, so they resolve against the DataContext
 * the control inherits.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace Gallenia.Device.UI.Views;

public partial class WorkspaceView : UserControl
{
    private static Control BuildSelectableEntry()
    {
        var checkBox = new CheckBox
        {
            Margin = new Thickness(8, 4, 8, 4)
        };
        checkBox.Bind(ToggleButton.IsCheckedProperty, new Binding("IsSelected"));

        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };
        // As the checkbox content, clicking either text also toggles the box.
        checkBox.Content = panel;

        var nameText = new TextBlock
        {
            FontSize = 13
        };
        nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
        panel.Children.Add(nameText);

        // Long values stop at 100 pixels with an ellipsis, keeping rows narrow.
        var valueText = new TextBlock
        {
            FontSize = 13,
            MaxWidth = 100,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        valueText.Bind(TextBlock.TextProperty, new Binding("Value"));
        panel.Children.Add(valueText);

        return checkBox;
    }
}
