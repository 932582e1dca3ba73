using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Cameras;

public class AddCamerasTests
{
    [AvaloniaFact]
    public async Task AFoundCameraThatNeedsAPasswordIsAskedForOneAndThenAdded()
    {
        var agent = FakeAgent.Empty();
        var workspace = agent.Workspace();
        var found = new DiscoveredCameraViewModel(new DiscoveredCamera("127.0.0.1:8554/1", "02:00:00:00:00:01", "Test", "Cam", "", true, false, ["554"]), workspace);

        await workspace.AddDiscoveredCameraCommand.ExecuteAsync(found);
        Assert.True(found.ShowCredentials);
        Assert.DoesNotContain(agent.Calls, call => call.StartsWith("POST api/cameras"));

        found.Username = "admin";
        found.Password = "secret";
        await workspace.AddDiscoveredCameraCommand.ExecuteAsync(found);
        Assert.True(found.IsAdded);
        Assert.Contains(agent.Calls, call => call.StartsWith("POST api/cameras") && call.Contains("127.0.0.1:8554/1"));
    }
}
