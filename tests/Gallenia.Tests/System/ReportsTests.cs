using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.SystemTabs;

public class ReportsTests
{
    private static AgentClient Client(HttpMessageHandler agent) => AgentClient.CreateRemote(new Uri("http://127.0.0.1:1/"), agent);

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

    // Job 33: a connected camera not yet measured carries no latency; the report still shows the measured ones.
    [AvaloniaFact]
    public void AnUnmeasuredCameraLeavesTheReportShown()
    {
        var vm = new QualityReportViewModel(Client(new FakeAgent()), () => true);
        var now = DateTimeOffset.UtcNow;
        QualityCamera Camera(int channel, double? latency) =>
            new(channel, Guid.NewGuid(), $"Cam {channel}", null, "", true, latency, null, null, 0, 0, 0, 100, 0, []);

        vm.Apply(new QualityReport(now, "1h", now.AddHours(-1), now, 60, now, [Camera(1, 20), Camera(2, null)]));

        Assert.Contains("Cam 1", vm.LatencyNote);
        Assert.Equal(2, vm.Rows.Count);
    }
}
