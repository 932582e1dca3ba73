using System.Text.Json;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.SystemTabs;

public class NetworkTests
{
    private static readonly NetworkAdapterDetails Eth0 = new("eth0", "02:00:00:00:00:01", true, 1000, Addresses: ["127.0.0.2/24"], Primary: true,
        Settings: new NetworkAdapterSettings(true));

    private static (NetworkViewModel Vm, FakeAgent Agent) Open(string user = "admin")
    {
        var agent = new FakeAgent();
        NetworkPendingChange? pending = null;
        agent.Answer("GET api/system", _ => JsonSerializer.Serialize(new SystemInfo("S1", "M", "1.0", "nvr", "UTC", true), AgentJson.Default.SystemInfo));
        agent.Answer("GET api/network/settings", _ => JsonSerializer.Serialize(
            new NetworkSettingsResponse("nvr", [Eth0], new DiscoveryStatus(), new UpnpStatus(), pending, "", "", []), AgentJson.Default.NetworkSettingsResponse));
        agent.Answer("GET api/network/ports", _ => JsonSerializer.Serialize(new PortsResponse(new PortSettings()), AgentJson.Default.PortsResponse));
        agent.Answer("PUT api/network/adapters/eth0", _ => JsonSerializer.Serialize(
            pending = new NetworkPendingChange("p1", "eth0", "awaiting-confirmation", DateTimeOffset.UtcNow.AddSeconds(60), "", "admin", "adapter"),
            AgentJson.Default.NetworkPendingChange));
        agent.Answer("POST api/network/confirm", _ => { pending = pending! with { Phase = "confirmed", Message = "ok" }; return "{}"; });
        var vm = new NetworkViewModel(AgentClient.CreateRemote(new Uri("http://127.0.0.1:1/"), agent), () => true, () => user);
        return (vm, agent);
    }

    private static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 200 && !done(); i++) await Task.Delay(10);
        Assert.True(done());
    }

    [AvaloniaFact]
    public async Task StaticAddressIsAppliedThenConfirmed()
    {
        var (vm, agent) = Open();
        vm.SetActive(true);
        vm.IsOpen = true;
        await Until(() => vm.CanEditAdapter);

        vm.UseStaticCommand.Execute(null);
        vm.Address = "127.0.0.5";
        vm.Gateway = "127.0.0.1";
        vm.ReviewAdapterCommand.Execute(null);
        Assert.True(vm.ReviewOpen);
        await vm.ApplyCommand.ExecuteAsync(null);

        Assert.Equal("127.0.0.5", JsonDocument.Parse(agent.Sent("PUT api/network/adapters/eth0")).RootElement.GetProperty("address").GetString());
        Assert.True(vm.PendingActive);
        Assert.True(vm.CanConfirm);

        await vm.ConfirmCommand.ExecuteAsync(null);
        Assert.Contains("p1", agent.Sent("POST api/network/confirm"));
        Assert.False(vm.PendingActive);
        vm.SetActive(false);
    }

    [AvaloniaTheory]
    [InlineData("192.168.1.300", "")]
    [InlineData("10.0.0.5", "10.0.0")]
    public async Task AnInvalidAddressIsRefusedBeforeReview(string address, string gateway)
    {
        var (vm, agent) = Open();
        vm.SetActive(true);
        vm.IsOpen = true;
        await Until(() => vm.CanEditAdapter);
        vm.UseStaticCommand.Execute(null);
        vm.Address = address;
        vm.Gateway = gateway;
        vm.ReviewAdapterCommand.Execute(null);
        Assert.False(vm.ReviewOpen);
        Assert.True(vm.HasError);
        Assert.False(agent.Called("PUT"));
        vm.SetActive(false);
    }

    [AvaloniaFact]
    public void TheCountdownRoundsUpAndOnlyItsOwnerMayConfirmBeforeItEnds()
    {
        var (vm, _) = Open("admin");
        var now = DateTimeOffset.UtcNow;
        vm.Pending = new NetworkPendingChange("p1", "eth0", "awaiting-confirmation", now.AddSeconds(59.3), "", "admin");
        vm.UpdateCountdown(now);
        Assert.Equal(60, vm.SecondsLeft);
        Assert.True(vm.CanConfirm);
        vm.UpdateCountdown(now.AddSeconds(61));
        Assert.Equal(0, vm.SecondsLeft);
        Assert.False(vm.CanConfirm);

        var (other, _) = Open("operator2");
        other.Pending = vm.Pending;
        other.UpdateCountdown(now);
        Assert.False(other.CanConfirm);
    }

    [AvaloniaFact]
    public async Task APortChangeLeftUnconfirmedCanNoLongerBeConfirmedOnceItsWindowEnds()
    {
        var (vm, agent) = Open();
        agent.Answer("GET api/network/ports", _ => JsonSerializer.Serialize(new PortsResponse(new PortSettings(),
            new PortChange("q1", "admin", new PortSettings(), new PortSettings(Http: 8080, Onvif: 8081), DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddSeconds(-1))),
            AgentJson.Default.PortsResponse));
        vm.SetActive(true);
        vm.IsOpen = true;
        await Until(() => vm.HasPortPending);
        Assert.False(vm.CanConfirmPorts);
        await vm.ConfirmPortsCommand.ExecuteAsync(null);
        Assert.False(agent.Called("POST api/network/ports/confirm"));
        vm.SetActive(false);
    }

    [Theory]
    [InlineData("65535", 65535)]
    public void ParseTakesLatinDigitsInRange(string text, int port) => Assert.Equal(port, PortSettings.Parse(text));

    [Theory]
    [InlineData("")]
    [InlineData("65536")]
    [InlineData("+80")]
    [InlineData("123456")]
    public void ParseRefusesAnythingElse(string text) => Assert.Throws<ArgumentException>(() => PortSettings.Parse(text));

    [Fact]
    public void ValidateRefusesTheReservedPortAndSharedPorts()
    {
        new PortSettings().Validate(8554);
        Assert.Throws<ArgumentException>(() => new PortSettings(Rtsp: 8554).Validate(8554));
        Assert.Throws<ArgumentException>(() => new PortSettings(Https: 80).Validate(8554));
    }
}
