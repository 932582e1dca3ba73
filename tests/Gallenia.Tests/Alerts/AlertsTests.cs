using System.Net;
using System.Text.Json;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Alerts;

/// <summary>Alerts (job 36) on a recorder with no module licence.</summary>
public sealed class AlertsTests
{
    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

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
        var workspace = agent.Workspace();

        await workspace.RefreshAlertsCommand.ExecuteAsync(null);
        Assert.False(workspace.Alarms.Licensed);                                   // the alarm rules stay behind their lock
        Assert.Equal(["h1", "h2"], workspace.AlertHistory.Select(r => r.Item.Id));
        Assert.Equal([true, false], workspace.AlertHistory.Select(r => r.CanAcknowledge));

        await workspace.AcknowledgeAlertCommand.ExecuteAsync(workspace.AlertHistory[0]);
        Assert.True(acknowledged);
        Assert.False(workspace.AlertHistory.Single(r => r.Item.Id == "h1").CanAcknowledge);
    }

    // The bot's alert choices and base URL, which the form does not show, go back as the agent holds them.
    [AvaloniaFact]
    public async Task SavingTheBotSettingsKeepsTheAlertChoicesAndBaseUrlTheAgentHolds()
    {
        var agent = new FakeAgent();
        agent.Json("PUT api/melbelia", JsonSerializer.Serialize(
            new MelbeliaSettings("", "", "https://bot.example", true, true, 50_000_000, true, false, true, false), AgentJson.Default.MelbeliaSettings));
        var workspace = agent.Workspace();

        await workspace.SaveMelbeliaCommand.ExecuteAsync(null);
        await workspace.SaveMelbeliaCommand.ExecuteAsync(null);

        var sent = JsonSerializer.Deserialize(agent.Sent("PUT api/melbelia"), AgentJson.Default.MelbeliaSettings)!;
        Assert.Equal(("https://bot.example", true, false, true, false),
            (sent.BaseUrl, sent.SendAnalyticsAlerts, sent.KnownPerson, sent.UnknownFace, sent.Plate));
    }
}
