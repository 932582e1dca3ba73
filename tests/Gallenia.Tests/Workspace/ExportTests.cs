using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using static Gallenia.Tests.Workspace.PlaybackTests;

namespace Gallenia.Tests.Workspace;

public class ExportTests
{
    private static FakeAgent Recorded(params string[] features)
    {
        var agent = new FakeAgent { Features = features };
        agent.Segments.Add(new("/rec/1/a.mp4", At(10, 0), At(10, 10), 1000));
        agent.Usb.Add(new UsbPartition("sdb1", "FLASH", "vfat", 8L << 30, 4L << 30, true));
        return agent;
    }

    [AvaloniaFact]
    public async Task ACutClipBecomesAnExportJobToTheUsbDrive()
    {
        var agent = Recorded("export");
        var workspace = await OpenPlaybackAsync(agent);
        await Until(() => workspace.CanCut);
        workspace.TimelineSeek(At(10, 2));

        workspace.BeginCutCommand.Execute(null);
        await workspace.OpenExportSheetCommand.ExecuteAsync(null);
        workspace.ExportToUsb = true;
        workspace.SelectedUsb = workspace.UsbDevices.Single();
        workspace.ExportTitle = "gate";
        await workspace.CreateExportCommand.ExecuteAsync(null);

        var request = Assert.Single(agent.Posted);
        Assert.Equal((1, At(10, 2), At(10, 3)), (request.Channel, request.From, request.To));
        Assert.Equal(["usb:sdb1"], request.Destinations);
        Assert.Equal("gate", request.Title);
        Assert.True(workspace.ExportJobsOpen);
        Assert.Equal("job1", Assert.Single(workspace.ExportJobs).Id);
    }

    [AvaloniaFact]
    public async Task WithoutTheExportModuleNothingCanBeCut()
    {
        var workspace = await OpenPlaybackAsync(Recorded());
        workspace.TimelineSeek(At(10, 2));

        workspace.BeginCutCommand.Execute(null);
        await workspace.OpenExportSheetCommand.ExecuteAsync(null);

        Assert.False(workspace.CutMode);
        Assert.False(workspace.ExportSheetOpen);
    }

    [AvaloniaFact]
    public async Task AnExportWithoutADestinationIsRefused()
    {
        var agent = Recorded("export");
        var workspace = await OpenPlaybackAsync(agent);
        await Until(() => workspace.CanCut);
        workspace.TimelineSeek(At(10, 2));
        workspace.BeginCutCommand.Execute(null);

        await workspace.CreateExportCommand.ExecuteAsync(null);

        Assert.Empty(agent.Posted);
        Assert.False(string.IsNullOrEmpty(workspace.ModuleError));
    }

    [AvaloniaFact]
    public async Task MovingTheCutEndBeforeItsStartKeepsAMinuteEndingThere()
    {
        var workspace = await OpenPlaybackAsync(Recorded("export"));
        await Until(() => workspace.CanCut);
        workspace.TimelineSeek(At(10, 5));
        workspace.BeginCutCommand.Execute(null);

        workspace.PlaybackPosition = At(10, 4);
        workspace.CutToHereCommand.Execute(null);

        Assert.Equal((At(10, 3), At(10, 4)), (workspace.CutStart, workspace.CutEnd));
    }
}
