using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>The parts the page layout names: brand chips, the target editor, a target card, a history row and the test result.</summary>
public partial class LiveStreamingView
{
    private static TextBlock Bound(string path, params string[] classes)
    {
        var text = new TextBlock { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center };
        text.Bind(TextBlock.TextProperty, Vm(path));
        foreach (var c in classes) text.Classes.Add(c);
        return text;
    }

    private static T Shown<T>(T control, string path) where T : Control
    {
        control.Bind(IsVisibleProperty, Vm(path));
        return control;
    }

    private static Button Command(string text, string command, params string[] classes)
    {
        var button = new Button { Content = text, Classes = { "compact" } };
        foreach (var c in classes) button.Classes.Add(c);
        button.Bind(Button.CommandProperty, Vm(command));
        return button;
    }

    private static Panel BuildBrandItemsPanel() => new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };

    private Control BuildBrandItem(StreamBrand brand) => new Border
    {
        Width = 28,
        Height = 28,
        CornerRadius = new CornerRadius(8),
        Background = brand.Background,
        Child = new ContentControl { Content = brand, ContentTemplate = this.FindResource("BrandMark") as IDataTemplate, Margin = new Thickness(4) },
    };

    private Control BuildStreamEditor(StreamEditorViewModel model)
    {
        var services = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => new WrapPanel { ItemSpacing = 8, LineSpacing = 8 }),
            ItemTemplate = new FuncDataTemplate<StreamServiceOption>((option, _) =>
            {
                var button = new Button { Classes = { "ls-pick" }, Padding = new Thickness(12, 8), Content = Bound("Name") };
                button.BindClass("selected", Vm("Selected"), null);
                button.Command = model.SelectServiceCommand;
                button.CommandParameter = option;
                return button;
            }),
        };
        services.Bind(ItemsControl.ItemsSourceProperty, Vm("Services"));

        var servers = new ComboBox { MinWidth = 260, ItemTemplate = new FuncDataTemplate<StreamServerOption>((_, _) => Bound("Name")) };
        servers.Bind(ItemsControl.ItemsSourceProperty, Vm("Servers"));
        servers.Bind(ComboBox.SelectedItemProperty, Vm("SelectedServer"));
        Shown(servers, "ShowServerPicker");

        var serverUrl = new TextBox { Classes = { "latin" }, Watermark = "rtmp://" };
        serverUrl.Bind(TextBox.TextProperty, Vm("ServerUrl"));
        serverUrl.Bind(TextBox.IsReadOnlyProperty, Vm("ServerReadOnly"));

        var key = new TextBox { Classes = { "latin" }, PasswordChar = '•' };
        key.Bind(TextBox.TextProperty, Vm("Key"));
        key.Bind(TextBox.WatermarkProperty, Vm("KeyWatermark"));

        var name = new TextBox();
        name.Bind(TextBox.TextProperty, Vm("Name"));

        var search = new TextBox { Watermark = "جست‌وجوی دوربین" };
        search.Bind(TextBox.TextProperty, Vm("Search"));

        var cameras = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => new WrapPanel { ItemSpacing = 8, LineSpacing = 8 }),
            ItemTemplate = new FuncDataTemplate<StreamCameraChoice>((_, _) =>
            {
                var button = new Button { Classes = { "ls-pick" }, Padding = new Thickness(10, 6), Content = new StackPanel { Children = { Bound("Name"), Bound("Channel", "muted") } } };
                button.BindClass("selected", Vm("Selected"), null);
                button.Bind(Button.CommandProperty, Vm("ToggleCommand"));
                return button;
            }),
        };
        cameras.Bind(ItemsControl.ItemsSourceProperty, Vm("VisibleCameras"));

        var presets = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => new WrapPanel { ItemSpacing = 8, LineSpacing = 8 }),
            ItemTemplate = new FuncDataTemplate<StreamPresetOption>((option, _) =>
            {
                var button = new Button { Classes = { "ls-pick" }, Padding = new Thickness(10, 6), Content = new StackPanel { Children = { Bound("Name"), Bound("Description", "muted") } } };
                button.BindClass("selected", Vm("Selected"), null);
                button.Bind(IsEnabledProperty, Vm("Enabled"));
                button.Command = model.SelectPresetCommand;
                button.CommandParameter = option;
                return button;
            }),
        };
        presets.Bind(ItemsControl.ItemsSourceProperty, Vm("Presets"));

        var error = Shown(Bound("Error"), "HasError");
        error.Bind(TextBlock.ForegroundProperty, Dyn("Danger"));

        var test = Shown(new ContentControl { ContentTemplate = new FuncDataTemplate<StreamTestViewModel>((t, _) => CreateStreamTestContent(t)) }, "HasTest");
        test.Bind(ContentControl.ContentProperty, Vm("Test"));

        var card = Card();
        card.Padding = new Thickness(22, 18);
        card.Child = new StackPanel
        {
            Spacing = 10,
            Children =
            {
                Bound("Title", "section-title"),
                services,
                new TextBlock { Text = "نام مقصد" }, name,
                new TextBlock { Text = "نشانی سرور" }, servers,
                new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto"), ColumnSpacing = 8, Children = { serverUrl, Cell(Shown(Command("ویرایش", "UnlockServerCommand"), "CanEditServer"), 1) } },
                new TextBlock { Text = "کلید پخش" }, key, Bound("KeyHelp", "muted"),
                new TextBlock { Text = "دوربین‌ها" }, search, Bound("CameraCount", "muted"), cameras,
                Shown(Command("بیشتر", "ShowMoreCommand"), "HasMore"),
                Bound("SelectedSummary", "muted"),
                new TextBlock { Text = "کیفیت" }, presets, Bound("RequiredUplink", "muted"),
                error,
                test,
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 8,
                    Children = { Command("ذخیره", "SaveCommand", "primary"), Command("آزمایش اتصال", "TestCommand"), Command("انصراف", "CancelCommand") },
                },
            },
        };
        return card;
    }

    private static Control Cell(Control control, int column)
    {
        Grid.SetColumn(control, column);
        return control;
    }

    private Control BuildStreamCard(StreamCardViewModel card)
    {
        var mark = new ContentControl { Width = 30, Height = 30, ContentTemplate = this.FindResource("BrandMark") as IDataTemplate };
        mark.Bind(ContentControl.ContentProperty, Vm("Brand"));

        var problem = Shown(new StackPanel { Children = { Bound("ProblemMessage"), Bound("ProblemHint", "muted") } }, "HasProblem");
        var actionError = Shown(Bound("ActionError"), "HasActionError");
        actionError.Bind(TextBlock.ForegroundProperty, Dyn("Danger"));

        var test = Shown(new ContentControl { ContentTemplate = new FuncDataTemplate<StreamTestViewModel>((t, _) => CreateStreamTestContent(t)) }, "HasTest");
        test.Bind(ContentControl.ContentProperty, Vm("Test"));

        var confirm = Shown(new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Children = { new TextBlock { Text = "این مقصد حذف شود؟", VerticalAlignment = VerticalAlignment.Center }, Command("حذف", "ConfirmDeleteCommand", "danger"), Command("انصراف", "CancelDeleteCommand") },
        }, "ConfirmingDelete");

        var border = Card();
        border.Margin = new Thickness(0, 0, 0, 12);
        border.Child = new StackPanel
        {
            Spacing = 8,
            Children =
            {
                new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                    ColumnSpacing = 12,
                    Children =
                    {
                        mark,
                        Cell(new StackPanel { Children = { Bound("Name", "section-title"), Bound("ServiceName", "muted"), Bound("Summary", "muted") } }, 1),
                        Cell(Bound("StateText", "chip"), 2),
                    },
                },
                Shown(new WrapPanel { ItemSpacing = 16, Children = { Bound("Uptime", "latin"), Bound("Bitrate", "latin"), Bound("Fps", "latin"), Bound("Sent", "latin"), Bound("EncoderText", "muted") } }, "IsRunning"),
                problem,
                actionError,
                test,
                new WrapPanel
                {
                    ItemSpacing = 8,
                    Children =
                    {
                        Shown(Command("شروع پخش", "StartCommand", "primary"), "IsOff"),
                        Shown(Command("توقف پخش", "StopCommand"), "IsRunning"),
                        Command("آزمایش اتصال", "TestCommand"),
                        Command("ویرایش", "EditCommand"),
                        Command("حذف", "RequestDeleteCommand"),
                    },
                },
                confirm,
            },
        };
        border.Bind(IsEnabledProperty, Vm("!Busy"));
        return border;
    }

    private static Control BuildHistoryRow(StreamHistoryRow row) => new Grid
    {
        ColumnDefinitions = new ColumnDefinitions("2*,*,*,*,2*"),
        ColumnSpacing = 10,
        Margin = new Thickness(0, 3),
        Children =
        {
            new StackPanel { Children = { Bound("Name"), Bound("Service", "muted") } },
            Cell(Bound("When"), 1),
            Cell(Bound("Duration"), 2),
            Cell(Bound("Volume"), 3),
            Cell(new StackPanel { Children = { Bound("Outcome"), Bound("Cameras", "muted") } }, 4),
        },
    };

    private static Control CreateStreamTestContent(StreamTestViewModel test)
    {
        var steps = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<StreamTestStepRow>((_, _) => new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
                Children = { Bound("Title"), Bound("State", "latin", "muted"), Bound("Note", "muted") },
            }),
        };
        steps.Bind(ItemsControl.ItemsSourceProperty, Vm("Steps"));
        return new Border
        {
            Classes = { "glass-row" },
            Padding = new Thickness(12, 10),
            Child = new StackPanel
            {
                Spacing = 6,
                Children = { steps, Shown(Bound("Summary"), "HasSummary"), Shown(new StackPanel { Children = { Bound("ProblemMessage"), Bound("ProblemHint", "muted") } }, "HasProblem") },
            },
        };
    }
}
