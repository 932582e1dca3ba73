using Avalonia.Headless.XUnit;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Storage;

public class StorageTests
{
    const string Disk = """[{"serial":"WD-00AB12","path":"/dev/sdb","devicePath":"/dev/sdb","model":"Disk","sizeBytes":1000000000000,"transport":"sata","hasData":true,"contents":["old"]}]""";

    [AvaloniaFact]
    public async Task ANewDiskIsPreparedOnlyAfterTheLastFourSerialCharactersAreTyped()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/disks", Disk);
        agent.Json("GET api/storage", "{}");
        var workspace = agent.Workspace();
        await workspace.RefreshStorageInventoryAsync(true);
        var disk = Assert.Single(workspace.NewDisks);

        workspace.OpenStoragePrepare(disk);
        workspace.EraseText = "ab12";
        Assert.False(workspace.CanConfirmStorage);
        workspace.EraseText = "AB12";
        Assert.True(workspace.CanConfirmStorage);
        await workspace.ConfirmStoragePrepareCommand.ExecuteAsync(null);
        Assert.Contains(agent.Calls, call => call.StartsWith("POST api/disks/prepare") && call.Contains("/dev/sdb"));
    }

    [AvaloniaFact]
    public async Task AnOperatorMayNotPrepareADisk()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/disks", Disk);
        agent.Json("GET api/storage", "{}");
        var workspace = agent.Workspace("operator");
        await workspace.RefreshStorageInventoryAsync(true);

        workspace.OpenStoragePrepare(Assert.Single(workspace.NewDisks));

        Assert.False(workspace.StoragePrepareOpen);
    }

    [Fact]
    public void TheCalculatorTurnsRatesIntoDailyAndRecommendedSpace()
    {
        var calculator = new StorageCalculatorViewModel();
        calculator.Rows[0].Bitrate = "4";
        calculator.Days = "30";
        calculator.InstalledTb = "4";

        Assert.Equal("43.2 گیگابایت", Latin(calculator.Daily));
        Assert.Equal("1.54 ترابایت", Latin(calculator.Recommended));
        Assert.Equal("89.8 روز", Latin(calculator.Retention));
        calculator.Days = "0";
        Assert.Equal("—", calculator.Recommended);
    }

    [AvaloniaFact]
    public async Task ANetworkDiskIsTestedAndAddedWithTheTypedAddress()
    {
        var agent = FakeAgent.Empty();
        var workspace = agent.Workspace();
        workspace.OpenNetworkDiskCommand.Execute(null);
        Assert.False(workspace.CanSubmitNetworkDisk);

        workspace.NetworkDiskAddress = @"\\127.0.0.1\rec";
        workspace.NetworkDiskUsername = "nvr";
        await workspace.TestNetworkDiskCommand.ExecuteAsync(null);
        await workspace.AddNetworkDiskCommand.ExecuteAsync(null);

        Assert.Contains(agent.Calls, call => call.StartsWith("POST api/disks/network/test") && call.Contains("nvr"));
        Assert.Contains(agent.Calls, call => call.StartsWith("POST api/disks/network {") && call.Contains("127.0.0.1"));
        Assert.True(workspace.NetworkDiskAdded);
    }

    static string Latin(string text) => new(text.Select(c => c is >= '۰' and <= '۹' ? (char)('0' + c - '۰') : c == '٫' ? '.' : c).ToArray());
}
