using System.Text.Json;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.SystemTabs;

public class MonitoringTests
{
    private static DiskEntry Disk(string key, double writeBps, params DiskWriter[] writers) => new(key, "Disk " + key, "internal", "recording", "M", "/dev/" + key, "ok",
        true, 1_000_000_000_000, 250_000_000_000, 1_000, writeBps, 12, 35, 98, "good", 100, [1, 2], [writeBps, writeBps], 0, 0, [], [], writers);

    private static DiskMonitorSnapshot Snapshot(double writeBps, params DiskEntry[] disks) =>
        new(DateTimeOffset.UtcNow, 2_000, writeBps, "live", 2, [1_000, 2_000], [writeBps / 2, writeBps], 10, 20, 2_000, writeBps, DateTimeOffset.UtcNow.AddDays(-1), disks);

    [AvaloniaFact]
    public async Task TheDiskChartsShowTheAgentsFigures()
    {
        var agent = new FakeAgent();
        agent.Answer("GET api/monitoring/disks", _ => JsonSerializer.Serialize(
            Snapshot(4_000_000, Disk("sda", 4_000_000, new DiskWriter(1, "Gate", 3_000_000), new DiskWriter(2, "Yard", 1_000_000))), BandwidthJson.Default.DiskMonitorSnapshot));
        var vm = new DiskMonitorViewModel(AgentClient.CreateRemote(new Uri("http://127.0.0.1:1/"), agent), () => true);
        vm.SetActive(true);
        for (var i = 0; i < 200 && !vm.Loaded; i++) await Task.Delay(10);
        vm.SetActive(false);

        var tile = Assert.Single(vm.Disks);
        Assert.Equal("Disk sda", tile.Name);
        Assert.Equal([4_000_000d / 2, 4_000_000d], vm.WriteHistory);
        Assert.Equal([3_000_000d, 1_000_000d], vm.WriterRing.Select(s => s.Value));
        Assert.Equal(2, vm.WriterLegend.Count);
        Assert.Equal(0.25, tile.CapacityBar[0].Value, 6);
    }

    [AvaloniaTheory]
    [InlineData(4_000_500, 2)]
    [InlineData(5_000_000, 3)]
    public void WritesNoCameraAccountsForGetTheirOwnSliceOnlyAboveOneKilobytePerSecond(double total, int slices)
    {
        var vm = new DiskMonitorViewModel(AgentClient.CreateRemote(new Uri("http://127.0.0.1:1/"), new FakeAgent()), () => true);
        vm.Apply(Snapshot(total, Disk("sda", total, new DiskWriter(1, "Gate", 3_000_000), new DiskWriter(2, "Yard", 1_000_000))));
        Assert.Equal(slices, vm.WriterRing.Count);
    }
}
