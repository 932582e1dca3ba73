/*
 * Builds the alarms page's visual tree in code. InitializeComponent takes flow direction from a
 * dynamic resource, adds page-local styles and two deferred resources, then stacks these pieces in
 * order: a header, a notice about the list's earlier notifications, an empty-state card, the alarm
 * list, the editor host with its save and cancel row, and error and success text. Most sections
 * are shown or hidden by bindings to the view model's Listing, Editing, Preview and NoAlarms
 * values, so this code only lays them out. Named controls go into one NameScope that the builders
 * share, and it is attached and completed once every child exists.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class AlarmsView : UserControl
{
    /// <summary>
    /// The NameScope is created first and passed to the builders so their buttons register into the
    /// same scope. SetNameScope and Complete run last because completing the scope blocks further
    /// registrations. The two resources are added with AddDeferred, so their builders run only when
    /// the keys are first looked up. Every command button that binds IsEnabled does so to "!Busy",
    /// so those buttons are disabled while Busy is true.
    /// </summary>
    private void InitializeComponent()
    {
        var names = new NameScope();

        this[!FlowDirectionProperty] = new DynamicResourceExtension("LocFlow");

        AddStyles();

        ((ResourceDictionary)Resources).AddDeferred("AlarmScheduleRow", _ => BuildScheduleRowResource());
        ((ResourceDictionary)Resources).AddDeferred("ChoiceChip", _ => BuildChoiceChipResource());

        var root = new StackPanel { Spacing = 14 };
        Content = root;

        root.Children.Add(BuildHeader(names));
        root.Children.Add(BuildLegacyNotice(names));
        root.Children.Add(BuildEmptyState());

        var alarmList = new ItemsControl
        {
            Name = "AlarmList",
            [!ItemsControl.ItemsSourceProperty] = new Binding("Alarms"),
            [!IsVisibleProperty] = new Binding("Listing"),
            ItemTemplate = new FuncDataTemplate<AlarmRow>((row, _) => BuildAlarmRowView(row)),
        };
        names.Register("AlarmList", alarmList);
        root.Children.Add(alarmList);

        var editorHost = new ContentControl
        {
            Name = "AlarmEditorHost",
            [!ContentControl.ContentProperty] = new Binding("Editor"),
            [!IsVisibleProperty] = new Binding("Editing"),
            ContentTemplate = new FuncDataTemplate<AlarmEditor>((editor, _) => BuildEditorView(editor)),
        };
        names.Register("AlarmEditorHost", editorHost);
        root.Children.Add(editorHost);

        var editorActions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            [!IsVisibleProperty] = new Binding("Editing"),
        };
        var saveAlarm = new Button
        {
            Name = "SaveAlarmButton",
            Classes = { "primary" },
            [!Button.CommandProperty] = new Binding("SaveEditorCommand"),
            [!IsEnabledProperty] = new Binding("!Busy"),
            Content = "ذخیرهٔ هشدار",
        };
        names.Register("SaveAlarmButton", saveAlarm);
        editorActions.Children.Add(saveAlarm);
        editorActions.Children.Add(new Button
        {
            Classes = { "compact" },
            [!Button.CommandProperty] = new Binding("CancelEditorCommand"),
            Content = "انصراف",
        });
        root.Children.Add(editorActions);

        root.Children.Add(new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("Error"),
            [!TextBlock.ForegroundProperty] = new DynamicResourceExtension("Danger"),
            TextWrapping = TextWrapping.Wrap,
        });
        root.Children.Add(new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("Message"),
            [!TextBlock.ForegroundProperty] = new DynamicResourceExtension("Success"),
            TextWrapping = TextWrapping.Wrap,
        });

        NameScope.SetNameScope(this, names);
        names.Complete();
    }

    /// <summary>
    /// Styles are added to this view's own Styles, so they match only this view and its
    /// descendants. Each base selector comes before its class-qualified variants. Avalonia lets a
    /// later matching style override an earlier one for the same property, so the variants win.
    /// </summary>
    private void AddStyles()
    {
        // A Border with classes "alarm-bar critical" matches this style and the next one. It keeps
        // the width of 5 and corner radius from here, and its Background becomes Danger instead of
        // TextMuted.
        Styles.Add(new Style(x => x.OfType<Border>().Class("alarm-bar"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 5d),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(3)),
                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("TextMuted")),
            },
        });
        Styles.Add(new Style(x => x.OfType<Border>().Class("alarm-bar").Class("critical"))
        {
            Setters = { new Setter(Border.BackgroundProperty, new DynamicResourceExtension("Danger")) },
        });
        Styles.Add(new Style(x => x.OfType<Border>().Class("alarm-bar").Class("important"))
        {
            Setters = { new Setter(Border.BackgroundProperty, new DynamicResourceExtension("Warning")) },
        });
        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("step"))
        {
            Setters =
            {
                new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
                new Setter(TextBlock.FontSizeProperty, 14d),
            },
        });
        // Puts 14 units of right margin on each severity radio button, which spaces them when they
        // sit in a row.
        Styles.Add(new Style(x => x.OfType<RadioButton>().Class("severity"))
        {
            Setters = { new Setter(Layoutable.MarginProperty, new Thickness(0, 0, 14, 0)) },
        });
        // The BrushTransition animates only BorderBrush. Hover and chosen changes therefore fade
        // over 150 ms, while the opacity change from "off" applies at once.
        Styles.Add(new Style(x => x.OfType<Border>().Class("cam-tile"))
        {
            Setters =
            {
                new Setter(Border.CornerRadiusProperty, new CornerRadius(14)),
                new Setter(Border.BorderThicknessProperty, new Thickness(2)),
                new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("AnalyticsEdge")),
                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("AnalyticsSurface")),
                new Setter(ClipToBoundsProperty, true),
                new Setter(Animatable.TransitionsProperty, new Transitions
                {
                    new BrushTransition
                    {
                        Property = Border.BorderBrushProperty,
                        Duration = TimeSpan.FromMilliseconds(150),
                    },
                }),
            },
        });
        // The chosen style is added after this one. A tile that is both chosen and hovered
        // therefore keeps the teal border, not AccentEdge.
        Styles.Add(new Style(x => x.OfType<Border>().Class("cam-tile").Class(":pointerover"))
        {
            Setters = { new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("AccentEdge")) },
        });
        // Chosen tiles get the teal border and a drop shadow. The shadow's offset is 0,6, its blur
        // is 18 and its spread is 0, in a partly transparent color.
        Styles.Add(new Style(x => x.OfType<Border>().Class("cam-tile").Class("chosen"))
        {
            Setters =
            {
                new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("GalleniaTealBrush")),
                new Setter(Border.BoxShadowProperty, BoxShadows.Parse("0 6 18 0 #4014B8A6")),
            },
        });
        // Dims tiles carrying "off" to 0.55 opacity, and this stacks with chosen or hover styling.
        Styles.Add(new Style(x => x.OfType<Border>().Class("cam-tile").Class("off"))
        {
            Setters = { new Setter(OpacityProperty, 0.55) },
        });
        // Replaces the button template with BuildPickButtonTemplate. Zero padding and stretched
        // content let the inner tile fill the button edge to edge.
        Styles.Add(new Style(x => x.OfType<Button>().Class("cam-pick"))
        {
            Setters =
            {
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(TemplatedControl.TemplateProperty,
                    new FuncControlTemplate<Button>((button, scope) => BuildPickButtonTemplate(button, scope))),
            },
        });
        // Fades a pick button to 0.85 opacity while it has keyboard focus. This is the only focus
        // styling set here for the replaced template.
        Styles.Add(new Style(x => x.OfType<Button>().Class("cam-pick").Class(":focus-visible"))
        {
            Setters = { new Setter(OpacityProperty, 0.85) },
        });
        // Width and height are both 24 and the corner radius is 12, half of that, so the border
        // draws a circle. The colors are ARGB: a mostly opaque white ring over a translucent black
        // fill.
        Styles.Add(new Style(x => x.OfType<Border>().Class("tile-check"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 24d),
                new Setter(Layoutable.HeightProperty, 24d),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(12)),
                new Setter(Border.BorderThicknessProperty, new Thickness(1.6)),
                new Setter(Border.BorderBrushProperty, new ImmutableSolidColorBrush(0xE6FFFFFF)),
                new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(0x55000000)),
            },
        });
        // Descendant selector: a check circle inside a chosen tile is filled and ringed with the
        // teal brush. It overrides the translucent defaults above because it is added later.
        Styles.Add(new Style(x => x.OfType<Border>().Class("cam-tile").Class("chosen")
            .Descendant().OfType<Border>().Class("tile-check"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, new DynamicResourceExtension("GalleniaTealBrush")),
                new Setter(Border.BorderBrushProperty, new DynamicResourceExtension("GalleniaTealBrush")),
            },
        });
        // Full-width zone button with square corners and no border. Its padding is 10 horizontal
        // and 7 vertical on a teal tint.
        Styles.Add(new Style(x => x.OfType<Button>().Class("tile-zone"))
        {
            Setters =
            {
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(10, 7, 10, 7)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(0)),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
                new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("TintTeal")),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
            },
        });
        // Semi-bold teal text, applied by adding the "zoned" class.
        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("zoned"))
        {
            Setters =
            {
                new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("GalleniaTealBrush")),
            },
        });
        // MinHeight is 30 and the corner radius is 15, half of that, so a chip at minimum height
        // has fully rounded ends.
        Styles.Add(new Style(x => x.OfType<Button>().Class("tray-chip"))
        {
            Setters =
            {
                new Setter(TemplatedControl.PaddingProperty, new Thickness(6, 4, 10, 4)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(15)),
                new Setter(Layoutable.MinHeightProperty, 30d),
                new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("AnalyticsSurface")),
                new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("AnalyticsEdge")),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
            },
        });
        // Active chips swap the surface and edge brushes for the teal tint and the teal border.
        Styles.Add(new Style(x => x.OfType<Button>().Class("tray-chip").Class("active"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, new DynamicResourceExtension("TintTeal")),
                new Setter(TemplatedControl.BorderBrushProperty, new DynamicResourceExtension("GalleniaTealBrush")),
            },
        });
    }

    /// <summary>
    /// The header is shown only while Listing is true. Its four columns hold, in order, the shield
    /// badge, the status text taking the remaining width, the arm toggle and the new-alarm button.
    /// </summary>
    private Control BuildHeader(NameScope names)
    {
        var panel = new Border
        {
            Classes = { "a-panel" },
            Padding = new Thickness(16, 14, 16, 14),
            [!IsVisibleProperty] = new Binding("Listing"),
        };

        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto"),
            ColumnSpacing = 12,
            RowSpacing = 10,
        };
        Adapt.SetCollapse(grid, "phone:1");
        panel.Child = grid;

        var shield = new Symbol();
        // The icon geometry is looked up once through Application.Current, so a later change to
        // that application resource does not reach this icon.
        shield.SetValue(Symbol.DataProperty, Application.Current?.FindResource("IconShield"));
        // The "success" class is present on the shield while Armed is true, and styling keyed to
        // that class is applied then.
        shield.BindClass("success", new Binding("Armed"), null!);
        grid.Children.Add(new Border
        {
            Classes = { "icon-badge" },
            VerticalAlignment = VerticalAlignment.Center,
            Child = shield,
        });

        var status = new StackPanel
        {
            [Grid.ColumnProperty] = 1,
            Spacing = 3,
            VerticalAlignment = VerticalAlignment.Center,
        };
        status.Children.Add(new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("ArmTitle"),
            FontWeight = FontWeight.Bold,
        });
        status.Children.Add(new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("ArmText"),
            Classes = { "muted" },
            FontSize = 12.5,
            TextWrapping = TextWrapping.Wrap,
        });
        grid.Children.Add(status);

        // The Panel stacks both labels in the same cell. Armed and !Armed are opposites, so only
        // one label is visible and the button's size follows that label.
        var armLabels = new Panel();
        armLabels.Children.Add(new TextBlock
        {
            Text = "غیرمسلح کردن",
            [!IsVisibleProperty] = new Binding("Armed"),
        });
        armLabels.Children.Add(new TextBlock
        {
            Text = "مسلح کردن",
            [!IsVisibleProperty] = new Binding("!Armed"),
        });
        // The toggle exists always but is shown only when HasArmedAlarms is true.
        var armToggle = new Button
        {
            Name = "AlarmArmToggle",
            [Grid.ColumnProperty] = 2,
            Classes = { "compact" },
            VerticalAlignment = VerticalAlignment.Center,
            [!Button.CommandProperty] = new Binding("ToggleArmCommand"),
            [!IsEnabledProperty] = new Binding("!Busy"),
            [!IsVisibleProperty] = new Binding("HasArmedAlarms"),
            Content = armLabels,
        };
        names.Register("AlarmArmToggle", armToggle);
        grid.Children.Add(armToggle);

        var plus = new Symbol { Width = 16, Height = 16 };
        plus.SetValue(Symbol.DataProperty, Application.Current?.FindResource("IconPlus"));
        var newContent = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        newContent.Children.Add(plus);
        newContent.Children.Add(new TextBlock
        {
            Text = "هشدار جدید",
            VerticalAlignment = VerticalAlignment.Center,
        });
        // Column 3 is the last Auto column, so the new-alarm button sits at the row's far end in
        // the current flow direction.
        var newAlarm = new Button
        {
            Name = "NewAlarmButton",
            [Grid.ColumnProperty] = 3,
            Classes = { "primary", "compact" },
            VerticalAlignment = VerticalAlignment.Center,
            [!Button.CommandProperty] = new Binding("NewAlarmCommand"),
            [!IsEnabledProperty] = new Binding("!Busy"),
            Content = newContent,
        };
        names.Register("NewAlarmButton", newAlarm);
        grid.Children.Add(newAlarm);

        return panel;
    }

    /// <summary>
    /// Shown while Preview is true. It tells the user that the list was made from earlier
    /// notifications, which keep working until the list is saved.
    /// </summary>
    private Control BuildLegacyNotice(NameScope names)
    {
        var notice = new Border
        {
            Classes = { "a-inset" },
            Padding = new Thickness(14),
            [!IsVisibleProperty] = new Binding("Preview"),
        };

        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 12,
            RowSpacing = 10,
        };
        Adapt.SetCollapse(grid, "phone:1");
        notice.Child = grid;

        var text = new StackPanel { Spacing = 4 };
        text.Children.Add(new TextBlock
        {
            Text = "این فهرست از اعلان\u200Cهای قبلی ساخته شده است",
            FontWeight = FontWeight.Bold,
        });
        text.Children.Add(new TextBlock
        {
            Text = "تا وقتی ذخیره نکنید اعلان\u200Cهای قبلی کار می\u200Cکنند. با ذخیره، این هشدارها جای آن\u200Cها را می\u200Cگیرند.",
            Classes = { "muted" },
            TextWrapping = TextWrapping.Wrap,
        });
        grid.Children.Add(text);

        // Binds SaveAllCommand, which saves the whole list, unlike SaveEditorCommand below the
        // editor.
        var saveList = new Button
        {
            Name = "SaveAlarmListButton",
            [Grid.ColumnProperty] = 1,
            Classes = { "primary", "compact" },
            VerticalAlignment = VerticalAlignment.Center,
            Content = "ذخیره و شروع",
            [!Button.CommandProperty] = new Binding("SaveAllCommand"),
            [!IsEnabledProperty] = new Binding("!Busy"),
        };
        names.Register("SaveAlarmListButton", saveList);
        grid.Children.Add(saveList);

        return notice;
    }

    /// <summary>
    /// Shown only when NoAlarms is true, and centered text fills the card in place of the list.
    /// </summary>
    private Control BuildEmptyState()
    {
        var empty = new Border
        {
            Classes = { "a-inset" },
            Padding = new Thickness(18),
            [!IsVisibleProperty] = new Binding("NoAlarms"),
        };

        var text = new StackPanel
        {
            Spacing = 6,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        text.Children.Add(new TextBlock
        {
            Text = "هنوز هشداری ساخته نشده است",
            FontWeight = FontWeight.Bold,
            HorizontalAlignment = HorizontalAlignment.Center,
        });
        // The sample sentence describes a rule made of a time window, a place and a detected
        // person, with a notification sent when the rule matches.
        text.Children.Add(new TextBlock
        {
            Text = "مثلاً: «اگر بین ساعت ۱۹ تا ۷ صبح در راه\u200Cپله انسان دیده شد، در ویسپا خبر بده».",
            Classes = { "muted" },
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Center,
        });
        empty.Child = text;

        return empty;
    }
}
