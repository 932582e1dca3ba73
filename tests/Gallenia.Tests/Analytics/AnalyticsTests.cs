using System.Text.Json;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Analytics;

/// <summary>Analytics (job 37) on a recorder with no module licence.</summary>
public sealed class AnalyticsTests
{
    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    private static ShellViewModel Shell(FakeAgent agent) =>
        new(AgentClient.CreateRemote(new Uri("http://127.0.0.1/"), agent)) { Session = new LoginResponse("t1", "admin", "admin", []) };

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
