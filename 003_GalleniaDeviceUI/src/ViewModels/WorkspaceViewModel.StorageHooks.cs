/*
 * Keeps the workspace view model's state for recording disks, network disks, the formatting
 * wizard, playback, export, alerts, activity logs and the cloud account, and reacts when it
 * changes. Fields marked ObservableProperty become generated properties that raise change
 * notification, and the partial On…Changed methods are hooks the generator calls after a
 * property's value changes. Most hooks re-raise PropertyChanged for computed properties derived
 * from the changed value, so their bindings refresh. Network disk input hooks also call
 * ClearNetworkDiskResult, so an earlier outcome is not shown for edited inputs. Other hooks do
 * work: they re-seek playback, refresh the alert matrix or camera search, rebuild a preview, or
 * re-check a command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    // -- Recording disks ----------------------------------------------------

    [ObservableProperty]
    private StorageDiskChoice[] _recordingDisks = [];

    // Which drive new recording is about to target. Null when no disk is
    // assigned.
    [ObservableProperty]
    private StorageDiskChoice? _assignedRecordingDisk;

    [ObservableProperty]
    private StorageDiskChoice? _fallbackDiskToAdd;

    [ObservableProperty]
    private bool _anyHealthyFallback;

    // -- Portable network disks ---------------------------------------------

    partial void OnNetworkDiskCapacityGbChanged(string value)
        => ClearNetworkDiskResult();

    partial void OnNetworkDiskManualPathChanged(bool value)
    {
        // NetworkDiskAutoPath depends on the manual path flag, so its binding must be refreshed
        // whenever the flag flips.
        OnPropertyChanged(nameof(NetworkDiskAutoPath));
        ClearNetworkDiskResult();
    }

    partial void OnNetworkDiskPrimaryChanged(NetworkDiskAdapterOption? value)
        => ClearNetworkDiskResult();

    partial void OnNetworkDiskFailoverChanged(NetworkDiskAdapterOption? value)
        => ClearNetworkDiskResult();

    partial void OnNetworkDiskMaxLatencyChanged(string value)
        => ClearNetworkDiskResult();

    partial void OnNetworkDiskEditIdChanged(string? value)
    {
        // The edit id switches the dialog between adding and editing, so every text and flag in
        // this list is re-announced. A new property that depends on the edit id must be added
        // here, or its binding stays stale.
        foreach (var name in new[]
        {
            nameof(NetworkDiskEditing),
            nameof(CanChooseNetworkDiskKind),
            nameof(NetworkDiskTitle),
            nameof(NetworkDiskConfirmText),
            nameof(NetworkDiskPasswordHint),
            nameof(NetworkDiskDoneText),
        })
        {
            OnPropertyChanged(name);
        }
    }

    /// <summary>
    /// HasOpenDialog is derived from the dialog-open flags, so it is raised whenever this dialog
    /// opens or closes.
    /// </summary>
    partial void OnNetworkDiskOpenChanged(bool value) => OnPropertyChanged(nameof(HasOpenDialog));

    partial void OnNetworkDiskAddressChanged(string value)
    {
        // Another protocol's path in the one box means ftp:// was chosen by
        // hand, so the panel is asking for FTP's fields.
        if (!NetworkDiskIsFtp && value.TrimStart().StartsWith("ftp://", StringComparison.OrdinalIgnoreCase))
        {
            NetworkDiskIsFtp = true;
        }
        ClearNetworkDiskResult();
    }

    partial void OnNetworkDiskUsernameChanged(string value) => ClearNetworkDiskResult();

    partial void OnNetworkDiskPasswordChanged(string value) => ClearNetworkDiskResult();

    /// <summary>
    /// Busy and added states go to NotifyNetworkDisk instead of ClearNetworkDiskResult, so their
    /// changes do not clear the result.
    /// </summary>
    partial void OnNetworkDiskBusyChanged(bool value) => NotifyNetworkDisk();

    partial void OnNetworkDiskAddedChanged(bool value) => NotifyNetworkDisk();

    partial void OnNetworkDiskIsFtpChanged(bool value)
    {
        // The SMB flag, address label, hint and intro text are all derived from the FTP flag.
        OnPropertyChanged(nameof(NetworkDiskIsSmb));
        OnPropertyChanged(nameof(NetworkDiskAddressLabel));
        OnPropertyChanged(nameof(NetworkDiskAddressHint));
        OnPropertyChanged(nameof(NetworkDiskIntro));
        ClearNetworkDiskResult();
    }

    partial void OnNetworkDiskPortChanged(string value) => ClearNetworkDiskResult();

    partial void OnNetworkDiskPassiveChanged(bool value)
    {
        // NetworkDiskActive is the derived counterpart of the passive flag.
        OnPropertyChanged(nameof(NetworkDiskActive));
        ClearNetworkDiskResult();
    }

    // -- Formatting wizard --------------------------------------------------

    partial void OnStoragePrepareOpenChanged(bool value) => OnPropertyChanged(nameof(HasOpenDialog));

    /// <summary>
    /// Erase text, the preparing state and the finished state all feed the storage confirmation, so
    /// each change re-evaluates it.
    /// </summary>
    partial void OnEraseTextChanged(string value) => NotifyStorageConfirmation();

    partial void OnStoragePreparingChanged(bool value) => NotifyStorageConfirmation();

    partial void OnStoragePrepareFinishedChanged(bool value) => NotifyStorageConfirmation();

    partial void OnStoragePreparePercentChanged(double value) => OnPropertyChanged(nameof(StoragePreparePercentText));

    partial void OnMelbeliaBotLabelChanged(string value) => OnPropertyChanged(nameof(MelbeliaBotKnown));

    partial void OnAlertsLoadedChanged(bool value) => OnPropertyChanged(nameof(NoAlertCameras));

    /// <summary>
    /// Search and filter changes pass resetPage: true, because the current page number may lie
    /// beyond the new, shorter result set.
    /// </summary>
    partial void OnAlertSearchChanged(string value) => RefreshAlertMatrix(resetPage: true);

    partial void OnAlertFilterChanged(AlertMatrixFilter value) => RefreshAlertMatrix(resetPage: true);

    // -- Playback -----------------------------------------------------------

    partial void OnPlaybackMotionChanged(MotionInterval[] value) => RebuildLanes();

    partial void OnMotionOnlyChanged(bool value)
    {
        // Re-seeking gives the picture for the new playhead, now inside
        // motion; the no-motion gap where nothing is on screen is the point of
        // the toggle, not a gap to fill.
        if (value && PlaybackPlaying)
        {
            // A seek happens only when the toggle is turned on during playback; turning it off, or
            // toggling while paused, does nothing.
            TimelineSeek(PlaybackPosition);
        }
    }

    /// <summary>
    /// Lanes start empty and are rebuilt by RebuildLanes each time the playback motion intervals
    /// change.
    /// </summary>
    [ObservableProperty]
    private IReadOnlyList<TimelineLane>? _timelineLanes = [];

    partial void OnExportAudioOnlyChanged(bool value)
    {
        // Turning audio-only off leaves composite and cloud export as they were; only turning it
        // on clears them.
        if (!value)
        {
            return;
        }
        ExportComposite = false;
        ExportToCloud = false;
    }

    /// <summary>
    /// ExportSeparate is computed from this flag, so it is announced on every change.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ExportSeparate))]
    private bool _exportComposite;

    [ObservableProperty]
    private int _playbackLayout;

    [ObservableProperty]
    private bool _syncPickerOpen;

    // -- Misc state ---------------------------------------------------------

    partial void OnSelectedFolderChanged(FolderChoice? value)
    {
        // Changing the folder re-runs the camera search and re-announces whether the folder can be
        // edited.
        RefreshCameraSearch();
        OnPropertyChanged(nameof(CanEditSelectedFolder));
    }

    [ObservableProperty]
    private bool _primaryNoRecording;

    /// <summary>
    /// The confirm command's can-execute state depends on the busy flag. Without this call, the
    /// bound button would keep its old enabled state.
    /// </summary>
    partial void OnCameraOrderBusyChanged(bool value) => ConfirmCameraOrderCommand.NotifyCanExecuteChanged();

    /// <summary>
    /// A new target position rebuilds the reordering preview straight away.
    /// </summary>
    partial void OnCameraOrderTargetChanged(decimal? value) => BuildCameraOrderPreview();

    [ObservableProperty]
    private bool _cameraStorageLoaded;

    [ObservableProperty]
    private bool _recordingOnFallback;

    [ObservableProperty]
    private string _currentRecordingDisk = string.Empty;

    /// <summary>
    /// Errors start as an empty string, although the type also allows null.
    /// </summary>
    [ObservableProperty]
    private string? _cameraStorageError = string.Empty;

    [ObservableProperty]
    private string[] _storageIncidentRows = [];

    [ObservableProperty]
    private LostStorageRange[] _lostStorageRanges = [];

    // -- Activity logs: storage & system ------------------------------------

    [ObservableProperty]
    private bool _storageLogOpen;

    [ObservableProperty]
    private bool _storageLogLoading;

    /// <summary>
    /// Paging is one-based: both the page and the page count start at 1.
    /// </summary>
    [ObservableProperty]
    private int _storageLogPage = 1;

    [ObservableProperty]
    private int _selectedSystemTab;

    [ObservableProperty]
    private bool _monitoringRequested;

    [ObservableProperty]
    private int _storageLogPageCount = 1;

    [ObservableProperty]
    private int _storageLogTotal;

    [ObservableProperty]
    private string? _storageLogError = string.Empty;

    partial void OnAccountRegisterModeChanged(bool value)
    {
        // Register mode changes both the toggle text and the submit text.
        OnPropertyChanged(nameof(AccountModeToggleText));
        OnPropertyChanged(nameof(AccountSubmitText));
    }

    partial void OnAccountBusyChanged(bool value) => OnPropertyChanged(nameof(CanEditCloudAccount));

    /// <summary>
    /// Switching accounts affects only the submit text.
    /// </summary>
    partial void OnAccountSwitchingChanged(bool value) => OnPropertyChanged(nameof(AccountSubmitText));
}
