using Avalonia.Headless.XUnit;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Cameras;

public class CameraEditorTests
{
    // Job 19: the editor's IP change refuses a prefix outside 1–32, then sends the new address for
    // that camera and closes.
    [AvaloniaFact]
    public async Task TheIpChangeIsSentForThatCameraOnceThePrefixIsValid()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/cameras", FakeAgent.Cameras(2));
        var workspace = agent.Workspace();
        await workspace.RefreshCamerasCommand.ExecuteAsync(null);

        workspace.ChangeCameraIpCommand.Execute(workspace.Cameras[1]);
        workspace.CameraIp = "127.0.0.20";
        workspace.CameraPrefix = "33";
        await workspace.SaveCameraCommand.ExecuteAsync(null);
        Assert.True(workspace.CameraEditorOpen);
        Assert.NotNull(workspace.Error);

        workspace.CameraPrefix = "24";
        await workspace.SaveCameraCommand.ExecuteAsync(null);
        Assert.Contains(agent.Calls, call => call.StartsWith("POST api/cameras/2/ip") && call.Contains("127.0.0.20") && call.Contains("24"));
        Assert.False(workspace.CameraEditorOpen);
    }
}
