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

    internal static Guid Camera(int channel) => new(channel, 0, 0, new byte[8]);

    /// <summary>The recorder's run files for channels 1..count, as the agent writes them.</summary>
    internal static void Recorder(int count, Func<int, string>? state = null)
    {
        var streams = string.Join(",", Enumerable.Range(1, count).Select(ch =>
            $$"""{"cameraId":"{{Camera(ch)}}","live":"rtsp://127.0.0.1:8554/{{ch}}/live","main":"rtsp://127.0.0.1:8554/{{ch}}/main"}"""));
        var recorder = string.Join(",", Enumerable.Range(1, count).Select(ch =>
            $$"""{"cameraId":"{{Camera(ch)}}","channel":{{ch}},"host":"127.0.0.1","audioEnabled":false,"state":"{{state?.Invoke(ch) ?? "recording"}}","lastSeen":null}"""));
        File.WriteAllText(Path.Combine(Dir, "streams.json"), "[" + streams + "]");
        File.WriteAllText(Path.Combine(Dir, "recorder.json"), "[" + recorder + "]");
    }

    internal static void NoRecorder()
    {
        File.Delete(Path.Combine(Dir, "streams.json"));
        File.Delete(Path.Combine(Dir, "recorder.json"));
    }

    internal static async Task Until(Func<bool> done, int ms = 8000)
    {
        for (var waited = 0; !done() && waited < ms; waited += 20)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(20);
        }
        Dispatcher.UIThread.RunJobs();
        Assert.True(done());
    }

    internal static (HomeViewModel Home, FakeAgent Agent) Page(FakeAgent? agent = null)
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

    // Job 11 (a startup camera): in single view the startup camera opens on its own page in the
    // saved view's order, not on the page of its place in the channel list.
    [AvaloniaFact]
    public async Task AStartupCameraOpensOnItsPageInTheSavedViewsOrder()
    {
        Recorder(3);
        try
        {
            using var agent = FakeAgent.SetUpRecorder();
            var view = Guid.NewGuid();
            agent.Json("GET api/settings/startup", $$$"""
                {"cameraId":"{{{Camera(1)}}}","savedViewId":"{{{view}}}","savedView":{"id":"{{{view}}}","name":"Yard",
                 "cameraIds":["{{{Camera(3)}}}","{{{Camera(2)}}}","{{{Camera(1)}}}"],"tilesPerPage":1,"intervalSeconds":10}}
                """);
            var shell = DeviceUi.StartApp(agent);
            await Until(() => shell.Home?.SelectedSavedLayout.Name == "Yard");
            Assert.Equal(Camera(1), shell.Home!.VisibleTiles.Single().CameraId);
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
}
