using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One page of the first-run wizard. The wizard enters a step with OnEnterAsync and asks
/// OnLeavingAsync before moving forward; Continue follows CanContinue.
/// </summary>
public abstract partial class WizardStepViewModel : ObservableObject
{
    public abstract string Title { get; }
    public virtual string Subtitle => "";
    public virtual string NextLabel => "ادامه";

    [ObservableProperty] private bool _canContinue;
    [ObservableProperty] private bool _isActive;
    [ObservableProperty] private bool _isDone;

    public virtual Task OnEnterAsync() => Task.CompletedTask;
    public virtual Task<bool> OnLeavingAsync() => Task.FromResult(true);
}

/// <summary>What the steps collect for the finish step to send.</summary>
public sealed class WizardSetup
{
    public string AdminPassword { get; set; } = "";
    // Matches the admin step's initial choice, which is set without raising its change hook.
    public string TimeZone { get; set; } = "Asia/Tehran";
    public List<string> RecordingDisks { get; } = [];
    public bool EraseConfirmed { get; set; }
    public List<CameraItemViewModel> Cameras { get; } = [];
    public int LicensedChannels { get; set; }
}

/// <summary>
/// First-run setup: language, terms, disks, cameras, licence, admin password, then the finish step
/// that prepares the disks and completes setup. The licence step comes after the cameras because
/// it numbers the chosen cameras onto the licensed channels.
/// </summary>
public sealed partial class WizardViewModel : PageViewModel
{
    public WizardViewModel(ShellViewModel shell, bool unattendedInstall)
    {
        UnattendedInstall = unattendedInstall;
        var setup = new WizardSetup();
        Steps =
        [
            new LanguageStepViewModel(shell.Agent),
            new WelcomeStepViewModel(),
            new DisksStepViewModel(shell.Agent, setup),
            new CamerasStepViewModel(shell.Agent, setup),
            new LicenseStepViewModel(shell.Agent, setup),
            new AdminStepViewModel(setup),
            new FinishStepViewModel(shell, setup),
        ];
        _ = GoToAsync(0);
    }

    public IReadOnlyList<WizardStepViewModel> Steps { get; }

    /// <summary>As reported by the agent's system info.</summary>
    public bool UnattendedInstall { get; }

    public int Index { get; private set; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(BackCommand))]
    private WizardStepViewModel? _currentStep;

    partial void OnCurrentStepChanged(WizardStepViewModel? oldValue, WizardStepViewModel? newValue)
    {
        if (oldValue is not null) oldValue.PropertyChanged -= OnStepChanged;
        if (newValue is not null) newValue.PropertyChanged += OnStepChanged;
        NextCommand.NotifyCanExecuteChanged();
    }

    private void OnStepChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(WizardStepViewModel.CanContinue))
            NextCommand.NotifyCanExecuteChanged();
    }

    private async Task GoToAsync(int index)
    {
        Index = index;
        for (var i = 0; i < Steps.Count; i++)
        {
            Steps[i].IsActive = i == index;
            Steps[i].IsDone = i < index;
        }
        CurrentStep = Steps[index];
        await Steps[index].OnEnterAsync();
    }

    private bool CanGoBack() => Index > 0;

    [RelayCommand(CanExecute = nameof(CanGoBack))]
    private Task BackAsync() => GoToAsync(Index - 1);

    // The finish step has no next page: it leaves the wizard itself once setup completes.
    private bool CanGoNext() => CurrentStep is { CanContinue: true } && Index < Steps.Count - 1;

    [RelayCommand(CanExecute = nameof(CanGoNext))]
    private async Task NextAsync()
    {
        if (!await Steps[Index].OnLeavingAsync()) return;
        await GoToAsync(Index + 1);
    }
}
