using Avalonia.Headless.XUnit;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Cameras;

public class CameraListTests
{
    [AvaloniaFact]
    public async Task CamerasLoadThirtyToAPageAndTheChannelMatchesInPersianDigits()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/cameras", FakeAgent.Cameras(35));
        var workspace = agent.Workspace();

        await workspace.RefreshCamerasCommand.ExecuteAsync(null);

        Assert.Equal(30, workspace.PagedCameras.Count());
        Assert.Equal(2, workspace.CameraPageCount);
        workspace.CameraPageNextCommand.Execute(null);
        Assert.Equal(31, workspace.PagedCameras.First().Channel);
        workspace.CameraSearch = "۱۲";
        Assert.Equal(12, Assert.Single(workspace.FilteredCameras).Channel);
    }

    [AvaloniaFact]
    public async Task DeletingACameraAsksFirst()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/cameras", FakeAgent.Cameras(2));
        var workspace = agent.Workspace();
        await workspace.RefreshCamerasCommand.ExecuteAsync(null);

        workspace.RequestDeleteCameraCommand.Execute(workspace.Cameras[1]);
        Assert.True(workspace.ConfirmOpen);
        Assert.DoesNotContain(agent.Calls, call => call.StartsWith("DELETE"));
        await workspace.ConfirmCommand.ExecuteAsync(null);
        Assert.Contains("DELETE api/cameras/2", agent.Calls);
    }

    [AvaloniaFact]
    public async Task AnEmptyNameIsRefusedAndATrimmedOneSaved()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/cameras", FakeAgent.Cameras(1));
        var workspace = agent.Workspace();
        await workspace.RefreshCamerasCommand.ExecuteAsync(null);
        var row = workspace.Cameras[0];

        row.Name = "   ";
        await workspace.SaveCameraNameAsync(row);
        Assert.Equal("Cam 1", row.Name);
        Assert.DoesNotContain(agent.Calls, call => call.StartsWith("PUT"));

        row.Name = " Gate ";
        await workspace.SaveCameraNameAsync(row);
        Assert.Equal("Gate", row.SavedName);
        Assert.Contains(agent.Calls, call => call.StartsWith("PUT api/cameras/1") && call.Contains("Gate"));
    }
}
