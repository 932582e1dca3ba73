using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>A single live tile: one camera of one server, with its alarm
/// banner, motion overlay, issue card, audio and PTZ state.</summary>
public sealed partial class LiveTileViewModel : ObservableObject
{
    // Alarm banner state. A queued clear and a queued next pop are told
    // apart by the version counter.
    [ObservableProperty] private bool _alarmOn;
    [ObservableProperty] private bool _alarmPop;
    [ObservableProperty] private bool _alarmPopLarge;

    public bool AlarmCritical => AlarmLevel == "critical";

    public bool AlarmImportant => AlarmLevel == "important";

    /// <summary>
    /// Any level other than the two exact, case-sensitive matches counts as normal, unknown strings
    /// included. So exactly one of the three flags is true.
    /// </summary>
    public bool AlarmNormal => AlarmLevel is not ("critical" or "important");

    [ObservableProperty, NotifyPropertyChangedFor(nameof(AlarmCritical), nameof(AlarmImportant), nameof(AlarmNormal))]
    private string _alarmLevel = "important";

    [ObservableProperty] private string? _alarmText;

    [ObservableProperty] private RelativePoint _alarmOrigin = RelativePoint.Center;

    [ObservableProperty] private int _alarmZ;

    internal int AlarmVersion;

    /// <summary>Drops the running banner visual. Alarm state itself is the
    /// kernel's business, not the view's.</summary>
    public void ClearAlarm()
    {
        // Nothing is showing, so the version stays put and no change notifications fire.
        if (!AlarmOn && !AlarmPop && AlarmZ == 0)
            return;
        // The version is bumped before the flags drop, so any queued work that captured the old
        // value sees it as stale.
        AlarmVersion++;
        AlarmPop = false;
        AlarmOn = false;
        AlarmZ = 0;
    }

    /// <summary>Client-side motion overlay, drawn over the video surface only.</summary>
    [ObservableProperty] private bool _clientMotionOutline;

    /// <summary>
    /// DisplayTitle falls back to Title, so a channel change must refresh it too.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Title), nameof(HasCamera), nameof(DisplayTitle), nameof(DeviceChannel))]
    private int _channel;

    [ObservableProperty] private string _motionSensitivity = "medium";

    /// <summary>Source aspect (width/height) of this camera's motion mask;
    /// 16:9 unless stamped otherwise.</summary>
    [ObservableProperty] private double _motionSourceAspect = 16.0 / 9.0;

    /// <summary>Normalized motion zones of the camera. Empty: overlay silent.</summary>
    [ObservableProperty]
    private MotionMask[] _motionBoxes = [];

    public int DeviceChannel => LiveChannels.Device(Channel);

    [ObservableProperty]
    private Guid _cameraId;

