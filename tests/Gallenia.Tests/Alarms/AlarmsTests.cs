using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Alarms;

public sealed class AlarmsTests
{
    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    /// <summary>An agent holding one alarm list: a PUT replaces it unless refused.</summary>
    private static FakeAgent Agent(AlarmSettings settings, Func<bool>? refuse = null)
    {
        var agent = new FakeAgent();
        agent.Routes["GET api/alarms"] = _ => FakeAgent.Reply(HttpStatusCode.OK, JsonSerializer.Serialize(settings, Web));
        agent.Routes["PUT api/alarms"] = r =>
        {
            if (refuse?.Invoke() == true) return FakeAgent.Reply(HttpStatusCode.InternalServerError, """{"message":"refused"}""");
            settings = r.Content!.ReadFromJsonAsync<AlarmSettings>(Web).Result! with { Saved = true };
            return FakeAgent.Reply(HttpStatusCode.OK, JsonSerializer.Serialize(settings, Web));
        };
        agent.Json("GET api/cameras", "[]");
        agent.Json("GET api/camera-groups", "[]");
        return agent;
    }

    private static AlarmsViewModel Alarms(FakeAgent agent, string[] features, Action? openLicense = null) =>
        new(() => AgentClient.CreateRemote(new Uri("http://127.0.0.1/"), agent),
            () => new LicenseSummary("SERIAL", 4, [], 4, false, [], features), openLicense ?? (() => { }), () => []);

    [Fact]
    public async Task WithoutTheModuleTheSectionStopsAtItsLock()
    {
        var agent = Agent(new AlarmSettings());
        var opened = false;
        var alarms = Alarms(agent, [], () => opened = true);

        await alarms.LoadAsync(CancellationToken.None);
        alarms.NewAlarmCommand.Execute(null);
        alarms.OpenLicenseCommand.Execute(null);

        Assert.False(alarms.Licensed);
        Assert.False(alarms.Loaded);
        Assert.Null(alarms.Editor);
        Assert.Empty(agent.Calls);
        Assert.True(opened);
    }

    [Fact]
    public async Task NewRuleIsSavedAfterTheOthers()
    {
        var agent = Agent(new AlarmSettings { Saved = true, Alarms = [new AlarmRule("a1", "شب")] });
        var alarms = Alarms(agent, ["alarm"]);
        await alarms.LoadAsync(CancellationToken.None);

        alarms.NewAlarmCommand.Execute(null);
        alarms.Editor!.Name = "راه‌پله";
        await alarms.SaveEditorCommand.ExecuteAsync(null);

        Assert.Null(alarms.Error);
        Assert.Null(alarms.Editor);
        Assert.Equal(["شب", "راه‌پله"], alarms.Alarms.Select(a => a.Name));
    }

    [Fact]
    public async Task RefusedToggleGoesBackToTheDeviceState()
    {
        var refuse = false;
        var agent = Agent(new AlarmSettings { Saved = true, Alarms = [new AlarmRule("a1", "شب", Enabled: true)] }, () => refuse);
        var alarms = Alarms(agent, ["alarm"]);
        await alarms.LoadAsync(CancellationToken.None);
        refuse = true;

        alarms.Alarms[0].Enabled = false;
        for (var i = 0; i < 200 && alarms.Error is null; i++) await Task.Delay(10);

        Assert.NotNull(alarms.Error);
        Assert.True(alarms.Alarms[0].Enabled);
    }

    [Fact]
    public async Task AToggleWhileArmingGoesBackToTheDeviceState()
    {
        using var arming = new ManualResetEventSlim();
        var agent = Agent(new AlarmSettings { Saved = true, Alarms = [new AlarmRule("a1", "شب", Enabled: true)] });
        agent.Routes["POST api/alarms/arm"] = _ => { arming.Wait(); return FakeAgent.Reply(HttpStatusCode.OK, """{"armed":true,"available":true}"""); };
        var alarms = Alarms(agent, ["alarm"]);
        await alarms.LoadAsync(CancellationToken.None);

        var arm = Task.Run(() => alarms.ToggleArmCommand.ExecuteAsync(null));
        for (var i = 0; i < 200 && !alarms.Busy; i++) await Task.Delay(10);
        alarms.Alarms[0].Enabled = false;
        arming.Set();
        await arm;

        Assert.False(agent.Called("PUT api/alarms"));
        Assert.True(alarms.Alarms[0].Enabled);
    }

    [AvaloniaFact]
    public async Task TheListAndTheEditorAreBuiltOnThePage()
    {
        var agent = Agent(new AlarmSettings { Saved = true, Alarms = [new AlarmRule("a1", "شب")] });
        var alarms = Alarms(agent, ["alarm"]);
        await alarms.LoadAsync(CancellationToken.None);
        var view = new AlarmsView { DataContext = alarms };
        new Window { Content = view, Width = 1280, Height = 800 }.Show();
        Dispatcher.UIThread.RunJobs();
        Assert.Contains(view.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "شب");

        alarms.NewAlarmCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        Assert.Contains(view.GetVisualDescendants().OfType<TextBox>(), t => t.Name == "AlarmNameBox" && t.IsEffectivelyVisible);
    }
}
