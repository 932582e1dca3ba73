using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>Current workspace page state, owning the workflow logic that spans multiple pages.</summary>
public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>Currently selected channel on the playback page.</summary>
    [ObservableProperty]
    private int? _selectedPlaybackChannel;

    /// <summary>The playback day node currently selected in the timeline toolbar.</summary>
    [ObservableProperty]
    private PlaybackDayViewModel? _selectedPlaybackDay;

    /// <summary>Left end of the timeline ruler.</summary>
    [ObservableProperty]
    private DateTimeOffset _timelineStart = DateTimeOffset.Now.Date;

    /// <summary>Local midnight of the day being viewed — the left end of the day ruler.</summary>
    [ObservableProperty]
    private DateTimeOffset _timelineDayStart = DateTimeOffset.Now.Date;

    /// <summary>Local midnight of the day being viewed + 24h — the right end of the day ruler.</summary>
    [ObservableProperty]
    private DateTimeOffset _timelineDayEnd = DateTimeOffset.Now.Date.AddDays(1);

    /// <summary>Hours spanned by the timeline ruler.</summary>
    [ObservableProperty]
    private double _timelineHours = 24;

    /// <summary>Recording file currently loaded into the playback player.</summary>
    [ObservableProperty]
    private string _playbackFile = "";

    /// <summary>Playback start offset within the file.</summary>
    [ObservableProperty]
    private double _playbackOffset;

    /// <summary>Playback speed as a multiple of normal speed.</summary>
    [ObservableProperty]
    private double _playbackSpeed = 1;

    /// <summary>Whether the playback player is currently playing.</summary>
    [ObservableProperty]
    private bool _playbackPlaying;

    /// <summary>Whether playback runs in reverse instead of forward.</summary>
    [ObservableProperty]
    private bool _playbackReverse;

    /// <summary>Seek position on the loaded file's own clock.</summary>
    [ObservableProperty]
    private DateTimeOffset _playbackPosition;

    /// <summary>Playback clock label.</summary>
    [ObservableProperty]
    private string _playbackTimeLabel = "";

    /// <summary>Last device indicator snapshot.</summary>
    [ObservableProperty]
    private SystemInfo? _systemInfo;

    /// <summary>License entitlement.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(LicenseManual))]
    private LicenseSummary? _license;

    /// <summary>License pack code as text, kept as pasted.</summary>
    [ObservableProperty]
    private string _licensePackText = "";

    /// <summary>Result of the last license pack installation.</summary>
    [ObservableProperty]
    private string _licensePackResult = "";

    /// <summary>Current admin password (access PIN).</summary>
    [ObservableProperty]
    private string _adminCurrentPassword = "";

    /// <summary>New admin password.</summary>
    [ObservableProperty]
    private string _adminNewPassword = "";

    /// <summary>Admin password confirmation.</summary>
    [ObservableProperty]
    private string _adminConfirmPassword = "";

    /// <summary>User rights.</summary>
    [ObservableProperty]
    private bool _userPlayback = true;

    /// <summary>
    /// User audio right. It starts off, while the playback right above starts on.
    /// </summary>
    [ObservableProperty]
    private bool _userAudio;

    /// <summary>
    /// User right to create views. It starts on by default, like the playback right.
    /// </summary>
    [ObservableProperty]
    private bool _userCreateViews = true;

    /// <summary>
    /// User cloud right. It starts off by default.
    /// </summary>
    [ObservableProperty]
    private bool _userCloud;

    /// <summary>
    /// User P2p right. It starts off, so playback and view creation are the only user rights
    /// enabled until changed.
    /// </summary>
    [ObservableProperty]
    private bool _userP2p;

    /// <summary>Recording disk selection, filled by the last scan.</summary>
    [ObservableProperty]
    private StorageDiskChoice[] _scanRecordingDisks = [];

    /// <summary>Recording behaviour: when true, stop once the storage is full.</summary>
    [ObservableProperty]
    private bool _stopWhenFull;

    /// <summary>Selected recording retention.</summary>
    [ObservableProperty]
    private RetentionOption _selectedRetention = Retentions[0];

    /// <summary>Selected quick range on the playback toolbar.</summary>
    [ObservableProperty]
    private PlaybackRange? _quickPlaybackRange;

    /// <summary>Whether the playback display is fullscreen.</summary>
    [ObservableProperty]
    private bool _playbackFullscreen;

    /// <summary>Whether the playback display plays its recording's sound.</summary>
    [ObservableProperty]
    private bool _playbackAudioOn;

    /// <summary>Playback volume.</summary>
    [ObservableProperty]
    private double _playbackVolume = 100;

    /// <summary>Whether playback keeps the recording aspect instead of filling the display.</summary>
    [ObservableProperty]
    private bool _playbackOriginalAspect = true;

}
