using System.Net;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Agent = Gallenia.Tests.Shell.FakeAgent;

namespace Gallenia.Tests.SystemTabs;

public class CloudTests
{
    // Job 34: a cloud that refuses the account and the speed test shows its reasons on the page; the
    // support logs and the graphics check report what the agent answered.
    [AvaloniaFact]
    public async Task CloudRefusalsAreShownAndTheGraphicsReportListed()
    {
        var agent = new Agent();
        agent.Json("POST api/cloud/account/login", """{"message":"حساب ابری پیدا نشد."}""", HttpStatusCode.Unauthorized);
        agent.Json("POST api/cloud/speed-test", """{"message":"اشتراک فعال نیست."}""", HttpStatusCode.Conflict);
        agent.Json("POST api/system/logs/send", "{}");
        agent.Json("GET api/system/graphics", """{"gpu":"Mali-Bifrost","driver":"panfrost","h264Decode":true,"decodeProfiles":[],"encodeProfiles":[],"note":""}""");
        var workspace = new WorkspaceViewModel(new ShellViewModel(AgentClient.CreateRemote(new Uri("http://127.0.0.1/"), agent))
            { Session = new LoginResponse("t1", "admin", "admin", []) });

        workspace.AccountPhone = "09120000000";
        workspace.AccountPassword = "secret";
        await workspace.SubmitCloudAccountCommand.ExecuteAsync(null);
        Assert.Equal("حساب ابری پیدا نشد.", workspace.AccountMessage);
        await workspace.TestCloudSpeedCommand.ExecuteAsync(null);
        Assert.Equal("آزمون کامل نشد؛ اتصال ابری را بررسی کنید.", workspace.CloudSpeedText);
        await workspace.SendSupportLogsCommand.ExecuteAsync(null);
        Assert.Equal("لاگ‌ها برای پشتیبانی ارسال شد.", workspace.Message);
        await workspace.CheckGraphicsCommand.ExecuteAsync(null);
        Assert.Contains("Mali-Bifrost", workspace.GraphicsText);
    }
}
