using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class AlertsSettingsView : UserControl
{
    private static object CreateScheduleRowTemplate() => AlarmsView.ScheduleRowTemplate;

    private static Panel CreateAlertColumnsPanel() => new StackPanel { Orientation = Orientation.Horizontal };

    private static Control BuildClipChoiceItem(AlertClipChoice choice) => new TextBlock { Text = choice?.Label };

    private static Control BuildAlertFilterItem(AlertMatrixFilter filter, INameScope scope) => new TextBlock { Text = filter?.Label };

    private Control BuildAlertMatrixRow(AlertMatrixRow row, INameScope scope) => BuildCameraRow();

    /// <summary>The tick box of the "am-tick" style: a rounded box with a check mark while ticked.</summary>
    private static Control BuildTickTemplate(CheckBox box, INameScope scope)
    {
        var check = new Avalonia.Controls.Shapes.Path
        {
            Name = "Check",
            Data = Geometry.Parse("M4.5 10 L8.3 13.8 L15.5 6.5"),
            StrokeThickness = 2.3,
            StrokeLineCap = PenLineCap.Round,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            [!Shape.StrokeProperty] = new DynamicResourceExtension("OnAccent"),
            [!Visual.IsVisibleProperty] = new TemplateBinding(ToggleButton.IsCheckedProperty) { Converter = ObjectConverters.Equal, ConverterParameter = true },
        };
        var frame = new Border
        {
            Name = "Box",
            Width = 21,
            Height = 21,
            CornerRadius = new CornerRadius(6),
            BorderThickness = new Thickness(1.6),
            [!Border.BorderBrushProperty] = new DynamicResourceExtension("InputEdge"),
            Child = check,
        };
        frame[!Border.BackgroundProperty] = new TemplateBinding(ToggleButton.IsCheckedProperty)
        {
            Converter = new FuncValueConverter<bool?, IBrush?>(on => on == true ? Application.Current?.FindResource("GalleniaTealBrush") as IBrush : Brushes.Transparent)
        };
        scope.Register("Box", frame);
        scope.Register("Check", check);
        return frame;
    }

    /// <summary>A column head of the matrix: the alert's name over a tick that sets it for every camera.</summary>
    private static Control BuildAlertColumnHeader(AlertRuleRow rule, INameScope scope)
    {
        var title = new TextBlock { Text = rule.Name, MaxLines = 2, TextTrimming = TextTrimming.CharacterEllipsis, Classes = { "am-h" } };
        ToolTip.SetTip(title, rule.Name);
        var all = new CheckBox { Classes = { "am-tick" }, IsThreeState = true };
        all.Bind(ToggleButton.IsCheckedProperty, new Binding("AllCamerasSelected"));
        all.Bind(InputElement.IsEnabledProperty, new Binding("Licensed"));
        all.Bind(ToolTip.TipProperty, new Binding("LockLabel"));
        AutomationProperties.SetName(all, rule.Name);
        Grid.SetRow(all, 1);
        return new Grid { Width = 100, Height = 74, RowDefinitions = new RowDefinitions("38,36"), Children = { title, all } };
    }

    /// <summary>One alert's settings: its name, on/off, and the details it opens.</summary>
    private Control BuildAlertCategory(AlertRuleRow rule, INameScope scope)
    {
        var name = new TextBlock { Text = rule.Name, FontWeight = FontWeight.Bold, VerticalAlignment = VerticalAlignment.Center };
        var summary = new TextBlock { Classes = { "muted" }, FontSize = 12 };
        summary.Bind(TextBlock.TextProperty, new Binding("CameraSummary"));
        var locked = new TextBlock { Classes = { "muted" }, FontSize = 12 };
        locked.Bind(TextBlock.TextProperty, new Binding("LockLabel"));
        locked.Bind(Visual.IsVisibleProperty, new Binding("!Licensed"));
        var text = new StackPanel { Spacing = 3, Children = { name, summary, locked } };
        var enabled = new ToggleSwitch { OnContent = null, OffContent = null, VerticalAlignment = VerticalAlignment.Center };
        enabled.Bind(ToggleButton.IsCheckedProperty, new Binding("Enabled"));
        enabled.Bind(InputElement.IsEnabledProperty, new Binding("Licensed"));
        AutomationProperties.SetName(enabled, rule.Name);
        Grid.SetColumn(enabled, 1);
        var details = new Button { Classes = { "ghost", "compact" }, Content = "تنظیم" };
        details.Bind(Button.CommandProperty, new Binding("ToggleDetailsCommand"));
        Grid.SetColumn(details, 2);
        var body = BuildAlertRuleDetails();
        body.Bind(Visual.IsVisibleProperty, new Binding("Expanded"));
        return new Border
        {
            Classes = { "a-panel" },
            Margin = new Thickness(0, 0, 0, 8),
            Padding = new Thickness(14, 10),
            Child = new StackPanel
            {
                Spacing = 8,
                Children =
                {
                    new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"), ColumnSpacing = 12, Children = { text, enabled, details } },
                    body
                }
            }
        };
    }

    /// <summary>A logged alert: what and when, its delivery state, photo, and an acknowledge for alarms.</summary>
    private Control BuildAlertHistoryRow(AlertHistoryRow row, INameScope scope)
    {
        var photo = new Image { Width = 96, Height = 54, Stretch = Stretch.UniformToFill };
        photo.Bind(Image.SourceProperty, new Binding("Photo"));
        photo.Bind(Visual.IsVisibleProperty, new Binding("HasPhoto"));
        var title = new TextBlock { FontWeight = FontWeight.Bold, TextWrapping = TextWrapping.Wrap };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        var lines = new StackPanel { Spacing = 2, Children = { title } };
        foreach (var path in new[] { "Subtitle", "Message", "Time", "State", "AckText" })
        {
            var line = new TextBlock { Classes = { "muted" }, FontSize = 12, TextWrapping = TextWrapping.Wrap };
            line.Bind(TextBlock.TextProperty, new Binding(path));
            line.Bind(Visual.IsVisibleProperty, new Binding(path) { Converter = StringConverters.IsNotNullOrEmpty });
            lines.Children.Add(line);
        }
        var acknowledge = new Button { Classes = { "compact" }, Content = "دیدم", HorizontalAlignment = HorizontalAlignment.Left };
        acknowledge.Bind(Visual.IsVisibleProperty, new Binding("CanAcknowledge"));
        acknowledge.Bind(Button.CommandProperty, new Binding("DataContext.AcknowledgeAlertCommand") { Source = this });
        acknowledge.CommandParameter = row;
        lines.Children.Add(acknowledge);
        Grid.SetColumn(lines, 1);
        return new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), ColumnSpacing = 10, Children = { photo, lines } };
    }
}
