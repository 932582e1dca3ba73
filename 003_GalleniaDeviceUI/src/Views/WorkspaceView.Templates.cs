/*
 * Supplies shared Avalonia templates for the workspace view: a horizontal wrap panel, a
 * three-column uniform grid, a stack panel with 6-unit spacing, an inline startup view, and a data
 * template that renders each item as a label/value row. The templates are static and shared across
 * instances, but each one builds fresh controls whenever it is applied. The constructor loads the
 * markup before wiring sections.
 */
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Views.SystemSettings;

namespace Gallenia.Device.UI.Views;

public partial class WorkspaceView : UserControl
{
    private static ITemplate<Panel?> WrapItemsPanel { get; } =
        new FuncTemplate<Panel?>(() => new WrapPanel
        {
            Orientation = Orientation.Horizontal
        });

    private static ITemplate<Panel?> ThreeColumnItemsPanel { get; } =
        new FuncTemplate<Panel?>(() => new UniformGrid
        {
            Columns = 3
        });

    /// <summary>
    /// Ignores the item and name scope arguments; the row's text comes from bindings to Label and
    /// Value resolved on the item's data context.
    /// </summary>
    private static IDataTemplate InfoRowTemplate { get; } =
        new FuncDataTemplate<object>((_, _) => BuildInfoRow());

    private static ITemplate<Panel?> SpacedStackPanel { get; } =
        new FuncTemplate<Panel?>(() => new StackPanel
        {
            Spacing = 6
        });

    private static ITemplate<Control> StartupInlineTemplate { get; } =
        new FuncTemplate<Control>(() =>
        {
            var startupView = new StartupView();
            // Tags the embedded view with the system-inline class so styles can select it.
            startupView.Classes.Add("system-inline");
            return startupView;
        });

    public WorkspaceView()
    {
        InitializeComponent();
        // Runs after InitializeComponent so the markup-defined control tree is loaded first.
        WireSections();
    }

    private static Control BuildInfoRow()
    {
        var caption = new TextBlock
        {
            FontSize = 11,
            TextWrapping = TextWrapping.Wrap
        };
        caption.Classes.Add("muted");
        caption.Bind(TextBlock.TextProperty, new Binding("Label"));

        var value = new TextBlock
        {
            FontWeight = FontWeight.SemiBold,
            FontSize = 13
        };
        value.Bind(TextBlock.TextProperty, new Binding("Value"));

        var content = new StackPanel
        {
            Spacing = 3
        };
        content.Children.Add(caption);
        content.Children.Add(value);

        var row = new Border
        {
            Padding = new Thickness(8),
            Margin = new Thickness(3),
            Child = content
        };
        row.Classes.Add("glass-row");
        return row;
    }
}
