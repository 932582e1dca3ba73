/*
 * Backs the context menu for one live tile. The constructor seeds title, host, state and
 * orientation from the tile. LoadCameraAsync then fetches the camera list while orientation and
 * PTZ info load alongside it. ToggleDetailsAsync fetches recording stats and device info together,
 * once, the first time the details expand under a session. Orientation edits are sent to the agent
 * and written back to the shared CameraDisplayOrientation store. Every fetch takes one
 * cancellation token, which Dispose cancels so responses that arrive late stop before they touch
 * properties.
 */
using System.Linq;
using System.Text.Json;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class LiveTileMenuViewModel : ObservableObject, IDisposable
{
    private readonly ShellViewModel _shell;
    /// <summary>
    /// The orientation save does not take this token. Every fetch checks IsCancellationRequested
    /// after its await, so a closed menu is not updated.
    /// </summary>
    private readonly CancellationTokenSource _cancellation = new();
    [ObservableProperty] private bool _playbackExpanded;
    [ObservableProperty] private bool _customPlaybackExpanded;
    [ObservableProperty] private string? _rangeError;
    [ObservableProperty] private CameraOrientation _orientation = new(0, false, false);
    [ObservableProperty] private bool _orientationBusy;
    [ObservableProperty] private string? _orientationStatus;
    [ObservableProperty] private CameraPtzInfo? _ptz;
    [ObservableProperty] private string? _title;
    [ObservableProperty] private string? _host;
    [ObservableProperty] private string? _stateText;
    [ObservableProperty] private string? _stateBrush;
    [ObservableProperty] private string? _model = "—";
    [ObservableProperty] private string? _vendor = "—";
    [ObservableProperty] private string? _firmware = "—";
    [ObservableProperty] private string? _serial = "—";
    [ObservableProperty] private string? _mac = "—";
    [ObservableProperty] private string? _resolution = "—";
    [ObservableProperty] private string? _codec = "—";
    [ObservableProperty] private string? _recordedDays = "—";
    [ObservableProperty] private string? _recordedSize = "—";
    [ObservableProperty] private string? _recording = "—";
    [ObservableProperty] private string? _detailsStatus;
    [ObservableProperty] private bool _detailsExpanded;
    [ObservableProperty] private bool _snapshotBusy;
    [ObservableProperty] private string? _snapshotStatus;
    /// <summary>
    /// Set before the stats request is sent, so later toggles do not fetch again. It is never
    /// reset, so a failed load is not retried by the same menu instance.
    /// </summary>
    private bool _detailsLoaded;

    public Guid CameraId { get; }
    public int Channel { get; }
    /// <summary>The tile the menu was opened on.</summary>
    public LiveTileViewModel Tile { get; }
    /// <summary>
    /// A channel of zero or less means the tile has no camera, and the loads, details and snapshot
    /// are skipped.
    /// </summary>
    public bool HasCamera => Channel > 0;
    public PersianDateTimeSelection RangeStart { get; }
    public PersianDateTimeSelection RangeEnd { get; }
    /// <summary>
    /// Returns null and sets RangeError when the range is invalid, and clears RangeError when it is
    /// valid.
    /// </summary>
    public PlaybackRange? ReadPlaybackRange()
    {
        var start = RangeStart.Read();
        var end = RangeEnd.Read();
        // A null part, an empty or reversed range, or an end later than now are all rejected. For
        // example, 10:00 to 10:00 fails because start >= end.
        if (start is null || end is null || start >= end || end > DateTimeOffset.Now)
        {
            RangeError = "پایان باید بعد از شروع باشد و در آینده نباشد.";
            return null;
        }
        // Ranges longer than 366 days are rejected, so a full leap year still passes.
        if (end.Value - start.Value > TimeSpan.FromDays(366))
        {
            RangeError = "بازه را حداکثر یک سال انتخاب کنید.";
            return null;
        }
        RangeError = null;
        return new(start.Value, end.Value);
    }
    public bool CanEdit => _shell.CanEditLiveCameras;
    public bool CanControl => _shell.Session?.Role is "admin" or "operator";
    /// <summary>
    /// Depends on Ptz, which is why OnPtzChanged raises a change notice for this property.
    /// </summary>
    public bool ShowPtz => CanControl && (Ptz?.Supported ?? false);
    public string RotationLabel => PersianDisplay.Digits($"{Orientation.Rotation}°");
    public bool CanSnapshot { get; }
    public string ChannelLabel => PersianDisplay.Digits($"کانال {Channel}");
    /// <summary>
    /// Hides the channel label when the title already reads the same. That happens when
    /// LoadCameraAsync falls back to ChannelLabel for an unnamed camera.
    /// </summary>
    public bool ShowChannelLabel => PersianDisplay.Digits(Title ?? "") != ChannelLabel;
    public string FullscreenLabel => _shell.LiveFullscreen ? "خروج از تمام‌صفحه" : "تمام‌صفحه این کاشی";
    public string FocusLabel => _shell.Home?.Focused?.Channel == Channel ? "بازگشت به چیدمان" : "نمایش تکی";
    /// <summary>
    /// Uses the per-channel agent from Home and falls back to the shell agent when Home or its
    /// lookup gives null.
    /// </summary>
    private AgentClient MenuAgent => _shell.Home?.AgentFor(Channel) ?? _shell.Agent;

    public LiveTileMenuViewModel(ShellViewModel shell, LiveTileViewModel tile, bool canSaveSnapshot = false)
    {
        _shell = shell;
        Tile = tile;
        Channel = tile.Channel;
        CameraId = tile.CameraId;
        Orientation = CameraDisplayOrientation.Get(Channel);
        Title = !string.IsNullOrEmpty(tile.CameraName) ? PersianDisplay.Digits(tile.CameraName)! : tile.Title;
        Host = string.IsNullOrWhiteSpace(tile.Host) ? "—" : tile.Host;
        StateText = tile.StateText;
        // This first guess colours recording and failure states Danger and everything else
        // Warning. LoadCameraAsync refines it once the camera record arrives.
        StateBrush = tile.IsRecording ? "Danger" : tile.State is "auth-failed" or "unreachable" or "offline" ? "Danger" : "Warning";
        CanSnapshot = HasCamera && shell.Session is not null && canSaveSnapshot;
        var now = DateTime.Now;
        // The default playback range is the last hour, ending now.
        RangeStart = new(now.AddHours(-1));
        RangeEnd = new(DateTime.Now);
    }

    /// <summary>
    /// Derived labels have no backing field, so their change notices are raised from these
    /// generated hooks.
    /// </summary>
    partial void OnOrientationChanged(CameraOrientation value) => OnPropertyChanged(nameof(RotationLabel));

    partial void OnPtzChanged(CameraPtzInfo? value) => OnPropertyChanged(nameof(ShowPtz));

    partial void OnTitleChanged(string? value) => OnPropertyChanged(nameof(ShowChannelLabel));

    public async Task LoadCameraAsync()
    {
        if (!HasCamera) return;
        // Started before the camera list request so that the two requests run at the same time.
        var controls = LoadControlsAsync();
        try
        {
            var cameras = await MenuAgent.GetCamerasAsync(_cancellation.Token);
            // Access is checked again after the await, so a channel that became inaccessible
            // during the request is not filled in.
            if (_cancellation.IsCancellationRequested || !_shell.CanAccessLiveChannel(Channel)) return;
            // The tile channel is converted with LiveChannels.Device before the comparison, as
            // every agent call in this class does.
            var camera = cameras.FirstOrDefault(c => c.Channel == LiveChannels.Device(Channel));
            if (camera is null) return;
            Title = string.IsNullOrWhiteSpace(camera.Name) ? ChannelLabel : PersianDisplay.Digits(camera.Name);
            Host = camera.Host;
            Model = string.IsNullOrWhiteSpace(camera.Model) ? "—" : camera.Model;
            Vendor = string.IsNullOrWhiteSpace(camera.Manufacturer) ? "—" : camera.Manufacturer;
            StateText = !camera.Licensed ? "غیرفعال (لایسنس)" : !camera.Enabled ? "غیرفعال" : PersianDisplay.CameraState(camera.State);
            // The order matters. Recording wins first. Then disabled, unlicensed or schedule-off
            // cameras are muted, then failures show Danger, and the rest show Warning.
            StateBrush = camera.State == "recording" ? "Danger" : !camera.Enabled || !camera.Licensed || camera.State == "schedule-off" ? "TextMuted" : camera.State is "auth-failed" or "unreachable" or "offline" ? "Danger" : "Warning";
        }
        catch (Exception)
        {
            // Unavailable or not-yet-provisioned NVR; the tile already shows its state.
        }
        await controls;
    }

    private async Task LoadControlsAsync()
    {
        try
        {
            // The revision is read before the request begins and is handed to SetFetched with the
            // result. Orientation is then read back from the store rather than taken directly from
            // the response.
            var poseRevision = CameraDisplayOrientation.Revision(Channel);
            var orientation = await MenuAgent.GetCameraOrientationAsync(LiveChannels.Device(Channel), _cancellation.Token);
            if (_cancellation.IsCancellationRequested) return;
            if (orientation is not null) CameraDisplayOrientation.SetFetched(Channel, orientation, poseRevision);
            Orientation = CameraDisplayOrientation.Get(Channel);
            // PTZ info is fetched only for the admin and operator roles, the same check ShowPtz
            // uses.
            if (CanControl)
                Ptz = await MenuAgent.GetCameraPtzAsync(LiveChannels.Device(Channel), _cancellation.Token);
        }
        catch (Exception)
        {
            // Not-yet-provisioned NVR (no stored credentials) fails here.
        }
    }

    public async Task ChangeOrientationAsync(string action)
    {
        if (!CanControl || OrientationBusy) return;
        // Rotation wraps modulo 360. For example, rotate-left from 0 gives 270, and rotate-right
        // from 270 gives 0. An unknown action sends the current orientation back unchanged.
        var next = action switch
        {
            "rotate-left" => Orientation with { Rotation = (Orientation.Rotation + 270) % 360 },
            "rotate-right" => Orientation with { Rotation = (Orientation.Rotation + 90) % 360 },
            "mirror" => Orientation with { Mirror = !Orientation.Mirror },
            "flip" => Orientation with { Flip = !Orientation.Flip },
            "reset" => new CameraOrientation(0, false, false),
            _ => Orientation,
        };
        // Together with the check at the top of the method, this stops a second save from starting
        // while one is still pending.
        OrientationBusy = true;
        OrientationStatus = null;
        try
        {
            // The orientation returned by the agent is what gets shown and stored, not the
            // requested next value.
            var saved = await MenuAgent.SetCameraOrientationAsync(LiveChannels.Device(Channel), next);
            Orientation = saved;
            CameraDisplayOrientation.Set(Channel, Orientation);
        }
        catch (Exception)
        {
            // On failure Orientation keeps its previous value and only the status message changes.
            OrientationStatus = "ذخیرهٔ جهت تصویر انجام نشد.";
        }
        finally
        {
            OrientationBusy = false;
        }
    }

    public async Task ToggleDetailsAsync()
    {
        // The flag flips first, so collapsing returns at once without loading anything.
        DetailsExpanded = !DetailsExpanded;
        if (!DetailsExpanded || _detailsLoaded || !HasCamera) return;
        // Without a session the details are not marked as loaded, so a toggle after sign-in still
        // fetches them.
        if (_shell.Session is null)
        {
            DetailsStatus = "برای دیدن جزئیات کامل وارد شوید.";
            return;
        }
        _detailsLoaded = true;
        DetailsStatus = "در حال دریافت آمار ضبط…";
        // Device info loads alongside the stats so neither waits for the other.
        var device = LoadDeviceAsync();
        try
        {
            var stats = await MenuAgent.GetCameraStatsAsync(_cancellation.Token);
            if (_cancellation.IsCancellationRequested || !_shell.CanAccessLiveChannel(Channel)) return;
            var stat = stats.FirstOrDefault(s => s.Channel == LiveChannels.Device(Channel));
            if (stat is not null)
            {
                Resolution = stat.Resolution ?? "—";
                Codec = stat.Codec ?? "—";
                RecordedDays = PersianDisplay.Digits($"{stat.RecordedDays} روز");
                RecordedSize = PersianDisplay.Size(stat.Bytes);
                Recording = stat.Recording ? "در حال ضبط" : "ضبط خاموش";
                DetailsStatus = null;
            }
            else
            {
                DetailsStatus = "آمار ضبط در دسترس نیست.";
            }
        }
        catch (Exception)
        {
            // A failure caused by closing the menu leaves the status alone.
            if (!_cancellation.IsCancellationRequested)
                DetailsStatus = "آمار ضبط در دسترس نیست.";
        }
        await device;
    }

    private async Task LoadDeviceAsync()
    {
        try
        {
            var d = await MenuAgent.GetCameraDeviceAsync(LiveChannels.Device(Channel), _cancellation.Token);
            if (d is null || _cancellation.IsCancellationRequested) return;
            // Vendor and model are overwritten only by non-blank values, so anything
            // LoadCameraAsync filled in is kept.
            if (!string.IsNullOrWhiteSpace(d.Manufacturer)) Vendor = d.Manufacturer;
            if (!string.IsNullOrWhiteSpace(d.Model)) Model = d.Model;
            // Blank firmware, serial and MAC values become a dash.
            Firmware = Nullable(d.Firmware);
            Serial = Nullable(d.Serial);
            Mac = Nullable(d.Mac);
        }
        catch (Exception)
        {
            // Device info unavailable; the rows keep their dash.
        }
    }

    // Agent fields are often empty strings; those show a dash instead.
    internal static string Nullable(string? value) =>
        string.IsNullOrWhiteSpace(value) ? "—" : value;

    public void Dispose()
    {
        // Cancel runs before Dispose so that pending fetches see the cancellation.
        _cancellation.Cancel();
        _cancellation.Dispose();
    }
}
