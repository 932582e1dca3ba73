using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Wizard;

[Collection(TestApp.OffTheSession)]
public sealed class WizardTests
{
    private static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);
    private static string Json(object value) => JsonSerializer.Serialize(value, value.GetType(), Web);
    private static T Body<T>(HttpRequestMessage request) => request.Content!.ReadFromJsonAsync<T>(Web).Result!;
    private static AgentClient Client(FakeAgent agent) => AgentClient.CreateRemote(new Uri("http://127.0.0.1/"), agent);

    private static DiscoveredCamera Camera(string host) => new(host, "", "Relay", "Test", "1", false, false, ["554"]);

    private static DiskInfo Disk(string path, bool data = false, bool system = false) =>
        new() { Path = path, Serial = path, Model = "Disk", Transport = "sata", SizeBytes = 1_000_000_000_000, HasData = data, IsSystemDisk = system };

    private static void License(FakeAgent agent, int channels) =>
        agent.Json("GET api/license", Json(new LicenseSummary("SERIAL", channels, [], channels, false, [])));

    [Fact]
    public async Task WholePathSendsChosenDisksCamerasAndPassword()
    {
        var agent = new FakeAgent();
        PrepareDisksRequest? prepared = null;
        CompleteSetupRequest? completed = null;
        agent.Json("GET api/disks", Json(new[] { Disk("/dev/sda", system: true), Disk("/dev/sdb", data: true) }));
        agent.Json("GET api/network", Json(new[] { new NetworkInterfaceInfo("eth0", "02:00:00:00:00:01", true, 1000, ["127.0.0.1/8"], "", false) }));
        agent.Json("POST api/cameras/scan", Json(new CameraScanStatus("scan1", true, 4, 4, [Camera("127.0.0.2"), Camera("127.0.0.3")])));
        License(agent, 1);
        agent.Routes["POST api/disks/prepare"] = r =>
        {
            prepared = Body<PrepareDisksRequest>(r);
            return FakeAgent.Reply(HttpStatusCode.OK, Json(new DiskJobStatus("job1", "running", 10, null, null)));
        };
        agent.Json("GET api/disks/jobs/job1", Json(new DiskJobStatus("job1", "done", 100, null, "ready")));
        agent.Routes["POST api/setup/complete"] = r => { completed = Body<CompleteSetupRequest>(r); return FakeAgent.Reply(HttpStatusCode.OK, "{}"); };
        var shell = new ShellViewModel(Client(agent));
        var wizard = new WizardViewModel(shell, false);

        await wizard.NextCommand.ExecuteAsync(null);                               // language
        ((WelcomeStepViewModel)wizard.CurrentStep!).Accepted = true;
        await wizard.NextCommand.ExecuteAsync(null);                               // terms
        var disks = (DisksStepViewModel)wizard.CurrentStep!;
        Assert.False(disks.CanContinue);                                           // data on the chosen disk
        disks.EraseConfirmed = true;
        await wizard.NextCommand.ExecuteAsync(null);
        await wizard.NextCommand.ExecuteAsync(null);                               // cameras: both found and chosen
        Assert.NotNull(((LicenseStepViewModel)wizard.CurrentStep!).Shortfall);     // two cameras, one channel
        await wizard.NextCommand.ExecuteAsync(null);
        var admin = (AdminStepViewModel)wizard.CurrentStep!;
        admin.Password = admin.Confirm = "secret1";
        await wizard.NextCommand.ExecuteAsync(null);                               // finish runs setup

        var finish = (FinishStepViewModel)wizard.CurrentStep!;
        Assert.True(finish.Completed, finish.Error);
        Assert.True(shell.SetupCompleted);                                         // the shell left the wizard
        Assert.Equal(["/dev/sdb"], prepared!.DiskPaths);
        Assert.True(prepared.ConfirmErase);
        Assert.Equal("secret1", completed!.AdminPassword);
        Assert.Equal(["/dev/sdb"], completed.RecordingDisks);
        Assert.Equal([("127.0.0.2", 1, true), ("127.0.0.3", 2, false)], completed.Cameras.Select(c => (c.Host, c.Channel, c.Enabled)));
    }

    [Theory]
    [InlineData("12345", "12345", false)]      // too short
    [InlineData("secret1", "secret2", false)]  // mismatch
    [InlineData("secret1", "", false)]         // not confirmed yet: no hint, but no continue
    [InlineData("secret1", "secret1", true)]
    public void AdminStepAcceptsOnlyAValidConfirmedPassword(string password, string confirm, bool ok)
    {
        var setup = new WizardSetup();
        var step = new AdminStepViewModel(setup) { Password = password, Confirm = confirm };
        Assert.Equal(ok, step.CanContinue);
        Assert.Equal(ok ? password : "", setup.AdminPassword);
        Assert.Equal(confirm.Length > 0 && !ok, step.Hint is not null);
    }

    [Fact]
    public async Task DiskStepKeepsSystemDisksOutAndAsksBeforeErasing()
    {
        var agent = new FakeAgent();
        agent.Json("GET api/disks", Json(new[] { Disk("/dev/sda", system: true), Disk("/dev/sdb"), Disk("/dev/sdc", data: true) }));
        var setup = new WizardSetup();
        var step = new DisksStepViewModel(Client(agent), setup);
        await step.OnEnterAsync();

        Assert.False(step.Disks[0].IsSelected);
        step.Disks[0].IsSelected = true;                                           // forced on: still not a target
        Assert.Equal(["/dev/sdb", "/dev/sdc"], setup.RecordingDisks);
        Assert.False(step.CanContinue);
        step.EraseConfirmed = true;
        Assert.True(step.CanContinue);
        step.Disks[1].IsSelected = false;                                          // a new choice withdraws the consent
        Assert.False(step.EraseConfirmed);
        step.Disks[2].IsSelected = false;
        Assert.True(step.CanContinue);                                             // nothing to erase: internal storage
        Assert.Empty(setup.RecordingDisks);
    }

    [Fact]
    public async Task LicenseStepNumbersChosenCamerasAndStopsWithoutChannels()
    {
        var agent = new FakeAgent();
        License(agent, 0);
        var setup = new WizardSetup();
        setup.Cameras.AddRange([new CameraItemViewModel(Camera("127.0.0.2")), new CameraItemViewModel(Camera("127.0.0.3"))]);
        var step = new LicenseStepViewModel(Client(agent), setup);
        await step.OnEnterAsync();
        Assert.False(step.CanContinue);
        Assert.True(step.ShowActivation);
        Assert.All(step.Channels, c => Assert.False(c.Licensed));

        License(agent, 2);
        await step.OnEnterAsync();
        Assert.True(step.CanContinue);
        Assert.Null(step.Shortfall);
        Assert.Equal([1, 2], step.Channels.Select(c => c.Channel));
    }

    // English from the wizard's language step: a page text, a text with a value and a known text
    // inside a longer one; Arabic keeps the text and turns Persian digits into Arabic-Indic ones. The language is
    // process-wide, so the test runs alone (as this class's tests do) and ends in Persian.
    [AvaloniaFact]
    public async Task TheLanguageStepSwitchesTheTexts()
    {
        var agent = FakeAgent.SetUpRecorder();
        agent.Json("PUT api/settings/language", "{}");
        var step = new LanguageStepViewModel(AgentClient.CreateRemote(new Uri("http://agent/"), agent));
        try
        {
            await step.SelectCommand.ExecuteAsync("en");
            Assert.Equal("en", Loc.Language);
            Assert.Equal("Disks", new TextBlock { Text = "هاردها" }.Text);
            Assert.Equal("12 cameras found", Loc.T("۱۲ دوربین پیدا شد"));
            Assert.Equal("Disks — Recording off", Loc.T("هاردها — ضبط خاموش"));

            await step.SelectCommand.ExecuteAsync("ar");
            Assert.Equal("١٢:٣٠", new TextBlock { Text = "۱۲:۳۰" }.Text);
        }
        finally
        {
            await step.SelectCommand.ExecuteAsync("fa");
        }
        Assert.Equal("fa", Loc.Language);
        Assert.Contains("""PUT api/settings/language {"language":"en"}""", agent.Calls);
    }

    // Job 1: after setup an admin chooses the language on System's sign-in tab of the device
    // UI as App starts it: the choice reaches the agent (kept there for the next start) and Loc, and the view App
    // builds anew for it shows it chosen.
    [AvaloniaFact]
    public async Task SystemChoosesTheLanguageAfterSetup()
    {
        using var agent = FakeAgent.SetUpRecorder();
        agent.Json("PUT api/settings/language", "{}");
        var shell = DeviceUi.StartApp(agent, out var window);
        await DeviceUi.Until(() => shell.CurrentPage is PostSetupViewModel);
        shell.LoginUsername = "admin";
        shell.LoginPassword = "right-password";
        await shell.LoginCommand.ExecuteAsync(null);
        shell.NavigateCommand.Execute("system");
        Button Choice(string name)
        {
            Dispatcher.UIThread.RunJobs();
            window.UpdateLayout();
            return window.GetVisualDescendants().OfType<Button>()
                .Single(b => AutomationProperties.GetName(b) == name && b.IsEffectivelyVisible);
        }
        try
        {
            // Clicked whenever the button takes the pointer until the click reaches it: just after the login the main
            // view may still cover it, and the error line of a load that this agent doesn't answer may still move it.
            var english = Choice("English");
            await DeviceUi.Until(() =>
            {
                if (Loc.Language != "en" && english.TranslatePoint(new Point(english.Bounds.Width / 2, english.Bounds.Height / 2),
                        window) is { } center && window.InputHitTest(center) is Visual hit && hit.GetSelfAndVisualAncestors().Contains(english))
                {
                    window.MouseDown(center, MouseButton.Left);
                    window.MouseUp(center, MouseButton.Left);
                }
                return Loc.Language == "en" && agent.Called("PUT api/settings/language");
            });
            Assert.Contains("""PUT api/settings/language {"language":"en"}""", agent.Calls);
            Assert.Contains("active", Choice("English").Classes);
        }
        finally
        {
            await shell.Workspace!.SelectLanguageCommand.ExecuteAsync("fa");
        }
    }

    // A storage-log row of an unavailable disk with an open outage and a lost range reads whole in
    // English and Arabic, each of its lines translated on its own.
    [AvaloniaFact]
    public async Task TheStorageLogRowsReadWholeInEachLanguage()
    {
        var agent = FakeAgent.Empty();
        var start = new DateTimeOffset(2025, 3, 1, 10, 0, 0, TimeSpan.Zero);
        var disk = new RecordingDisk("v1", "Disk", "S1", 2L << 30, 1L << 30, false);
        var lost = new StorageRange(Guid.NewGuid(), start, start.AddMinutes(5));
        agent.Json("GET api/storage/incidents", Json(new StorageIncidentPage(1, 1, 8, [new("i1", disk, start, null, "gone", [lost], [])])));
        var workspace = agent.Workspace();
        async Task<string> Row(string language)
        {
            Loc.Set(language);
            await workspace.LoadStorageIncidentsAsync();
            return new TextBlock { Text = workspace.StorageIncidentRows.Single() }.Text!;
        }
        string Date(DateTimeOffset at) => at.LocalDateTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        try
        {
            Assert.Equal($"Disk / S1, 2 GB, 1 free, unavailable\nOutage/fault: from {Date(start)}, ongoing"
                + $"\nLost footage: Deleted camera, from {Date(start)} to {Date(lost.End)}", await Row("en"));
            Assert.Equal($"Disk / S1، ٢ غيغابايت، ١ متاح، غير متاح\nانقطاع/عطل: من {Date(start)}، مستمر"
                + $"\nالصور المفقودة: كاميرا محذوفة، من {Date(start)} إلى {Date(lost.End)}", await Row("ar"));
        }
        finally
        {
            Loc.Set("fa");
        }
    }
}
