using System.Net;
using System.Text.Json;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Alarms;

/// <summary>Alerts (job 36) and analytics (job 37) on a recorder with no module licence.</summary>
public sealed class ModulesTests
{
    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    private static ShellViewModel Shell(FakeAgent agent) =>
        new(AgentClient.CreateRemote(new Uri("http://127.0.0.1/"), agent)) { Session = new LoginResponse("t1", "admin", "admin", []) };

    [AvaloniaFact]
    public async Task AlertHistoryIsListedAndAnAlarmIsAcknowledgedOnce()
    {
        var acknowledged = false;
        var agent = new FakeAgent();
        agent.Json("GET api/alerts", JsonSerializer.Serialize(new AlertSettings(), Web));
        agent.Json("GET api/cameras", """[{"channel":1,"name":"در","host":"127.0.0.1"}]""");
        agent.Routes["GET api/alerts/history"] = _ => FakeAgent.Reply(HttpStatusCode.OK, JsonSerializer.Serialize(new[]
        {
            new AlertHistory("h1", "motion", 1, DateTimeOffset.Now, "", "done", "حرکت") { AlarmId = "a1", AckAt = acknowledged ? DateTimeOffset.Now : null },
            new AlertHistory("h2", "offline", 1, DateTimeOffset.Now, "", "failed", "قطع"),
        }, Web));
        agent.Routes["POST api/alerts/history/ack"] = _ => { acknowledged = true; return FakeAgent.Reply(HttpStatusCode.OK, "{}"); };
        var workspace = new WorkspaceViewModel(Shell(agent));

        await workspace.RefreshAlertsCommand.ExecuteAsync(null);
        Assert.False(workspace.Alarms.Licensed);                                   // the alarm rules stay behind their lock
        Assert.Equal(["h1", "h2"], workspace.AlertHistory.Select(r => r.Item.Id));
        Assert.Equal([true, false], workspace.AlertHistory.Select(r => r.CanAcknowledge));

        await workspace.AcknowledgeAlertCommand.ExecuteAsync(workspace.AlertHistory[0]);
        Assert.True(acknowledged);
        Assert.False(workspace.AlertHistory.Single(r => r.Item.Id == "h1").CanAcknowledge);
    }

    [AvaloniaFact]
    public async Task AnalyticsWithoutItsLicenceShowsTheLockAndAsksNothingMore()
    {
        var agent = new FakeAgent();
        agent.Json("GET api/analytics/status", JsonSerializer.Serialize(new AnalyticsStatus(false, false, "unlicensed", "مجوز نصب نیست.", 0, []), Web));
        var analytics = new AnalyticsViewModel(Shell(agent));

        analytics.SetActive(true);
        for (var i = 0; i < 200 && analytics.Loading; i++) await Task.Delay(10);
        analytics.SetActive(false);

        Assert.True(analytics.ShowLocked);
        Assert.False(analytics.ShowContent);
        Assert.Equal("نیاز به مجوز", analytics.StateLabel);
        Assert.Equal("مجوز نصب نیست.", analytics.StatusMessage);
        Assert.Equal(["GET api/analytics/status"], agent.Calls.Where(c => c.Contains("analytics")).Distinct());
        Assert.DoesNotContain("GET api/cameras", agent.Calls);
    }
}
