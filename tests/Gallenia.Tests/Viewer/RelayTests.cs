using System.Text.Json.Nodes;
using Gallenia.Device.UI.Windows;
using Gallenia.Device.UI.Windows.Remote;

namespace Gallenia.Tests.Viewer;

[Collection(TestApp.OffTheSession)]
public class RelayTests
{
    /// <summary>A recorder with no port this computer can reach is spoken to through the cloud's relay.</summary>
    [Fact]
    public async Task ARecorderWithNoReachablePortIsReachedThroughTheRelay()
    {
        using var cloud = new LoopbackCloud(new JsonObject { ["serial"] = "PTK-AB12CD34EF", ["online"] = true, ["localIps"] = new JsonArray() });
        var client = cloud.Client();
        var paired = await TempCodeLogin.PairCodeAsync(client, "123456", "admin", "right", CancellationToken.None);

        var outcome = await SerialLadder.WalkAsync(client, paired.Device.Serial, paired.LinkToken, paired.Login, paired.Device, null, CancellationToken.None);

        using var connection = outcome.Connection;
        Assert.Equal(Rung.Relay, connection!.Rung);
        Assert.Equal("cloud", connection.RouteKey);
        connection.Agent.SetSessionToken(connection.Token!);
        Assert.Equal("Gate", Assert.Single(await connection.Agent.GetCamerasAsync()).Name);
    }

    [Fact]
    public async Task RelayRangeIsAtMostThirtyMinutesInsideTheSegment()
    {
        // The segments a relayed agent lists are the ones the range is taken from.
        using var cloud = new LoopbackCloud(new JsonObject { ["serial"] = "PTK-AB12CD34EF" });
        using var connection = RelayConnection.Create(cloud.Client(), "PTK-AB12CD34EF", "link-1", "t-1").Connection;
        connection.Agent.SetSessionToken("t-1");
        var start = LoopbackCloud.SegmentStart;
        var file = Assert.Single(await connection.Agent.GetPlaybackSegmentsAsync(4, start, start.AddHours(1))).File;

        Assert.True(RelayConnection.TryRange(file, 90, out var from, out var to));
        Assert.Equal(start.AddSeconds(90), from);
        Assert.Equal(start.AddSeconds(90).AddMinutes(30), to);
        Assert.False(RelayConnection.TryRange(file, 3700, out _, out _));
        Assert.False(RelayConnection.TryRange("unknown.mp4", 0, out _, out _));
    }
}
