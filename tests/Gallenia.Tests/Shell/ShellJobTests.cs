using System.Globalization;
using System.Net;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Interactivity;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views;

namespace Gallenia.Tests.Shell;

public sealed class ShellJobTests
{
    internal static async Task Until(Func<bool> done, int ms = 5000)
    {
        for (var waited = 0; !done() && waited < ms; waited += 20)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(20);
        }
        Dispatcher.UIThread.RunJobs();
        Assert.True(done());
    }

    internal static ShellViewModel StartApp(FakeAgent agent) => StartApp(agent, out _);

    /// <summary>The device UI as App starts it: App builds its own agent client from GALLENIA_AGENT (here the fake
    /// agent served on a loopback port), its shell and main window, and starts the shell; the window is shown as the
    /// desktop lifetime shows it, and closed when the agent is disposed at the test's end.</summary>
    internal static ShellViewModel StartApp(FakeAgent agent, out Window window)
    {
        var previous = Environment.GetEnvironmentVariable("GALLENIA_AGENT");
        Environment.SetEnvironmentVariable("GALLENIA_AGENT", agent.Serve().ToString());
        var lifetime = new ClassicDesktopStyleApplicationLifetime();
        try { new App { ApplicationLifetime = lifetime }.OnFrameworkInitializationCompleted(); }
        finally { Environment.SetEnvironmentVariable("GALLENIA_AGENT", previous); }
        window = lifetime.MainWindow!;
        window.Show();
        agent.Stopped += window.Close;
        var host = Assert.IsType<ContentControl>(window.Content);
        return Assert.IsType<ShellViewModel>(Assert.IsType<MainView>(host.Content).DataContext);
    }

    // Job 1: an agent that is not up yet is waited for, and a recorder not set up opens the wizard.
    [AvaloniaFact]
    public async Task StartWaitsForTheAgentAndOpensTheWizardBeforeSetup()
    {
        using var agent = FakeAgent.SetUpRecorder();
        var tries = 0;
        agent.Routes["GET api/system"] = _ => ++tries < 3
            ? FakeAgent.Reply(HttpStatusCode.ServiceUnavailable, """{"message":"starting"}""")
            : FakeAgent.Reply(HttpStatusCode.OK, """{"deviceSerial":"GL-1","setupCompleted":false}""");
        var shell = StartApp(agent);
        await Until(() => shell.CurrentPage is WizardViewModel);
        Assert.False(shell.SetupCompleted);
        Assert.Null(shell.FatalError);
    }

    // Job 3: a wrong password shows the agent's error on the login card, the right one opens live,
    // and logout returns to the signed-out live page.
    [AvaloniaFact]
    public async Task LoginCardSignsInWithTheRightPasswordOnly()
    {
        using var agent = FakeAgent.SetUpRecorder();
        var shell = StartApp(agent, out var window);
        await Until(() => shell.CurrentPage is PostSetupViewModel);

        shell.ShowLoginDialogCommand.Execute(null);
        var card = window.GetVisualDescendants().OfType<Border>().Single(b => b.Name == "LoginCard");
        Assert.True(card.IsEffectivelyVisible);
        var boxes = card.GetVisualDescendants().OfType<TextBox>().ToArray();
        boxes[0].Text = "admin";
        boxes[1].Text = "wrong";
        boxes[1].Focus();
        window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
        await Until(() => !shell.LoginBusy && shell.LoginError is { Length: > 0 });
        Assert.Equal("نام کاربری یا رمز عبور نادرست است.", shell.LoginError);
        Assert.True(shell.ShowLogin);
        Assert.Null(shell.Session);

        boxes[1].Text = "right-password";
        window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
        await Until(() => shell.Session is not null && !shell.LoginBusy);
        Assert.False(shell.ShowLogin);
        Assert.Equal("live", shell.Section);
        Assert.Equal("", shell.LoginPassword);

        await shell.LogoutCommand.ExecuteAsync(null);
        Assert.Null(shell.Session);
        Assert.False(shell.ShowLogin);
    }

    // Job 3: a 401 on a signed-in request ends the session and asks for the login again, and
    // signing in returns to the section the user was on (App joins the expiry to the shell).
    [AvaloniaFact]
    public async Task ExpiredSessionReturnsToLoginAndBackToTheSection()
    {
        using var agent = FakeAgent.SetUpRecorder();
        var shell = StartApp(agent);
        await Until(() => shell.CurrentPage is PostSetupViewModel);
        shell.NavigateCommand.Execute("users");
        Assert.True(shell.ShowLogin);
        shell.LoginUsername = "admin";
        shell.LoginPassword = "right-password";
        await shell.LoginCommand.ExecuteAsync(null);
        Assert.Equal("users", shell.Section);

        agent.Json("GET api/cameras", """{"message":"expired"}""", HttpStatusCode.Unauthorized);
        await Assert.ThrowsAnyAsync<Exception>(() => shell.Agent.GetCamerasAsync());
        await Until(() => shell.ShowLogin);
        Assert.Null(shell.Session);
        Assert.Equal("live", shell.Section);
        Assert.False(string.IsNullOrEmpty(shell.LoginError));

        await shell.LoginCommand.ExecuteAsync(null);
        shell.LoginPassword = "right-password";
        await shell.LoginCommand.ExecuteAsync(null);
        Assert.Equal("users", shell.Section);
    }

    // Job 5: an admin on a recorder without any licence pack gets the licence prompt; a refused
    // demo request shows the agent's refusal and leaves the prompt open.
    [AvaloniaFact]
    public async Task LicencePromptShowsTheRefusal()
    {
        using var agent = FakeAgent.SetUpRecorder();
        agent.Json("GET api/license", """{"deviceSerial":"GL-1","baseChannels":0,"packs":[],"totalChannels":0,"isDevelopmentLicense":false,"issues":[{"code":"none","message":"لایسنسی ثبت نشده است.","daysLeft":null}],"demoAvailable":true}""");
        agent.Json("POST api/license/demo", """{"message":"سرور لایسنس درخواست را نپذیرفت."}""", HttpStatusCode.BadRequest);
        var shell = StartApp(agent);
        await Until(() => shell.CurrentPage is PostSetupViewModel);
        shell.LoginUsername = "admin";
        shell.LoginPassword = "right-password";
        shell.ShowLoginDialogCommand.Execute(null);
        await shell.LoginCommand.ExecuteAsync(null);
        await Until(() => shell.LicensePromptOpen);
        Assert.True(shell.HasLicenseWarning);
        Assert.Equal("GL-1", shell.LicensePromptSerial);

        await shell.ActivatePromptDemoCommand.ExecuteAsync(null);
        Assert.Equal("سرور لایسنس درخواست را نپذیرفت.", shell.LicensePromptMessage);
        Assert.True(shell.LicensePromptOpen);

        shell.DismissLicensePromptCommand.Execute(null);
        await shell.RefreshLicenseAsync();
        Assert.False(shell.LicensePromptOpen);
    }

    // Job 7: restart asks for confirmation, then the progress overlay covers the UI.
    [AvaloniaFact]
    public async Task RestartShowsTheProgressOverlay()
    {
        using var agent = FakeAgent.SetUpRecorder();
        agent.Json("POST api/system/power", "{}");
        var shell = StartApp(agent, out var window);
        await Until(() => shell.CurrentPage is PostSetupViewModel);
        shell.LoginUsername = "admin";
        shell.LoginPassword = "right-password";
        await shell.LoginCommand.ExecuteAsync(null);

        shell.OpenSystemActionCommand.Execute("reboot");
        Assert.True(shell.ShowSystemConfirmation);
        await shell.ConfirmSystemActionCommand.ExecuteAsync(null);
        Assert.True(shell.SystemOperationStarted);
        Assert.True(agent.Called("POST api/system/power"));
        Dispatcher.UIThread.RunJobs();
        var overlay = window.GetVisualDescendants().OfType<Border>().Single(b => b.Name == "SystemProgressOverlay");
        Assert.True(overlay.IsEffectivelyVisible);
    }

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

    // Job 10 (issue 24, item 4): the keyboard key shows only where the on-screen keyboard is, the main view; the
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

    // Job 6: a live alarm shows as a notice card on the main view, and its close button dismisses it.
    [AvaloniaFact]
    public async Task AlarmNoticeShowsAndCloses()
    {
        using var agent = FakeAgent.SetUpRecorder();
        var shell = StartApp(agent, out var window);
        await Until(() => shell.CurrentPage is PostSetupViewModel);
        shell.ShowLiveAlarms([new AlarmLiveEvent(1, DateTimeOffset.UtcNow, "door", "درِ انبار", "critical", 0, "motion")]);
        Dispatcher.UIThread.RunJobs();
        var notice = window.GetVisualDescendants().OfType<Border>().Single(b => b.Classes.Contains("alarm-notice"));
        Assert.Contains(notice.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "درِ انبار");
        var close = notice.GetVisualDescendants().OfType<Button>().First(b => b.Classes.Contains("icon"));
        close.Command!.Execute(close.CommandParameter);
        Assert.Empty(shell.AlarmNoticeList);
    }

    // Job 9: the info button opens the info sheet with the device's facts and service ports; the
    // ports button and the graphics section follow the features the device reports.
    [AvaloniaFact]
    public async Task InfoSheetShowsTheDeviceFacts()
    {
        using var agent = FakeAgent.SetUpRecorder();
        const string system = """{"deviceSerial":"GL-1","model":"NVR","firmwareVersion":"2.4","hostname":"nvr","timeZone":"UTC","setupCompleted":true,"installSerial":"IN-7","uptime":"3 روز","time":"12:30"}""";
        string Info(string resources) => "{\"system\":" + system + ""","network":{"hostname":"nvr","adapters":[]},"ports":{"http":8080},"resources":""" + resources + "}";
        agent.Json("GET api/device/info", Info("""{"uptimeSeconds":3600,"cpuCores":4,"liveRtsp":"rtsp://nvr:8554/live/{channel}","features":{"graphicsCard":true,"deviceSettings":true}}"""));
        agent.Json("GET api/network/settings", """{"hostname":"nvr","adapters":[]}""");
        agent.Json("GET api/network/ports", """{"settings":{"http":8080,"onvif":8081,"rtsp":8554},"msdp":7001,"mstp":7002}""");
        var shell = StartApp(agent, out var window);
        await Until(() => shell.CurrentPage is PostSetupViewModel);

        shell.OpenInfoCommand.Execute(null);
        await Until(() => shell.Info.DeviceFacts.Count > 0);
        Assert.True(window.GetVisualDescendants().OfType<Popup>().Single(p => p.Name == "InfoPopup").IsOpen);
        Assert.Equal(["GL-1", "IN-7", "nvr", "NVR", "2.4", "3 روز", "12:30"], shell.Info.DeviceFacts.Select(f => f.Value));
        Assert.Equal(["7001", "7002", "8081", "8080", "8554"], shell.Info.ServicePorts.Select(f => f.Value));
        Assert.Equal(("rtsp://nvr:8554/live/{channel}", true, true), (shell.Info.RtspPattern, shell.Info.CanOpenPorts, shell.Info.DeviceGraphicsAvailable));

        shell.CloseInfoCommand.Execute(null);
        Assert.False(shell.ShowInfo);
        Assert.Empty(shell.Info.DeviceFacts);

        // A device that reports neither feature (nor a live pattern) hides the ports button and the graphics section.
        agent.Json("GET api/device/info", Info("""{"uptimeSeconds":3600,"cpuCores":4}"""));
        shell.OpenInfoCommand.Execute(null);
        await Until(() => shell.Info.DeviceFacts.Count > 0);
        Assert.Equal(("", false, false), (shell.Info.RtspPattern, shell.Info.CanOpenPorts, shell.Info.DeviceGraphicsAvailable));
    }
    // Job 8: an admin's lite switch applies at once and is saved to the agent's startup settings,
    // and the header clock shows the time and the Persian date.
    [AvaloniaFact]
    public async Task LiteSwitchIsSavedToTheAgentAndTheClockRuns()
    {
        using var agent = FakeAgent.SetUpRecorder();
        var saved = "{}";
        agent.Routes["GET api/settings/startup"] = _ => FakeAgent.Reply(HttpStatusCode.OK, saved);
        agent.Routes["PUT api/settings/startup"] = r => FakeAgent.Reply(HttpStatusCode.OK, saved = r.Content!.ReadAsStringAsync().Result);
        var shell = StartApp(agent);
        await Until(() => shell.CurrentPage is PostSetupViewModel);
        shell.LoginUsername = "admin";
        shell.LoginPassword = "right-password";
        await shell.LoginCommand.ExecuteAsync(null);
        var wasLite = shell.DisplayMode.IsLite;
        try
        {
            await shell.ToggleDisplayModeCommand.ExecuteAsync(null);
            Assert.Equal(!wasLite, shell.DisplayMode.IsLite);
            Assert.Contains("\"liteMode\":" + (!wasLite ? "true" : "false"), saved);
            // The header clock shows the time to the minute and today's date in the Persian calendar.
            var now = DateTime.Now;
            Assert.Contains(shell.ClockTime, new[] { $"{now:HH:mm}", $"{now.AddMinutes(-1):HH:mm}" });
            var persian = new PersianCalendar();
            Assert.Equal($"{persian.GetYear(now)}/{persian.GetMonth(now):00}/{persian.GetDayOfMonth(now):00}", shell.ClockDate);
        }
        finally { shell.DisplayMode.SetLite(wasLite); }
    }

    // Job 11: the startup settings the agent holds run at start: a countdown, then the live page
    // in their layout and fullscreen.
    [AvaloniaFact]
    public async Task StartupSequenceCountsDownThenOpensLiveInItsLayout()
    {
        using var agent = FakeAgent.SetUpRecorder();
        agent.Json("GET api/settings/startup", """{"layout":9,"fullscreen":true,"fullscreenDelaySeconds":3}""");
        var shell = StartApp(agent);
        await Until(() => shell.StartupPending);
        Assert.False(string.IsNullOrEmpty(shell.StartupCountdown));
        Assert.False(shell.LiveFullscreen);

        shell.AdvanceStartup(DateTimeOffset.UtcNow.AddSeconds(30));
        Assert.False(shell.StartupPending);
        Assert.True(shell.LiveFullscreen);
        Assert.Equal(9, shell.Home!.Layout);
    }

    // Job 4: recovery shows the device's challenge, and the offline code and the new password go
    // back to the agent with that challenge.
    [AvaloniaFact]
    public async Task RecoveryWithAnOfflineCodeSendsTheChallengeBack()
    {
        using var agent = FakeAgent.SetUpRecorder();
        string? reset = null;
        agent.Json("POST api/recovery/challenge", """{"deviceSerial":"GL-1","challenge":"C-42"}""");
        agent.Routes["POST api/recovery/reset"] = r =>
        {
            reset = r.Content!.ReadAsStringAsync().Result;
            return FakeAgent.Reply(HttpStatusCode.OK, """{"message":"done"}""");
        };
        var shell = StartApp(agent);
        await Until(() => shell.CurrentPage is PostSetupViewModel);

        await shell.OpenRecoveryCommand.ExecuteAsync(null);
        Assert.Equal("C-42", shell.RecoveryChallenge);
        shell.RecoveryHaveCodeCommand.Execute(null);
        shell.RecoveryCode = "12345678";
        shell.RecoveryContinueCommand.Execute(null);
        shell.RecoveryPassword = shell.RecoveryConfirm = "secret1";
        await shell.SubmitRecoveryCommand.ExecuteAsync(null);

        Assert.True(shell.RecoveryDone);
        Assert.Contains("\"challenge\":\"C-42\"", reset);
        Assert.Contains("\"code\":\"12345678\"", reset);
    }
}
