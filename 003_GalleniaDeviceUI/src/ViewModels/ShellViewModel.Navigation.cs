using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Models;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Views;
using System;
using System.Collections.Generic;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// Shell display state, system-control state, and section navigation handlers.
/// <seealso cref="ShellViewModel"/>
/// </summary>
public sealed partial class ShellViewModel
{
    /// <summary>
    /// Failure text from the last password change, if any.
    /// </summary>
    [ObservableProperty] private string? passwordChangeError;
    /// <summary>
    /// Whether the shell runs inside a container.
    /// </summary>
    [ObservableProperty] private bool isContainer;
    /// <summary>
    /// Guided setup visual step.
    /// </summary>
    [ObservableProperty] private int recoveryStep;
    /// <summary>
    /// Version label built from the running application.
    /// </summary>
    [ObservableProperty] private string appVersionLabel = "Gallenia UI v" + AppBuild.Version;
    /// <summary>
    /// Short help for the current daylight or key-color presentation.
    /// </summary>
    [ObservableProperty] private string displayModeTip = string.Empty;
    /// <summary>
    /// Version and licensee banner visibility.
    /// </summary>
    [ObservableProperty] private bool showInfo = true;
    /// <summary>
    /// Visible operational notices that require immediate operator attention.
    /// </summary>
    [ObservableProperty] private DeviceNoticeRow[] deviceNotices = [];
    /// <summary>
    /// Whether the selected live channel occupies the workspace.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ChromeFullscreen))]
    private bool liveFullscreen;
    /// <summary>
    /// Whether the selected playback video occupies the workspace.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ChromeFullscreen))]
    private bool playbackFullscreen;
    [ObservableProperty] private bool startupPending; [ObservableProperty] private string startupCountdown = "";
    /// <summary>
    /// Whether the reset or power-off warning surface is visible.
    /// </summary>
    [ObservableProperty] private bool showSystemConfirmation;
    /// <summary>
    /// Prevents repeat taps while one system request is pending.
    /// </summary>
    [ObservableProperty] private bool systemActionBusy;
    /// <summary>
    /// True after the controller accepts a power-off or reset request.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanControlSystem))]
    private bool systemOperationStarted;
    /// <summary>
    /// Current hardware-aware reset stage.
    /// </summary>
    [ObservableProperty] private string systemProgressMessage = "Preparing reset";
    /// <summary>
    /// Stop reason shown inside the progress surface, if any.
    /// </summary>
    [ObservableProperty] private string? systemOperationError;
    /// <summary>
    /// Reset or confirmation failure shown inside the confirmation surface.
    /// </summary>
    [ObservableProperty] private string? systemActionError;
    /// <summary>
    /// Current password attempt for the factory-reset gate.
    /// </summary>
    [ObservableProperty] private string factoryResetPassword = string.Empty;
    /// <summary>
    /// Controls whether factory reset removes recordings as well.
    /// </summary>
    [ObservableProperty] private bool eraseRecordings;
    /// <summary>
    /// Pending appliance operation while warnings are shown.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFactoryReset))]
    [NotifyPropertyChangedFor(nameof(SystemConfirmationText))]
    [NotifyPropertyChangedFor(nameof(SystemConfirmLabel))]
    private string requestedSystemAction;
    /// <summary>
    /// Transient notifications and platform service message visibility.
    /// </summary>
    [ObservableProperty] private bool usbToastVisible;
    /// <summary>
    /// Text of the active transient notification.
    /// </summary>
    [ObservableProperty] private string usbToastText;
    /// <summary>
    /// Title for the active transient notification.
    /// </summary>
    [ObservableProperty] private string usbToastTitle;
    /// <summary>
    /// Whether the current USB report is an error rather than an advisory.
    /// </summary>
    [ObservableProperty] private bool usbToastWarning;
    partial void OnAlarmArmedChanged(bool value) { OnPropertyChanged(nameof(ArmLabel)); OnPropertyChanged(nameof(ArmTip)); }
    partial void OnAlarmArmAvailableChanged(bool value) => OnPropertyChanged(nameof(ShowArmSwitch));
    /// <summary>
    /// This runs before the new section is stored, while the old view is still active. Each
    /// fullscreen flag survives only if the new section is its own. A pending live target is kept
    /// only if it points at the new section.
    /// </summary>
    partial void OnSectionChanging(string value)
    {
        if (value != LiveSection) LiveFullscreen = false;
        if (value != "playback") PlaybackFullscreen = false;
        _liveNavigation?.Cancel();
        if (_pendingLiveTarget is { } pending && pending.Section != value) CancelLiveTarget();
    }
    partial void OnSectionChanged(string value)
    {
        // The workspace keeps its own playback fullscreen flag, which is cleared here as well as
        // on the shell.
        if (value != "playback" && _workspace is not null) _workspace.PlaybackFullscreen = false;
        SyncInfoPairing();
        if (_postSetup is not null) _postSetup.Section = value;
        _home?.SetActive(value == LiveSection);
        _analytics?.SetActive(value == "analytics");
        if (value == LiveSection) _workspace?.DeactivatePlayback();
    }
    partial void OnSessionChanging(LoginResponse? value)
    {
        Home?.ResetLiveSession();
        _liveNavigation?.Cancel();
        // A pending live target survives a session swap and is dropped only on logout.
        if (value is null) CancelLiveTarget();
    }
    partial void OnSessionChanged(LoginResponse? value)
    {
        // A new session re-arms the license prompt and starts a refresh that is not awaited.
        // Logout just closes the prompt.
        if (value is not null) { _licensePromptDismissed = false; RefreshLicenseAsync(); } else LicensePromptOpen = false;
        Info.ClearDevice(); SyncInfoPairing(); CancelStartup(); _startup?.SessionChanged();
        _home?.ApplyAccess(value?.Role, value?.Channels); _home?.NotifyOrientationAccess(); _home?.UpdateSavedLayoutAccess();
        OnPropertyChanged(nameof(IsAdmin)); OnPropertyChanged(nameof(ApplianceAdmin)); OnPropertyChanged(nameof(CanControlSystem));
        // Any session without the admin role, including logout, drops a pending power-off or
        // reset. Only CancelSystemAction is conditional; the IsOperator notification always runs.
        if (value?.Role != "admin") CancelSystemAction(); OnPropertyChanged(nameof(IsOperator));
        OnPropertyChanged(nameof(CanNavigatePlayback)); OnPropertyChanged(nameof(CanHearAudio)); OnPropertyChanged(nameof(CanNavigateCameras)); OnPropertyChanged(nameof(CanNavigateAdmin)); OnPropertyChanged(nameof(CanNavigateModules)); OnPropertyChanged(nameof(ActiveUsername));
    }
    /// <summary>
    /// Showing login discards any stashed recovery target.
    /// </summary>
    partial void OnShowLoginChanged(bool value)
    {
        if (value) { _recoveringLiveTarget = null; return; }
        // While a login is in progress, hiding the login leaves the pending target alone;
        // OnLoginBusyChanged queues it once the login finishes.
        if (LoginBusy) return;
        // The pending target is stashed before it is cancelled, so recovery can restore it.
        _recoveringLiveTarget = _pendingLiveTarget; CancelLiveTarget();
    }
    partial void OnShowRecoveryChanged(bool value)
    {
        // Showing recovery restores the live target stashed when login closed. On hide, the cancel
        // is posted to the UI thread so it runs after the current change settles, and it only
        // fires if by then neither login nor recovery is shown and no session exists.
        if (value) { _pendingLiveTarget = _recoveringLiveTarget; _recoveringLiveTarget = null; } if (!value) Avalonia.Threading.Dispatcher.UIThread.Post(() => { if (!ShowLogin && !ShowRecovery && Session is null) CancelLiveTarget(); });
    }
    /// <summary>
    /// Queues the live target only when a login has finished with a session and the login surface
    /// is hidden.
    /// </summary>
    partial void OnLoginBusyChanged(bool value) { if (!value && Session is not null && !ShowLogin) QueueLiveTarget(); }
    partial void OnLicenseWarningChanged(string? value) => OnPropertyChanged(nameof(HasLicenseWarning));
    partial void OnIsContainerChanged(bool value)
    {
        // Inside a container, display-mode polling stops and lite mode is forced off.
        if (value) { StopDisplayModePolling(); DisplayMode.SetLite(false); }
        // These appliance-dependent flags are re-read whichever way the value changes.
        foreach (var name in new[] { nameof(ApplianceAvailable), nameof(ApplianceAdmin), nameof(ShowPowerMenu), nameof(ShowLiteMode), nameof(CanControlSystem) }) OnPropertyChanged(name);
    }
    partial void OnRecoveryStepChanged(int value) { foreach (var name in new[] { nameof(RecoveryStep1), nameof(RecoveryStep2), nameof(RecoveryStep3), nameof(RecoveryDone), nameof(RecoveryStepTitle) }) OnPropertyChanged(name); }
    /// <summary>
    /// Hiding the banner clears device data. The cloud pairing refresh runs only when the banner is
    /// shown and is not awaited.
    /// </summary>
    partial void OnShowInfoChanged(bool value) { if (!value) Info.ClearDevice(); SyncInfoPairing(); if (value) RefreshInfoPairingCloudAsync(); }
    /// <summary>
    /// The static license notice state mirrors live fullscreen.
    /// </summary>
    partial void OnLiveFullscreenChanged(bool value) { Gallenia.Device.UI.Controls.LicenseNotice.State.Fullscreen = value; if (!value) Home?.LeftFullscreen(); }
    [RelayCommand] private void CloseAlarmNotice(AlarmNotice notice) => AlarmNotices.Remove(notice);
    [RelayCommand] private void OpenAlarmNotice(AlarmNotice notice)
    {
        Navigation.Navigate(LiveSection); _home?.OpenAlarmChannel(notice.Channel); AlarmNotices.Remove(notice);
    }
}
