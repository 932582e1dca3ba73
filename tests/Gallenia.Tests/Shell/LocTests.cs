using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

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
        Assert.Contains("PUT api/settings/language {\"language\":\"en\"}", agent.Calls);
    }
}
