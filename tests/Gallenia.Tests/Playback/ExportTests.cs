using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Views;
using Gallenia.Tests.Shell;
using static Gallenia.Tests.Playback.PlaybackTests;

namespace Gallenia.Tests.Playback;

public class ExportTests
{
    /// <summary>A recording, a USB drive and these modules licensed; a posted export is queued as the agent's job and
    /// listed from then on.</summary>
    private static FakeAgent Recorded(params string[] features)
    {
        var agent = PlaybackTests.Recorded([new("/rec/1/a.mp4", At(10, 0), At(10, 10), 1000)]);
        agent.Json("GET api/license", JsonSerializer.Serialize(new LicenseSummary("SN1", 4, [], 4, false, [], features), AgentJson.Default.LicenseSummary));
        agent.Json("GET api/usb", JsonSerializer.Serialize([new UsbPartition("sdb1", "FLASH", "vfat", 8L << 30, 4L << 30, true)], AgentJson.Default.UsbPartitionArray));
        agent.Answer("POST api/exports", body =>
        {
            var request = JsonSerializer.Deserialize(body, AgentJson.Default.ExportRequest)!;
            var job = JsonSerializer.Serialize(new ExportJob("job1", request.Channel, request.From, request.To, request.Title ?? "", "queued", 0,
                [.. request.Destinations.Select(d => new ExportDestination(d, "queued", 0))], DateTimeOffset.Now, 0), AgentJson.Default.ExportJob);
            agent.Json("GET api/exports", "[" + job + "]");
            return job;
        });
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

        Assert.Single(agent.Calls, call => call.StartsWith("POST api/exports "));
        var request = JsonSerializer.Deserialize(agent.Sent("POST api/exports"), AgentJson.Default.ExportRequest)!;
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

        Assert.False(agent.Called("POST api/exports"));
        Assert.False(string.IsNullOrEmpty(workspace.ModuleError));
    }

    [AvaloniaFact]
    public async Task TabMovesBetweenTheExportSheetsControls()
    {
        var workspace = await OpenPlaybackAsync(Recorded("export"));
        var sheet = new ExportSheet { DataContext = workspace };
        var window = new Window { Content = new StackPanel { Children = { new Button { Content = "behind" }, sheet } } };
        window.Show();
        var first = sheet.GetVisualDescendants().OfType<Button>().First();
        first.Focus();
        var stops = sheet.GetVisualDescendants().OfType<InputElement>().Count(e => e.Focusable);

        var visited = new HashSet<Visual>();
        for (var i = 0; i <= stops; i++)
        {
            window.KeyPress(Key.Tab, RawInputModifiers.None, PhysicalKey.Tab, null);
            var focused = Assert.IsAssignableFrom<Visual>(window.FocusManager!.GetFocusedElement());
            Assert.True(sheet.IsVisualAncestorOf(focused));
            visited.Add(focused);
        }
        Assert.True(visited.Count > 1);
        window.Close();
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
