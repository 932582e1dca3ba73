using Avalonia.Headless.XUnit;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Storage;

public class NetworkDiskTests
{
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
}
