using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Gallenia.Device.UI.ViewModels;
using static Gallenia.Tests.Shell.DeviceUi;

namespace Gallenia.Tests.Shell;

public sealed class InfoSheetTests
{
    // Job 9: the info button opens the info sheet with the device's facts and service ports; the
    // ports button and the graphics section follow the features the device reports.
    [AvaloniaFact]
    public async Task InfoSheetShowsTheDeviceFacts()
    {
        using var agent = FakeAgent.SetUpRecorder();
        const string system = """{"deviceSerial":"GL-1","model":"NVR","firmwareVersion":"2.4","hostname":"nvr","timeZone":"UTC","setupCompleted":true,"installSerial":"IN-7","uptime":"3 روز","time":"12:30"}""";
        string Info(string resources) => "{\"system\":" + system + ""","network":{"hostname":"nvr","adapters":[]},"ports":{"http":8080},"resources":""" + resources + "}";
        agent.Json("GET api/device/info", Info("""{"uptimeSeconds":3600,"cpuCores":4,"liveRtsp":"rtsp://nvr:8554/live/{channel}","features":{"graphicsCard":true,"deviceSettings":true}}"""));
        agent.Json("GET api/network/settings", """{"hostname":"nvr","adapters":[]}""");
        agent.Json("GET api/network/ports", """{"settings":{"http":8080,"onvif":8081,"rtsp":8554},"msdp":7001,"mstp":7002}""");
        var shell = StartApp(agent, out var window);
        await Until(() => shell.CurrentPage is PostSetupViewModel);

        shell.OpenInfoCommand.Execute(null);
        await Until(() => shell.Info.DeviceFacts.Count > 0);
        Assert.True(window.GetVisualDescendants().OfType<Popup>().Single(p => p.Name == "InfoPopup").IsOpen);
        Assert.Equal(["GL-1", "IN-7", "nvr", "NVR", "2.4", "3 روز", "12:30"], shell.Info.DeviceFacts.Select(f => f.Value));
        Assert.Equal(["7001", "7002", "8081", "8080", "8554"], shell.Info.ServicePorts.Select(f => f.Value));
        Assert.Equal(("rtsp://nvr:8554/live/{channel}", true, true), (shell.Info.RtspPattern, shell.Info.CanOpenPorts, shell.Info.DeviceGraphicsAvailable));

        shell.CloseInfoCommand.Execute(null);
        Assert.False(shell.ShowInfo);
        Assert.Empty(shell.Info.DeviceFacts);

        // A device that reports neither feature (nor a live pattern) hides the ports button and the graphics section.
        agent.Json("GET api/device/info", Info("""{"uptimeSeconds":3600,"cpuCores":4}"""));
        shell.OpenInfoCommand.Execute(null);
        await Until(() => shell.Info.DeviceFacts.Count > 0);
        Assert.Equal(("", false, false), (shell.Info.RtspPattern, shell.Info.CanOpenPorts, shell.Info.DeviceGraphicsAvailable));
    }
}
