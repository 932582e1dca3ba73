using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Windows;
using Gallenia.Device.UI.Windows.Media;
using Gallenia.Device.UI.Windows.MultiServer;

namespace Gallenia.Tests.Viewer;

[Collection(TestApp.OffTheSession)]
public class TourPreloadTests
{
    private static (string Source, int Channel) Live(int channel) => ("web-live:" + channel, LiveChannels.Virtual(1, channel));

    private static async Task<(ViewerPlatform Platform, ServerSession Session)> OneServerAsync(LoopbackDevice device, Rung rung)
    {
        var platform = new ViewerPlatform();
        ServerAddress.TryParse($"localhost:{device.Port}", out var address);
        var connection = new ViewerConnection(address!) { Rung = rung };
        var login = (await connection.SignInAsync("admin", "right", CancellationToken.None)).Login!;
        return (platform, platform.Hub.Adopt(new ServerEntry { Address = address!.Display }, connection, login));
    }

    /// <summary>The tour holds the next slides only while everything playing plus held stays under this computer's
    /// stream limit: all or nothing.</summary>
    [Fact]
    public async Task NextSlidesAreHeldOnlyWithinThisComputersLimit()
    {
        using var device = new LoopbackDevice();
        var (platform, session) = await OneServerAsync(device, Rung.Direct);
        StreamLimits.Set(16);
        try
        {
            var playing = Enumerable.Range(1, 15).Select(Live).ToArray();
            Assert.Single(TourPreload.Plan([Live(16)], playing, platform, out _));
            Assert.Empty(TourPreload.Plan([Live(16), Live(17)], playing, platform, out var reason));
            Assert.Equal("this computer 15 + 2 > 16", reason);
        }
        finally
        {
            StreamLimits.Set(StreamLimits.Default);
            session.Dispose();
        }
    }

    /// <summary>A server reached through the cloud carries six streams at most, whatever this computer allows.</summary>
    [Fact]
    public async Task ACloudServerIsCappedAtSixStreams()
    {
        using var device = new LoopbackDevice();
        var (platform, session) = await OneServerAsync(device, Rung.Relay);
        try
        {
            Assert.Equal(6, platform.ServerLimit(LiveChannels.Virtual(1, 1)));
            var playing = Enumerable.Range(1, 5).Select(Live).ToArray();
            Assert.Equal([Live(6)], TourPreload.Plan([Live(6), Live(7)], playing, platform, out var reason));
            Assert.Contains("cap 6", reason);
        }
        finally { session.Dispose(); }
    }

    [Fact]
    public void StreamLimitIsClampedAndStored()
    {
        StreamLimits.Set(100);
        Assert.Equal(StreamLimits.Max, StreamLimits.Total);
        StreamLimits.Set(3);
        Assert.Equal(StreamLimits.Min, StreamLimits.Total);
        Assert.Equal("16", ViewerStore.ReadPreference("streamLimit"));
        StreamLimits.Set(StreamLimits.Default);
    }
}
