using System.Net;
using Avalonia.Headless.XUnit;
using Gallenia.Device.UI.ViewModels;
using static Gallenia.Tests.Shell.DeviceUi;

namespace Gallenia.Tests.Shell;

public sealed class LicencePromptTests
{
    // Job 5: an admin on a recorder without any licence pack gets the licence prompt; a refused
    // demo request shows the agent's refusal and leaves the prompt open.
    [AvaloniaFact]
    public async Task LicencePromptShowsTheRefusal()
    {
        using var agent = FakeAgent.SetUpRecorder();
        agent.Json("GET api/license", """{"deviceSerial":"GL-1","baseChannels":0,"packs":[],"totalChannels":0,"isDevelopmentLicense":false,"issues":[{"code":"none","message":"لایسنسی ثبت نشده است.","daysLeft":null}],"demoAvailable":true}""");
        agent.Json("POST api/license/demo", """{"message":"سرور لایسنس درخواست را نپذیرفت."}""", HttpStatusCode.BadRequest);
        var shell = StartApp(agent);
        await Until(() => shell.CurrentPage is PostSetupViewModel);
        shell.LoginUsername = "admin";
        shell.LoginPassword = "right-password";
        shell.ShowLoginDialogCommand.Execute(null);
        await shell.LoginCommand.ExecuteAsync(null);
        await Until(() => shell.LicensePromptOpen);
        Assert.True(shell.HasLicenseWarning);
        Assert.Equal("GL-1", shell.LicensePromptSerial);

        await shell.ActivatePromptDemoCommand.ExecuteAsync(null);
        Assert.Equal("سرور لایسنس درخواست را نپذیرفت.", shell.LicensePromptMessage);
        Assert.True(shell.LicensePromptOpen);

        shell.DismissLicensePromptCommand.Execute(null);
        await shell.RefreshLicenseAsync();
        Assert.False(shell.LicensePromptOpen);
    }
}
