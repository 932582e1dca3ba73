using System.Text.Json;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.SystemTabs;

public class StreamingTests
{
    private static readonly CameraInfo Camera = new(1, "Gate", "127.0.0.1", "admin", true, true, true, "rtsp://127.0.0.1:8554/1/main", "online", "", "", CameraId: Guid.NewGuid());

    private static (LiveStreamingViewModel Vm, FakeAgent Agent, List<StreamTarget> Saved) Page()
    {
        var agent = new FakeAgent();
        var saved = new List<StreamTarget>();
        agent.Answer("GET api/streams", _ => JsonSerializer.Serialize(new StreamOverview([.. saved], [], "x264", false, 8, 1, 9, true), StreamJson.Default.StreamOverview));
        agent.Answer("GET api/cameras", _ => JsonSerializer.Serialize(new List<CameraInfo> { Camera }, AgentJson.Default.ListCameraInfo));
        agent.Answer("GET api/streams/history", _ => "[]");
        agent.Answer("POST api/streams", body =>
        {
            var target = JsonSerializer.Deserialize(body, StreamJson.Default.StreamTarget)! with { Id = "t1", HasKey = true };
            saved.Add(target);
            return JsonSerializer.Serialize(target, StreamJson.Default.StreamTarget);
        });
        agent.Answer("POST api/streams/test", _ => JsonSerializer.Serialize(new StreamTestStarted("x1"), StreamJson.Default.StreamTestStarted));
        agent.Answer("GET api/streams/test/x1", _ => JsonSerializer.Serialize(
            new StreamTestResult("x1", true, true, [new StreamTestStep("connect", "اتصال به سرور", "ok")], null!, 2500, 1.0, "ok"), StreamJson.Default.StreamTestResult));
        return (new LiveStreamingViewModel(AgentClient.CreateRemote(new Uri("http://127.0.0.1:1/"), agent), () => true, () => { }), agent, saved);
    }

    [AvaloniaFact]
    public async Task ATargetIsAddedAndItsConnectionTested()
    {
        var (vm, agent, saved) = Page();
        await vm.LoadAsync();
        Assert.True(vm.CanAdd);
        vm.AddCommand.Execute(null);
        var editor = vm.Editor!;
        editor.ServerUrl = "rtmp://127.0.0.1/live";
        editor.Key = "k-123";

        await editor.TestCommand.ExecuteAsync(null);
        Assert.True(editor.Test!.Passed);
        var test = JsonDocument.Parse(agent.Sent("POST api/streams/test")).RootElement;
        Assert.Equal("rtmp://127.0.0.1/live", test.GetProperty("target").GetProperty("serverUrl").GetString());

        await editor.SaveCommand.ExecuteAsync(null);
        var target = Assert.Single(saved);
        Assert.Equal([Camera.CameraId], target.Cameras);
        Assert.Equal("k-123", target.Key);
        Assert.Null(vm.Editor);
        Assert.Single(vm.Cards);
    }

    [AvaloniaFact]
    public async Task ATargetWithoutCamerasIsNeitherSavedNorTested()
    {
        var (vm, agent, saved) = Page();
        await vm.LoadAsync();
        vm.AddCommand.Execute(null);
        var editor = vm.Editor!;
        editor.RemoveCommand.Execute(editor.SelectedCameras.Single());
        await editor.SaveCommand.ExecuteAsync(null);
        await editor.TestCommand.ExecuteAsync(null);
        Assert.True(editor.HasError);
        Assert.Empty(saved);
        Assert.False(agent.Called("POST"));
    }

    [AvaloniaFact]
    public async Task AFailedFirstLoadIsRetried()
    {
        var (vm, agent, _) = Page();
        var streams = agent.Routes["GET api/streams"];
        var failures = 1;
        agent.Routes["GET api/streams"] = r => failures-- > 0 ? FakeAgent.Reply(System.Net.HttpStatusCode.ServiceUnavailable, """{"message":"busy"}""") : streams(r);

        vm.SetActive(true);
        await DeviceUi.Until(() => vm.HasNotice);
        await DeviceUi.Until(() => !vm.HasNotice);
        vm.SetActive(false);
    }
}
