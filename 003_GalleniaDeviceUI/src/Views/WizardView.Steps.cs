using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

/// <summary>
/// The wizard has no markup: the layout, the step list and the step pages are built in code.
/// </summary>
public partial class WizardView : UserControl
{
    private void InitializeComponent() => BuildLayout();

    private static Panel BuildStepsPanel() => new StackPanel { Spacing = 8 };

    /// <summary>One entry of the side list; binds Title, IsActive and IsDone of a step.</summary>
    private Control BuildStepItem()
    {
        var icon = new Symbol();
        icon.Bind(Symbol.DataProperty, new Binding("Title")
        {
            Converter = Resources["Presentation"] as IValueConverter,
            ConverterParameter = "step-icon"
        });
        var title = new TextBlock { FontSize = 14, VerticalAlignment = VerticalAlignment.Center };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        Grid.SetColumn(title, 1);
        var done = new Symbol { Classes = { "small", "success" } };
        done.SetValue(Symbol.DataProperty, Application.Current?.FindResource("IconCheck") as Geometry);
        done.Bind(Visual.IsVisibleProperty, new Binding("IsDone"));
        Grid.SetColumn(done, 2);

        var item = new Border
        {
            Classes = { "wizard-step" },
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                ColumnSpacing = 12,
                Children = { icon, title, done }
            }
        };
        item.BindClass("active", new Binding("IsActive"), null);
        item.BindClass("done", new Binding("IsDone"), null);
        return item;
    }

    /// <summary>
    /// Cameras step: the device's network adapters on top, scan status and progress, the camera
    /// list, and the shared-credentials row at the bottom.
    /// </summary>
    private Control BuildCamerasStep()
    {
        var root = new DockPanel();

        var interfaces = new ItemsControl
        {
            Margin = new Thickness(0, 0, 0, 12),
            ItemsPanel = CreateWrapItemsPanel(),
            ItemTemplate = CreateNetworkRowTemplate()
        };
        interfaces.Bind(ItemsControl.ItemsSourceProperty, new Binding("Interfaces"));
        DockPanel.SetDock(interfaces, Dock.Top);
        root.Children.Add(interfaces);

        var status = new TextBlock { Classes = { "subtitle" }, VerticalAlignment = VerticalAlignment.Center };
        status.Bind(TextBlock.TextProperty, new Binding("Status"));
        var rescan = new Button { Classes = { "ghost" }, Content = IconText("IconRefresh", "جستجوی دوباره") };
        rescan.Bind(Button.CommandProperty, new Binding("ScanCommand"));
        Grid.SetColumn(rescan, 1);
        var progress = new ProgressBar { Maximum = 100 };
        progress.Bind(ProgressBar.ValueProperty, new Binding("Progress"));
        progress.Bind(Visual.IsVisibleProperty, new Binding("Scanning"));
        var error = new TextBlock();
        error.Bind(TextBlock.TextProperty, new Binding("Error"));
        error.Bind(TextBlock.ForegroundProperty, error.GetResourceObservable("Danger"));
        error.Bind(Visual.IsVisibleProperty, new Binding("Error") { Converter = ObjectConverters.IsNotNull });
        var statusPanel = new StackPanel
        {
            Spacing = 8,
            Margin = new Thickness(0, 0, 0, 12),
            Children =
            {
                new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto"), Children = { status, rescan } },
                progress,
                error
            }
        };
        DockPanel.SetDock(statusPanel, Dock.Top);
        root.Children.Add(statusPanel);

        var username = new TextBox { MinHeight = 36, Watermark = "نام کاربری", Classes = { "latin" } };
        username.Bind(TextBox.TextProperty, new Binding("SharedUsername"));
        Grid.SetColumn(username, 1);
        var password = new TextBox { MinHeight = 36, Watermark = "رمز", PasswordChar = '●', Classes = { "revealPasswordButton" } };
        password.Bind(TextBox.TextProperty, new Binding("SharedPassword"));
        Grid.SetColumn(password, 2);
        var apply = new Button { Classes = { "ghost" }, Content = IconText("IconCheck", "اعمال روی همه") };
        apply.Bind(Button.CommandProperty, new Binding("ApplySharedCredentialsCommand"));
        Grid.SetColumn(apply, 4);
        var credentialsGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,170,170,*,Auto"),
            ColumnSpacing = 10,
            Children =
            {
                new TextBlock { Text = "رمز مشترک:", VerticalAlignment = VerticalAlignment.Center },
                username, password, apply
            }
        };
        Adapt.SetCollapse(credentialsGrid, "phone:1");
        var credentials = new Border { Classes = { "glass-row" }, Margin = new Thickness(0, 12, 0, 0), Child = credentialsGrid };
        DockPanel.SetDock(credentials, Dock.Bottom);
        root.Children.Add(credentials);

        var cameras = new ItemsControl
        {
            ItemsPanel = CreateTwoColumnItemsPanel(),
            ItemTemplate = new FuncDataTemplate<CameraItemViewModel>((_, _) => BuildScanCameraItem())
        };
        cameras.Bind(ItemsControl.ItemsSourceProperty, new Binding("Cameras"));
        root.Children.Add(new ScrollViewer { Content = cameras });
        return root;
    }

    /// <summary>A found camera: choose it, its login when it needs one, recording and audio.</summary>
    private static Control BuildScanCameraItem()
    {
        var select = new CheckBox { Margin = new Thickness(0, 0, 10, 0) };
        select.Bind(ToggleButton.IsCheckedProperty, new Binding("IsSelected"));

        var username = new TextBox { MinHeight = 36, Watermark = "نام کاربری", Classes = { "latin" } };
        username.Bind(TextBox.TextProperty, new Binding("Username"));
        var password = new TextBox { MinHeight = 36, Watermark = "رمز", PasswordChar = '●', Classes = { "revealPasswordButton" } };
        password.Bind(TextBox.TextProperty, new Binding("Password"));
        Grid.SetColumn(password, 2);
        var login = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,8,*"),
            Margin = new Thickness(0, 10, 0, 0),
            Children = { username, password }
        };
        login.Bind(Visual.IsVisibleProperty, new Binding("NeedsCredentials"));

        var record = new ToggleSwitch { Content = "ضبط" };
        record.Bind(ToggleButton.IsCheckedProperty, new Binding("RecordingEnabled"));
        var audio = new ToggleSwitch { Content = "صدا / میکروفون دوربین" };
        audio.Bind(ToggleButton.IsCheckedProperty, new Binding("AudioEnabled"));

        var body = new StackPanel
        {
            Spacing = 4,
            Children = { CameraText(), login, new StackPanel { Orientation = Orientation.Horizontal, Spacing = 16, Children = { record, audio } } }
        };
        Grid.SetColumn(body, 1);
        return new Border
        {
            Classes = { "glass-row" },
            Margin = new Thickness(0, 0, 10, 10),
            Child = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), Children = { select, body } }
        };
    }

    private static Panel BuildCameraItemsPanel() => new StackPanel { Spacing = 8 };

    /// <summary>A chosen camera on the licence step: its channel and whether the licence covers it.</summary>
    private static Control BuildCameraItem()
    {
        var channel = new TextBlock { FontSize = 20, FontWeight = FontWeight.Bold, VerticalAlignment = VerticalAlignment.Center };
        channel.Bind(TextBlock.TextProperty, new Binding("Channel"));
        var text = CameraText();
        Grid.SetColumn(text, 1);
        var unlicensed = new TextBlock { Text = "غیرفعال (لایسنس)", FontSize = 14, VerticalAlignment = VerticalAlignment.Center };
        unlicensed.Bind(TextBlock.ForegroundProperty, unlicensed.GetResourceObservable("Warning"));
        unlicensed.Bind(Visual.IsVisibleProperty, new Binding("!Licensed"));
        Grid.SetColumn(unlicensed, 2);
        return new Border
        {
            Classes = { "glass-row" },
            Child = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 16, Children = { channel, text, unlicensed } }
        };
    }

    private static StackPanel CameraText()
    {
        var name = new TextBlock { FontSize = 15, FontWeight = FontWeight.Bold };
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        var details = new TextBlock { Classes = { "muted", "latin" } };
        details.Bind(TextBlock.TextProperty, new Binding("Details"));
        return new StackPanel { Spacing = 2, Children = { name, details } };
    }

    /// <summary>A disk row: selection (only where Selectable), name, details, health and size.</summary>
    private Control BuildDiskItemTemplate()
    {
        var select = new CheckBox { Margin = new Thickness(0, 0, 12, 0) };
        select.Bind(ToggleButton.IsCheckedProperty, new Binding("IsSelected"));
        select.Bind(InputElement.IsEnabledProperty, new Binding("Selectable"));
        var icon = new Symbol { Classes = { "large" } };
        icon.SetValue(Symbol.DataProperty, Application.Current?.FindResource("IconHdd") as Geometry);
        Grid.SetColumn(icon, 1);
        var name = new TextBlock { FontSize = 15, FontWeight = FontWeight.Bold };
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        var details = new TextBlock { Classes = { "muted" } };
        details.Bind(TextBlock.TextProperty, new Binding("Details"));
        var text = new StackPanel { Spacing = 4, Children = { name, details } };
        Grid.SetColumn(text, 2);
        var health = new TextBlock { Classes = { "muted" }, FontSize = 15, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(16, 0) };
        health.Bind(TextBlock.TextProperty, new Binding("Health"));
        Grid.SetColumn(health, 3);
        var size = new TextBlock { FontSize = 20, FontWeight = FontWeight.Bold, VerticalAlignment = VerticalAlignment.Center };
        size.Bind(TextBlock.TextProperty, new Binding("Size"));
        Grid.SetColumn(size, 4);
        return new Border
        {
            Classes = { "glass-row" },
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto,Auto"),
                ColumnSpacing = 12,
                Children = { select, icon, text, health, size }
            }
        };
    }

    private static StackPanel IconText(string iconKey, string text)
    {
        var icon = new Symbol();
        icon.SetValue(Symbol.DataProperty, Application.Current?.FindResource(iconKey) as Geometry);
        return new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Children = { icon, new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center } }
        };
    }
}
