using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Walls;
using Gallenia.Tests.Shell;
using static Gallenia.Tests.Live.LiveTests;

namespace Gallenia.Tests.Live;

[Collection(nameof(LiveTests))]
public sealed class WallsTests
{
    // Job 14: with the two extra outputs the display stand-in offers (installed as Program does), App starts a wall
    // on each; System → Displays lists them, the live page sends its focused camera to wall 2 and both walls keep
    // their numbers, a wall turned off there stops, leaving wall 2 showing that camera alone, and the turned-off
    // output becomes a wall again.
    [AvaloniaFact]
    public async Task DisplaysPageAndLivePageDriveTheWalls()
    {
        Recorder(3);
        Environment.SetEnvironmentVariable("GALLENIA_STUB_DISPLAYS", "2");
        Gallenia.Stubs.Display.WindowDisplayHost.Install();
        Environment.SetEnvironmentVariable("GALLENIA_STUB_DISPLAYS", null);
        using var agent = FakeAgent.SetUpRecorder();
        var shell = DeviceUi.StartApp(agent);
        var walls = WallManager.Instance;
        try
        {
            await Until(() => shell.CurrentPage is PostSetupViewModel);
            shell.LoginUsername = "admin";
            shell.LoginPassword = "right-password";
            await shell.LoginCommand.ExecuteAsync(null);
            Assert.True(walls.IsRunning("HDMI-A-2") && walls.IsRunning("HDMI-A-3"));

            shell.NavigateCommand.Execute("system");
            var workspace = shell.Workspace!;
            Assert.True(workspace.ShowDisplaysTab);
            workspace.SelectedSystemTab = (int)SystemSettingsTab.Displays;
            var displays = workspace.Displays;
            Assert.Equal(["HDMI-A-1", "HDMI-A-2", "HDMI-A-3"], displays.Screens.Select(row => row.Port));
            Assert.True(displays.Screens[0].IsMain);
            Assert.All(displays.Screens.Skip(1), row => Assert.True(row.IsWall));

            shell.NavigateCommand.Execute("live");
            var home = shell.Home!;
            await Until(() => home.Tiles.Count == 3);
            home.ToggleFocusCommand.Execute(home.Tiles.Single(tile => tile.Channel == 2));
            home.SendToWallCommand.Execute(home.SendTargets.Single(choice => choice.Port == "HDMI-A-3"));
            Assert.Equal([("HDMI-A-2", 1), ("HDMI-A-3", 2)], walls.Walls.Select(wall => (wall.Port, wall.Number)));

            shell.NavigateCommand.Execute("system");
            displays.TurnOffCommand.Execute(displays.Screens[1]);
            Assert.False(walls.IsRunning("HDMI-A-2"));
            Assert.True(displays.Screens[1].IsOff);
            await Until(() => walls.Demand.SequenceEqual([Camera(2)]));
            displays.MakeWallCommand.Execute(displays.Screens[1]);
            Assert.True(walls.IsRunning("HDMI-A-2"));
        }
        finally
        {
            walls.SetRole("HDMI-A-2", DisplayRole.Off);
            walls.SetRole("HDMI-A-3", DisplayRole.Off);
            NoRecorder();
        }
    }

    // Job 14 (a rule): pinned walls run by their number, Auto ports follow, and a port turned Off shows
    // no wall.
    [Fact]
    public void DisplayPlanRunsWallsButKeepsOffPortsDark()
    {
        var settings = new DisplaySettings();
        settings.Set("HDMI-A-2", DisplayRole.Off);
        settings.Set("HDMI-A-4", DisplayRole.Wall);
        var ports = new[] { "HDMI-A-1", "HDMI-A-2", "HDMI-A-3", "HDMI-A-4" }
            .Select(id => new DisplayPort(id, true, "Monitor", 1920, 1080)).ToArray();

        var plan = DisplayPlan.Resolve(settings, ports, 4, "HDMI-A-1");

        Assert.Equal("HDMI-A-1", plan.Main);
        Assert.Equal(["HDMI-A-4", "HDMI-A-3"], plan.Walls);
    }

    // Job 14 (a rule): a port demoted by pinning another as Main comes back on Auto after a reload, not off.
    [Fact]
    public void DemotedMainPortStaysAutoAfterReload()
    {
        var settings = new DisplaySettings();
        settings.Set("HDMI-A-1", DisplayRole.Main);
        settings.Set("HDMI-A-2", DisplayRole.Main);

        Assert.Equal(DisplayRole.Auto, DisplaySettings.Parse(settings.ToJson()).RoleOf("HDMI-A-1"));
    }

    // Job 14 (a rule): a wall sent a saved view pages through the view's own order, and a camera the
    // operator moved to a slot shows there only.
    [Fact]
    public void WallBoardPagesFollowTheSavedViewAndSlots()
    {
        var cameras = Enumerable.Range(1, 6).Select(Camera).ToArray();
        var board = new WallBoard
        {
            Named = new SavedLiveView(Guid.NewGuid(), "Yard", [cameras[5], cameras[0], cameras[2], cameras[1], cameras[3]], 4, 10),
            Slots = { [1] = cameras[3] },
        };

        Assert.Equal(2, BoardMath.PageCount(board, cameras));
        Assert.Equal([cameras[5], cameras[3], cameras[2], cameras[1]], BoardMath.Page(board, cameras, 0));
        // The moved camera is shown once, in its slot, not again at its place in the view.
        Assert.Single(BoardMath.Page(board, cameras, 0).Concat(BoardMath.Page(board, cameras, 1)), id => id == cameras[3]);
    }
}
