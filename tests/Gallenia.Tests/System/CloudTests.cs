using System.Net;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Gallenia.Device.UI.ViewModels;
using Agent = Gallenia.Tests.Shell.FakeAgent;

namespace Gallenia.Tests.SystemTabs;

public class CloudTests
{
    // Job 34: a cloud that refuses the account and the speed test shows its reasons on the page, and the
    // refused cloud login (403; a 401 would be the device session's end) leaves the user signed in; the
    // support logs and the graphics check report what the agent answered.
    [AvaloniaFact]
    public async Task CloudRefusalsAreShownAndTheGraphicsReportListed()
    {
        using var agent = Agent.SetUpRecorder();
        agent.Json("POST api/cloud/account/login", """{"message":"حساب ابری پیدا نشد."}""", HttpStatusCode.Forbidden);
        agent.Json("POST api/cloud/speed-test", """{"message":"اشتراک فعال نیست."}""", HttpStatusCode.Conflict);
        agent.Json("POST api/system/logs/send", "{}");
        agent.Json("GET api/system/graphics", """{"gpu":"Mali-Bifrost","driver":"panfrost","h264Decode":true,"decodeProfiles":[],"encodeProfiles":[],"note":""}""");
        var shell = Gallenia.Tests.Shell.DeviceUi.StartApp(agent);
        for (var waited = 0; shell.CurrentPage is not PostSetupViewModel && waited < 5000; waited += 20)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(20);
        }
        shell.LoginUsername = "admin";
        shell.LoginPassword = "right-password";
        await shell.LoginCommand.ExecuteAsync(null);
        var workspace = shell.Workspace!;

        workspace.AccountPhone = "09120000000";
        workspace.AccountPassword = "secret";
        await workspace.SubmitCloudAccountCommand.ExecuteAsync(null);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal("حساب ابری پیدا نشد.", workspace.AccountMessage);
        Assert.NotNull(shell.Session);
        await workspace.TestCloudSpeedCommand.ExecuteAsync(null);
        Assert.Equal("آزمون کامل نشد؛ اتصال ابری را بررسی کنید.", workspace.CloudSpeedText);
        await workspace.SendSupportLogsCommand.ExecuteAsync(null);
        Assert.Equal("لاگ‌ها برای پشتیبانی ارسال شد.", workspace.Message);
        await workspace.CheckGraphicsCommand.ExecuteAsync(null);
        Assert.Contains("Mali-Bifrost", workspace.GraphicsText);
    }
}
