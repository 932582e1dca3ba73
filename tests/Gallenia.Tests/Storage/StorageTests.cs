using Avalonia.Headless.XUnit;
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
}
