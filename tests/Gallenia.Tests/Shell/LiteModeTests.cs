using System.Globalization;
using System.Net;
using Avalonia.Headless.XUnit;
using Gallenia.Device.UI.ViewModels;
using static Gallenia.Tests.Shell.DeviceUi;

namespace Gallenia.Tests.Shell;

public sealed class LiteModeTests
{
    // Job 8: an admin's lite switch applies at once and is saved to the agent's startup settings,
    // and the header clock shows the time and the Persian date.
    [AvaloniaFact]
    public async Task LiteSwitchIsSavedToTheAgentAndTheClockRuns()
    {
        using var agent = FakeAgent.SetUpRecorder();
        var saved = "{}";
        agent.Routes["GET api/settings/startup"] = _ => FakeAgent.Reply(HttpStatusCode.OK, saved);
        agent.Routes["PUT api/settings/startup"] = r => FakeAgent.Reply(HttpStatusCode.OK, saved = r.Content!.ReadAsStringAsync().Result);
        var shell = StartApp(agent);
        await Until(() => shell.CurrentPage is PostSetupViewModel);
        shell.LoginUsername = "admin";
        shell.LoginPassword = "right-password";
        await shell.LoginCommand.ExecuteAsync(null);
        var wasLite = shell.DisplayMode.IsLite;
        try
        {
            await shell.ToggleDisplayModeCommand.ExecuteAsync(null);
            Assert.Equal(!wasLite, shell.DisplayMode.IsLite);
            Assert.Contains("\"liteMode\":" + (!wasLite ? "true" : "false"), saved);
            // The header clock shows the time to the minute and today's date in the Persian calendar.
            var now = DateTime.Now;
            Assert.Contains(shell.ClockTime, new[] { $"{now:HH:mm}", $"{now.AddMinutes(-1):HH:mm}" });
            var persian = new PersianCalendar();
            Assert.Equal($"{persian.GetYear(now)}/{persian.GetMonth(now):00}/{persian.GetDayOfMonth(now):00}", shell.ClockDate);
        }
        finally { shell.DisplayMode.SetLite(wasLite); }
    }
}
