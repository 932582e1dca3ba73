using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views;
using Gallenia.Device.UI.Walls;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Live;

/// <summary>The live page reads the recorder's run files; these tests run alone so no other page sees theirs.</summary>
[CollectionDefinition(nameof(LiveTests), DisableParallelization = true)]
public sealed class LiveCollection;

[Collection(nameof(LiveTests))]
public sealed class LiveTests
{
    static readonly string RunDir = Path.Combine(Path.GetTempPath(), "gallenia-live-tests-" + Environment.ProcessId);

    /// <summary>HomeViewModel reads GALLENIA_RUN_DIR once, so it is set before any page exists.</summary>
    [ModuleInitializer]
    internal static void UseOwnFolders()
    {
        Directory.CreateDirectory(RunDir);
        if (Environment.GetEnvironmentVariable("GALLENIA_RUN_DIR") is null)
            Environment.SetEnvironmentVariable("GALLENIA_RUN_DIR", RunDir);
        if (Environment.GetEnvironmentVariable("GALLENIA_CONFIG_DIR") is null)
            Environment.SetEnvironmentVariable("GALLENIA_CONFIG_DIR", Path.Combine(RunDir, "config"));
    }

    static string Dir => Environment.GetEnvironmentVariable("GALLENIA_RUN_DIR")!;

    static Guid Camera(int channel) => new(channel, 0, 0, new byte[8]);

    /// <summary>The recorder's run files for channels 1..count, as the agent writes them.</summary>
    static void Recorder(int count, Func<int, string>? state = null)
    {
        var streams = string.Join(",", Enumerable.Range(1, count).Select(ch =>
            $$"""{"cameraId":"{{Camera(ch)}}","live":"rtsp://127.0.0.1:8554/{{ch}}/live","main":"rtsp://127.0.0.1:8554/{{ch}}/main"}"""));
        var recorder = string.Join(",", Enumerable.Range(1, count).Select(ch =>
            $$"""{"cameraId":"{{Camera(ch)}}","channel":{{ch}},"host":"127.0.0.1","audioEnabled":false,"state":"{{state?.Invoke(ch) ?? "recording"}}","lastSeen":null}"""));
        File.WriteAllText(Path.Combine(Dir, "streams.json"), "[" + streams + "]");
        File.WriteAllText(Path.Combine(Dir, "recorder.json"), "[" + recorder + "]");
    }

    static void NoRecorder()
    {
        File.Delete(Path.Combine(Dir, "streams.json"));
        File.Delete(Path.Combine(Dir, "recorder.json"));
    }

