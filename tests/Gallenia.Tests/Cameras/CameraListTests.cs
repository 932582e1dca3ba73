using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.ViewModels;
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

    [AvaloniaFact]
    public async Task MovingACameraOntoAnotherSwapsTheirChannels()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/cameras", FakeAgent.Cameras(3));
        var workspace = agent.Workspace();
        await workspace.RefreshCamerasCommand.ExecuteAsync(null);
        workspace.CameraOrderCapacity = 8;

        workspace.PreviewCameraOrder(workspace.Cameras[0], 3);

        Assert.True(workspace.CameraOrderOpen);
        Assert.Equal(2, workspace.CameraOrderSummary.Split('\n').Length);
        await workspace.ConfirmCameraOrderCommand.ExecuteAsync(null);
        Assert.Contains(agent.Calls, call => call.StartsWith("PUT api/cameras/order"));
    }

    [AvaloniaFact]
    public void PaintingADayTwiceClearsItAndCopyFillsTheWeek()
    {
        var workspace = FakeAgent.Empty().Workspace();
        workspace.SetSchedulePaintCommand.Execute("2");
        workspace.ClearScheduleCommand.Execute(null);

        workspace.PaintScheduleDayCommand.Execute("1");
        Assert.Equal(new string('0', 24) + new string('2', 24) + new string('0', 120), workspace.RecordingWeek);
        workspace.PaintScheduleDayCommand.Execute("1");
        Assert.Equal(new string('0', 168), workspace.RecordingWeek);

        workspace.PaintScheduleDayCommand.Execute("1");
        workspace.ScheduleCopyDay = 1;
        workspace.CopyScheduleDayCommand.Execute(null);
        Assert.Equal(new string('2', 168), workspace.RecordingWeek);
    }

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
    // Job 20: a new folder is saved to the agent, then a camera is moved into it.
    [AvaloniaFact]
    public async Task ANewFolderIsSavedAndACameraMovedIntoIt()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/cameras", FakeAgent.Cameras(1));
        var workspace = agent.Workspace();
        await workspace.RefreshCamerasCommand.ExecuteAsync(null);

        workspace.CreateFolderCommand.Execute(null);
        workspace.FolderName = "Yard";
        agent.Json("GET api/camera-groups", """[{"id":"00000000-0000-0000-0000-0000000000aa","name":"Yard"}]""");
        await workspace.SaveFolderCommand.ExecuteAsync(null);
        Assert.Contains(agent.Calls, call => call.StartsWith("POST api/camera-groups") && call.Contains("Yard"));

        workspace.RequestCameraFolderCommand.Execute(workspace.Cameras[0]);
        workspace.MoveFolder = workspace.FolderChoices.Single(f => f.Name == "Yard");
        await workspace.ConfirmCameraFolderCommand.ExecuteAsync(null);
        Assert.Contains(agent.Calls, call => call.StartsWith("PUT api/cameras/1/group") && call.Contains("0000000000aa"));
        Assert.False(workspace.FolderMoveOpen);
    }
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
