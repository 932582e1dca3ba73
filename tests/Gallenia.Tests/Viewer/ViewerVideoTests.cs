using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Windows;
using Gallenia.Device.UI.Windows.MultiServer;

namespace Gallenia.Tests.Viewer;

public class ViewerVideoTests
{
    // Job 44: a live tile in the viewer plays its camera from the device: the ticket's fragmented MP4
    // is decoded into the tile's picture.
    [AvaloniaFact]
    public async Task ALiveTileShowsTheDevicesStream()
    {
        var file = Path.Combine(Path.GetTempPath(), $"gallenia-viewer-live-{Environment.ProcessId}.mp4");
        using (var ffmpeg = Process.Start("ffmpeg", ["-v", "error", "-y", "-f", "lavfi", "-i", "color=c=red:size=320x180:rate=10", "-t", "5",
                   "-pix_fmt", "yuv420p", "-c:v", "libx264", "-movflags", "frag_keyframe+empty_moov+default_base_moof", file])!)
            await ffmpeg.WaitForExitAsync();
        using var device = new LoopbackDevice { Media = File.ReadAllBytes(file) };
        File.Delete(file);
        var platform = new ViewerPlatform();
        ServerAddress.TryParse($"localhost:{device.Port}", out var address);
        var connection = new ViewerConnection(address!);
        var login = (await connection.SignInAsync("admin", "right", CancellationToken.None)).Login!;
        using var session = platform.Hub.Adopt(new ServerEntry { Address = address!.Display }, connection, login);
        var channel = LiveChannels.Virtual(session.Slot, 1);

        // The tile takes its engine from the platform current when it is made.
        var previous = UiPlatform.Current;
        UiPlatform.Current = platform;
        VideoTile tile;
        try { tile = new VideoTile { Channel = channel, Source = "web-live:" + channel }; }
        finally { UiPlatform.Current = previous; }
        var window = new Window { Width = 320, Height = 180, Content = tile };
        window.Show();
        for (var i = 0; i < 400 && !tile.IsLive; i++) { Dispatcher.UIThread.RunJobs(); await Task.Delay(25); }
        var live = tile.IsLive;
        window.Close();

        Assert.True(live, tile.BrowserMediaHint);
    }
}