    static async Task Until(Func<bool> done, int ms = 8000)
    {
        for (var waited = 0; !done() && waited < ms; waited += 20)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(20);
        }
        Dispatcher.UIThread.RunJobs();
        Assert.True(done());
    }

    static (HomeViewModel Home, FakeAgent Agent) Page(FakeAgent? agent = null)
    {
        agent ??= FakeAgent.Empty();
        var shell = new ShellViewModel(AgentClient.CreateRemote(new Uri("http://127.0.0.1:9/"), agent))
        {
            Session = new LoginResponse("token", "admin", "admin", [])
        };
        return (new HomeViewModel(shell), agent);
    }

    // Job 12: the grid shows the recorder's cameras on their sub streams, a 4-tile layout pages them,
    // and the next page holds the fifth camera.
    [AvaloniaFact]
    public async Task GridShowsRecorderCamerasAndPagesThem()
    {
        Recorder(5);
        try
        {
            var (home, _) = Page();
            await Until(() => home.Tiles.Count == 5);
            home.SetLayoutCommand.Execute(4);
            Assert.Equal(4, home.VisibleTiles.Count);
            Assert.Equal([1, 2, 3, 4], home.VisibleTiles.Select(t => t.Channel));
            Assert.Equal("rtsp://127.0.0.1:8554/1/live", home.VisibleTiles[0].LiveUri);
            Assert.True(home.HasPages);

            home.NextPageCommand.Execute(null);
            Assert.Equal(5, home.VisibleTiles[0].Channel);
            Assert.All(home.VisibleTiles.Skip(1), tile => Assert.False(tile.HasCamera));
            home.SetActive(false);
        }
        finally { NoRecorder(); }
    }

    // Job 12 (the page): the live page lays the visible tiles out with a video surface each, and a
    // right click on a camera's tile opens its menu for that camera.
    [AvaloniaFact]
    public async Task LivePageShowsTilesAndOpensTheTileMenu()
    {
        Recorder(2);
        try
        {
            var (home, _) = Page();
            await Until(() => home.Tiles.Count == 2);
            home.SetLayoutCommand.Execute(4);
            var window = new Window { Width = 1280, Height = 800, Content = new HomeView { DataContext = home } };
            window.Show();
            Dispatcher.UIThread.RunJobs();

            var tiles = window.GetVisualDescendants().OfType<Border>().Where(b => b.Name == "Tile").ToArray();
            Assert.Equal(4, tiles.Length);
            var videos = window.GetVisualDescendants().OfType<Gallenia.Device.UI.Controls.VideoTile>().ToArray();
            Assert.Contains(videos, video => video.Source == "rtsp://127.0.0.1:8554/1/live" && video.Channel == 1);

            var first = tiles.Single(tile => (tile.DataContext as LiveTileViewModel)?.Channel == 1);
            var center = first.TranslatePoint(new Point(first.Bounds.Width / 2, first.Bounds.Height / 2), window)!.Value;
            window.MouseDown(center, MouseButton.Right);
            window.MouseUp(center, MouseButton.Right);
            Dispatcher.UIThread.RunJobs();

            var menu = window.GetVisualDescendants().OfType<Gallenia.Device.UI.Views.Live.TileMenuView>().Single();
            Assert.True(menu.IsEffectivelyVisible);
            Assert.Equal(1, Assert.IsType<LiveTileMenuViewModel>(menu.DataContext).Channel);
            window.Close();
            home.SetActive(false);
        }
        finally { NoRecorder(); }
    }

    // Job 12 (motion overlay): a motion box the agent reports is drawn over its own part of the tile,
    // not over the whole picture, and left to right like the picture inside the right-to-left page.
    [AvaloniaFact]
    public async Task MotionBoxCoversOnlyItsPartOfTheTile()
    {
        Recorder(1);
        try
        {
            var agent = FakeAgent.Empty();
            agent.Json("GET api/motion/overlays", $$"""[{"id":"1-1","channel":1,"time":"2026-01-01T00:00:00Z","score":0.0033,"cameraId":"{{Camera(1)}}","boxes":[{"x":0.5,"y":0.2,"width":0.03,"height":0.11}]}]""");
            var (home, _) = Page(agent);
            await Until(() => home.Tiles.Count == 1 && home.Tiles[0].MotionBoxes.Length == 1);
            // The page right to left, as MainView lays it out for Persian.
            var page = new HomeView { DataContext = home, FlowDirection = Avalonia.Media.FlowDirection.RightToLeft };
            var window = new Window { Width = 1280, Height = 800, Content = page };
            window.Show();
            Dispatcher.UIThread.RunJobs();

            var tile = window.GetVisualDescendants().OfType<Border>().Single(b => b.Name == "Tile" && (b.DataContext as LiveTileViewModel)?.Channel == 1);
            var box = tile.GetVisualDescendants().OfType<Viewbox>().Single().GetVisualDescendants().OfType<Border>()
                .Single(b => b.DataContext is MotionMask);
            // Measured on the screen, from the tile's left edge.
            Rect OnScreen(Visual visual)
            {
                var (a, b) = (visual.TranslatePoint(default, window)!.Value,
                    visual.TranslatePoint(new Point(visual.Bounds.Width, visual.Bounds.Height), window)!.Value);
                return new Rect(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y));
            }
            var (area, drawn) = (OnScreen(tile), OnScreen(box));
            Assert.Equal(0.5 * area.Width, drawn.Left - area.Left, 2.0);
            Assert.Equal(0.2 * area.Height, drawn.Top - area.Top, 2.0);
            Assert.Equal(0.03 * area.Width, drawn.Width, 2.0);
            Assert.Equal(0.11 * area.Height, drawn.Height, 2.0);
            window.Close();
            home.SetActive(false);
        }
        finally { NoRecorder(); }
    }

    // Job 12 (focus, stream choice): a focused tile plays the main stream; "-" switches it to the sub
    // stream and back, and leaving focus returns to the grid, whose tiles play again at the same size.
    [AvaloniaFact]
    public async Task FocusPlaysTheMainStreamAndQualityTogglesIt()
    {
        Recorder(2);
        // The decode loop reports each stream live until its decoder is released.
        var decode = NativeVideoDecoder.RunAsync;
        NativeVideoDecoder.RunAsync = async (request, ct) =>
        {
            request.Live(true);
            await Task.Delay(Timeout.Infinite, ct).ContinueWith(_ => { });
            return true;
        };
        try
        {
            var (home, _) = Page();
            await Until(() => home.Tiles.Count == 2);
            var window = new Window { Width = 1280, Height = 800, Content = new HomeView { DataContext = home } };
            window.Show();
            var tile = home.Tiles.Single(t => t.Channel == 2);

            home.ToggleFocusCommand.Execute(tile);
            Assert.Same(tile, home.Focused);
            Assert.Equal("rtsp://127.0.0.1:8554/2/main", home.FocusedSource);
            Assert.Equal([2], home.DisplayedChannels);

            home.ToggleStreamQualityCommand.Execute(null);
            Assert.Equal("rtsp://127.0.0.1:8554/2/live", home.FocusedSource);

            home.ToggleFocusCommand.Execute(tile);
            Assert.Null(home.Focused);
            Assert.False(home.UseSubStream);
            var grid = window.GetVisualDescendants().OfType<Gallenia.Device.UI.Controls.VideoTile>()
                .Where(video => video.Source?.EndsWith("/live", StringComparison.Ordinal) == true).ToArray();
            Assert.Equal(2, grid.Length);
            await Until(() => grid.All(video => video.IsLive));
            window.Close();
            home.SetActive(false);
        }
        finally
        {
            NativeVideoDecoder.RunAsync = decode;
            NoRecorder();
        }
    }

    // Job 12 (saved layouts): the editor saves a view to the agent, the page then shows it, and
    // choosing it again after another layout brings its cameras back in their order.
    [AvaloniaFact]
    public async Task SavedLayoutIsSavedToTheAgentAndReopens()
    {
        Recorder(3);
        try
        {
            var agent = FakeAgent.Empty();
            agent.Json("GET api/cameras", "[" + string.Join(",", Enumerable.Range(1, 3).Select(ch =>
                $$"""{"channel":{{ch}},"name":"Cam {{ch}}","host":"127.0.0.1","username":"","hasPassword":false,"enabled":true,"licensed":true,"rtspUrl":"","state":"online","manufacturer":"","model":"","cameraId":"{{Camera(ch)}}"}""")) + "]");
            var saved = new SavedLiveView(Guid.NewGuid(), "Gate", [Camera(3), Camera(1)], 16, 10);
            agent.Json("POST api/live/views", $$"""{"id":"{{saved.Id}}","name":"Gate","cameraIds":["{{Camera(3)}}","{{Camera(1)}}"],"tilesPerPage":16,"intervalSeconds":10}""");
            var (home, _) = Page(agent);
            await Until(() => home.Tiles.Count == 3);

            await home.OpenLayoutEditorAsync();
            var editor = Assert.IsType<SavedLayoutEditorViewModel>(home.LayoutEditor);
            editor.Name = "Gate";
            foreach (var camera in editor.VisibleCameras) camera.IsSelected = camera.Id != Camera(2);
            await editor.SaveCommand.ExecuteAsync(null);

            Assert.True(agent.Called("POST api/live/views"));
            Assert.False(home.IsLayoutEditorOpen);
            Assert.Equal("Gate", home.SelectedSavedLayout.Name);
            Assert.Equal([3, 1], home.VisibleTiles.Where(t => t.HasCamera).Select(t => t.Channel));

            home.SelectedSavedLayout = home.SavedLayouts[0];
            Assert.Equal(3, home.VisibleTiles.Count(t => t.HasCamera));
            home.SelectedSavedLayout = home.SavedLayouts.Single(view => view.Name == "Gate");
            Assert.Equal([3, 1], home.VisibleTiles.Where(t => t.HasCamera).Select(t => t.Channel));
            home.SetActive(false);
        }
        finally { NoRecorder(); }
    }

    // Job 13: a held direction goes to the agent as a move at the chosen speed, letting go sends a
    // stop, and home and presets reach their routes.
    [AvaloniaFact]
    public async Task PtzPanelSendsMoveStopHomeAndPresets()
    {
        Recorder(1);
        try
        {
            var (home, agent) = Page();
            await Until(() => home.Tiles.Count == 1);
            using var ptz = new LivePtzViewModel(home, 1, new CameraPtzInfo(true, true, true) { Presets = true, SetHome = true });

            ptz.Speed = 5;
            ptz.Hold("right");
            await Until(() => agent.Called("POST api/cameras/1/ptz/move"));
            Assert.Contains(agent.Calls, call => call.StartsWith("POST api/cameras/1/ptz/move", StringComparison.Ordinal)
                && call.Contains("\"pan\":0.5") && call.Contains("\"tilt\":0"));
            ptz.Release();
            await Until(() => agent.Called("POST api/cameras/1/ptz/stop"));

            await ptz.GoHomeCommand.ExecuteAsync(null);
            Assert.True(agent.Called("POST api/cameras/1/ptz/home"));
            ptz.PresetName = "Gate";
            await ptz.SavePresetCommand.ExecuteAsync(null);
            Assert.Contains(agent.Calls, call => call.StartsWith("POST api/cameras/1/ptz/presets", StringComparison.Ordinal) && call.Contains("Gate"));
            home.SetActive(false);
        }
        finally { NoRecorder(); }
    }

    // Job 13 (a rule): a viewer may not steer a camera; nothing is sent.
    [AvaloniaFact]
    public async Task ViewerRoleSendsNoPtzMove()
    {
        Recorder(1);
        try
        {
            var agent = FakeAgent.Empty();
            var shell = new ShellViewModel(AgentClient.CreateRemote(new Uri("http://127.0.0.1:9/"), agent))
            {
                Session = new LoginResponse("token", "viewer", "viewer", [])
            };
            var home = new HomeViewModel(shell);
            await Until(() => home.Tiles.Count == 1);
            using var ptz = new LivePtzViewModel(home, 1, new CameraPtzInfo(true, true, true));
            ptz.Hold("up");
            await Task.Delay(500);
            Dispatcher.UIThread.RunJobs();
            Assert.False(agent.Called("POST api/cameras/1/ptz/move"));
            home.SetActive(false);
        }
        finally { NoRecorder(); }
    }

    // Job 12 (live video): the device's decode loop draws a recording's frames into the request's
    // bitmap and reports it live; a quarter turn fits the turned picture.
    [AvaloniaFact]
    public async Task DecodeLoopDrawsFramesIntoTheBitmap()
    {
        var file = Path.Combine(Dir, "red.mp4");
        using (var ffmpeg = System.Diagnostics.Process.Start("ffmpeg",
                   ["-v", "error", "-y", "-f", "lavfi", "-i", "color=c=red:size=320x180:rate=10", "-t", "3", "-pix_fmt", "yuv420p", file])!)
            await ffmpeg.WaitForExitAsync();
        var bitmap = new WriteableBitmap(new PixelSize(160, 90), new Vector(96, 96), PixelFormat.Bgra8888, AlphaFormat.Premul);
        var live = 0;
        using var stop = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        var request = new NativeVideoDecoder.Request(file, new PixelSize(160, 90), bitmap, true, 0, 1, false,
            new CameraOrientation(0, false, false), shown => { if (shown && Interlocked.Increment(ref live) == 5) stop.Cancel(); },
            () => stop.Cancel(), _ => { });

        await VlcVideoLoop.RunAsync(request, stop.Token);

        Assert.True(live >= 5);
        using var frame = bitmap.Lock();
        var pixel = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(frame.Address + 45 * frame.RowBytes + 80 * 4);
        // BGRA in memory: an opaque, mostly red pixel.
        Assert.Equal(0xFFu, pixel >> 24);
        Assert.True(((pixel >> 16) & 0xFF) > 200 && (pixel & 0xFF) < 60);
    }
    // Job 14: with the two extra outputs the display stand-in offers (installed as Program does), App starts a wall
    // on each; System → Displays lists them, the live page sends its focused camera to wall 2 and both walls keep
    // their numbers, a wall turned off there stops, leaving wall 2 showing that camera alone, and the turned-off
    // output becomes a wall again.
    [AvaloniaFact]
    public async Task DisplaysPageAndLivePageDriveTheWalls()
    {
        Recorder(3);
        Environment.SetEnvironmentVariable("GALLENIA_STUB_DISPLAYS", "2");
        Gallenia.Stubs.Display.WindowDisplayHost.Install();
        Environment.SetEnvironmentVariable("GALLENIA_STUB_DISPLAYS", null);
        using var agent = FakeAgent.SetUpRecorder();
        var shell = ShellJobTests.StartApp(agent);
        var walls = WallManager.Instance;
        try
        {
            await Until(() => shell.CurrentPage is PostSetupViewModel);
            shell.LoginUsername = "admin";
            shell.LoginPassword = "right-password";
            await shell.LoginCommand.ExecuteAsync(null);
            Assert.True(walls.IsRunning("HDMI-A-2") && walls.IsRunning("HDMI-A-3"));

            shell.NavigateCommand.Execute("system");
            var workspace = shell.Workspace!;
            Assert.True(workspace.ShowDisplaysTab);
            workspace.SelectedSystemTab = (int)SystemSettingsTab.Displays;
            var displays = workspace.Displays;
            Assert.Equal(["HDMI-A-1", "HDMI-A-2", "HDMI-A-3"], displays.Screens.Select(row => row.Port));
            Assert.True(displays.Screens[0].IsMain);
            Assert.All(displays.Screens.Skip(1), row => Assert.True(row.IsWall));

            shell.NavigateCommand.Execute("live");
            var home = shell.Home!;
            await Until(() => home.Tiles.Count == 3);
            home.ToggleFocusCommand.Execute(home.Tiles.Single(tile => tile.Channel == 2));
            home.SendToWallCommand.Execute(home.SendTargets.Single(choice => choice.Port == "HDMI-A-3"));
            Assert.Equal([("HDMI-A-2", 1), ("HDMI-A-3", 2)], walls.Walls.Select(wall => (wall.Port, wall.Number)));

            shell.NavigateCommand.Execute("system");
            displays.TurnOffCommand.Execute(displays.Screens[1]);
            Assert.False(walls.IsRunning("HDMI-A-2"));
            Assert.True(displays.Screens[1].IsOff);
            await Until(() => walls.Demand.SequenceEqual([Camera(2)]));
            displays.MakeWallCommand.Execute(displays.Screens[1]);
            Assert.True(walls.IsRunning("HDMI-A-2"));
        }
        finally
        {
            walls.SetRole("HDMI-A-2", DisplayRole.Off);
            walls.SetRole("HDMI-A-3", DisplayRole.Off);
            NoRecorder();
        }
    }

    // Job 14 (a rule): pinned walls run by their number, Auto ports follow, and a port turned Off shows
    // no wall.
    [Fact]
    public void DisplayPlanRunsWallsButKeepsOffPortsDark()
    {
        var settings = new DisplaySettings();
        settings.Set("HDMI-A-2", DisplayRole.Off);
        settings.Set("HDMI-A-4", DisplayRole.Wall);
        var ports = new[] { "HDMI-A-1", "HDMI-A-2", "HDMI-A-3", "HDMI-A-4" }
            .Select(id => new DisplayPort(id, true, "Monitor", 1920, 1080)).ToArray();

        var plan = DisplayPlan.Resolve(settings, ports, 4, "HDMI-A-1");

        Assert.Equal("HDMI-A-1", plan.Main);
        Assert.Equal(["HDMI-A-4", "HDMI-A-3"], plan.Walls);
    }

    // Job 14 (a rule): a wall sent a saved view pages through the view's own order, and a camera the
    // operator moved to a slot shows there only.
    [Fact]
    public void WallBoardPagesFollowTheSavedViewAndSlots()
    {
        var cameras = Enumerable.Range(1, 6).Select(Camera).ToArray();
        var board = new WallBoard
        {
            Named = new SavedLiveView(Guid.NewGuid(), "Yard", [cameras[5], cameras[0], cameras[2], cameras[1], cameras[3]], 4, 10),
            Slots = { [1] = cameras[3] },
        };

        Assert.Equal(2, BoardMath.PageCount(board, cameras));
        Assert.Equal([cameras[5], cameras[3], cameras[2], cameras[1]], BoardMath.Page(board, cameras, 0));
        // The moved camera is shown once, in its slot, not again at its place in the view.
        Assert.Single(BoardMath.Page(board, cameras, 0).Concat(BoardMath.Page(board, cameras, 1)), id => id == cameras[3]);
    }
}
