using System.Diagnostics;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Playback;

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

    // A skip made while paused stays paused, also when its target is a cloud recording fetched first (over loopback,
    // so it arrives after the skip has returned).
    [AvaloniaFact]
    public async Task ASkipWhilePausedIntoACloudRecordingStaysPaused()
    {
        using var agent = Recorded([new("/rec/1/a.mp4", At(10, 0), At(10, 10), 1000, "cloud")]);
        var workspace = new WorkspaceViewModel(new ShellViewModel(AgentClient.CreateRemote(agent.Serve(), new HttpClientHandler()))
            { Session = new LoginResponse("token", "admin", "admin", []) });
        await workspace.ActivateAsync("playback");
        await Until(() => !workspace.TimelineLoading && workspace.PlaybackSegments.Count > 0);
        workspace.TimelineSeek(At(10, 2));
        await Until(() => workspace.PlaybackPlaying);
        workspace.TogglePlaybackCommand.Execute(null);

        workspace.SkipPlaybackCommand.Execute("30");

        await Until(() => workspace.PlaybackOffset == 150);
        Assert.False(workspace.PlaybackPlaying);
    }

    // The camera played back moves with its place in the list; once it is gone, the first listed camera is played.
    [AvaloniaFact]
    public void ThePlaybackCameraFollowsItsPlaceAndGivesWayWhenRemoved()
    {
        var workspace = FakeAgent.Empty().Workspace();
        Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid();
        workspace.SelectedPlaybackChannel = 1;
        workspace.RefreshCameraPositions(new Dictionary<Guid, int> { [a] = 1, [b] = 2, [c] = 3 });

        workspace.RefreshCameraPositions(new Dictionary<Guid, int> { [b] = 2, [c] = 3 });
        Assert.Equal(2, workspace.SelectedPlaybackChannel);

        workspace.RefreshCameraPositions(new Dictionary<Guid, int> { [b] = 1, [c] = 2 });
        Assert.Equal(1, workspace.SelectedPlaybackChannel);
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

    // A host's engine (the viewer's) ends a recording with its ended frame, which goes on to the next one too.
    [AvaloniaFact]
    public async Task AnEnginesEndedFrameGoesOnToTheNextRecording()
    {
        var workspace = await OpenPlaybackAsync(Recorded([new("/rec/1/a.mp4", At(10, 0), At(10, 10), 1000),
            new("/rec/1/b.mp4", At(10, 10), At(10, 20), 1000)]));
        var window = new Window { Width = 1280, Height = 800, Content = new WorkspaceView { DataContext = workspace } };
        window.Show();
        workspace.TimelineSeek(At(10, 9));

        window.GetVisualDescendants().OfType<Gallenia.Device.UI.Controls.VideoTile>().Single(t => t.Name == "PlaybackVideo")
            .PresentBrowserFrame(null, true);

        window.Close();
        Assert.Equal("/rec/1/b.mp4", workspace.PlaybackFile);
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

    // Job 15 (reverse): played backwards across recordings, each in turn shows earlier and earlier pictures on the page
    // (a file paused and sought while libVLC still handed its first pictures over kept one picture throughout).
    [AvaloniaFact]
    public async Task ReverseShowsEarlierPicturesInEachRecordingInTurn()
    {
        // Four seconds each, written as the recorder writes them (fragmented MP4 with a sound track), brighter as they play.
        var files = new string[3];
        for (var i = 0; i < files.Length; i++)
        {
            files[i] = Path.Combine(Path.GetTempPath(), $"gallenia-reverse-{Environment.ProcessId}-{i}.mp4");
            using var ffmpeg = Process.Start("ffmpeg", ["-v", "error", "-y", "-f", "lavfi", "-i",
                "color=c=black:size=320x180:rate=15,geq=lum='40+T*40':cb=128:cr=128", "-f", "lavfi", "-i", "sine=frequency=440",
                "-t", "4", "-g", "15", "-pix_fmt", "yuv420p", "-c:a", "aac",
                "-movflags", "frag_keyframe+empty_moov+default_base_moof", files[i]])!;
            await ffmpeg.WaitForExitAsync();
        }
        var start = At(10, 0);
        var workspace = await OpenPlaybackAsync(Recorded([.. files.Select((file, i) =>
            new PlaybackSegment(file, start.AddSeconds(4 * i), start.AddSeconds(4 * i + 4), 1000))]));
        var window = new Window { Width = 1280, Height = 800, Content = new WorkspaceView { DataContext = workspace } };
        window.Show();
        var tile = window.GetVisualDescendants().OfType<Gallenia.Device.UI.Controls.VideoTile>().Single(t => t.Name == "PlaybackVideo");
        workspace.TimelineSeek(start.AddSeconds(11.5));
        workspace.PlayBackwardCommand.Execute(null);

        // The picture's brightness in the middle of the tile, as drawn, for each recording while it plays.
        var seen = files.ToDictionary(file => file, _ => new List<byte>());
        var clock = Stopwatch.StartNew();
        while (workspace.PlaybackPlaying && clock.Elapsed < TimeSpan.FromSeconds(30))
        {
            await Task.Delay(200);
            var middle = tile.TranslatePoint(new Point(tile.Bounds.Width / 2, tile.Bounds.Height / 2), window)!.Value;
            using var frame = window.CaptureRenderedFrame()!;
            using var pixels = frame.Lock();
            var green = System.Runtime.InteropServices.Marshal.ReadByte(pixels.Address + (int)middle.Y * pixels.RowBytes + (int)middle.X * 4 + 1);
            if (tile.IsLive && seen.TryGetValue(workspace.PlaybackFile, out var shown)) shown.Add(green);
        }
        window.Close();
        foreach (var file in files) File.Delete(file);

        // From near each recording's end (bright) down to its first second (dark), one recording after the other.
        foreach (var file in files)
        {
            var shown = seen[file];
            Assert.True(shown.Count >= 4 && shown.Max() > 120 && shown[^1] < 70, $"{Path.GetFileName(file)}: {string.Join(' ', shown)}");
        }
    }

    // Job 15 (sound): the page's sound toggle reaches the decode request, which restarts where the recording is.
    [AvaloniaFact]
    public async Task TheSoundToggleReachesTheDecodeRequestWhereTheRecordingIs()
    {
        // The decode loop keeps this recording's requests running until they are cancelled; others go on to libVLC.
        var requests = new List<NativeVideoDecoder.Request>();
        var decode = NativeVideoDecoder.RunAsync!;
        NativeVideoDecoder.RunAsync = (request, ct) =>
        {
            if (request.Source != "/rec/1/sound.mp4") return decode(request, ct);
            requests.Add(request);
            return Task.Delay(Timeout.Infinite, ct).ContinueWith(_ => true);
        };
        try
        {
            var workspace = await OpenPlaybackAsync(Recorded([new("/rec/1/sound.mp4", At(10, 0), At(10, 10), 1000)]));
            var window = new Window { Width = 1280, Height = 800, Content = new WorkspaceView { DataContext = workspace } };
            window.Show();
            workspace.TimelineSeek(At(10, 2));
            await Until(() => requests.Count == 1);
            Assert.False(requests[0].Audio);
            workspace.TickPlayback();
            workspace.TickPlayback();
            var reached = (workspace.PlaybackPosition - At(10, 0)).TotalSeconds;

            workspace.PlaybackAudioOn = true;

            await Until(() => requests[^1].Audio);
            window.Close();
            Assert.True(reached >= 122);
            Assert.Equal(reached, requests[^1].Offset, 3);
        }
        finally { NativeVideoDecoder.RunAsync = decode; }
    }
}
