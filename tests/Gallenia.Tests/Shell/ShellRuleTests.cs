using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Tests.Shell;

public sealed class ShellRuleTests
{
    static ShellViewModel SignedIn(string role)
    {
        var shell = new ShellViewModel(AgentClient.CreateRemote(new Uri("http://agent/"), FakeAgent.SetUpRecorder()));
        shell.SetupCompleted = true;
        shell.Session = new LoginResponse("t", "user", role, []);
        return shell;
    }

    // An operator may open cameras but not the admin sections; nothing changes for a refused one.
    [AvaloniaFact]
    public void OperatorOpensCamerasButNotStorage()
    {
        var shell = SignedIn("operator");
        shell.NavigateCommand.Execute("storage");
        Assert.Equal("live", shell.Section);
        Assert.False(shell.ShowLogin);
        shell.NavigateCommand.Execute("cameras");
        Assert.Equal("cameras", shell.Section);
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

    // Notices are newest first, one per alarm and channel, at most four.
    [AvaloniaFact]
    public void AlarmNoticesKeepOnePerAlarmAndAtMostFour()
    {
        var shell = SignedIn("admin");
        AlarmLiveEvent Alarm(long seq, string id, int channel) =>
            new(seq, DateTimeOffset.UtcNow, id, "alarm " + id, "normal", channel, "motion");
        shell.ShowLiveAlarms([Alarm(1, "a", 0), Alarm(2, "b", 0), Alarm(3, "c", 0), Alarm(4, "d", 0)]);
        shell.ShowLiveAlarms([Alarm(5, "a", 0), Alarm(6, "e", 0)]);
        Assert.Equal(["e", "a", "d", "c"], shell.AlarmNoticeList.Select(n => n.Alarm.AlarmId));
    }

    // The beep count follows the severity: three for critical, two for important, one otherwise.
    [Theory]
    [InlineData("critical", "duration=0.9")]
    [InlineData("important", "duration=0.6")]
    [InlineData(null, "duration=0.3")]
    public void AlarmToneLengthFollowsSeverity(string? severity, string expected) =>
        Assert.Contains(expected, ConsoleUiPlatform.AlarmBeepTones(severity!));
}
