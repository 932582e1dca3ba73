/*
 * Wizard step where the user picks Persian, English or Arabic. Its headings and button text show
 * all three languages at once through Loc.Literal. Picking a language hands it to LanguageService
 * with the agent, then raises change notices so the check flags and headings refresh.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class LanguageStepViewModel : WizardStepViewModel
{
    private readonly AgentClient _agent;

    public LanguageStepViewModel(AgentClient agent)
    {
        _agent = agent;
    }

    public override string Title => Loc.Literal("زبان  ·  Language  ·  اللغة");
    public override string Subtitle => Loc.Literal("زبان رابط را انتخاب کنید  ·  Choose the interface language  ·  اختر لغة الواجهة");
    public override string NextLabel => Loc.Literal("ادامه  ·  Continue  ·  متابعة");

    // Each language name is shown in the same script and direction as that language.
    public string FaName => Loc.Literal("فارسی");
    public string EnName => Loc.Literal("English");
    public string ArName => Loc.Literal("العربية");

    public bool IsFa => Loc.Language == "fa";
    public bool IsEn => Loc.Language == "en";
    public bool IsAr => Loc.Language == "ar";

    public override Task OnEnterAsync()
    {
        // Continuing needs no choice; the current language is kept if none is picked.
        CanContinue = true;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Switches the interface language and passes the choice on to the agent.
    /// </summary>
    [RelayCommand]
    private async Task SelectAsync(string? language)
    {
        // A null command parameter falls back to "fa". The refresh below runs only after this call
        // completes.
        await LanguageService.SetAsync(language ?? "fa", _agent);
        // Only the flags and the title and subtitle are re-announced, so bindings to other
        // properties are not told of the change.
        foreach (var name in new[] { nameof(IsFa), nameof(IsEn), nameof(IsAr), nameof(Title), nameof(Subtitle) })
        {
            OnPropertyChanged(name);
        }
        CanContinue = true;
    }
}
