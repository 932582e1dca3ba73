/*
 * Builds, in code, the templates that show alarm schedule rows and alarm choice chips in the
 * alarms view. Each schedule row is a four-column grid: a check box bound to the row's Name and
 * Enabled, then Start and End text boxes that are disabled while Enabled is false. Each alarm
 * choice becomes a toggle chip bound to Selected, Enabled, Label and LockLabel, with a lock icon
 * shown when Locked. The choice template needs this view instance to find its icon resource.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Layout;
using System.Runtime.InteropServices;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;
using Avalonia.Input;

namespace Gallenia.Device.UI.Views;

public partial class AlarmsView : UserControl
{
    /// <summary>
    /// The presenter gets a transparent but non-null background, so its whole area takes pointer
    /// hits, not only the drawn content.
    /// </summary>
    internal static readonly IControlTemplate ContentHostTemplate = new FuncControlTemplate<ContentControl>((_, _) =>
    {
        var presenter = new ContentPresenter();
        presenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
        presenter.SetValue(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), BindingPriority.Template);
        return presenter;
    });

    internal static readonly IDataTemplate ScheduleRowTemplate =
        new FuncDataTemplate<AlertScheduleRow>((_, _) => BuildScheduleRow());

    /// <summary>
    /// A new template is made on each read, and it is an instance member because BuildAlarmChoice
    /// resolves the icon through this view's FindResource.
    /// </summary>
    internal IDataTemplate AlarmChoiceTemplate =>
        new FuncDataTemplate<AlarmChoice>((_, _) => BuildAlarmChoice());

    private static Control BuildScheduleRow()
    {
        // The columns hold the check box, start box, separator and end box, so with 8 spacing a
        // row is 108+88+32+88+24 = 340 wide.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("108,88,32,88"),
            ColumnSpacing = 8,
            Margin = new Thickness(0, 0, 0, 6)
        };

        // This stays in column 0 because no column is set.
        var enabled = new CheckBox
        {
            [!ContentControl.ContentProperty] = new Binding("Name"),
            [!ToggleButton.IsCheckedProperty] = new Binding("Enabled")
        };
        grid.Children.Add(enabled);

        grid.Children.Add(CreateTimeBox(1, "Start", "ساعت آغاز"));

        var separator = new TextBlock
        {
            Text = "تا",
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        Grid.SetColumn(separator, 2);
        grid.Children.Add(separator);

        grid.Children.Add(CreateTimeBox(3, "End", "ساعت پایان"));

        return grid;
    }

    private static TextBox CreateTimeBox(int column, string path, string automationName)
    {
        // Binding IsEnabled to Enabled disables the times while the row's check box is cleared,
        // and left-to-right flow keeps the time text in that order whatever the view's direction.
        var box = new TextBox
        {
            [!TextBox.TextProperty] = new Binding(path),
            FlowDirection = FlowDirection.LeftToRight,
            TextAlignment = TextAlignment.Center,
            [!InputElement.IsEnabledProperty] = new Binding("Enabled")
        };
        box.Classes.Add("a-input");
        Grid.SetColumn(box, column);
        AutomationProperties.SetName(box, automationName);
        return box;
    }

    private Control BuildAlarmChoice()
    {
        var lockIcon = new Symbol
        {
            Width = 12,
            Height = 12,
            [!Visual.IsVisibleProperty] = new Binding("Locked")
        };
        // The icon resource is looked up once when each chip is built and stored as a plain value.
        lockIcon.SetValue(Symbol.DataProperty, this.FindResource("IconLock"));

        var title = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("Label"),
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 13
        };

        // The automation name follows Label, so assistive tools get the same text the chip shows.
        var chip = new ToggleButton
        {
            [!ToggleButton.IsCheckedProperty] = new Binding("Selected"),
            [!InputElement.IsEnabledProperty] = new Binding("Enabled"),
            [!ToolTip.TipProperty] = new Binding("LockLabel"),
            Margin = new Thickness(0, 0, 6, 6),
            [!AutomationProperties.NameProperty] = new Binding("Label"),
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 6,
                Children = { lockIcon, title }
            }
        };
        chip.Classes.Add("cam-chip");
        return chip;
    }
}
