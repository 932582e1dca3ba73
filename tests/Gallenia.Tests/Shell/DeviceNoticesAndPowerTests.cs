using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.ViewModels;
using static Gallenia.Tests.Shell.DeviceUi;

namespace Gallenia.Tests.Shell;

public sealed class DeviceNoticesAndPowerTests
{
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

    // The first USB poll after login only records what is already there; later events are toasted.
    [AvaloniaFact]
    public void UsbEventsBeforeTheBaselineAreNotAnnounced()
    {
        var shell = SignedIn("admin");
        var old = new UsbEvent(1, DateTimeOffset.UtcNow, "export", true, "USB", "old stick");
        shell.ShowUsbEvents([old]);
        Assert.False(shell.UsbToastVisible);
        shell.ShowUsbEvents([old, new UsbEvent(2, DateTimeOffset.UtcNow, "license", false, "USB", "removed")]);
        Assert.True(shell.UsbToastVisible);
        Assert.Equal("removed", shell.UsbToastText);
        Assert.True(shell.UsbToastWarning);
    }
}
