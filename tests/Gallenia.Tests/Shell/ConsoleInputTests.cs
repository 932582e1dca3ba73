using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.UI;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using static Gallenia.Tests.Shell.DeviceUi;

namespace Gallenia.Tests.Shell;

public sealed class ConsoleInputTests
{
    // Job 10: on a console with no input devices, attaching the console input (evdev readers and
    // software cursor) leaves the UI running, the on-screen keyboard opens on a field and types into it,
    // and the field's keyboard key closes and opens it by hand.
    [AvaloniaFact]
    public async Task ConsoleInputWithoutDevicesKeepsTheKeyboardWorking()
    {
        using var agent = FakeAgent.SetUpRecorder();
        var shell = StartApp(agent, out var window);
        new ConsoleUiPlatform().AttachConsoleInput((Control)window.Content!);
        await Until(() => shell.CurrentPage is PostSetupViewModel);
        shell.ShowLoginDialogCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        var card = window.GetVisualDescendants().OfType<Border>().Single(b => b.Name == "LoginCard");
        var password = card.GetVisualDescendants().OfType<TextBox>().Last();
        password.Focus();
        var keyboard = window.GetVisualDescendants().OfType<OnScreenKeyboard>().Single();
        await Until(() => keyboard.IsVisible);
        var one = keyboard.GetVisualDescendants().OfType<Button>().First(b => b.Content as string == "1");
        one.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        one.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.Equal("11", shell.LoginPassword);
        Assert.True(password.IsFocused);

        var key = password.GetVisualDescendants().OfType<TextBoxKeyboardKey>().Single();
        var center = key.TranslatePoint(new Point(key.Bounds.Width / 2, key.Bounds.Height / 2), window)!.Value;
        window.MouseDown(center, MouseButton.Left);
        window.MouseUp(center, MouseButton.Left);
        Assert.False(keyboard.IsVisible);
        window.MouseDown(center, MouseButton.Left);
        window.MouseUp(center, MouseButton.Left);
        Assert.True(keyboard.IsVisible);
    }

    // Job 10: the keyboard key shows only where the on-screen keyboard is, the main view; the
    // viewer's sign-in window, as the viewer's program opens it, has no key in its text boxes.
    [AvaloniaFact]
    public void ViewerSignInWindowHasNoKeyboardKey()
    {
        var lifetime = new ClassicDesktopStyleApplicationLifetime();
        var previous = UiPlatform.Current;
        UiPlatform.Current = new Gallenia.Device.UI.Windows.ViewerPlatform { AutoConnect = false };
        try { new App { ApplicationLifetime = lifetime }.OnFrameworkInitializationCompleted(); }
        finally { UiPlatform.Current = previous; }
        var window = lifetime.MainWindow!;
        window.Show();
        Dispatcher.UIThread.RunJobs();
        try
        {
            var boxes = window.GetVisualDescendants().OfType<TextBox>().Where(box => box.IsEffectivelyVisible).ToArray();
            Assert.NotEmpty(boxes);
            Assert.Empty(boxes.SelectMany(box => box.GetVisualDescendants().OfType<TextBoxKeyboardKey>()));
        }
        finally { window.Close(); }
    }
}
