using System.Text.Json;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.SystemTabs;

public class PhonesTests
{
    [AvaloniaFact]
    public async Task AConnectedPhoneIsListedAndRevoked()
    {
        var agent = new FakeAgent();
        var phones = new List<ConnectedPhone> { new("a1", "Pixel", "Pixel 8", "inst-1", DateTimeOffset.UtcNow, "lan", DateTimeOffset.UtcNow, true, "admin", []) };
        agent.Answer("GET api/apps", _ => JsonSerializer.Serialize(new ConnectedPhonesResponse([.. phones], null!), AgentJson.Default.ConnectedPhonesResponse));
        agent.Answer("GET api/apps/a1/log", _ => "[]");
        agent.Answer("DELETE api/apps/a1", _ => { phones.Clear(); return "{}"; });
        var vm = new ConnectedPhonesViewModel(AgentClient.CreateRemote(new Uri("http://127.0.0.1:1/"), agent), () => true);

        vm.OpenCommand.Execute(null);
        for (var i = 0; i < 200 && vm.Phones.Count == 0; i++) await Task.Delay(10);
        var row = Assert.Single(vm.Phones);
        Assert.Equal("Pixel", row.Name);

        vm.RequestRevokeCommand.Execute(row);
        await vm.ConfirmRevokeCommand.ExecuteAsync(null);
        Assert.True(agent.Called("DELETE api/apps/a1"));
        Assert.Empty(vm.Phones);
        vm.Close();
    }
}
