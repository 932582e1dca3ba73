/*
 * Holds the bindable state of a workspace page as private fields that the CommunityToolkit MVVM
 * generator turns into public properties raising change notifications. The fields cover disk
 * storage display and preparation progress, the alert matrix with search, filter and paging,
 * playback motion intervals, camera processing and motion settings, export options, and folder
 * selection and editing dialogs. No methods are declared here.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Storage figures are kept as preformatted display strings, not numbers, so any formatting
    /// must happen before assignment.
    /// </summary>
    [ObservableProperty]
    private string _storageUsed = "0.0 GB";

    [ObservableProperty]
    private string _storageRetention = "7 d";

    [ObservableProperty]
    private bool _storagePrepareOpen;

    [ObservableProperty]
    private NewDiskViewModel? _prepareDisk;

    [ObservableProperty]
    private string _eraseText = "";

    [ObservableProperty]
    private bool _storagePreparing;

    [ObservableProperty]
    private bool _storagePrepareFinished;

    [ObservableProperty]
    private bool _storagePrepareSucceeded;

    [ObservableProperty]
    private double _storagePreparePercent;

    [ObservableProperty]
    private string _storagePrepareMessage = "";

    /// <summary>
    /// Nullable, unlike the progress message, so anything bound to it must handle null.
    /// </summary>
    [ObservableProperty]
    private string? _storagePrepareError;

    [ObservableProperty]
    private string _melbeliaBotLabel = "";

    [ObservableProperty]
    private string _alertDeviceName = "";

    [ObservableProperty]
    private bool _quietEnabled;

    [ObservableProperty]
    private bool _alertsLoaded;

    [ObservableProperty]
    private string _alertSearch = "";

    [ObservableProperty]
    private AlertMatrixFilter _alertFilter = AlertMatrixFilter.All;

    /// <summary>
    /// Starts as an empty collection rather than null, so bindings have a list before the first
    /// page is assigned.
    /// </summary>
    [ObservableProperty]
    private IReadOnlyList<AlertMatrixRow> _alertMatrixPage = [];

    /// <summary>
    /// Starts at 1, so page numbering is one-based.
    /// </summary>
    [ObservableProperty]
    private int _alertPage = 1;

    [ObservableProperty]
    private MotionInterval[] _playbackMotion = [];

    [ObservableProperty] private bool _motionOnly;

    [ObservableProperty]
    private bool _cameraProcessingEnabled;

    [ObservableProperty]
    private bool _cameraProcessingLoaded;

    [ObservableProperty]
    private bool _cameraPreferNativeMotion;

    [ObservableProperty]
    private string _cameraNativeMotionStatus = "Native camera motion unknown";

    [ObservableProperty]
    private bool _cameraMotionEnabled;

    [ObservableProperty]
    private MotionSensitivityChoice _cameraMotionSensitivity = MotionSensitivityChoice.Normal;

    [ObservableProperty]
    private bool _cameraMotionLoaded;

    /// <summary>
    /// Besides its own notification, each change to this field also raises PropertyChanged for
    /// ExportAudioHint, so a view bound to that hint refreshes too.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ExportAudioHint))]
    private bool _exportAudioOnly;

    /// <summary>
    /// Each folder choice starts null and may be set back to null.
    /// </summary>
    [ObservableProperty]
    private FolderChoice? _selectedFolder;

    [ObservableProperty]
    private FolderChoice? _cameraFolder;

    [ObservableProperty]
    private FolderChoice? _folderParent;

    [ObservableProperty]
    private FolderChoice? _moveFolder;

    [ObservableProperty]
    private bool _folderEditorOpen;

    [ObservableProperty]
    private bool _folderMoveOpen;
}
