using Gallenia.Device.Media;

namespace Gallenia.Tests.StandIns;

public class RelayClientTests(StandIns standIns) : IClassFixture<StandIns>
{
    [Fact]
    public async Task TheRelaySocketGivesAStillFrameAndCarriesCameraControlRequests()
    {
        Environment.SetEnvironmentVariable("GALLENIA_RELAY_SOCKET", standIns.Env["GALLENIA_RELAY_SOCKET"]);
        Environment.SetEnvironmentVariable("GALLENIA_RELAY_PORT", standIns.Env["GALLENIA_RELAY_PORT"]);

        var jpeg = await RelayClient.SnapshotAsync(new Uri(RelayClient.Url(1)), CancellationToken.None);
        using var camera = new HttpClient(new CameraRelayHttpHandler());
        var system = await camera.GetStringAsync(standIns.Env["GALLENIA_AGENT"] + "/api/system");

        Assert.Equal([0xFF, 0xD8], jpeg[..2]);
        Assert.Contains("\"setupCompleted\"", system);
    }
}
