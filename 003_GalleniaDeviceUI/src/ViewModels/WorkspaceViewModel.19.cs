/*
 * Holds the bindable state of the workspace page: camera brand and model choices with their custom
 * text, brand detection status, stream profile choices, timeline data, the camera editor and
 * general busy and message state. For each private field the CommunityToolkit source generator
 * creates a public property named without the underscore and capitalized. Setting that property
 * raises PropertyChanged for itself and for every property named in its NotifyPropertyChangedFor
 * attributes. Assigning a field directly skips all of these notifications, so bound views would
 * not refresh.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Views;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Changing CameraBrand re-notifies four dependent properties, so bindings on them refresh in
    /// the same change.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CameraBrandIsOther))]
    [NotifyPropertyChangedFor(nameof(HasCameraBrand))]
    [NotifyPropertyChangedFor(nameof(CameraBrandFieldText))]
    [NotifyPropertyChangedFor(nameof(CameraBrandFieldEmpty))]
    private CatalogChoice _cameraBrand;

    /// <summary>
    /// CameraModelChoice re-notifies only the model-related dependents and none of the brand ones.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CameraModelIsOther))]
    [NotifyPropertyChangedFor(nameof(CameraModelFieldText))]
    [NotifyPropertyChangedFor(nameof(CameraModelFieldEmpty))]
    private CatalogChoice _cameraModelChoice;

    /// <summary>
    /// Custom brand text re-notifies only CameraBrandFieldText, because the other brand dependents
    /// listed on CameraBrand are not refreshed by it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CameraBrandFieldText))]
    private string _cameraBrandCustom;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CameraModelFieldText))]
    private string _cameraModelCustom;

    /// <summary>
    /// One status field drives five dependent properties, so each status change refreshes all five
    /// together.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CameraBrandDetecting))]
    [NotifyPropertyChangedFor(nameof(CameraBrandDetected))]
    [NotifyPropertyChangedFor(nameof(CameraBrandPartial))]
    [NotifyPropertyChangedFor(nameof(CameraBrandFailed))]
    [NotifyPropertyChangedFor(nameof(CameraBrandIsManualValue))]
    private string _cameraBrandStatus;

    [ObservableProperty]
    private string _cameraBrandSummary;

    [ObservableProperty]
    private string _cameraBrandDetail;

    /// <summary>
    /// CameraPage starts at 1 instead of the int default of 0.
    /// </summary>
    [ObservableProperty]
    private int _cameraPage = 1;

    [ObservableProperty]
    private string _cameraSearch;

    [ObservableProperty]
    private CameraStreamChoice[] _cameraStreamChoices;

    [ObservableProperty]
    private CameraStreamChoice _recordProfile;

    [ObservableProperty]
    private CameraStreamChoice _displayProfile;

    [ObservableProperty]
    private bool _cameraStreamsBusy;

    [ObservableProperty]
    private bool _cameraStreamsLoaded;

    [ObservableProperty]
    private string? _cameraStreamsError;

    [ObservableProperty]
    private string? _cameraStreamsMessage;

    [ObservableProperty]
    private bool _timelineLoading;

    [ObservableProperty]
    private IReadOnlyList<PlaybackSegment> _timelineSegments;

    [ObservableProperty]
    private LostStorageRange[] _timelineLost;

    [ObservableProperty]
    private string _section;

    [ObservableProperty]
    private bool _cameraPageActive;

    [ObservableProperty]
    private bool _busy;

    [ObservableProperty]
    private bool _licenseCardRequested;

    [ObservableProperty]
    private string? _message;

    [ObservableProperty]
    private string? _error;

    [ObservableProperty]
    private int _selectedCameraCount;

    /// <summary>
    /// CameraEditorOpen and CameraEditorMode are separate properties, and changing one raises no
    /// notification for the other.
    /// </summary>
    [ObservableProperty]
    private bool _cameraEditorOpen;

    [ObservableProperty]
    private string _cameraEditorMode;

    [ObservableProperty]
    private string _cameraName;

    [ObservableProperty]
    private string _cameraHost;
}
