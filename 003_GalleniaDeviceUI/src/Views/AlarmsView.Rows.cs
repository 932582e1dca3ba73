using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class AlarmsView : UserControl
{
    private object BuildScheduleRowResource() => ScheduleRowTemplate;

    private object BuildChoiceChipResource() => AlarmChoiceTemplate;

    private Control BuildEditorView(AlarmEditor editor) => BuildAlarmEditor();

    /// <summary>
    /// One saved rule: severity bar, name and what it watches, its on/off switch, edit and a delete
    /// that asks once more on the row itself.
    /// </summary>
    private static Control BuildAlarmRowView(AlarmRow row)
    {
        var bar = new Border { Classes = { "alarm-bar" }, Width = 4 };
        bar.BindClass("critical", new Binding("IsCritical"), null!);
        bar.BindClass("important", new Binding("IsImportant"), null!);

        var name = Bound(new TextBlock { FontWeight = FontWeight.Bold, FontSize = 15 }, TextBlock.TextProperty, "Name");
        var severity = Bound(new TextBlock { Classes = { "muted" } }, TextBlock.TextProperty, "SeverityLabel");
        var text = Stack(4,
            new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10, Children = { name, severity } },
            Bound(new TextBlock { TextWrapping = TextWrapping.Wrap }, TextBlock.TextProperty, "Triggers"),
            Bound(new TextBlock { Classes = { "muted" }, TextWrapping = TextWrapping.Wrap }, TextBlock.TextProperty, "Where"),
            Bound(new TextBlock { Classes = { "muted" }, TextWrapping = TextWrapping.Wrap }, TextBlock.TextProperty, "When"),
            Bound(new TextBlock { Classes = { "muted" }, TextWrapping = TextWrapping.Wrap }, TextBlock.TextProperty, "To"));
        Grid.SetColumn(text, 1);

        var enabled = Bound(new ToggleSwitch { OnContent = "روشن", OffContent = "خاموش" }, ToggleButton.IsCheckedProperty, "Enabled");
        var edit = Bound(new Button { Classes = { "compact" }, Content = "ویرایش" }, Button.CommandProperty, "EditCommand");
        var delete = Bound(new Button { Classes = { "compact" }, Content = "حذف" }, Button.CommandProperty, "DeleteCommand");
        delete.Bind(IsVisibleProperty, new Binding("!ConfirmingDelete"));
        var confirm = Bound(new Button { Classes = { "compact", "danger" }, Content = "حذف شود" }, Button.CommandProperty, "DeleteCommand");
        confirm.Bind(IsVisibleProperty, new Binding("ConfirmingDelete"));
        var keep = Bound(new Button { Classes = { "compact" }, Content = "بماند" }, Button.CommandProperty, "KeepAlarmCommand");
        keep.Bind(IsVisibleProperty, new Binding("ConfirmingDelete"));
        var actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            VerticalAlignment = VerticalAlignment.Center,
            Children = { enabled, edit, delete, confirm, keep }
        };
        Grid.SetColumn(actions, 2);

        return new Border
        {
            Classes = { "a-panel" },
            Margin = new Thickness(0, 0, 0, 10),
            Padding = new Thickness(14, 12),
            Child = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 12, Children = { bar, text, actions } }
        };
    }

    private static Control BuildPickButtonTemplate(Button button, INameScope scope) => new ContentPresenter
    {
        Name = "PART_ContentPresenter",
        [!ContentPresenter.ContentProperty] = new TemplateBinding(ContentControl.ContentProperty),
        [!ContentPresenter.PaddingProperty] = new TemplateBinding(TemplatedControl.PaddingProperty),
        Background = Brushes.Transparent,
    }.RegisterInNameScope(scope);

    private static Panel BuildSelectedCameraChipsPanel() => new WrapPanel { Orientation = Orientation.Horizontal };
    private static Panel BuildFolderChoicesPanel() => new WrapPanel { Orientation = Orientation.Horizontal };
    private static Panel BuildCameraGalleryPanel() => new WrapPanel { Orientation = Orientation.Horizontal };
    private static Panel BuildRecipientsPanel() => new WrapPanel { Orientation = Orientation.Horizontal };

    /// <summary>A trigger group: its title over its chips, which use the shared choice chip.</summary>
    private Control BuildTriggerGroupItem() => Stack(4,
        Bound(new TextBlock { Classes = { "muted" } }, TextBlock.TextProperty, "Title"),
        Bound(new ItemsControl
        {
            ItemTemplate = AlarmChoiceTemplate,
            ItemsPanel = new FuncTemplate<Panel?>(() => new WrapPanel { Orientation = Orientation.Horizontal })
        }, ItemsControl.ItemsSourceProperty, "Choices"));

    /// <summary>A chosen camera in the tray above the gallery; a tap takes it out.</summary>
    private static Control BuildSelectedCameraChip()
    {
        var chip = Bound(new Button { Classes = { "tray-chip" }, Margin = new Thickness(0, 0, 6, 6) }, ContentControl.ContentProperty, "Name");
        chip.Bind(Button.CommandProperty, new Binding("ToggleCommand"));
        ToolTip.SetTip(chip, "حذف از انتخاب");
        return chip;
    }

    /// <summary>A camera folder filter; the editor's ChooseFolder makes it the active one.</summary>
    private static Control BuildFolderChoice()
    {
        var folder = Bound(new Button { Classes = { "tray-chip" }, Margin = new Thickness(0, 0, 6, 6) }, ContentControl.ContentProperty, "Label");
        folder.BindClass("active", new Binding("Active"), null!);
        folder.Bind(Button.CommandProperty, new Binding("DataContext.ChooseFolderCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(ItemsControl) }
        });
        folder.Bind(Button.CommandParameterProperty, new Binding());
        return folder;
    }

    /// <summary>A gallery tile: snapshot, name and host or zone text; a tap toggles it, the zone button draws.</summary>
    private static Control BuildCameraTile()
    {
        var picture = Bound(new Image { Stretch = Stretch.UniformToFill }, Image.SourceProperty, "Thumbnail");
        var preview = new Panel { Height = 110, Children = { picture } };
        var pick = Bound(new Button { Classes = { "cam-pick" }, Content = preview }, Button.CommandProperty, "ToggleCommand");
        pick.Bind(AutomationProperties.NameProperty, new Binding("Name"));

        var host = Bound(new TextBlock { Classes = { "muted", "latin" }, FontSize = 12 }, TextBlock.TextProperty, "HostText");
        host.Bind(IsVisibleProperty, new Binding("ShowHost"));
        var zone = Bound(new Button { Classes = { "tile-zone" } }, ContentControl.ContentProperty, "ZoneText");
        zone.Bind(Button.CommandProperty, new Binding("DrawCommand"));
        zone.Bind(IsVisibleProperty, new Binding("ShowZone"));
        var tile = new Border
        {
            Classes = { "cam-tile" },
            Width = 196,
            Margin = new Thickness(0, 0, 10, 10),
            Child = Stack(4, pick,
                Bound(new TextBlock { FontWeight = FontWeight.SemiBold, Margin = new Thickness(8, 0) }, TextBlock.TextProperty, "Name"),
                host, zone)
        };
        tile.BindClass("chosen", new Binding("Chosen"), null!);
        tile.BindClass("off", new Binding("Off"), null!);
        return tile;
    }

    /// <summary>A named zone of the camera being drawn: choose it, its box count, remove it.</summary>
    private static Control BuildZoneRow()
    {
        var name = Bound(new Button { Classes = { "compact" } }, ContentControl.ContentProperty, "Name");
        name.Bind(Button.CommandProperty, new Binding("ChooseCommand"));
        var inAlarm = Bound(new CheckBox { Content = "در این هشدار" }, ToggleButton.IsCheckedProperty, "InAlarm");
        var remove = Bound(new Button { Classes = { "compact" }, Content = "حذف" }, Button.CommandProperty, "RemoveCommand");
        var row = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Children = { name, Bound(new TextBlock { Classes = { "muted" }, VerticalAlignment = VerticalAlignment.Center }, TextBlock.TextProperty, "BoxCount"), inAlarm, remove }
        };
        var border = new Border { Classes = { "a-row" }, Padding = new Thickness(8, 6), Margin = new Thickness(0, 0, 0, 6), Child = row };
        border.BindClass("selected", new Binding("Current"), null!);
        return border;
    }

    private static Control BuildClipChoice() => Bound(new TextBlock(), TextBlock.TextProperty, "Label");
}