    /// <summary>The device's own camera id, for device commands. Falls back
    /// to CameraId when never set.</summary>
    private Guid _deviceCameraId;
    public Guid DeviceCameraId
    {
        // Guid.Empty means unset. Setting it back to Guid.Empty restores the fallback to CameraId.
        get => _deviceCameraId != Guid.Empty ? _deviceCameraId : CameraId;
        set => SetProperty(ref _deviceCameraId, value);
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasServer))]
    private string? _serverKey;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasServer))]
    private string? _serverName;

    /// <summary>
    /// Only ServerName decides this. A server with a key but no name counts as absent.
    /// </summary>
    public bool HasServer => ServerName is not null;

    [ObservableProperty] private IBrush? _serverColor;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(DisplayTitle))]
    private string? _cameraName;

    /// <summary>
    /// TitleIsLatin is derived from CameraName, so it is raised here alongside the attribute's
    /// DisplayTitle.
    /// </summary>
    partial void OnCameraNameChanged(string? value) => OnPropertyChanged(nameof(TitleIsLatin));

    [ObservableProperty] private string? _route;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasIssue))]
    private string _issue = "";

    /// <summary>The video is playing but below the configured ceiling. Not a
    /// failure, so it does not disconnect.</summary>
    [ObservableProperty] private bool _downgraded;

    /// <summary>Structured form of Issue for the card: a title, a longer
    /// detail, an action, and a danger/muted tint. The one-line Issue string
    /// stays as the plain-text fallback.</summary>
    [ObservableProperty] private string? _issueTitle;
    [ObservableProperty] private string? _issueDetail;
    [ObservableProperty] private string? _issueAction;
    [ObservableProperty] private bool _issueDanger;
    [ObservableProperty] private bool _issueMuted;
    /// <summary>Glyph for the issue card. Null clears the glyph.</summary>
    [ObservableProperty] private Geometry? _issueIcon;

    /// <summary>
    /// Issue starts as empty text, so an empty string here means no issue card.
    /// </summary>
    public bool HasIssue => Issue.Length > 0;

    /// <summary>The confirm overlay shown over the tile under a drag.</summary>
    [ObservableProperty] private bool _dropTarget;
    [ObservableProperty] private string? _dropLabel;
    [ObservableProperty] private string? _dropDetail;

    /// <summary>The camera's name, or the channel title when it has none.
    /// Latin names go through Loc.Literal.</summary>
    public string DisplayTitle
    {
        get
        {
            var name = CameraName;
            // A null or empty name falls back to the channel title.
            if (string.IsNullOrEmpty(name))
                return Title;
            return TitleIsLatin ? Loc.Literal(name) : name;
        }
    }

    [ObservableProperty] private string _host = "";

    [ObservableProperty] private string? _liveUri;
    [ObservableProperty] private string? _mainUri;

    [ObservableProperty]
    private string _state = "";

    /// <summary>
    /// State feeds three derived properties, and each needs its own notification.
    /// </summary>
    partial void OnStateChanged(string value)
    {
        OnPropertyChanged(nameof(LastSeenText));
        OnPropertyChanged(nameof(StateText));
        OnPropertyChanged(nameof(IsRecording));
    }

    [ObservableProperty] private DateTimeOffset? _lastSeen;

    partial void OnLastSeenChanged(DateTimeOffset? value) => OnPropertyChanged(nameof(LastSeenText));

    public string? LastSeenText
    {
        get
        {
            // Channel > 0: an unplaced tile has no camera, hence no last-seen
            // either.
            if (Channel <= 0 || Host.Length == 0 || LastSeen is not DateTimeOffset seen)
                return null;
            // A last-connection line appears only for these three states. A streaming or recording
            // camera shows none.
            return State is "unreachable" or "offline" or "no-stream"
                ? $"آخرین اتصال: {PersianDisplay.Date(seen, true, false)}"
                : null;
        }
    }

    public bool HasCamera => Channel > 0;

    public string Title
    {
        get
        {
            // Channel 0 or below is an empty tile.
            if (Channel <= 0)
                return "کانال خالی";
            return PersianDisplay.Digits($"کانال {DeviceChannel}");
        }
    }

    /// <summary>State rendered for the human. Empty State -> empty text.</summary>
    public string StateText => string.IsNullOrEmpty(State) ? "" : PersianDisplay.CameraState(State);

    /// <summary>True once the server has this camera recording —
    /// drives the lock badge.</summary>
    public bool IsRecording => State == "recording";

    /// <summary>
    /// Every character must sit below U+0590, where the Hebrew block starts. One Hebrew, Arabic or
    /// Persian letter makes the whole name non-Latin. A null or empty name is never Latin.
    /// </summary>
    public bool TitleIsLatin => CameraName is { Length: > 0 } name && name.All(c => c < '\u0590');

    /// <summary>Per-tile playback the operator chose.</summary>
    public bool AudioEnabled { get; set; } = true;

    [ObservableProperty] private bool _hasAudio;

    /// <summary>Whether the per-tile audio toggle is visible.</summary>
    [ObservableProperty] private bool _showAudio;

    [ObservableProperty] private bool _showToolbarPtz;

    public bool AudioOnMain { get; set; } = false;

    /// <summary>Present while this tile's on-screen PTZ arrows are shown.</summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(PtzArrowsOpen))]
    private LivePtzViewModel? _ptzArrows;

    public bool PtzArrowsOpen => PtzArrows is not null;

    /// <summary>Tears the arrows down and removes them from the tile.</summary>
    public void ClosePtzArrows()
    {
        // The property is nulled before the arrows are disposed, so PtzArrowsOpen goes false and the
        // view lets go of the arrows first. Calling this when already closed does nothing.
        var aimed = PtzArrows;
        PtzArrows = null;
        aimed?.Dispose();
    }

    /// <summary>True while this tile's player is the one sounding.</summary>
    [ObservableProperty] private bool _audioPlaying;

    /// <summary>The playback toggle's tooltip.</summary>
    [ObservableProperty] private string _audioHint = "پخش صدا";

    /// <summary>Multi-select state: several tiles can be selected at once.</summary>
    [ObservableProperty] private bool _selected;
}
