using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Windows;

namespace Gallenia.Tests.Viewer;

public class LiveAudioTests
{
    // Job 45: the viewer's live audio asks the channel's device for sound only, and the device's
    // refusal reaches the live page as a failure of that channel with its reason.
    [AvaloniaFact]
    public async Task LiveAudioAsksTheDeviceForTheChannelsSoundOnly()
    {
        using var device = new LoopbackDevice();
        var platform = new ViewerPlatform();
        ServerAddress.TryParse($"localhost:{device.Port}", out var address);
        var connection = new ViewerConnection(address!);
        var login = (await connection.SignInAsync("admin", "right", CancellationToken.None)).Login!;
        using var session = platform.Hub.Adopt(new Gallenia.Device.UI.Windows.MultiServer.ServerEntry { Address = address!.Display }, connection, login);
        var audio = platform.CreateAudio();
        (int Channel, string Reason)? failed = null;
        audio.Failed += (channel, reason) => failed = (channel, reason);

        var channel = LiveChannels.Virtual(session.Slot, 3);
        audio.Play(channel, "web-live:" + channel);
        for (var i = 0; i < 400 && failed is null; i++) { Dispatcher.UIThread.RunJobs(); await Task.Delay(25); }

        Assert.Equal((channel, "camera 3 sends no sound"), failed);
        Assert.Equal(0, audio.Channel);
    }
}
