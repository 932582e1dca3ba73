/*
 * Builds the wizard's rules step as a dock panel with a checkbox pinned at the bottom and
 * scrollable rules text filling the rest. The checkbox binds to Accepted and the text to Terms,
 * both resolved from the inherited data context.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Media;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class WizardView : UserControl
{
    private static Control BuildRulesStep()
    {
        var root = new DockPanel();

        var acceptBox = new CheckBox
        {
            Margin = new Thickness(0, 18, 0, 0),
            FontSize = 15,
            Content = "قوانین بالا را خوانده\u200Cام و می\u200Cپذیرم"
        };
        // The checkbox is docked before the border is added because DockPanel's last child fills
        // the remaining space, so the rules area stretches and scrolls above it.
        DockPanel.SetDock(acceptBox, Dock.Bottom);
        acceptBox.Bind(ToggleButton.IsCheckedProperty, new Binding("Accepted"));
        root.Children.Add(acceptBox);

        var rulesText = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            FontSize = 15,
            LineHeight = 32
        };
        rulesText.Bind(TextBlock.TextProperty, new Binding("Terms"));

        var border = new Border
        {
            Padding = new Thickness(24),
            Child = new ScrollViewer { Content = rulesText }
        };
        border.Classes.Add("glass-row");
        root.Children.Add(border);

        return root;
    }
}
