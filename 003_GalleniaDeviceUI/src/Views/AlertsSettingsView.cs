/*
 * Builds, in code, the detail panel for one alert rule: check boxes, text boxes and a combo box,
 * each bound by path to properties of the DataContext the panel inherits. Several rows show or
 * hide through boolean properties (Always negated, IsOffline, HasMedia, IsKnown, IsPlate), so one
 * panel can serve different rule kinds. The static helpers Text, Input and Field make styled
 * labels, bound text boxes and label-over-input stacks. The schedule row template is looked up
 * from resources while the panel is built, so it must be reachable from this control at that
 * moment.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Gallenia.Device.UI;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

/// <summary>قواعد اعلان: تب تنظیمات → هشدارها.</summary>
public partial class AlertsSettingsView : UserControl
{
    private StackPanel BuildAlertRuleDetails()
    {
        var details = new StackPanel { Name = "AlertRuleDetails", Spacing = 12 };

        var always = new CheckBox { Content = "همیشه" };
        always[!ToggleButton.IsCheckedProperty] = new Binding("Always");
        details.Children.Add(always);

        var schedule = new StackPanel { Spacing = 6 };
        // The leading "!" negates Always, so the schedule rows show only while the always-on box
        // is unchecked.
        schedule[!Visual.IsVisibleProperty] = new Binding("!Always");
        schedule.Children.Add(Text("ساعت\u200Cهای مشخص، تهران", "label"));
        schedule.Children.Add(Text("پایان زودتر از آغاز، تا صبح روز بعد ادامه دارد", "muted"));
        var scheduleRows = new ItemsControl();
        scheduleRows[!ItemsControl.ItemsSourceProperty] = new Binding("Schedule");
        // If no resource is found, or it is not an IDataTemplate, ItemTemplate stays null and the
        // rows fall back to the control's default item display.
        if (this.TryFindResource("ScheduleRow", out var rowTemplate))
            scheduleRows.ItemTemplate = rowTemplate as IDataTemplate;
        schedule.Children.Add(scheduleRows);
        details.Children.Add(schedule);

        var limits = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*"), ColumnSpacing = 12 };
        Adapt.SetCollapse(limits, "phone:1");
        limits.Children.Add(Field("فاصلهٔ اعلان، ثانیه", Input("Cooldown")));
        var dailyCap = Field("سقف روزانهٔ این دسته", Input("Cap"));
        // Cooldown stays in the default column 0, and the daily cap goes beside it in column 1.
        Grid.SetColumn(dailyCap, 1);
        limits.Children.Add(dailyCap);
        details.Children.Add(limits);

        var offline = Field("اعلان پس از چند دقیقه قطعی", Input("OfflineMinutes"));
        offline[!Visual.IsVisibleProperty] = new Binding("IsOffline");
        details.Children.Add(offline);

        var snapshot = new CheckBox { Content = "تصویر همراه پیام" };
        snapshot[!Visual.IsVisibleProperty] = new Binding("HasMedia");
        snapshot[!ToggleButton.IsCheckedProperty] = new Binding("Photo");
        details.Children.Add(snapshot);

        // The label column takes whatever width is left after the combo box's fixed 180-pixel
        // column.
        var clip = new Grid { ColumnDefinitions = new ColumnDefinitions("*,180"), ColumnSpacing = 12 };
        Adapt.SetCollapse(clip, "phone:1");
        // The snapshot box and this clip row share HasMedia, so they appear and disappear
        // together.
        clip[!Visual.IsVisibleProperty] = new Binding("HasMedia");
        var clipLabel = Text("کلیپ پس از رویداد", "label");
        clipLabel.VerticalAlignment = VerticalAlignment.Center;
        clip.Children.Add(clipLabel);
        var clipChoices = new ComboBox { Height = 38 };
        Grid.SetColumn(clipChoices, 1);
        clipChoices[!ItemsControl.ItemsSourceProperty] = new Binding("Clips");
        clipChoices[!SelectingItemsControl.SelectedItemProperty] = new Binding("Clip");
        // The template only applies to AlertClipChoice items; items of another type in Clips would
        // not use it.
        clipChoices.ItemTemplate = new FuncDataTemplate<AlertClipChoice>((choice, _) => BuildClipChoiceItem(choice));
        clip.Children.Add(clipChoices);
        details.Children.Add(clip);

        var groupsInput = Input("Groups");
        groupsInput.Watermark = "کارکنان، خانواده";
        var groups = Field("گروه\u200Cهای منتخب؛ خالی یعنی همه", groupsInput);
        groups[!Visual.IsVisibleProperty] = new Binding("IsKnown");
        details.Children.Add(groups);

        var plates = Field("فهرست پلاک؛ جداشده با ویرگول، خالی یعنی همه", Input("Plates"));
        plates[!Visual.IsVisibleProperty] = new Binding("IsPlate");
        details.Children.Add(plates);

        return details;
    }

    private static TextBlock Text(string text, string styleClass)
    {
        var block = new TextBlock { Text = text };
        block.Classes.Add(styleClass);
        return block;
    }

    /// <summary>
    /// The a-input class lets styles target these boxes; the binding path names a property on the
    /// inherited DataContext.
    /// </summary>
    private static TextBox Input(string path)
    {
        var input = new TextBox();
        input.Classes.Add("a-input");
        input[!TextBox.TextProperty] = new Binding(path);
        return input;
    }

    /// <summary>
    /// Places the label above the control with 5 units between them, so each field reads as a
    /// single block.
    /// </summary>
    private static StackPanel Field(string label, Control input)
    {
        var field = new StackPanel { Spacing = 5 };
        field.Children.Add(Text(label, "label"));
        field.Children.Add(input);
        return field;
    }
}
