using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Windows;
using Gallenia.Device.UI.Windows.MultiServer;

namespace Gallenia.Tests.Viewer;

public class ServerTreeTests
{
    private static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 200 && !done(); i++) { Dispatcher.UIThread.RunJobs(); await Task.Delay(25); }
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>Two saved servers in the live page's side panel, and a search that keeps only the matching camera and
    /// its server (Persian digits find Latin ones).</summary>
    [AvaloniaFact]
    public async Task SidePanelListsSavedServersAndSearchFindsCameras()
    {
        using var north = new LoopbackDevice { Cameras = """[{"channel":12,"name":"Gate","cameraId":"00000000-0000-0000-0000-000000000012","licensed":true,"enabled":true,"state":"live"}]""" };
        using var south = new LoopbackDevice { Cameras = """[{"channel":3,"name":"Yard","cameraId":"00000000-0000-0000-0000-000000000003","licensed":true,"enabled":true,"state":"live"}]""" };
        var platform = new ViewerPlatform();
        try
        {
            foreach (var (device, name) in new[] { (north, "North"), (south, "South") })
            {
                var entry = new ServerEntry { Name = name, Address = $"localhost:{device.Port}" };
                ServerAddress.TryParse(entry.Address, out var address);
                var connection = new ViewerConnection(address!);
                var login = (await connection.SignInAsync("admin", "right", CancellationToken.None)).Login!;
                platform.Hub.Adopt(entry, connection, login);
            }
            // The live page asks the platform for its side panel as it is built; the platform is the viewer's only
            // for that moment, so other tests keep theirs.
            var previous = UiPlatform.Current;
            UiPlatform.Current = platform;
            HomeViewModel home;
            try { home = new HomeViewModel(new ShellViewModel(platform.CreateAgent())); }
            finally { UiPlatform.Current = previous; }
            var model = (ServerTreeModel)((ServerTreePanel)home.SidePanel!).DataContext!;
            await Until(() => model.Rows.OfType<CameraRow>().Count() == 2);

            Assert.Equal(["North", "Gate", "South", "Yard"], model.Rows.Select(r => r.Name));
            Assert.True(model.AllOnline);

            model.Search = "۱۲";
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(["North", "Gate"], model.Rows.Select(r => r.Name));
        }
        finally
        {
            foreach (var session in platform.Hub.Sessions.ToArray()) session.Dispose();
        }
    }

    [Fact]
    public void TreeCameraStateOrder()
    {
        var camera = new CameraInfo(1, "Gate", "10.0.0.9", "admin", true, true, true, "", "recording", "", "");
        Assert.Equal("offline", ServerTree.CameraState(false, camera, null));
        Assert.Equal("license", ServerTree.CameraState(true, camera with { Licensed = false }, null));
        Assert.Equal("off", ServerTree.CameraState(true, camera with { Active = false }, null));
        Assert.Equal("recording", ServerTree.CameraState(true, camera, null));
        Assert.Equal("offline", ServerTree.CameraState(true, camera, "auth-failed"));
    }
}
