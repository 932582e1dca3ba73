using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.UI;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views;

namespace Gallenia.Tests.Shell;

/// <summary>The language is process-wide, so these tests run alone and end in Persian.</summary>
[CollectionDefinition(nameof(LocTests), DisableParallelization = true)]
public sealed class LocCollection;

[Collection(nameof(LocTests))]
public sealed class LocTests
{
    // English from the wizard's language step: a page text, a text with a value and a known text
    // inside a longer one; Arabic keeps the text and turns Persian digits into Arabic-Indic ones.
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

    // Job 1 (issue 24, item 3): after setup an admin chooses the language on System's sign-in tab of the device
    // UI as App starts it: the choice reaches the agent (kept there for the next start) and Loc, and the view App
    // builds anew for it shows it chosen.
    [AvaloniaFact]
    public async Task SystemChoosesTheLanguageAfterSetup()
    {
        using var agent = FakeAgent.SetUpRecorder();
        agent.Json("PUT api/settings/language", "{}");
        var lifetime = new ClassicDesktopStyleApplicationLifetime();
        var previous = Environment.GetEnvironmentVariable("GALLENIA_AGENT");
        Environment.SetEnvironmentVariable("GALLENIA_AGENT", agent.Serve().ToString());
        try { new App { ApplicationLifetime = lifetime }.OnFrameworkInitializationCompleted(); }
        finally { Environment.SetEnvironmentVariable("GALLENIA_AGENT", previous); }
        var window = lifetime.MainWindow!;
        window.Show();
        var shell = (ShellViewModel)((MainView)((ContentControl)window.Content!).Content!).DataContext!;
        for (var waited = 0; shell.CurrentPage is not PostSetupViewModel && waited < 5000; waited += 20)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(20);
        }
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
            var english = Choice("English");
            var center = english.TranslatePoint(new Point(english.Bounds.Width / 2, english.Bounds.Height / 2), window)!.Value;
            window.MouseDown(center, MouseButton.Left);
            window.MouseUp(center, MouseButton.Left);
            for (var waited = 0; (Loc.Language != "en" || !agent.Called("PUT api/settings/language")) && waited < 5000; waited += 20) await Task.Delay(20);
            Assert.Equal("en", Loc.Language);
            Assert.Contains("""PUT api/settings/language {"language":"en"}""", agent.Calls);
            Assert.Contains("active", Choice("English").Classes);
        }
        finally
        {
            await shell.Workspace!.SelectLanguageCommand.ExecuteAsync("fa");
            window.Close();
        }
    }
}
