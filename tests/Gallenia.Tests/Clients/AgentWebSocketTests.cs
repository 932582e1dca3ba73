using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Tests.Clients;

/// <summary>AgentClient.CreateBrowser, which no screen uses, over the agent stand-in's WebSocket with its change feed.</summary>
[Collection(nameof(StandIns))]
public class AgentWebSocketTests(StandIns standIns)
{
    // Job 49: a call carried over the WebSocket reaches the agent, and the change it makes comes back on the feed.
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
