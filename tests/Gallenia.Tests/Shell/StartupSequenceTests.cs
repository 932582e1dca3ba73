using Avalonia.Headless.XUnit;
using static Gallenia.Tests.Shell.DeviceUi;

namespace Gallenia.Tests.Shell;

public sealed class StartupSequenceTests
{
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
}
