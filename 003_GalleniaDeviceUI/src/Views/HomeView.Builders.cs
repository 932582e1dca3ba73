/*
 * Builds, in code, the pieces that HomeView uses as item templates: grid preset buttons, name
 * texts, a horizontal items panel and channel layout buttons. Each builder returns a new control
 * tree whose plain bindings resolve against the current item. Commands and the current layout
 * selection come from the element named "Root", so the item can be passed as the command
 * parameter. The layout button builder is an instance method because it looks up the
 * "LayoutSelected" and "Presentation" resources from this view, while the other builders are
 * static. The file also registers a nullable DpiDensity attached property.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

// ═══════════════════════════════════════════════════════════════════════════════
// HomeView
// ═══════════════════════════════════════════════════════════════════════════════
public partial class HomeView : UserControl
{
    // ───── DPI (type) attached property, registered on HomeView ───────────
    public static readonly AttachedProperty<float?> DpiDensityProperty =
        AvaloniaProperty.RegisterAttached<HomeView, Control, float?>("DpiDensity");

    /// <summary>
    /// Controls on which the property was never set read null, its default.
    /// </summary>
    public static void SetDpiDensity(Control c, float? v) => c.SetValue(DpiDensityProperty, v);
    public static float? GetDpiDensity(Control c) => c.GetValue(DpiDensityProperty);

    // ───── Grid preset button: grid glyph above a label ───────────
    private static Control BuildGridPresetButton()
    {
        var button = new Button
        {
            MinWidth = 40,
            Padding = new Thickness(7, 6, 7, 6),
        };
        button.Classes.Add("segment");
        // Adds the "active" style class while the item's IsActive is true and removes it
        // otherwise.
        button.BindClass("active", new Binding("IsActive"), null);
        button.Bind(ToolTip.TipProperty, new Binding("Tooltip"));
        // ElementName "Root" makes the path start at the root element, so the command comes from
        // the view's data context rather than from the item.
        button.Bind(Button.CommandProperty, new Binding("DataContext.SelectGridCommand") { ElementName = "Root" });
        // An empty Binding resolves to the item itself, so the command receives the preset that
        // was clicked.
        button.Bind(Button.CommandParameterProperty, new Binding());

        var glyph = new GridGlyph
        {
            Width = 26,
            Height = 15,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        glyph.Bind(GridGlyph.ColumnsProperty, new Binding("Columns"));
        glyph.Bind(GridGlyph.RowsProperty, new Binding("Rows"));
        glyph.Bind(GridGlyph.BigProperty, new Binding("Big"));

        var label = new TextBlock
        {
            FontSize = 10,
            HorizontalAlignment = HorizontalAlignment.Center,
            FlowDirection = FlowDirection.LeftToRight,
        };
        label.Bind(TextBlock.TextProperty, new Binding("Label"));

        button.Content = new StackPanel
        {
            Spacing = 3,
            Children = { glyph, label },
        };
        return button;
    }

    // ───── Plain name text ───────────
    private static Control BuildNameText()
    {
        // Long names end with an ellipsis, whereas the display name text below is not trimmed.
        var text = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        text.Bind(TextBlock.TextProperty, new Binding("Name"));
        return text;
    }

    // ───── Display name text ───────────
    private static Control BuildDisplayNameText()
    {
        var text = new TextBlock();
        text.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        return text;
    }

    // ───── Horizontal items panel ───────────
    private static Control BuildHorizontalItemsPanel()
    {
        var panel = new StackPanel();
        // Template priority sits above style values but below local values, so a value set
        // directly on the panel still overrides these defaults.
        panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
        panel.SetValue(StackPanel.SpacingProperty, 2d, BindingPriority.Template);
        return panel;
    }

    // ───── Channel layout button: layout icon beside its name ───────────
    private Control BuildLayoutButton()
    {
        var button = new Button
        {
            MinWidth = 34,
            Padding = new Thickness(7, 5, 7, 5),
        };
        button.Classes.Add("segment");
        button.Bind(Button.CommandProperty, new Binding("DataContext.SelectLayoutCommand") { ElementName = "Root" });
        button.Bind(Button.CommandParameterProperty, new Binding());
        ToolTip.SetTip(button, "چیدمان کانال\u200Cها");

        // Passes both the item and the current SelectedLayout to the LayoutSelected converter,
        // whose result sets DesignState.Active on the button.
        var selected = new MultiBinding
        {
            Converter = (IMultiValueConverter?)this.FindResource("LayoutSelected"),
            Bindings =
            {
                new Binding(),
                new Binding("DataContext.SelectedLayout") { ElementName = "Root" },
            },
        };
        button.Bind(DesignState.ActiveProperty, selected);

        var icon = new Symbol();
        // The item goes to the Presentation converter with parameter "layout-icon", which supplies
        // the symbol's data.
        icon.Bind(Symbol.DataProperty, new Binding
        {
            Converter = (IValueConverter?)this.FindResource("Presentation"),
            ConverterParameter = "layout-icon",
        });

        var label = new TextBlock { FontSize = 11 };
        // Binds to the item itself, so the label shows the layout value as its text.
        label.Bind(TextBlock.TextProperty, new Binding());

        button.Content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            Children = { icon, label },
        };
        return button;
    }
}
