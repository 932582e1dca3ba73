/*
 * Builds the wizard's progress screen in code. A static data template creates a fresh stack
 * holding a check badge, a status title, a progress bar, an error line and a retry button, each
 * bound by name to the DataContext. Icons are set once from application resources when the panel
 * is built, while text, progress, error colour and visibility follow bindings. A second template
 * supplies spaced stack panels for item lists.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views;

public partial class WizardView : UserControl
{
    /// <summary>
    /// Builds a new panel for each item it templates and ignores the item itself. All bindings
    /// resolve against the DataContext, which must expose Status, Progress, Error and
    /// RetryCommand.
    /// </summary>
    public static IDataTemplate ProgressTemplate { get; } =
        new FuncDataTemplate<object>((_, _) => BuildProgressPanel());

    /// <summary>
    /// Each call to the template builds a new StackPanel, so list controls never share one panel
    /// instance.
    /// </summary>
    public static ITemplate<Panel?> ListItemsPanel { get; } =
        new FuncTemplate<Panel?>(() => new StackPanel { Spacing = 8 });

    /// <summary>
    /// Children stack top to bottom in the order they are added: badge, title, progress bar, error
    /// text, retry button.
    /// </summary>
    private static Control BuildProgressPanel()
    {
        var panel = new StackPanel
        {
            Spacing = 16,
            VerticalAlignment = VerticalAlignment.Center,
            MaxWidth = 560
        };

        // Badge with check icon
        var badge = new Border();
        badge.Classes.Add("icon-badge");
        badge.Classes.Add("large");
        var checkIcon = new Symbol();
        SetIcon(checkIcon, "IconCheck");
        checkIcon.Classes.Add("large");
        badge.Child = checkIcon;
        panel.Children.Add(badge);

        // Status
        var title = new TextBlock
        {
            FontSize = 20,
            FontWeight = FontWeight.Bold,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        title.Bind(TextBlock.TextProperty, new Binding("Status"));
        panel.Children.Add(title);

        // Progress
        var progress = new ProgressBar
        {
            Maximum = 100,
            Height = 8
        };
        // With Maximum at 100, Progress is read on a 0–100 scale, so a value of 45 fills 45% of
        // the bar.
        progress.Bind(ProgressBar.ValueProperty, new Binding("Progress"));
        panel.Children.Add(progress);

        // Error text
        var error = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        error.Bind(TextBlock.TextProperty, new Binding("Error"));
        // The foreground follows the Danger resource through an observable, so it updates when the
        // resource resolves or changes instead of being read once.
        error.Bind(TextBlock.ForegroundProperty, error.GetResourceObservable("Danger"));
        // IsNotNull, not IsNullOrEmpty, so an empty Error still shows this text and the
        // retry button.
        error.Bind(Visual.IsVisibleProperty, new Binding("Error") { Converter = ObjectConverters.IsNotNull });
        panel.Children.Add(error);

        // Retry button
        var retry = new Button { HorizontalAlignment = HorizontalAlignment.Center };
        retry.Classes.Add("primary");
        retry.Bind(Button.CommandProperty, new Binding("RetryCommand"));
        // The same null test as the error text keeps the button and the message showing and hiding
        // together.
        retry.Bind(Visual.IsVisibleProperty, new Binding("Error") { Converter = ObjectConverters.IsNotNull });
        var retryContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };
        var refreshIcon = new Symbol();
        SetIcon(refreshIcon, "IconRefresh");
        retryContent.Children.Add(refreshIcon);
        retryContent.Children.Add(new TextBlock
        {
            Text = "تلاش دوباره",
            VerticalAlignment = VerticalAlignment.Center
        });
        retry.Content = retryContent;
        panel.Children.Add(retry);

        return panel;
    }

    private static void SetIcon(Symbol symbol, string key)
    {
        // The lookup uses application-level resources rather than the symbol's own tree, so it
        // works before the symbol is attached; with no application or no matching key the icon is
        // left unset without error.
        var app = Application.Current;
        if (app != null && app.TryFindResource(key, out var data))
            symbol.SetValue(Symbol.DataProperty, data);
    }
}
