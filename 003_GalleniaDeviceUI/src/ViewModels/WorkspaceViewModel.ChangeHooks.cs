/*
 * Partial hooks that run when individual workspace properties change. Most hooks raise change
 * notifications for derived properties that read the new value. Others start follow-up work, such
 * as reloading camera lists, loading playback days and segments, saving the recording policy, or
 * starting and stopping camera-state polling. They share cancellation sources, version counters
 * and loading flags with the rest of the class. The async methods are called without await, so
 * each hook returns before its work finishes.
 */
using System;
using System.Linq;
using System.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Every display property built from the queue status is notified here, so all queue, policy
    /// and disk bindings refresh together.
    /// </summary>
    partial void OnCloudQueueChanged(CloudQueueStatus value)
    {
        OnPropertyChanged(nameof(CloudQueueText));
        OnPropertyChanged(nameof(CloudQueueMessage));
        OnPropertyChanged(nameof(CloudQueueHasMessage));
        OnPropertyChanged(nameof(CloudQueueWarning));
        OnPropertyChanged(nameof(CloudQueueGap));
        OnPropertyChanged(nameof(CloudPolicyText));
        OnPropertyChanged(nameof(HasCloudPolicyText));
        OnPropertyChanged(nameof(CloudOnlyNote));
        OnPropertyChanged(nameof(HasCloudOnlyNote));
        OnPropertyChanged(nameof(CloudDiskStatus));
        OnPropertyChanged(nameof(CloudDiskReady));
    }

    partial void OnCutStartChanged(DateTimeOffset value) => NotifyRange();

    partial void OnCutEndChanged(DateTimeOffset value) => NotifyRange();

    /// <summary>
    /// The recipients panel's visibility is refreshed in both directions, but recipients load only
    /// when export is switched on. Switching it off leaves any loaded list as it is.
    /// </summary>
    partial void OnExportToMelbeliaChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowExportMelbeliaRecipients));
        if (value)
        {
            LoadExportMelbeliaRecipientsAsync();
        }
    }

    /// <summary>
    /// A null status skips the shell update but still notifies the module and account bindings.
    /// </summary>
    partial void OnModuleCloudChanged(CloudStatus? value)
    {
        if (value is not null)
        {
            _shell.UpdateInfoPairingCloud(value.Enabled);
        }
        NotifyModules();
        NotifyCloudAccount();
    }

    partial void OnMelbeliaHasTokenChanged(bool value) => OnPropertyChanged(nameof(MelbeliaTokenHint));

    /// <summary>
    /// Typing reloads brands only while the brand list is open. While the list is closed, a search
    /// change triggers nothing.
    /// </summary>
    partial void OnCameraBrandSearchChanged(string value)
    {
        if (CameraBrandListOpen)
        {
            ReloadBrandsAsync(true);
        }
    }

    partial void OnCameraModelSearchChanged(string value)
    {
        if (CameraModelListOpen)
        {
            ReloadModelsAsync(true);
        }
    }

    partial void OnCameraPageChanged(int value) => NotifyCameraPaging();

    /// <summary>
    /// Each change cancels and disposes the previous source before replacing it, so only the latest
    /// search holds a live token. For example, typing "ab" starts two searches, and the first is
    /// cancelled when "b" arrives.
    /// </summary>
    partial void OnCameraSearchChanged(string value)
    {
        _cameraSearchDelay?.Cancel();
        _cameraSearchDelay?.Dispose();
        _cameraSearchDelay = new CancellationTokenSource();
        ApplyCameraSearchAsync(_cameraSearchDelay.Token);
    }

    partial void OnRecordProfileChanged(CameraStreamChoice value) => NotifyCameraProfiles();

    partial void OnDisplayProfileChanged(CameraStreamChoice value) => NotifyCameraProfiles();

    partial void OnCameraStreamsBusyChanged(bool value) => NotifyCameraProfiles();

    partial void OnCameraStreamsLoadedChanged(bool value) => NotifyCameraProfiles();

    partial void OnTimelineLoadingChanged(bool value)
    {
        RebuildTimeline();
        OnPropertyChanged(nameof(NoPlaybackSegments));
    }

    /// <summary>
    /// Any existing poll is cancelled first, so two polling loops never share the field. On
    /// deactivation the fence is closed. On activation a fresh source is stored and its token
    /// passed to the new poll.
    /// </summary>
    partial void OnCameraPageActiveChanged(bool value)
    {
        _cameraStatePolling?.Cancel();
        _cameraStatePolling = null;
        if (!value)
        {
            CloseCameraFence();
            return;
        }
        var polling = _cameraStatePolling = new CancellationTokenSource();
        PollCameraStatesAsync(polling.Token);
    }

    /// <summary>
    /// This acts only when the flag turns true while the shell is already in the "system" section.
    /// </summary>
    partial void OnLicenseCardRequestedChanged(bool value)
    {
        if (value && _shell.Section == "system")
        {
            OpenRequestedLicenseTab();
        }
    }

    /// <summary>
    /// Closing the editor clears the NVR inputs. Opening it leaves them untouched.
    /// </summary>
    partial void OnCameraEditorOpenChanged(bool value)
    {
        if (!value)
        {
            ResetNvrInputs();
        }
    }

    partial void OnCameraEditorModeChanged(string value)
    {
        OnPropertyChanged(nameof(IsCameraIpMode));
        OnPropertyChanged(nameof(IsCameraAddMode));
        OnPropertyChanged(nameof(IsCameraEditMode));
        OnPropertyChanged(nameof(CameraIsAddIp));
        OnPropertyChanged(nameof(CameraIsAddNonNvr));
    }

    /// <summary>
    /// Any change to host, username or password discards the NVR inputs gathered so far.
    /// </summary>
    partial void OnCameraHostChanged(string value) => ResetNvrInputs();

    partial void OnCameraUsernameChanged(string value) => ResetNvrInputs();

    partial void OnCameraPasswordChanged(string value) => ResetNvrInputs();

    partial void OnScanSectionOpenChanged(bool value)
    {
        OnPropertyChanged(nameof(ScanTilesVisible));
        OnPropertyChanged(nameof(CameraListEmpty));
    }

    partial void OnScanCollapsedChanged(bool value) => OnPropertyChanged(nameof(ScanTilesVisible));

    partial void OnUserRoleChanged(string value)
    {
        OnPropertyChanged(nameof(IsAdminRole));
        OnPropertyChanged(nameof(IsOperatorRole));
        OnPropertyChanged(nameof(IsViewerRole));
    }

    /// <summary>
    /// The value is pushed to each CameraAccess entry. Changing a single entry later does not flow
    /// back into this flag.
    /// </summary>
    partial void OnAllCamerasChanged(bool value)
    {
        foreach (var access in CameraAccess)
        {
            access.IsAllowed = value;
        }
    }

    /// <summary>
    /// The quick range is kept only when the change comes from a days load. Outside of that,
    /// picking a channel clears it.
    /// </summary>
    partial void OnSelectedPlaybackChannelChanged(int? value)
    {
        if (!_loadingDays)
        {
            QuickPlaybackRange = null;
        }
        // The lost-range version is incremented and the ranges are emptied before any reload
        // begins.
        _lostRangeVersion++;
        LostStorageRanges = Array.Empty<LostStorageRange>();
        // When Home is null or the channel has no tile, the camera id falls back to Guid.Empty.
        _playbackCameraId = value is { } channel
            ? _shell.Home?.TileOf(channel)?.DeviceCameraId ?? Guid.Empty
            : Guid.Empty;
        OnSyncPrimaryChannelChanged(value);
        CancelCut();
        // Days load only for a real channel while the playback section is shown.
        if (value.HasValue && Section == "playback")
        {
            LoadPlaybackDaysAsync();
        }
    }

    partial void OnSelectedPlaybackDayChanged(PlaybackDayViewModel? value)
    {
        // This mirrors the channel hook: a change made during a segment load keeps the quick
        // range.
        if (!_loadingSegments)
        {
            QuickPlaybackRange = null;
        }
        CancelCut();
        if (value is not null && Section == "playback")
        {
            LoadPlaybackSegmentsAsync(value.Date);
        }
    }

    partial void OnTimelineHoursChanged(double value) => OnPropertyChanged(nameof(ZoomLabel));

    /// <summary>
    /// In multi playback the tiles are resynced with the current playing state instead.
    /// </summary>
    partial void OnPlaybackSpeedChanged(double value)
    {
        if (IsMultiPlayback)
        {
            SyncTiles(PlaybackPlaying);
            return;
        }
        if (_currentPlaybackSegment is { } segment)
        {
            // The offset is re-anchored to the current position. For example, a segment starting
            // at 10:00:00 with the position at 10:00:45 gives 45 seconds, and a position before
            // the start clamps to 0.
            PlaybackOffset = Math.Max(0d, (PlaybackPosition - segment.Start).TotalSeconds);
        }
    }

    partial void OnPlaybackPlayingChanged(bool value)
    {
        NotifyDirection();
        OnSyncPlayingChanged(value);
    }

    partial void OnPlaybackReverseChanged(bool value)
    {
        // Reversing reuses the speed hook to re-anchor the offset at the current position.
        OnPlaybackSpeedChanged(PlaybackSpeed);
        NotifyDirection();
    }

    // Sound restarts the recording where it is, as reversing does.
    partial void OnPlaybackAudioOnChanged(bool value) => OnPlaybackSpeedChanged(PlaybackSpeed);

    partial void OnLicenseChanged(LicenseSummary value)
    {
        NotifyModules();
        RebuildLicenseOverview();
        _reports?.RefreshLicense();
    }

    partial void OnStopWhenFullChanged(bool value)
    {
        OnPropertyChanged(nameof(OverwriteWhenFull));
        SaveRecordingPolicyAsync();
    }

    partial void OnSelectedRetentionChanged(RetentionOption value) => SaveRecordingPolicyAsync();

    partial void OnQuickPlaybackRangeChanged(PlaybackRange? value) => OnPropertyChanged(nameof(QuickPlaybackLabel));

    /// <summary>
    /// The volume is forwarded straight to the platform player on every change.
    /// </summary>
    partial void OnPlaybackVolumeChanged(double value) => UiPlatform.Current.PlaybackVolume(value);

    partial void OnCameraSourceModeChanged(int value) => ResetNvrInputs();

    partial void OnCameraTestMessageChanged(string value) => OnPropertyChanged(nameof(HasCameraTestMessage));

    partial void OnPlaybackDayPickerOpenChanged(bool value)
    {
        // Work happens only when the picker opens in the playback section.
        if (!value || Section != "playback")
        {
            return;
        }
        EnsurePickerAgent();
        RebuildDaySets();
        // Main-channel days are refreshed only when older than DaysMaxAge.
        if (SelectedPlaybackChannel is { } channel && DateTime.UtcNow - _mainDaysAt > DaysMaxAge)
        {
            RefreshMainDaysAsync(channel);
        }
        if (!IsMultiPlayback)
        {
            return;
        }
        // Iterating a snapshot lets SyncStreams change during the loop without breaking
        // enumeration.
        foreach (var lane in SyncStreams.ToArray())
        {
            if (_laneDays.TryGetValue(lane.Channel, out var cached) && DateTime.UtcNow - cached.Item2 < DaysMaxAge)
            {
                continue;
            }
            // Add returns false for a channel already loading, so a lane never gets a duplicate
            // load.
            if (_laneDaysLoading.Add(lane.Channel))
            {
                LoadLaneDaysAsync(lane.Channel, Agent);
            }
        }
    }

    partial void OnRecordingWeekChanged(string value)
    {
        // Motion is forced on and native motion off only when all three conditions hold.
        if (RecordingModeScheduled && RecordingPolicyUsesMotion && CameraMotionLoaded)
        {
            CameraMotionEnabled = true;
            CameraPreferNativeMotion = false;
        }
    }

    partial void OnRecordingDisksChanged(StorageDiskChoice[] value) => OnPropertyChanged(nameof(FallbackRecordingDisks));

    partial void OnAssignedRecordingDiskChanged(StorageDiskChoice? value)
    {
        // The newly assigned disk is removed from the fallback list. The ToArray snapshot allows
        // removal while matching.
        foreach (var disk in OrderedFallbackDisks.Where(d => d.Id == value?.Id).ToArray())
        {
            OrderedFallbackDisks.Remove(disk);
        }
    }

    partial void OnCameraStorageLoadedChanged(bool value) => OnPropertyChanged(nameof(CanEditCameraStorage));

    partial void OnStorageIncidentRowsChanged(string[] value) => NotifyStorageLog();

    partial void OnLostStorageRangesChanged(LostStorageRange[] value) => RebuildTimeline();

    partial void OnStorageLogOpenChanged(bool value) => NotifyStorageLog();

    partial void OnStorageLogLoadingChanged(bool value) => NotifyStorageLog();

    partial void OnStorageLogPageChanged(int value) => NotifyStorageLog();

    partial void OnStorageLogPageCountChanged(int value) => NotifyStorageLog();

    partial void OnStorageLogTotalChanged(int value) => NotifyStorageLog();

    partial void OnStorageLogErrorChanged(string value) => NotifyStorageLog();

    partial void OnPlaybackLayoutChanged(int value)
    {
        // A layout of n keeps at most n-1 sync streams, removed from the end. For example, a
        // layout of 4 keeps 3, while 1 or 0 removes them all.
        while (SyncStreams.Count > Math.Max(0, value - 1))
        {
            RemoveSyncStream(SyncStreams[SyncStreams.Count - 1]);
        }
        // Camera names are fetched once, when the layout goes above 1 and none are cached.
        if (value > 1 && _syncCameraNames.Count == 0)
        {
            LoadSyncCameraNamesAsync();
        }
        NotifySync();
    }

    /// <summary>
    /// Tab state is resynced, and it is marked as visible only while the shell shows the system
    /// section.
    /// </summary>
    partial void OnSelectedSystemTabChanged(int value) => SyncSystemTabs(_shell.Section == "system");

    partial void OnMonitoringRequestedChanged(bool value)
    {
        if (value && _shell.Section == "system")
        {
            OpenRequestedMonitoringTab();
        }
    }
}
