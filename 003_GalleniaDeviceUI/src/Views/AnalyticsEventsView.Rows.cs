using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class AnalyticsEventsView : UserControl
{
    /// <summary>
    /// A camera of the rail: snapshot, name and channel, and the switches that hand it to face and
    /// plate analysis and to attendance. A user's flip goes to the view model, which asks the agent
    /// and then sets the switch from its answer.
    /// </summary>
    private static Control BuildCameraRow()
    {
        var snapshot = new Image { Width = 56, Height = 32, Stretch = Stretch.UniformToFill };
        snapshot.Bind(Image.SourceProperty, new Binding("Snapshot"));
        var name = new TextBlock { FontWeight = FontWeight.SemiBold, TextTrimming = TextTrimming.CharacterEllipsis };
        name.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        var subtitle = new TextBlock { Classes = { "muted" }, FontSize = 12 };
        subtitle.Bind(TextBlock.TextProperty, new Binding("Subtitle"));
        var text = new StackPanel { Spacing = 2, VerticalAlignment = VerticalAlignment.Center, Children = { name, subtitle } };
        Grid.SetColumn(text, 1);

        var analysis = Switch("Enabled", "CanToggle", (row, on) => row.Owner.ChangeChannelAsync(row, on));
        analysis.Bind(ToolTip.TipProperty, new Binding("ToggleHint"));
        var attendance = Switch("AttendanceEnabled", "Enabled", (row, on) => row.Owner.ChangeAttendanceChannelAsync(row, on));
        ToolTip.SetTip(attendance, "حضور و غیاب");
        var switches = new StackPanel { Spacing = 2, Children = { analysis, attendance } };
        Grid.SetColumn(switches, 2);
        return new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 10, Children = { snapshot, text, switches } };
    }

    private static ToggleSwitch Switch(string state, string enabled, Func<AnalyticsCameraViewModel, bool, Task> change)
    {
        var toggle = new ToggleSwitch { OnContent = null, OffContent = null };
        toggle.Bind(ToggleButton.IsCheckedProperty, new Binding(state) { Mode = BindingMode.OneWay });
        toggle.Bind(InputElement.IsEnabledProperty, new Binding(enabled));
        toggle.Click += (_, _) =>
        {
            if (toggle.DataContext is AnalyticsCameraViewModel row) _ = change(row, toggle.IsChecked == true);
        };
        return toggle;
    }
}
