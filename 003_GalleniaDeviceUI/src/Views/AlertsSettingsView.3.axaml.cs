/*
 * Builds a camera settings view where each alert choice appears as a fixed-size cell: a label of
 * up to two lines above either a checkbox or a lock icon, depending on whether the choice is
 * editable. Checkbox changes anywhere in the view bubble up to one handler, which passes the
 * choice's key and new state to the camera config view model. The shared cell template builds its
 * controls in code and binds them to the choice's Label, IsOn, IsEditable and LockReason.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

/// <summary>Camera ▸ فراخوان‌ها — which alert topics & priorities a camera sends.</summary>
public partial class AlertsSettingsView : UserControl
{
    /// <summary>
    /// Both lambda arguments are ignored, so each use builds a new control tree whose bindings
    /// resolve against the cell's DataContext.
    /// </summary>
    public static readonly FuncDataTemplate<AlertChoiceVm> AlertCellTemplate = new((_, _) => BuildAlertCell());

    public AlertsSettingsView()
    {
        InitializeComponent();
        // One bubbling handler catches every CheckBox in the view, including those built by the
        // template, so no box needs its own wiring.
        AddHandler(CheckBox.IsCheckedChangedEvent, OnChanged, RoutingStrategies.Bubble);
    }

    void OnChanged(object? s, RoutedEventArgs e)
    {
        // Changes are ignored unless the box is bound to an AlertChoiceVm and the view to a
        // CameraConfigVm; an unset (null) check state counts as off.
        if (e.Source is CheckBox cb && cb.DataContext is AlertChoiceVm v && DataContext is CameraConfigVm vm)
            vm.SetAlert(v.Key, cb.IsChecked == true);
    }

    static Control BuildAlertCell()
    {
        var grid = new Grid
        {
            Width = 100,
            Height = 74,
            RowDefinitions = new RowDefinitions("38,36"),
        };

        var title = new TextBlock
        {
            MaxLines = 2,
            TextTrimming = TextTrimming.CharacterEllipsis,
            Margin = new Thickness(4, 0, 4, 0),
        };
        title.Bind(TextBlock.TextProperty, new Binding("Label"));
        title.Classes.Add("am-h");
        title.Bind(ToolTip.TipProperty, new Binding("Label"));
        grid.Children.Add(title);

        var cell = new Panel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetRow(cell, 1);
        grid.Children.Add(cell);

        var tick = new CheckBox();
        tick.Classes.Add("am-tick");
        tick.Bind(CheckBox.IsCheckedProperty, new Binding("IsOn"));
        tick.Bind(InputElement.IsEnabledProperty, new Binding("IsEditable"));
        // The lock box binds the negation, so each cell shows either the tick or the lock, never
        // both.
        tick.Bind(Visual.IsVisibleProperty, new Binding("IsEditable"));
        ToolTip.SetTip(tick, "همهٔ دوربین\u200Cها");
        tick.Bind(AutomationProperties.NameProperty, new Binding("Label"));
        cell.Children.Add(tick);

        // A transparent background makes the padded area respond to the pointer, so the lock
        // reason tooltip shows across the whole box.
        var lockBox = new Border
        {
            Background = Brushes.Transparent,
            Padding = new Thickness(6),
        };
        lockBox.Bind(Visual.IsVisibleProperty, new Binding("!IsEditable"));
        lockBox.Bind(ToolTip.TipProperty, new Binding("LockReason"));

        var lockIcon = new Symbol();
        lockIcon.SetValue(Symbol.DataProperty, Application.Current?.FindResource("IconLock"));
        lockIcon.Classes.Add("small");
        lockIcon.Classes.Add("warning");
        lockBox.Child = lockIcon;
        cell.Children.Add(lockBox);

        return grid;
    }
}
