/*
 * Builds in code the templates an export sheet uses to list cameras and export items. The
 * chip-list panel wraps chips horizontally, and each chip is a toggle button whose bindings read
 * the item set as its DataContext: a dot from Brush, a label from Title, and a check icon. The
 * templates are static and shared, but each factory runs once per item, so every item gets its own
 * controls.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views;

public partial class ExportSheet : UserControl
{
    /// <summary>
    /// Chips flow left to right and wrap, with 8 units between chips and between rows.
    /// </summary>
    private static readonly ITemplate<Panel?> CameraChipsPanelTemplate = new FuncTemplate<Panel?>(() => new WrapPanel
    {
        Orientation = Orientation.Horizontal,
        ItemSpacing = 8,
        LineSpacing = 8
    });

    /// <summary>
    /// The data argument is ignored because the chip's bindings resolve against the item once it
    /// becomes the DataContext.
    /// </summary>
    private static readonly IDataTemplate CameraChipTemplate = new FuncDataTemplate<object>((_, _) => BuildCameraChip());

    private static readonly IDataTemplate ExportItemTemplate = new FuncDataTemplate<object>((_, _) =>
    {
        // Long labels are cut off with an ellipsis instead of wrapping.
        var text = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        // Each export item must expose Label for this binding to show text.
        text.Bind(TextBlock.TextProperty, new Binding("Label"));
        return text;
    });

    private static Control BuildCameraChip()
    {
        var chip = new ToggleButton();
        chip.Classes.Add("cam-chip");
        // IsChecked binds two-way by default, so tapping a chip writes ExportSelected back to its
        // item.
        chip.Bind(ToggleButton.IsCheckedProperty, new Binding("ExportSelected"));
        // The chip's content is a panel, so the accessible name is set explicitly from
        // Title.
        chip.Bind(AutomationProperties.NameProperty, new Binding("Title"));
        ToolTip.SetTip(chip, "برای حذف یا افزودن به خروجی بزنید");

        var content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };
        chip.Content = content;

        var dot = new Ellipse
        {
            Width = 10,
            Height = 10
        };
        // The dot takes its fill from the item's Brush.
        dot.Bind(Shape.FillProperty, new Binding("Brush"));
        dot.VerticalAlignment = VerticalAlignment.Center;
        content.Children.Add(dot);

        var label = new TextBlock();
        label.Bind(TextBlock.TextProperty, new Binding("Title"));
        label.FontSize = 13;
        label.VerticalAlignment = VerticalAlignment.Center;
        content.Children.Add(label);

        var check = new Symbol();
        // The icon geometry is looked up from the "IconCheck" resource through the chip's place in
        // the visual tree.
        check.Bind(Symbol.DataProperty, check.GetResourceObservable("IconCheck"));
        check.Classes.Add("small");
        check.Classes.Add("accent");
        check.VerticalAlignment = VerticalAlignment.Center;
        // Bound to the same ExportSelected as the toggle, so the check mark only shows while the
        // camera is included.
        check.Bind(Visual.IsVisibleProperty, new Binding("ExportSelected"));
        content.Children.Add(check);

        return chip;
    }
}
