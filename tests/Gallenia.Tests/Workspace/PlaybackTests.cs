using System.Diagnostics;
using System.Text.Json;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Workspace;

public class PlaybackTests
{
    // Today at a local wall-clock time, so the segments fall on one recorded day.
    internal static DateTimeOffset At(int hour, int minute, int day = 0) =>
        new DateTimeOffset(DateTime.Today.AddDays(day).AddHours(hour).AddMinutes(minute));

    /// <summary>A recorder whose agent lists these recordings by day, with no module licensed and no cloud.</summary>
    internal static FakeAgent Recorded(PlaybackSegment[] segments)
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/playback/days", JsonSerializer.Serialize(
            segments.Select(s => DateOnly.FromDateTime(s.Start.LocalDateTime)).Distinct().ToArray(), AgentJson.Default.DateOnlyArray));
        agent.Json("GET api/playback/segments", JsonSerializer.Serialize(segments.ToList(), AgentJson.Default.ListPlaybackSegment));
        agent.Json("GET api/license", JsonSerializer.Serialize(new LicenseSummary("SN1", 4, [], 4, false, [], []), AgentJson.Default.LicenseSummary));
        agent.Json("GET api/cloud", JsonSerializer.Serialize(new CloudStatus(false, ""), AgentJson.Default.CloudStatus));
        return agent;
    }

    internal static async Task<WorkspaceViewModel> OpenPlaybackAsync(FakeAgent agent)
    {
        var workspace = agent.Workspace();
        await workspace.ActivateAsync("playback");
        await Until(() => !workspace.TimelineLoading && workspace.PlaybackSegments.Count > 0);
        return workspace;
    }

    internal static async Task Until(Func<bool> done, int ms = 2000)
    {
        for (var i = 0; i < ms / 10 && !done(); i++) await Task.Delay(10);
        Assert.True(done());
    }

    [AvaloniaFact]
    public async Task PlaysTheRecordedSegmentAtTheChosenTime()
    {
        var workspace = await OpenPlaybackAsync(Recorded([new("/rec/1/a.mp4", At(10, 0), At(10, 10), 1000)]));

        workspace.TimelineSeek(At(10, 2));

        Assert.Equal("/rec/1/a.mp4", workspace.PlaybackFile);
        Assert.Equal(120, workspace.PlaybackOffset, 3);
        Assert.True(workspace.PlaybackPlaying);
    }

    [AvaloniaFact]
    public async Task ThePlaybackSectionShowsItsPageAndTimelineAndTheSystemTabsFollowTheEnum()
    {
        var workspace = await OpenPlaybackAsync(Recorded([new("/rec/1/a.mp4", At(10, 0), At(10, 10), 1000)]));
        var view = new WorkspaceView { DataContext = workspace };

        Assert.True(view.FindControl<Grid>("PlaybackPage")!.IsVisible);
        Assert.Single(view.FindControl<Gallenia.Device.UI.Controls.TimelineControl>("Timeline")!.Segments!);
        var tabs = view.FindControl<TabControl>("SystemTabs")!;
        Assert.False(tabs.IsVisible);

        // The licence lock of a system page opens the licence tab.
        await workspace.ActivateAsync("system");
        workspace.SelectedSystemTab = (int)SystemSettingsTab.License;
        Assert.True(tabs.IsVisible);
        Assert.Equal("مجوز", Assert.IsType<TabItem>(tabs.SelectedItem).Header);
    }

    [AvaloniaFact]
    public async Task ListsRecordedDaysNewestFirstAndOpensTheNewest()
    {
        var workspace = await OpenPlaybackAsync(Recorded([new("/rec/1/old.mp4", At(9, 0, -1), At(9, 5, -1), 1000),
            new("/rec/1/new.mp4", At(9, 0), At(9, 5), 1000)]));

        Assert.Equal([DateOnly.FromDateTime(DateTime.Today), DateOnly.FromDateTime(DateTime.Today.AddDays(-1))],
            workspace.PlaybackDays.Select(d => d.Date));
        Assert.Equal(DateOnly.FromDateTime(DateTime.Today), workspace.SelectedPlaybackDay?.Date);
        Assert.Equal(workspace.TimelineDayStart, workspace.TimelineStart);
        Assert.Equal(24, workspace.TimelineHours);
    }

    [AvaloniaFact]
    public async Task ASeekIntoAGapSnapsToTheNearestRecording()
    {
        var workspace = await OpenPlaybackAsync(Recorded([new("/rec/1/a.mp4", At(10, 0), At(10, 10), 1000),
            new("/rec/1/b.mp4", At(11, 0), At(11, 10), 1000)]));

        workspace.TimelineSeek(At(10, 50));

        Assert.Equal("/rec/1/b.mp4", workspace.PlaybackFile);
        Assert.Equal(0, workspace.PlaybackOffset, 3);
    }

    // The end of a segment goes on to the next one; played in reverse on the page, the recording is decoded back
    // from the chosen time to its start, which goes on to the previous one.
    [AvaloniaFact]
    public async Task TheEndOfASegmentGoesOnToTheNextOne()
    {
        // Twenty seconds of video each, so a recording played forward from its first second ends well after one
        // played back to its start.
        async Task<string> Recording(string name)
        {
            var file = Path.Combine(Path.GetTempPath(), $"gallenia-playback-{Environment.ProcessId}-{name}.mp4");
            using var ffmpeg = Process.Start("ffmpeg", ["-v", "error", "-y", "-f", "lavfi", "-i", "testsrc=size=160x90:rate=10",
                "-t", "20", "-g", "10", "-pix_fmt", "yuv420p", file])!;
            await ffmpeg.WaitForExitAsync();
            return file;
        }
        var (a, b) = (await Recording("a"), await Recording("b"));
        var workspace = await OpenPlaybackAsync(Recorded([new(a, At(10, 0), At(10, 10), 1000),
            new(b, At(10, 20), At(10, 30), 1000)]));
        workspace.TimelineSeek(At(10, 9));

        workspace.PlaybackEnded();

        Assert.Equal(b, workspace.PlaybackFile);
        Assert.True(workspace.PlaybackPlaying);

        workspace.TimelineSeek(At(10, 20).AddSeconds(1));
        workspace.PlayBackwardCommand.Execute(null);
        var window = new Window { Width = 1280, Height = 800, Content = new WorkspaceView { DataContext = workspace } };
        window.Show();
        await Until(() => workspace.PlaybackFile == a, 10000);
        window.Close();
        File.Delete(a);
        File.Delete(b);
        Assert.True(workspace.PlaybackPlaying);
    }

    [AvaloniaFact]
    public async Task ZoomingInHalvesTheWindowAroundThePlayheadInsideTheDay()
    {
        var workspace = await OpenPlaybackAsync(Recorded([new("/rec/1/a.mp4", At(1, 0), At(1, 10), 1000)]));
        workspace.TimelineSeek(At(1, 5));

        workspace.ZoomTimelineCommand.Execute("in");

        Assert.Equal(12, workspace.TimelineHours);
        // Centred on 01:05 the window would start the evening before, so it is held to the day.
        Assert.Equal(workspace.TimelineDayStart, workspace.TimelineStart);
    }

    [AvaloniaFact]
    public async Task QuickPlaybackFromLiveOpensTheRangeAndPlaysItsStart()
    {
        var workspace = await OpenPlaybackAsync(Recorded([new("/rec/1/a.mp4", At(10, 0), At(10, 10), 1000)]));

        await workspace.OpenLivePlaybackAsync(1, default, new PlaybackRange(At(10, 2), At(10, 5)));

        Assert.Equal(At(10, 2), workspace.TimelineStart);
        Assert.Equal(0.05, workspace.TimelineHours, 6);
        Assert.Equal("/rec/1/a.mp4", workspace.PlaybackFile);
        Assert.Equal(120, workspace.PlaybackOffset, 3);
    }

    [AvaloniaFact]
    public async Task AnInstantWithNoRecordingPlaysTheLastTenSecondsRecordedBeforeIt()
    {
        var workspace = await OpenPlaybackAsync(Recorded([new("/rec/1/a.mp4", At(9, 0), At(9, 30), 1000)]));

        await workspace.OpenLivePlaybackAsync(1, default, new PlaybackRange(At(10, 0), At(10, 1), Instant: true));

        Assert.Equal(new PlaybackRange(At(9, 30).AddSeconds(-10), At(9, 30), true), workspace.QuickPlaybackRange);
        Assert.Equal(29 * 60 + 50, workspace.PlaybackOffset, 3);
        Assert.True(workspace.PlaybackPlaying);
    }
}
