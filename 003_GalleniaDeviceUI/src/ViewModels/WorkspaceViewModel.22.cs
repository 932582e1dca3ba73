/*
 * Holds the bindable state for the camera, NVR, playback and recording parts of the workspace
 * page. Each field becomes a property generated by the MVVM toolkit that raises a change
 * notification when set. Fields marked with NotifyPropertyChangedFor also raise notifications for
 * the listed derived properties, so bindings to those refresh whenever the source field changes.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Setting the source mode also notifies the five listed mode-dependent properties, so views
    /// bound to them update without their own setters.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CameraRtspMode), nameof(CameraNvrMode), nameof(CameraUsesAddress), nameof(CameraIsAddIp), nameof(CameraIsAddNonNvr))]
    private int _cameraSourceMode;

    [ObservableProperty] private string _cameraRtspLink = "";
    /// <summary>
    /// Ports are kept as strings, as entered in text boxes; 80 and 554 are the standard HTTP and
    /// RTSP ports.
    /// </summary>
    [ObservableProperty] private string _cameraHttpPort = "80";
    [ObservableProperty] private string _cameraRtspPort = "554";
    [ObservableProperty] private string _cameraRtspPath = "/cam/realmonitor";

    [ObservableProperty] private string _cameraTestMessage = "";

    [ObservableProperty] private bool _cameraTestOk = true;
    [ObservableProperty] private bool _cameraTesting;

    [ObservableProperty] private NvrInputChoice[] _nvrInputs = [];
    [ObservableProperty] private string? _nvrSummary;

    [ObservableProperty] private NvrInputChoice[] _nvrPageInputs = [];
    [ObservableProperty] private string _nvrPageLabel = "";
    [ObservableProperty] private string _nvrSelectionLabel;
    [ObservableProperty] private bool _nvrHasPreviousPage;
    [ObservableProperty] private bool _nvrHasNextPage;
    [ObservableProperty] private bool _nvrHasPages;
    [ObservableProperty] private bool _hasNvrInputs;

    /// <summary>
    /// Both day sets start as empty sets rather than null, so membership checks work before any
    /// playback data is assigned.
    /// </summary>
    [ObservableProperty] private IReadOnlySet<DateOnly> _playbackDaySet = new HashSet<DateOnly>();
    [ObservableProperty] private IReadOnlySet<DateOnly> _playbackOtherDaySet = new HashSet<DateOnly>();
    [ObservableProperty] private bool _playbackDayPickerOpen;

    [ObservableProperty] private bool _playbackTotalVisible;
    [ObservableProperty] private string _playbackTotalText = "";
    [ObservableProperty] private string _playbackTotalDaysText = "";

    /// <summary>
    /// Starts in continuous mode, and each change refreshes the mode flags and the policy hint.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RecordingModeContinuous), nameof(RecordingModeMotion), nameof(RecordingModeScheduled), nameof(RecordingPolicyUsesMotion), nameof(RecordingPolicyHint))]
    private string _recordingMode = RecordingSettings.ModeContinuous;

    /// <summary>
    /// Starts empty, and each change refreshes the schedule summary along with the motion and hint
    /// properties.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ScheduleSummary), nameof(RecordingPolicyUsesMotion), nameof(RecordingPolicyHint))]
    private string _recordingWeek = "";

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SchedulePaintOff), nameof(SchedulePaintContinuous), nameof(SchedulePaintMotion))]
    private int _schedulePaintSlot = -1; // off / continuous / motion paint tool

    [ObservableProperty] private string _retentionDaysText = "";
    [ObservableProperty] private int _scheduleCopyDay;
}
