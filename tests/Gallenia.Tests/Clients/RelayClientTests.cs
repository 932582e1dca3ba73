using System.Text;
using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.Media.Imaging;
using Gallenia.Device.Contracts;
using Gallenia.Device.Media;

namespace Gallenia.Tests.Clients;

/// <summary>RelayClient, which no screen uses, over the relay's control socket of the stand-ins.</summary>
[Collection(nameof(StandIns))]
public class RelayClientTests(StandIns standIns)
{
    // Job 48: a still frame of a channel's stream, a camera preview by host, and a control request carried to a
    // loopback HTTP server, each answered over the relay's control socket.
    [AvaloniaFact]
    public async Task RelayClientGetsStillsAndCarriesControlRequests()
    {
        Environment.SetEnvironmentVariable("GALLENIA_RELAY_SOCKET", standIns.Env["GALLENIA_RELAY_SOCKET"]);
        Environment.SetEnvironmentVariable("GALLENIA_RELAY_PORT", standIns.Env["GALLENIA_RELAY_PORT"]);

        var still = await RelayClient.SnapshotAsync(new Uri(RelayClient.Url(1)), CancellationToken.None);
        var preview = await RelayClient.SnapshotPreviewAsync(new ScanPreviewRequest($"127.0.0.1:{RelayClient.Port}/2", null, null), CancellationToken.None);
        var reply = await RelayClient.PostAsync<CameraControlReply>("/probe/control",
            new CameraControlRequest("GET", new Uri(standIns.Env["GALLENIA_AGENT"] + "/api/system"), null, null), CancellationToken.None);

        Assert.Equal(new PixelSize(640, 360), new Bitmap(new MemoryStream(still)).PixelSize);
        Assert.Equal(new PixelSize(1280, 720), new Bitmap(new MemoryStream(preview)).PixelSize);
        Assert.Equal(200, reply.Status);
        Assert.StartsWith("application/json", reply.ContentType);
        Assert.Contains("\"setupCompleted\"", Encoding.UTF8.GetString(reply.Body));
    }
}
