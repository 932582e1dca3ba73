using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views;

namespace Gallenia.Tests.Shell;

/// <summary>What the shell's job classes share with the other areas' tests: a wait on the UI thread, the device UI
/// started as App starts it, and a shell signed in with a role for the rules' tests.</summary>
internal static class DeviceUi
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

    internal static ShellViewModel SignedIn(string role)
    {
        var shell = new ShellViewModel(AgentClient.CreateRemote(new Uri("http://agent/"), FakeAgent.SetUpRecorder()));
        shell.SetupCompleted = true;
        shell.Session = new LoginResponse("t", "user", role, []);
        return shell;
    }
}
