using System.Net;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.SystemTabs;

public class SystemPagesTests
{
    private static AgentClient Client(HttpMessageHandler agent) => AgentClient.CreateRemote(new Uri("http://127.0.0.1:1/"), agent);

    // Job 29: a check goes to the agent, and the version it then reports is installed after a confirmation.
    [AvaloniaFact]
    public async Task ACheckFindsAnUpdateThatInstallsAfterConfirmation()
    {
        var agent = new FakeAgent();
        var status = """{"phase":"idle","currentVersion":"1.0"}""";
        agent.Answer("GET api/system/update", _ => status);
        agent.Answer("POST api/system/update/check", _ => { status = """{"phase":"available","currentVersion":"1.0","availableVersion":"1.1"}"""; return "{}"; });
        agent.Answer("POST api/system/update/install", _ => "{}");
        var vm = new SystemUpdateViewModel(Client(agent));
        vm.SetActive(true);
        for (var i = 0; i < 200 && vm.Status is null; i++) await Task.Delay(10);

        await vm.CheckCommand.ExecuteAsync(null);
        for (var i = 0; i < 800 && vm.Status?.AvailableVersion is null; i++) await Task.Delay(10);
        vm.ConfirmCommand.Execute(null);
        await vm.InstallCommand.ExecuteAsync(null);
        vm.SetActive(false);

        Assert.Equal("1.1", vm.Status?.AvailableVersion);
        Assert.True(agent.Called("POST api/system/update/install"));
    }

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

    // Job 33: without the report modules the reports stop at their lock, which leads to the licence page.
    [AvaloniaFact]
    public void ReportsWithoutTheirModuleStopAtTheLock()
    {
        var agent = new FakeAgent();
        var opened = false;
        var vm = new ReportsViewModel(Client(agent), () => true, () => new LicenseSummary("S", 4, [], 4, false, [], []), () => opened = true);

        vm.SetActive(true);
        vm.OpenLicenseCommand.Execute(null);
        vm.SetActive(false);

        Assert.True(vm.ShowLock);
        Assert.False(vm.ShowQuality);
        Assert.True(opened);
        Assert.Empty(agent.Calls);
    }
}
