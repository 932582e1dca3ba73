using System.Net;
using Avalonia.Headless.XUnit;
using Gallenia.Device.UI.ViewModels;
using static Gallenia.Tests.Shell.DeviceUi;

namespace Gallenia.Tests.Shell;

public sealed class PasswordRecoveryTests
{
    // Job 4: recovery shows the device's challenge, and the offline code and the new password go
    // back to the agent with that challenge.
    [AvaloniaFact]
    public async Task RecoveryWithAnOfflineCodeSendsTheChallengeBack()
    {
        using var agent = FakeAgent.SetUpRecorder();
        string? reset = null;
        agent.Json("POST api/recovery/challenge", """{"deviceSerial":"GL-1","challenge":"C-42"}""");
        agent.Routes["POST api/recovery/reset"] = r =>
        {
            reset = r.Content!.ReadAsStringAsync().Result;
            return FakeAgent.Reply(HttpStatusCode.OK, """{"message":"done"}""");
        };
        var shell = StartApp(agent);
        await Until(() => shell.CurrentPage is PostSetupViewModel);

        await shell.OpenRecoveryCommand.ExecuteAsync(null);
        Assert.Equal("C-42", shell.RecoveryChallenge);
        shell.RecoveryHaveCodeCommand.Execute(null);
        shell.RecoveryCode = "12345678";
        shell.RecoveryContinueCommand.Execute(null);
        shell.RecoveryPassword = shell.RecoveryConfirm = "secret1";
        await shell.SubmitRecoveryCommand.ExecuteAsync(null);

        Assert.True(shell.RecoveryDone);
        Assert.Contains("\"challenge\":\"C-42\"", reset);
        Assert.Contains("\"code\":\"12345678\"", reset);
    }
}
