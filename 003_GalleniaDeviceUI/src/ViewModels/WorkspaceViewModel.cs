/*
 * Declares the state of the workspace view model: storage, network disks, alerts, camera editing
 * and ordering, playback and timeline, exports, modules, cloud account, users and license. The
 * CommunityToolkit.Mvvm source generator turns each field marked [ObservableProperty] into a
 * property with a capitalised name (for example, _storageFreeText becomes StorageFreeText) that
 * raises change notifications for data binding, and the generator requires the class to be
 * partial. A field that also carries [NotifyPropertyChangedFor] raises notifications for each
 * listed dependent property whenever it changes. Plain private fields raise no notifications; they
 * hold caches, cancellation sources, version counters and SemaphoreSlim gates. No logic runs here
 * beyond field initialisers, which execute in declaration order when an instance is constructed.
 */
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    // ── Storage → Disks ─────────────────────────────────────────
    private ObservableCollection<DiskTileViewModel>? _diskTiles;
    /// <summary>
    /// Plain flag beside _diskTiles; it raises no notification when set, and starts false.
    /// </summary>
    private bool _diskTilesQueued;
    /// <summary>
    /// The storage summary texts start as an em dash rather than null or empty, so a bound label
    /// shows a placeholder until a value is assigned.
    /// </summary>
    [ObservableProperty] private string? _storageFreeText = "—";
    [ObservableProperty] private double _storageUsagePercent;
    [ObservableProperty] private string? _storageUsageText = "—";
    /// <summary>
    /// Kept separate from StorageUsagePercent; both numeric storage values start at 0.
    /// </summary>
    [ObservableProperty] private double _storageUsageSweep;
    /// <summary>
    /// Starts as an empty string, not null, unlike the nullable texts that default to null.
    /// </summary>
    [ObservableProperty] private string? _diskTileCount = "";
    [ObservableProperty] private bool _hasDiskTiles;
    [ObservableProperty] private bool _noRecordingVolume;

    // ── Storage → Bring your own disk ──
    [ObservableProperty] private bool _networkDiskOpen;
    /// <summary>
    /// The form's text inputs start as empty strings rather than null; the optional messages below
    /// are nullable and start as null.
    /// </summary>
    [ObservableProperty] private string _networkDiskName = "";
    [ObservableProperty] private string _networkDiskAddress = "";
    [ObservableProperty] private string _networkDiskUsername = "";
    [ObservableProperty] private string _networkDiskPassword = "";
    /// <summary>
    /// The busy flag and its caption are separate properties, so the caption can change while the
    /// flag stays set.
    /// </summary>
    [ObservableProperty] private bool _networkDiskBusy;
    [ObservableProperty] private string? _networkDiskBusyText = "";
    [ObservableProperty] private string? _networkDiskError;
    [ObservableProperty] private string? _networkDiskResult;
    [ObservableProperty] private string? _networkDiskWarning;
    [ObservableProperty] private bool _networkDiskAdded;
    [ObservableProperty] private bool _networkDiskIsFtp;
    /// <summary>
    /// The port is held as text so the form can bind it directly, and it defaults to "21", the
    /// standard FTP control port; passive mode defaults to on.
    /// </summary>
    [ObservableProperty] private string _networkDiskPort = "21";
    [ObservableProperty] private bool _networkDiskPassive = true;
    /// <summary>
    /// Capacity in gigabytes is also held as text and starts empty.
    /// </summary>
    [ObservableProperty] private string _networkDiskCapacityGb = "";
    [ObservableProperty] private bool _networkDiskManualPath;
    /// <summary>
    /// The primary and failover adapter choices are both null until one is assigned.
    /// </summary>
    [ObservableProperty] private NetworkDiskAdapterOption? _networkDiskPrimary;
    [ObservableProperty] private NetworkDiskAdapterOption? _networkDiskFailover;
    [ObservableProperty] private string? _networkDiskMaxLatency = "";
    [ObservableProperty] private bool _networkDiskFailback;
    /// <summary>
    /// Nullable text that stays null unless a value is assigned.
    /// </summary>
    [ObservableProperty] private string? _networkDiskEditId;

    /// <summary>
    /// Holds the token source for storage polling; cancelling it signals every operation that
    /// received its token.
    /// </summary>
    private CancellationTokenSource? _storagePolling;
    /// <summary>
    /// An initial and maximum count of one makes this a mutual-exclusion gate: only one caller
    /// holds it at a time, and a second WaitAsync waits until Release is called.
    /// </summary>
    private readonly SemaphoreSlim _storageRefreshGate = new(1, 1);
    /// <summary>
    /// Left at default(DateTimeOffset), the type's minimum value, so any comparison against the
    /// current time treats it as long past.
    /// </summary>
    private DateTimeOffset _incidentsLoadedAt;
    private IReadOnlyList<DiskInfo>? _storageInventory;
    /// <summary>
    /// Nullable job status beside a plain bool that tracks whether the job is being observed;
    /// neither raises notifications.
    /// </summary>
    private DiskJobStatus? _storageJob;
    private bool _observingStorageJob;
    /// <summary>
    /// Like _incidentsLoadedAt, this starts at the minimum value, so any "until" comparison against
    /// now is false from the start.
    /// </summary>
    private DateTimeOffset _storageNoticeUntil;
    [ObservableProperty] private string? _storageNotice;

    /// <summary>
    /// Non-nullable strings seeded with an em dash, matching the storage summary placeholders
    /// above.
    /// </summary>
    [ObservableProperty] private string _storageCapacity = "—";
    [ObservableProperty] private string _storageUsed = "—";
    [ObservableProperty] private string _storageRetention = "—";

    // ── Storage → Prepare unready capacity ──
    [ObservableProperty] private bool _storagePrepareOpen;
    /// <summary>
    /// Null until a disk is assigned for preparation.
    /// </summary>
    [ObservableProperty] private NewDiskViewModel? _prepareDisk;
    [ObservableProperty] private string? _eraseText = "";
    [ObservableProperty] private bool _storagePreparing;
    /// <summary>
    /// Finished and succeeded are separate flags, so a finished run can still show failure, with
    /// the detail in StoragePrepareError.
    /// </summary>
    [ObservableProperty] private bool _storagePrepareFinished;
    [ObservableProperty] private bool _storagePrepareSucceeded;
    /// <summary>
    /// Percent starts at 0; the message starts empty and the error starts null.
    /// </summary>
    [ObservableProperty] private double _storagePreparePercent;
    [ObservableProperty] private string? _storagePrepareMessage = "";
    [ObservableProperty] private string? _storagePrepareError;


    /// <summary>
    /// The label and device name start as empty strings, not null.
    /// </summary>
    [ObservableProperty] private string? _melbeliaBotLabel = "";
    [ObservableProperty] private string? _alertDeviceName = "";
    [ObservableProperty] private bool _quietEnabled;
    [ObservableProperty] private bool _alertsLoaded;

    /// <summary>
    /// A public const is inlined into every compiled caller, so changing it needs those callers
    /// rebuilt; at 12 rows per page, 25 rows would fill two full pages and leave one row for a
    /// third.
    /// </summary>
    public const int AlertPageSize = 12;

    /// <summary>
    /// Starts as an empty array via a collection expression, so it is never null after
    /// construction.
    /// </summary>
    private AlertMatrixRow[] _alertFiltered = [];
    [ObservableProperty] private string? _alertSearch = "";
    /// <summary>
    /// Left at the default value of AlertMatrixFilter.
    /// </summary>
    [ObservableProperty] private AlertMatrixFilter _alertFilter;
    [ObservableProperty] private IReadOnlyList<AlertMatrixRow> _alertMatrixPage = [];
    /// <summary>
    /// Starts at 1, not 0.
    /// </summary>
    [ObservableProperty] private int _alertPage = 1;

    /// <summary>
    /// Values are nullable, so a key can map to null; TryGetValue then returns true with a null
    /// bitmap, which differs from a missing key.
    /// </summary>
    private readonly Dictionary<string, Bitmap?> _melbeliaAvatars = [];
    /// <summary>
    /// Separate single-holder gate for the avatar dictionary, independent of the storage and
    /// download gates.
    /// </summary>
    private readonly SemaphoreSlim _avatarGate = new(1, 1);

    /// <summary>
    /// Same nullable-value shape as _melbeliaAvatars: a stored null and an absent key are distinct.
    /// </summary>
    private readonly Dictionary<string, Bitmap?> _alertPhotos = [];

    /// <summary>
    /// Null rather than empty by default; MotionOnly starts false.
    /// </summary>
    [ObservableProperty] private MotionInterval[]? _playbackMotion;
    [ObservableProperty] private bool _motionOnly;
    /// <summary>
    /// Plain int counter starting at 0; incrementing it raises no notification.
    /// </summary>
    private int _motionVersion;

    private MotionCamera? _loadedMotionCamera;

    [ObservableProperty] private bool _cameraProcessingEnabled;
    [ObservableProperty] private bool _cameraProcessingLoaded;
    /// <summary>
    /// Plain field beside CameraProcessingEnabled; writing it raises no notification, unlike the
    /// observable pair above.
    /// </summary>
    private bool _savedCameraProcessing;

    [ObservableProperty] private bool _cameraPreferNativeMotion;
    /// <summary>
    /// Starts with a fixed status text rather than null.
    /// </summary>
    [ObservableProperty] private string? _cameraNativeMotionStatus = "Native camera motion unknown";
    [ObservableProperty] private bool _cameraMotionEnabled;
    /// <summary>
    /// Sensitivity defaults to MotionSensitivityChoice.Standard; motion starts disabled and not
    /// loaded.
    /// </summary>
    [ObservableProperty] private MotionSensitivityChoice _cameraMotionSensitivity = MotionSensitivityChoice.Standard;
    [ObservableProperty] private bool _cameraMotionLoaded;
    /// <summary>
    /// Masks start as an empty array, not null.
    /// </summary>
    private MotionMask[] _cameraMotionMasks = [];

    /// <summary>
    /// Uses DateTime, not DateTimeOffset, and starts at DateTime.MinValue, so any age check against
    /// the current time sees it as long past.
    /// </summary>
    private DateTime _playbackStatsAt = DateTime.MinValue;
    /// <summary>
    /// Keyed by int; null until assigned.
    /// </summary>
    private Dictionary<int, CameraRecordingStats>? _playbackStats;
    /// <summary>
    /// Two nullable AgentClient references kept apart, one per load kind.
    /// </summary>
    private AgentClient? _statsLoading;
    private AgentClient? _namesLoading;

    /// <summary>
    /// Changing ExportAudioOnly also raises a notification for ExportAudioHint.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ExportAudioHint))]
    private bool _exportAudioOnly;

    private CameraGroup[] _groups = [];
    /// <summary>
    /// A HashSet keeps each Guid once; adding one that is already present returns false and leaves
    /// the set unchanged.
    /// </summary>
    private readonly HashSet<Guid> _collapsedGroups = [];
    /// <summary>
    /// Nullable Guid, so "no group" is null rather than any Guid value.
    /// </summary>
    private Guid? _editingGroup;
    private CameraRowViewModel? _movingCamera;
    /// <summary>
    /// A single camera and an array of cameras are kept as separate fields; the array starts empty.
    /// </summary>
    private CameraRowViewModel[] _movingCameras = [];

    [ObservableProperty] private FolderChoice? _selectedFolder;
    [ObservableProperty] private FolderChoice? _cameraFolder;
    /// <summary>
    /// All four folder choices start null.
    /// </summary>
    [ObservableProperty] private FolderChoice? _folderParent;
    [ObservableProperty] private FolderChoice? _moveFolder;
    [ObservableProperty] private bool _folderEditorOpen;
    [ObservableProperty] private bool _folderMoveOpen;
    [ObservableProperty] private string _folderName = "";
    /// <summary>
    /// The order is held as text starting at "0".
    /// </summary>
    [ObservableProperty] private string _folderOrder = "0";

    /// <summary>
    /// Opening or closing this dialog also raises a notification for HasOpenDialog.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasOpenDialog))]
    private bool _cameraOrderOpen;
    [ObservableProperty] private bool _cameraOrderBusy;
    /// <summary>
    /// Nullable decimal, so an empty numeric input can be null rather than 0.
    /// </summary>
    [ObservableProperty] private decimal? _cameraOrderTarget;
    [ObservableProperty] private string _cameraOrderSummary = "";

    /// <summary>
    /// A Persian sentence telling the user that only the moved cameras' recording pauses for a few
    /// seconds and that recording history, image processing and user access move with the camera.
    /// </summary>
    public const string CameraOrderExplanation =
        "ضبط فقط این دوربین‌ها چند ثانیه وقفه خواهد داشت. تاریخچهٔ ضبط و پردازش تصویر همراه دوربین می‌ماند. دسترسی کاربران نیز همراه دوربین جابه‌جا می‌شود.";
    /// <summary>
    /// Capacity starts at 1, not 0.
    /// </summary>
    [ObservableProperty] private int _cameraOrderCapacity = 1;
    /// <summary>
    /// The before-state, the name map and the pending request are plain fields, so updating them
    /// raises no notifications.
    /// </summary>
    private CameraPosition[] _cameraOrderBefore = [];
    private Dictionary<Guid, string> _cameraOrderNames = [];
    /// <summary>
    /// Non-nullable Guid left at its default value.
    /// </summary>
    private Guid _cameraOrderSource;
    private CameraOrderRequest? _cameraOrderRequest;

    /// <summary>
    /// Starts in non-register mode; the credential inputs start as empty strings.
    /// </summary>
    [ObservableProperty] private bool _accountRegisterMode;
    [ObservableProperty] private string _accountPhone = "";
    [ObservableProperty] private string _accountPassword = "";
    [ObservableProperty] private string _accountName = "";
    [ObservableProperty] private string _accountEmail = "";
    [ObservableProperty] private bool _accountBusy;
    /// <summary>
    /// Null when there is no message to show.
    /// </summary>
    [ObservableProperty] private string? _accountMessage;

    [ObservableProperty] private bool _accountSwitching;
    /// <summary>
    /// Null until a queue status is assigned.
    /// </summary>
    [ObservableProperty] private CloudQueueStatus? _cloudQueue;

    [ObservableProperty] private string? _cloudSpeedText;
    [ObservableProperty] private string? _cloudConnectionMessage;
    /// <summary>
    /// Metrics and streams are nullable arrays, so null and empty are different states.
    /// </summary>
    [ObservableProperty] private CloudTestMetric[]? _cloudMetrics;
    [ObservableProperty] private CameraStreamMetrics[]? _cloudStreams;
    [ObservableProperty] private bool _cloudTestBusy;
    /// <summary>
    /// A plain bool, unlike the observable CloudTestBusy; setting it raises no notification.
    /// </summary>
    private bool _cloudConnectionBusy;

    [ObservableProperty] private string? _graphicsText;

    /// <summary>
    /// DownloadActive feeds ShowDownloadPanel, which DownloadedFile also notifies, so either change
    /// refreshes the panel's visibility.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDownloadPanel))]
    private bool _downloadActive;
    /// <summary>
    /// Both the indeterminate flag and the percent notify DownloadPercentLabel, so the label
    /// refreshes whichever one changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DownloadPercentLabel))]
    private bool _downloadIndeterminate;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DownloadPercentLabel))]
    private double _downloadPercent;

    /// <summary>
    /// Setting DownloadedFile raises three notifications: HasDownloadedFile, DownloadedFileLabel
    /// and ShowDownloadPanel.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasDownloadedFile), nameof(DownloadedFileLabel), nameof(ShowDownloadPanel))]
    private string? _downloadedFile;
    /// <summary>
    /// Single-holder gate for downloads, separate from the storage and avatar gates.
    /// </summary>
    private readonly SemaphoreSlim _downloadGate = new(1, 1);

    [ObservableProperty] private bool _cutMode;
    /// <summary>
    /// Both cut bounds start at default(DateTimeOffset) until assigned.
    /// </summary>
    [ObservableProperty] private DateTimeOffset _cutStart;
    [ObservableProperty] private DateTimeOffset _cutEnd;
    [ObservableProperty] private bool _exportSheetOpen;
    [ObservableProperty] private bool _exportJobsOpen;
    [ObservableProperty] private string? _exportTitle;

    [ObservableProperty] private bool _exportToUsb;
    [ObservableProperty] private bool _exportToDownload;
    /// <summary>
    /// OrdinalIgnoreCase makes entries that differ only in letter case count as one; adding "ABC"
    /// after "abc" returns false.
    /// </summary>
    private readonly HashSet<string> _autoDownload =
        new(StringComparer.OrdinalIgnoreCase);
    [ObservableProperty] private bool _exportToCloud;
    [ObservableProperty] private bool _exportToMelbelia;

    [ObservableProperty] private bool _moduleBusy;
    [ObservableProperty] private string? _moduleError;
    [ObservableProperty] private string? _moduleMessage;
    /// <summary>
    /// Seeded with a non-null CloudStatus built from false and an empty string.
    /// </summary>
    [ObservableProperty] private CloudStatus _moduleCloud = new(false, "");
    [ObservableProperty] private UsbChoice? _selectedUsb;
    [ObservableProperty] private string? _melbeliaToken;
    [ObservableProperty] private string? _melbeliaChatId;
    [ObservableProperty] private string _melbeliaBaseUrl = "";
    /// <summary>
    /// These flags all start true; MelbeliaHasToken starts false.
    /// </summary>
    [ObservableProperty] private bool _melbeliaSendExports = true;
    [ObservableProperty] private bool _melbeliaAlerts = true;
    [ObservableProperty] private bool _melbeliaKnown = true;
    [ObservableProperty] private bool _melbeliaUnknown = true;
    [ObservableProperty] private bool _melbeliaPlate = true;
    /// <summary>
    /// The size limit is held as text starting at "50".
    /// </summary>
    [ObservableProperty] private string _melbeliaMaxMegabytes = "50";
    [ObservableProperty] private bool _melbeliaHasToken;
    private bool _melbeliaLoaded;
    private bool _moduleRefreshing;
    /// <summary>
    /// Token source for module polling; cancelling it signals whatever received its token.
    /// </summary>
    private CancellationTokenSource? _modulePolling;
    /// <summary>
    /// Starts with the single entry "status".
    /// </summary>
    private readonly HashSet<string> _moduleAgain = ["status"];
    /// <summary>
    /// Null until a TaskCompletionSource is assigned; awaiting its Task waits until it is
    /// completed.
    /// </summary>
    private TaskCompletionSource? _moduleAgainDone;
    /// <summary>
    /// Explicitly DateTimeOffset.MinValue, so any comparison with the current time sees it as long
    /// past.
    /// </summary>
    private DateTimeOffset _modulesFullAt = DateTimeOffset.MinValue;

    [ObservableProperty] private bool _cameraFenceOpen;
    [ObservableProperty] private bool _cameraFenceEnabled;
    /// <summary>
    /// Regions start as an empty array; the frame and the error start null.
    /// </summary>
    [ObservableProperty] private MotionMask[] _cameraFenceRegions = [];
    [ObservableProperty] private Bitmap? _cameraFenceFrame;
    [ObservableProperty] private string? _cameraFenceError;

    /// <summary>
    /// FenceAnyMotion starts false, while people, animals and birds start true.
    /// </summary>
    [ObservableProperty] private bool _fenceAnyMotion;
    [ObservableProperty] private bool _fencePeople = true;
    [ObservableProperty] private bool _fenceAnimals = true;
    [ObservableProperty] private bool _fenceBirds = true;
    /// <summary>
    /// Token source whose cancellation signals the fence frame work it was passed to.
    /// </summary>
    private CancellationTokenSource? _fenceFrameCancellation;
    /// <summary>
    /// Private constant of 30; CameraPageSize below is a separate constant with the same value, so
    /// changing one does not change the other.
    /// </summary>
    private const int CatalogPage = 30;
    /// <summary>
    /// Brand search, model search and brand watch each have their own token source, so cancelling
    /// one leaves the others running.
    /// </summary>
    private CancellationTokenSource? _brandSearch;
    private CancellationTokenSource? _modelSearch;
    private CancellationTokenSource? _brandWatch;
    /// <summary>
    /// The has-more and loading flags for brand and model are tracked separately.
    /// </summary>
    private bool _brandHasMore;
    private bool _modelHasMore;
    private bool _brandLoading;
    private bool _modelLoading;
    /// <summary>
    /// A value tuple with named elements; its default is (false, null, null, null).
    /// </summary>
    private (bool Auto, string? Manufacturer, string? Model, string? BrandKey) _brandLoaded;
    /// <summary>
    /// CameraBrandAuto starts true and notifies CameraBrandManual, CameraBrandAddHint and
    /// CameraBrandShowCurrent.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CameraBrandManual), nameof(CameraBrandAddHint), nameof(CameraBrandShowCurrent))]
    private bool _cameraBrandAuto = true;
    [ObservableProperty] private string? _cameraBrandSearch;
    [ObservableProperty] private string? _cameraModelSearch;
    [ObservableProperty] private bool _cameraBrandListOpen;
    [ObservableProperty] private bool _cameraModelListOpen;
    [ObservableProperty] private bool _cameraCatalogLoading;

    /// <summary>
    /// Changing the chosen brand raises four notifications: CameraBrandIsOther, HasCameraBrand,
    /// CameraBrandFieldText and CameraBrandFieldEmpty.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(
        nameof(CameraBrandIsOther), nameof(HasCameraBrand), nameof(CameraBrandFieldText), nameof(CameraBrandFieldEmpty))]
    private CatalogChoice? _cameraBrand;

    /// <summary>
    /// Changing the chosen model notifies CameraModelIsOther, CameraModelFieldText and
    /// CameraModelFieldEmpty.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(
        nameof(CameraModelIsOther), nameof(CameraModelFieldText), nameof(CameraModelFieldEmpty))]
    private CatalogChoice? _cameraModelChoice;
    /// <summary>
    /// Custom brand text also notifies CameraBrandFieldText, which the brand choice notifies too.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CameraBrandFieldText))]
    private string? _cameraBrandCustom;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CameraModelFieldText))]
    private string? _cameraModelCustom;

    /// <summary>
    /// Status is a string starting as "manual"; every change notifies the five derived brand-state
    /// properties listed.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(
        nameof(CameraBrandDetecting), nameof(CameraBrandDetected),
        nameof(CameraBrandPartial), nameof(CameraBrandFailed),
        nameof(CameraBrandIsManualValue))]
    private string _cameraBrandStatus = "manual";
    [ObservableProperty] private string? _cameraBrandSummary;
    [ObservableProperty] private string? _cameraBrandDetail;
    private const int CameraPageSize = 30;
    /// <summary>
    /// Starts at 1, not 0.
    /// </summary>
    [ObservableProperty] private int _cameraPage = 1;
    [ObservableProperty] private string? _cameraSearch;
    private CancellationTokenSource? _cameraSearchDelay;
    private CancellationTokenSource? _cameraStreamsCancellation;
    private CameraStreamsRequest? _savedCameraStreams;
    /// <summary>
    /// Plain int counter starting at 0, next to the saved streams request.
    /// </summary>
    private int _cameraStreamsVersion;

    /// <summary>
    /// Choices start as an empty array; both profiles start null.
    /// </summary>
    [ObservableProperty] private CameraStreamChoice[] _cameraStreamChoices = [];
    [ObservableProperty] private CameraStreamChoice? _recordProfile;
    [ObservableProperty] private CameraStreamChoice? _displayProfile;
    [ObservableProperty] private bool _cameraStreamsBusy;
    [ObservableProperty] private bool _cameraStreamsLoaded;
    [ObservableProperty] private string? _cameraStreamsError;
    [ObservableProperty] private string? _cameraStreamsMessage;
    /// <summary>
    /// readonly, so it is assigned only in an initialiser or constructor and cannot be replaced
    /// afterwards.
    /// </summary>
    private readonly ShellViewModel _shell;
    private bool _loadingDays;
    private bool _loadingSegments;
    private bool _handoff;
    private bool _replacingSegments;
    /// <summary>
    /// Plain int counter starting at 0; the cover bounds below start at default(DateTimeOffset).
    /// </summary>
    private int _segmentVersion;
    private DateTimeOffset _coverFrom;
    private DateTimeOffset _coverTo;
    /// <summary>
    /// Null until a segment is assigned.
    /// </summary>
    private PlaybackSegment? _currentPlaybackSegment;

    [ObservableProperty] private bool _timelineLoading;
    /// <summary>
    /// Segments and lost ranges both start empty rather than null.
    /// </summary>
    [ObservableProperty] private IReadOnlyList<PlaybackSegment> _timelineSegments = [];
    [ObservableProperty] private LostStorageRange[] _timelineLost = [];
    /// <summary>
    /// Holds an async callback, or null when none is stored; invoking it returns a Task that the
    /// caller must await to observe its completion or failure.
    /// </summary>
    private Func<Task>? _confirmAction;
    private string? _editingUsername;
    private int _editingCameraChannel;
    private Guid? _editingCameraGroup;
    /// <summary>
    /// Plain int counter starting at 0.
    /// </summary>
    private int _cameraLoadGeneration;

    [ObservableProperty] private string? _section;
    [ObservableProperty] private bool _cameraPageActive;

    [ObservableProperty] private bool _busy;
    [ObservableProperty] private bool _licenseCardRequested;
    [ObservableProperty] private string? _message;
    [ObservableProperty] private string? _error;
    [ObservableProperty] private int _selectedCameraCount;
    [ObservableProperty] private bool _cameraEditorOpen;
    [ObservableProperty] private string? _cameraEditorMode;
    [ObservableProperty] private string? _cameraName;
    [ObservableProperty] private string? _cameraHost;
    /// <summary>
    /// CameraUsername starts as "admin" and the password as an empty string; ScanUsername below
    /// uses the same default.
    /// </summary>
    [ObservableProperty] private string? _cameraUsername = "admin";
    [ObservableProperty] private string? _cameraPassword = "";
    /// <summary>
    /// Recording starts enabled and audio disabled.
    /// </summary>
    [ObservableProperty] private bool _cameraRecordingEnabled = true;
    [ObservableProperty] private bool _cameraAudioEnabled;
    [ObservableProperty] private string? _cameraIp = "";
    [ObservableProperty] private string? _cameraPrefix = "";
    [ObservableProperty] private string? _cameraGateway = "";
    [ObservableProperty] private string? _scanSubnet = "";
    [ObservableProperty] private string? _scanUsername = "admin";
    [ObservableProperty] private string? _scanPassword = "";
    [ObservableProperty] private bool _scanBusy;
    /// <summary>
    /// Two stacked NotifyPropertyChangedFor attributes act like one listing both, so this flag
    /// notifies ShowCameraCards and ScanRowSpan.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowCameraCards))]
    [NotifyPropertyChangedFor(nameof(ScanRowSpan))]
    private bool _scanSectionOpen;
    /// <summary>
    /// ScanCollapsed notifies the same two properties as ScanSectionOpen, so changing either flag
    /// refreshes both.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowCameraCards))]
    [NotifyPropertyChangedFor(nameof(ScanRowSpan))]
    private bool _scanCollapsed;
    [ObservableProperty] private bool _scanAllowPublic;
    [ObservableProperty] private double _scanProgress;
    [ObservableProperty] private string? _scanStatusText = "";
    /// <summary>
    /// Starts as an empty string, not null, and notifies HasScanError on change.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasScanError))]
    private string? _scanError = "";
    private string? _scanId;
    /// <summary>
    /// Token source for the scan; cancelling it signals whatever received its token.
    /// </summary>
    private CancellationTokenSource? _scanCancel;
    [ObservableProperty] private string? _userSearch = "";
    [ObservableProperty] private bool _userEditorOpen;
    [ObservableProperty] private bool _editingExistingUser;
    [ObservableProperty] private string? _userName = "";
    [ObservableProperty] private string? _userPassword = "";
    [ObservableProperty] private string? _userRole;
    [ObservableProperty] private bool _userEnabled = true;
    /// <summary>
    /// AllCameras starts true and UserEnabled starts true.
    /// </summary>
    [ObservableProperty] private bool _allCameras = true;
    [ObservableProperty] private string? _userNewPassword = "";
    [ObservableProperty] private string? _userConfirmPassword = "";
    [ObservableProperty] private bool _showPasswordEditor;
    [ObservableProperty] private string? _myCurrentPassword = "";
    [ObservableProperty] private string? _myNewPassword = "";
    [ObservableProperty] private string? _myConfirmPassword = "";
    [ObservableProperty] private bool _confirmOpen;
    [ObservableProperty] private string? _confirmTitle = "";
    [ObservableProperty] private string? _confirmMessage = "";

    /// <summary>
    /// The channel is a nullable int, so no selection is null rather than 0.
    /// </summary>
    [ObservableProperty] private int? _selectedPlaybackChannel;
    [ObservableProperty] private PlaybackDayViewModel? _selectedPlaybackDay;

    /// <summary>
    /// Each initialiser reads DateTimeOffset.Now on its own; Now.Date is local midnight, and the
    /// day end adds one day to it.
    /// </summary>
    [ObservableProperty] private DateTimeOffset _timelineStart = DateTimeOffset.Now.Date;
    [ObservableProperty] private DateTimeOffset _timelineDayStart = DateTimeOffset.Now.Date;
    [ObservableProperty] private DateTimeOffset _timelineDayEnd = DateTimeOffset.Now.Date.AddDays(1);
    /// <summary>
    /// Hours starts at 24.
    /// </summary>
    [ObservableProperty] private double _timelineHours = 24;

    [ObservableProperty] private string? _playbackFile = "";
    [ObservableProperty] private double _playbackOffset;
    /// <summary>
    /// Speed starts at 1; playing and reverse start false.
    /// </summary>
    [ObservableProperty] private double _playbackSpeed = 1;
    [ObservableProperty] private bool _playbackPlaying;
    [ObservableProperty] private bool _playbackReverse;

    [ObservableProperty] private DateTimeOffset _playbackPosition;
    [ObservableProperty] private string? _playbackTimeLabel = "";
    [ObservableProperty] private SystemInfo? _systemInfo;
    /// <summary>
    /// Changing License also notifies LicenseManual.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(LicenseManual))]
    private LicenseSummary? _license;
    [ObservableProperty] private string? _licensePackText = "";
    [ObservableProperty] private string? _licensePackResult = "";
    [ObservableProperty] private string? _adminCurrentPassword = "";
    [ObservableProperty] private string? _adminNewPassword = "";
    [ObservableProperty] private string? _adminConfirmPassword = "";
    /// <summary>
    /// StopWhenFull starts false and the retention choice starts null.
    /// </summary>
    [ObservableProperty] private bool _stopWhenFull;
    [ObservableProperty] private RetentionOption? _selectedRetention;

    private bool _loadingPolicy;

    /// <summary>
    /// Playback and creating views start allowed for a user; audio, cloud and P2P start off.
    /// </summary>
    [ObservableProperty] private bool _userPlayback = true;
    [ObservableProperty] private bool _userAudio;
    [ObservableProperty] private bool _userCreateViews = true;

    [ObservableProperty] private bool _userCloud;
    [ObservableProperty] private bool _userP2p;

    /// <summary>
    /// Token source for camera state polling; the counter beside it starts at 0.
    /// </summary>
    private CancellationTokenSource? _cameraStatePolling;
    private int _cloudSeekVersion;

    [ObservableProperty] private StorageDiskChoice[] _scanRecordingDisks = [];

    /// <summary>
    /// Left at the default value of PlaybackRange.
    /// </summary>
    [ObservableProperty] private PlaybackRange _quickPlaybackRange;
    [ObservableProperty] private bool _playbackFullscreen;
    [ObservableProperty] private bool _playbackAudioOn;
    /// <summary>
    /// Volume starts at 100 and original aspect at true; fullscreen and audio start off.
    /// </summary>
    [ObservableProperty] private double _playbackVolume = 100;
    [ObservableProperty] private bool _playbackOriginalAspect = true;

    /// <summary>
    /// CameraSourceMode is a plain int; each change notifies the five mode properties listed.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(
        nameof(CameraRtspMode), nameof(CameraNvrMode), nameof(CameraUsesAddress),
        nameof(CameraIsAddIp), nameof(CameraIsAddNonNvr))]
    private int _cameraSourceMode;
    [ObservableProperty] private string? _cameraRtspLink = "";
    /// <summary>
    /// HTTP and RTSP ports default to "80" and "554", the standard ports for those protocols, held
    /// as text.
    /// </summary>
    [ObservableProperty] private string? _cameraHttpPort = "80";
    [ObservableProperty] private string? _cameraRtspPort = "554";
    [ObservableProperty] private string? _cameraRtspPath = "/cam/realmonitor";
    [ObservableProperty] private string? _cameraTestMessage = "";
    /// <summary>
    /// CameraTestOk starts true while the test message is empty.
    /// </summary>
    [ObservableProperty] private bool _cameraTestOk = true;
    [ObservableProperty] private bool _cameraTesting;

    [ObservableProperty] private NvrInputChoice[] _nvrInputs = [];
    [ObservableProperty] private string? _nvrSummary;
    [ObservableProperty] private NvrInputChoice[] _nvrPageInputs = [];
    [ObservableProperty] private string? _nvrPageLabel = "";
    [ObservableProperty] private string? _nvrSelectionLabel;
    [ObservableProperty] private bool _nvrHasPreviousPage;
    [ObservableProperty] private bool _nvrHasNextPage;
    [ObservableProperty] private bool _nvrHasPages;
    [ObservableProperty] private bool _hasNvrInputs;
    /// <summary>
    /// With 8 inputs per page, 20 inputs would fill pages of 8, 8 and 4.
    /// </summary>
    private const int NvrPageSize = 8;
    /// <summary>
    /// Page index starts at 0, unlike AlertPage and CameraPage, which start at 1.
    /// </summary>
    private int _nvrPage;
    private Guid _nvrPreviewTicket;
    /// <summary>
    /// Token source for NVR preview work; cancelling it signals that work.
    /// </summary>
    private CancellationTokenSource? _nvrPreviewWork;
    private bool _settingNvrSelection;

    /// <summary>
    /// Each set starts as a new empty HashSet, exposed only through the read-only interface.
    /// </summary>
    [ObservableProperty] private IReadOnlySet<DateOnly>? _playbackDaySet = new HashSet<DateOnly>();
    [ObservableProperty] private IReadOnlySet<DateOnly>? _playbackOtherDaySet = new HashSet<DateOnly>();
    [ObservableProperty] private bool _playbackDayPickerOpen;
    [ObservableProperty] private bool _playbackTotalVisible;
    [ObservableProperty] private string? _playbackTotalText = "";
    [ObservableProperty] private string? _playbackTotalDaysText = "";

    private AgentClient? _pickerAgent;
    /// <summary>
    /// Each snapshot is stored with the DateTime it was taken, keyed by Guid.
    /// </summary>
    private readonly Dictionary<Guid, (Bitmap Image, DateTime At)> _channelSnapshots = [];
    private readonly HashSet<int> _snapshotsLoading = [];
    /// <summary>
    /// Single-holder gate for snapshot work, separate from the lane-days gate.
    /// </summary>
    private readonly SemaphoreSlim _snapshotGate = new(1, 1);

    /// <summary>
    /// Each entry pairs a set of days with the DateTime it was checked, keyed by int.
    /// </summary>
    private readonly Dictionary<int, (HashSet<DateOnly> Days, DateTime Checked)> _laneDays = [];
    private readonly HashSet<int> _laneDaysLoading = [];
    private readonly SemaphoreSlim _laneDaysGate = new(1, 1);

    /// <summary>
    /// Starts at DateTime.MinValue, so an age check against the current time treats it as long
    /// past.
    /// </summary>
    private DateTime _mainDaysAt = DateTime.MinValue;
    private bool _daySetQueued;

    /// <summary>
    /// Keyed by Guid, with the DateTime recorded for each entry.
    /// </summary>
    private readonly Dictionary<Guid, DateTime> _snapshotFailed = [];
    private bool _mainDaysRefreshing;

    /// <summary>
    /// Starts as "continuous"; each change notifies the three mode flags and both policy
    /// properties.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(
        nameof(RecordingModeContinuous), nameof(RecordingModeMotion), nameof(RecordingModeScheduled),
        nameof(RecordingPolicyUsesMotion), nameof(RecordingPolicyHint))]
    private string? _recordingMode = "continuous";
    /// <summary>
    /// Starts empty; changes notify ScheduleSummary, RecordingPolicyUsesMotion and
    /// RecordingPolicyHint.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(
        nameof(ScheduleSummary), nameof(RecordingPolicyUsesMotion), nameof(RecordingPolicyHint))]
    private string? _recordingWeek = "";
    /// <summary>
    /// Starts at -1 rather than 0; changes notify the three paint-state properties.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(
        nameof(SchedulePaintOff), nameof(SchedulePaintContinuous), nameof(SchedulePaintMotion))]
    private int _schedulePaintSlot = -1;
    [ObservableProperty] private string? _retentionDaysText = "";
    [ObservableProperty] private int _scheduleCopyDay;
    /// <summary>
    /// Two plain int counters starting at 0.
    /// </summary>
    private int _storageEditorVersion;
    private int _lostRangeVersion;
    private Guid _storageCameraId;
    /// <summary>
    /// Null until an assignment is saved; the camera id beside it is a plain Guid.
    /// </summary>
    private CameraStorageAssignment? _savedStorageAssignment;

    /// <summary>
    /// Private constant; at 8 entries per page, 17 entries would fill pages of 8, 8 and 1.
    /// </summary>
    private const int StorageLogPageSize = 8;
    private int _storageLogVersion;

    /// <summary>
    /// Null until a lane is assigned.
    /// </summary>
    private PlaybackStreamViewModel? _primaryLane;


    private bool _syncInitialized;

    /// <summary>
    /// Null until a target is assigned; names are keyed by int.
    /// </summary>
    private PlaybackStreamViewModel? _syncPickerTarget;
    private readonly Dictionary<int, string> _syncCameraNames = [];

    private bool _syncingSystemTabs;

    /// <summary>
    /// The four page view models start null.
    /// </summary>
    private LiveStreamingViewModel? _liveStreaming;
    private MonitoringViewModel? _monitoring;
    private ReportsViewModel? _reports;
    private DisplaysViewModel? _displays;
}
