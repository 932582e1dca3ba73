using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using static Gallenia.Tests.Shell.DeviceUi;

namespace Gallenia.Tests.Shell;

public sealed class AlarmNoticesTests
{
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
