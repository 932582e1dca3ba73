using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views.Live;
using Gallenia.Tests.Shell;
using static Gallenia.Tests.Live.LiveTests;

namespace Gallenia.Tests.Live;

[Collection(nameof(LiveTests))]
public sealed class PtzTests
{
    // Job 13: a held direction goes to the agent as a move at the chosen speed, letting go sends a
    // stop, and home and presets reach their routes.
    [AvaloniaFact]
    public async Task PtzPanelSendsMoveStopHomeAndPresets()
    {
        Recorder(1);
        try
        {
            var (home, agent) = Page();
            await Until(() => home.Tiles.Count == 1);
            using var ptz = new LivePtzViewModel(home, 1, new CameraPtzInfo(true, true, true) { Presets = true, SetHome = true });

            ptz.Speed = 5;
            ptz.Hold("right");
            await Until(() => agent.Called("POST api/cameras/1/ptz/move"));
            Assert.Contains(agent.Calls, call => call.StartsWith("POST api/cameras/1/ptz/move", StringComparison.Ordinal)
                && call.Contains("\"pan\":0.5") && call.Contains("\"tilt\":0"));
            ptz.Release();
            await Until(() => agent.Called("POST api/cameras/1/ptz/stop"));

            await ptz.GoHomeCommand.ExecuteAsync(null);
            Assert.True(agent.Called("POST api/cameras/1/ptz/home"));
            ptz.PresetName = "Gate";
            await ptz.SavePresetCommand.ExecuteAsync(null);
            Assert.Contains(agent.Calls, call => call.StartsWith("POST api/cameras/1/ptz/presets", StringComparison.Ordinal) && call.Contains("Gate"));
            home.SetActive(false);
        }
        finally { NoRecorder(); }
    }

    // Job 13: Enter on a focused direction button of the panel nudges the camera.
    [AvaloniaFact]
    public async Task EnterOnDirectionButtonNudges()
    {
        Recorder(1);
        try
        {
            var (home, agent) = Page();
            await Until(() => home.Tiles.Count == 1);
            using var ptz = new LivePtzViewModel(home, 1, new CameraPtzInfo(true, true, true));
            var panel = new PtzPanelView { DataContext = ptz };
            var window = new Window { Content = panel };
            window.Show();
            panel.FindControl<Button>("Up")!.Focus();
            window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
            await Until(() => agent.Called("POST api/cameras/1/ptz/move"));
            window.Close();
            home.SetActive(false);
        }
        finally { NoRecorder(); }
    }

    // Job 13 (a rule): a viewer may not steer a camera; nothing is sent.
    [AvaloniaFact]
    public async Task ViewerRoleSendsNoPtzMove()
    {
        Recorder(1);
        try
        {
            var agent = FakeAgent.Empty();
            var shell = new ShellViewModel(AgentClient.CreateRemote(new Uri("http://127.0.0.1:9/"), agent))
            {
                Session = new LoginResponse("token", "viewer", "viewer", [])
            };
            var home = new HomeViewModel(shell);
            await Until(() => home.Tiles.Count == 1);
            using var ptz = new LivePtzViewModel(home, 1, new CameraPtzInfo(true, true, true));
            ptz.Hold("up");
            await Task.Delay(500);
            Dispatcher.UIThread.RunJobs();
            Assert.False(agent.Called("POST api/cameras/1/ptz/move"));
            home.SetActive(false);
        }
        finally { NoRecorder(); }
    }
}
