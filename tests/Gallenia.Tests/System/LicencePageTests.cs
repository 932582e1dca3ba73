using System.Net;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Tests.SystemTabs;

public class LicencePageTests
{
    private static AgentClient Client(HttpMessageHandler agent) => AgentClient.CreateRemote(new Uri("http://127.0.0.1:1/"), agent);

    // Job 30: a pasted licence pack goes to the agent; its refusal is shown and the text is kept.
    [AvaloniaFact]
    public async Task ARefusedLicencePackShowsTheReasonAndKeepsTheText()
    {
        var agent = new Shell.FakeAgent();
        agent.Json("POST api/license/packs", """{"message":"بستهٔ لایسنس معتبر نیست."}""", HttpStatusCode.BadRequest);
        var workspace = new WorkspaceViewModel(new ShellViewModel(Client(agent)) { Session = new LoginResponse("t1", "admin", "admin", []) });

        workspace.LicensePackText = "PACK-TEXT";
        await workspace.InstallPackCommand.ExecuteAsync(null);

        Assert.True(agent.Called("POST api/license/packs"));
        Assert.Equal("بستهٔ لایسنس معتبر نیست.", workspace.Error);
        Assert.Equal("PACK-TEXT", workspace.LicensePackText);
    }
}
