using Avalonia.Headless.XUnit;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Cameras;

public class CameraFoldersTests
{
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

    // A collapsed folder hides its subfolders in the tree only; the move and parent pickers still offer them.
    [AvaloniaFact]
    public async Task ACollapsedFolderKeepsItsSubfoldersInThePickers()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/cameras", FakeAgent.Cameras(1));
        agent.Json("GET api/camera-groups", """
            [{"id":"00000000-0000-0000-0000-0000000000aa","name":"Yard"},
             {"id":"00000000-0000-0000-0000-0000000000bb","name":"Gate","parentId":"00000000-0000-0000-0000-0000000000aa"}]
            """);
        var workspace = agent.Workspace();
        await workspace.RefreshCamerasCommand.ExecuteAsync(null);

        workspace.ToggleFolderCommand.Execute(workspace.FolderTree.Single(f => f.Name == "Yard"));

        Assert.DoesNotContain(workspace.FolderTree, f => f.Name == "Gate");
        Assert.Contains(workspace.FolderChoices, f => f.Name == "Gate");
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
}
