using Avalonia.Headless.XUnit;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.SystemTabs;

public class UpdateTests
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
}
