/*
 * Builds in code the card for one alert group: a header with title, status texts, an on/off switch
 * and a configure button, above the group's list of rules. Every binding is a bare path with no
 * source, so all values come from whatever object becomes the panel's DataContext.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class AlertsSettingsView : UserControl
{
    /// <summary>
    /// Keeps no state and creates fresh controls on each call, so each item that uses it gets its
    /// own panel.
    /// </summary>
    private static Control BuildAlertGroupPanel()
    {
        var panel = new Border
        {
            Margin = new Thickness(0, 0, 0, 8),
            Padding = new Thickness(14, 10, 14, 10)
        };
        panel.Classes.Add("a-panel");

        var content = new StackPanel { Spacing = 8 };
        panel.Child = content;

        // The star column 0 takes the text stack (it sets no column), and the two Auto columns
        // hold the switch and button at their natural widths after it.
        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"),
            ColumnSpacing = 12,
            MinHeight = 40
        };
        content.Children.Add(header);

        var texts = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 4
        };
        header.Children.Add(texts);

        var title = new TextBlock { FontWeight = FontWeight.Bold };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        texts.Children.Add(title);

        var description = new TextBlock();
        description.Bind(TextBlock.TextProperty, new Binding("Description"));
        description.Classes.Add("muted");
        // The "!" negates the value, so the description shows only while the group is unavailable.
        description.Bind(Visual.IsVisibleProperty, new Binding("!IsAvailable"));
        texts.Children.Add(description);

        var lockReason = new TextBlock { FontSize = 12 };
        lockReason.Bind(TextBlock.TextProperty, new Binding("LockReason"));
        lockReason.Classes.Add("muted");
        lockReason.Bind(Visual.IsVisibleProperty, new Binding("IsLocked"));
        texts.Children.Add(lockReason);

        var toggle = new ToggleButton { VerticalAlignment = VerticalAlignment.Center };
        toggle.Classes.Add("a-switch");
        Grid.SetColumn(toggle, 1);
        toggle.Bind(ToggleButton.IsCheckedProperty, new Binding("IsEnabled"));
        toggle.Bind(InputElement.IsEnabledProperty, new Binding("IsAvailable"));
        // A locked group hides the switch and shows its lock reason text instead.
        toggle.Bind(Visual.IsVisibleProperty, new Binding("!IsLocked"));
        toggle.Bind(AutomationProperties.NameProperty, new Binding("Title"));
        header.Children.Add(toggle);

        var configure = new Button();
        Grid.SetColumn(configure, 2);
        configure.Bind(Button.CommandProperty, new Binding("ConfigureCommand"));
        configure.Classes.Add("ghost");
        configure.Classes.Add("compact");
        configure.Content = "تنظیم";
        configure.Bind(InputElement.IsEnabledProperty, new Binding("IsAvailable"));
        header.Children.Add(configure);

        // Rule rows show only while the group is expanded, and are disabled but still shown when
        // the group is unavailable. Each AlertRuleRow item gets its row from BuildAlertRuleRow.
        var rules = new LazyPage();
        rules.Bind(Visual.IsVisibleProperty, new Binding("IsExpanded"));
        rules.Bind(InputElement.IsEnabledProperty, new Binding("IsAvailable"));
        rules.PageTemplate = new FuncDataTemplate<AlertRuleRow>((_, _) => BuildAlertRuleRow());
        content.Children.Add(rules);

        return panel;
    }
}
