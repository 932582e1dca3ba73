/*
 * Keeps the shell in step with its observable properties through the toolkit's generated change
 * hooks, raising change notifications for dependent bindings and pushing the new state to child
 * view models. Section and session changes cancel in-flight live navigation, drop pending live
 * targets that no longer apply, and pass the new section or role and channel access to the home,
 * analytics, workspace and startup components. A pending live target is set aside when the login
 * overlay closes, restored if recovery opens, and queued again once login ends with a session.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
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
    partial void OnAlarmArmedChanged(bool value) { OnPropertyChanged(nameof(ArmLabel)); OnPropertyChanged(nameof(ArmTip)); }
    partial void OnAlarmArmAvailableChanged(bool value) => OnPropertyChanged(nameof(ShowArmSwitch));
    /// <summary>
    /// Runs before the new section is stored, so leaving live or playback turns off their
    /// fullscreen flags first.
    /// </summary>
    partial void OnSectionChanging(string value)
    {
        if (value != LiveSection) LiveFullscreen = false;
        if (value != "playback") PlaybackFullscreen = false;
        _liveNavigation?.Cancel();
        // Only a pending target aimed at a different section is cancelled; one for the incoming
        // section survives.
        if (_pendingLiveTarget is { } pending && pending.Section != value) CancelLiveTarget();
    }
    partial void OnSectionChanged(string value)
    {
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
        // Logging out (a null session) drops the pending live target, while switching sessions
        // keeps it.
        if (value is null) CancelLiveTarget();
    }
    partial void OnSessionChanged(LoginResponse? value)
    {
        if (value is not null) { _licensePromptDismissed = false; RefreshLicenseAsync(); } else LicensePromptOpen = false;
        Info.ClearDevice(); SyncInfoPairing(); CancelStartup(); _startup?.SessionChanged();
        _home?.ApplyAccess(value?.Role, value?.Channels); _home?.NotifyOrientationAccess(); _home?.UpdateSavedLayoutAccess();
        OnPropertyChanged(nameof(IsAdmin)); OnPropertyChanged(nameof(ApplianceAdmin)); OnPropertyChanged(nameof(CanControlSystem));
        // Only CancelSystemAction depends on the role check; the IsOperator notification always
        // runs.
        if (value?.Role != "admin") CancelSystemAction(); OnPropertyChanged(nameof(IsOperator));
        OnPropertyChanged(nameof(CanNavigatePlayback)); OnPropertyChanged(nameof(CanHearAudio)); OnPropertyChanged(nameof(CanNavigateCameras)); OnPropertyChanged(nameof(CanNavigateAdmin)); OnPropertyChanged(nameof(CanNavigateModules)); OnPropertyChanged(nameof(ActiveUsername));
    }
    partial void OnShowLoginChanged(bool value)
    {
        // Showing login discards any parked target, so recovery cannot restore a stale one.
        if (value) { _recoveringLiveTarget = null; return; }
        // While a login attempt is in progress, hiding the overlay leaves the pending target
        // untouched.
        if (LoginBusy) return;
        _recoveringLiveTarget = _pendingLiveTarget; CancelLiveTarget();
    }
    partial void OnShowRecoveryChanged(bool value)
    {
        // The check is posted to the UI thread so that login or session changes made in the same
        // turn are seen before cancelling.
        if (value) { _pendingLiveTarget = _recoveringLiveTarget; _recoveringLiveTarget = null; } if (!value) Avalonia.Threading.Dispatcher.UIThread.Post(() => { if (!ShowLogin && !ShowRecovery && Session is null) CancelLiveTarget(); });
    }
    /// <summary>
    /// A login that ends with a session and no login overlay resumes the pending live target.
    /// </summary>
    partial void OnLoginBusyChanged(bool value) { if (!value && Session is not null && !ShowLogin) QueueLiveTarget(); }
    partial void OnLicenseWarningChanged(string? value) => OnPropertyChanged(nameof(HasLicenseWarning));
    partial void OnIsContainerChanged(bool value)
    {
        // Container mode stops display-mode polling and forces lite mode off.
        if (value) { StopDisplayModePolling(); DisplayMode.SetLite(false); }
        foreach (var name in new[] { nameof(ApplianceAvailable), nameof(ApplianceAdmin), nameof(ShowPowerMenu), nameof(ShowLiteMode), nameof(CanControlSystem) }) OnPropertyChanged(name);
    }
    partial void OnRecoveryStepChanged(int value) { foreach (var name in new[] { nameof(RecoveryStep1), nameof(RecoveryStep2), nameof(RecoveryStep3), nameof(RecoveryDone), nameof(RecoveryStepTitle) }) OnPropertyChanged(name); }
    partial void OnShowInfoChanged(bool value) { if (!value) Info.ClearDevice(); SyncInfoPairing(); if (value) RefreshInfoPairingCloudAsync(); }
    /// <summary>
    /// Mirrors the fullscreen flag into the license notice's shared state.
    /// </summary>
    partial void OnLiveFullscreenChanged(bool value) { Gallenia.Device.UI.Controls.LicenseNotice.State.Fullscreen = value; if (!value) Home?.LeftFullscreen(); }
}
