using System.Text;
using Avalonia;
using Avalonia.Headless.XUnit;
using Avalonia.Media.Imaging;
using Gallenia.Device.Contracts;
using Gallenia.Device.Media;
using Gallenia.Device.UI.Services;

namespace Gallenia.Tests.Clients;

/// <summary>The two clients no screen uses, driven against the stand-ins: RelayClient over the relay's control
/// socket, and AgentClient.CreateBrowser over the agent's WebSocket with its change feed.</summary>
public class ClientTests(StandIns standIns) : IClassFixture<StandIns>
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

    [AvaloniaFact]
    public async Task TheWebSocketClientCarriesCallsAndReportsTheChangesTheyMake()
    {
        var agent = AgentClient.CreateBrowser(new Uri(standIns.Env["GALLENIA_AGENT"] + "/"));
        await agent.CompleteSetupAsync(new CompleteSetupRequest("secret12", "Asia/Tehran", [], []));
        var login = await agent.LoginAsync(new LoginRequest("daadbin", "secret12"));
        var changed = new TaskCompletionSource<IReadOnlySet<string>>();
        agent.Changed += topics => { if (topics.Contains("camera-groups")) changed.TrySetResult(topics); };
        agent.SetSessionToken(login!.Token);
        for (var i = 0; i < 100 && !agent.ChangesLive; i++) await Task.Delay(50);

        await agent.SaveCameraGroupAsync(null, new CameraGroupRequest("Yard"));
        var done = await Task.WhenAny(changed.Task, Task.Delay(10000));

        Assert.True(agent.ChangesLive);
        Assert.Same(changed.Task, done);
        Assert.Equal("Yard", Assert.Single(await agent.GetCameraGroupsAsync()).Name);
    }
}
