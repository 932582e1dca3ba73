using System.Net;
using Avalonia.Headless.XUnit;
using Gallenia.Device.UI.ViewModels;
using static Gallenia.Tests.Shell.DeviceUi;

namespace Gallenia.Tests.Shell;

public sealed class StartTests
{
    // Job 1: an agent that is not up yet is waited for, and a recorder not set up opens the wizard.
    [AvaloniaFact]
    public async Task StartWaitsForTheAgentAndOpensTheWizardBeforeSetup()
    {
        using var agent = FakeAgent.SetUpRecorder();
        var tries = 0;
        agent.Routes["GET api/system"] = _ => ++tries < 3
            ? FakeAgent.Reply(HttpStatusCode.ServiceUnavailable, """{"message":"starting"}""")
            : FakeAgent.Reply(HttpStatusCode.OK, """{"deviceSerial":"GL-1","setupCompleted":false}""");
        var shell = StartApp(agent);
        await Until(() => shell.CurrentPage is WizardViewModel);
        Assert.False(shell.SetupCompleted);
        Assert.Null(shell.FatalError);
    }
}
