using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.Media;
using Gallenia.Device.UI.Services;

namespace Gallenia.Tests.StandIns;

/// <summary>The two clients no screen uses, driven against the stand-ins: RelayClient over the relay's control
/// socket, and AgentClient.CreateBrowser over the agent's WebSocket with its change feed.</summary>
public class ClientTests(StandIns standIns) : IClassFixture<StandIns>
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
