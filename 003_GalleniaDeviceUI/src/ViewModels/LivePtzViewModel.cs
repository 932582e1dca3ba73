/*
 * Drives pan, tilt, zoom and presets for one camera from the live view. Move, Direction, Zoom and
 * the direction commands only record a desired velocity. A 200 ms timer Tick sends that velocity
 * through the agent whenever it changes, and repeats it every 2 s while a move is held. Release
 * clears the velocity and queues a stop. A one-slot semaphore makes every agent call wait its
 * turn, and an epoch counter discards move results that began before a release.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class LivePtzViewModel : ObservableObject, IDisposable
{
    readonly AgentClient _agent;
    readonly HomeViewModel _home;
    readonly DispatcherTimer _timer;
    /// <summary>
    /// Gate shared by move, stop, home and preset calls, so only one agent request runs at a time.
    /// </summary>
    readonly SemaphoreSlim _commands = new(1);
    CameraPtzMove _desired = new(0, 0, 0);
    /// <summary>
    /// Last velocity sent under the current epoch; null forces the next Tick to send.
    /// </summary>
    CameraPtzMove? _sent;
    /// <summary>
    /// _sending stops the async void Tick from starting a second send while one is still waiting or
    /// running.
    /// </summary>
    bool _held, _closed, _sending;
    /// <summary>
    /// Incremented by Release; a Tick that captured an older value drops its work.
    /// </summary>
    int _epoch;
    long _lastSend;
    readonly Guid _cameraId;
    /// <summary>
    /// Matches both channel and camera id, so commands stop once the tile on this channel shows a
    /// different camera.
    /// </summary>
    public bool OwnsCurrentChannel => _home.Tiles.Any(t => t.Channel == Channel && t.CameraId == _cameraId);
    public int Channel { get; }
    public CameraPtzInfo Capabilities { get; }
    public ObservableCollection<CameraPtzPreset> Presets { get; } = [];
    readonly string? _displayTitle;
    public string Title => _displayTitle ?? _home.Tiles.FirstOrDefault(t => t.CameraId == _cameraId)?.DisplayTitle ?? ChannelLabel;
    public string ChannelLabel => PersianDisplay.Digits($"کنترل PTZ، کانال {Channel}");
    [ObservableProperty] bool _presetBusy;
    [ObservableProperty] string? _presetStatus;
    [ObservableProperty] string _presetName = "";
    public async Task LoadPresetsAsync()
    {
        if (!Capabilities.Presets || _closed) return;
        await PresetActionAsync(async ct =>
        {
            var presets = await _agent.GetCameraPtzPresetsAsync(LiveChannels.Device(Channel), ct);
            if (_closed) return;
            Presets.Clear();
            foreach (var preset in presets) Presets.Add(preset);
        });
    }
    /// <summary>
    /// Runs a preset request only for the admin or operator roles, and only while no other preset
    /// request is pending. It stops any motion first, then rechecks state after the semaphore wait,
    /// because the view may have closed or the tile may have changed while waiting.
    /// </summary>
    async Task PresetActionAsync(Func<CancellationToken, Task> action)
    {
        var role = _home.Shell.Session?.Role;
        if (_closed || !OwnsCurrentChannel || PresetBusy || role != "admin" && role != "operator") return;
        PresetBusy = true; Error = null; PresetStatus = null;
        Release();
        await _commands.WaitAsync();
        try
        {
            if (_closed || !OwnsCurrentChannel) return;
            // Linked to the lifetime source, so Dispose cancels the request as well as the 8 s
            // timeout.
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(_lifetime.Token);
            timeout.CancelAfter(TimeSpan.FromSeconds(8));
            await action(timeout.Token);
        }
        catch (OperationCanceledException) when (_closed) { }
        catch (Exception) { Error = "درخواست موقعیت انجام نشد؛ دوباره تلاش کنید."; }
        finally { _commands.Release(); PresetBusy = false; }
    }
    [RelayCommand]
    async Task SavePresetAsync()
    {
        if (!Capabilities.Presets) return;
        var name = PresetName.Trim();
        // Length is checked after trimming, so "  " fails and a 64-character name with surrounding
        // spaces passes.
        if (name.Length is < 1 or > 64 || name.Any(char.IsControl)) { Error = "نامی بین ۱ تا ۶۴ نویسه وارد کنید."; return; }
        // Plain string equality, so names that differ only in case count as different.
        if (Presets.Any(p => p.Name == name)) { Error = "این نام قبلاً ذخیره شده است؛ نام دیگری وارد کنید."; return; }
        await PresetActionAsync(async ct =>
        {
            await _agent.SaveCameraPtzPresetAsync(LiveChannels.Device(Channel), name, ct);
            PresetName = "";
            PresetStatus = "موقعیت ذخیره شد.";
            // Reloads the list so the new preset shows up with the token the device returns.
            var presets = await _agent.GetCameraPtzPresetsAsync(LiveChannels.Device(Channel), ct);
            if (_closed) return;
            Presets.Clear();
            foreach (var preset in presets) Presets.Add(preset);
        });
    }
    [RelayCommand]
    Task GotoPresetAsync(CameraPtzPreset preset) => Capabilities.Presets
        ? PresetActionAsync(ct => _agent.GotoCameraPtzPresetAsync(LiveChannels.Device(Channel), preset.Token, ct))
        : Task.CompletedTask;
    [RelayCommand]
    Task DeletePresetAsync(CameraPtzPreset preset) => Capabilities.Presets
        ? PresetActionAsync(async ct =>
        {
            await _agent.DeleteCameraPtzPresetAsync(LiveChannels.Device(Channel), preset.Token, ct);
            if (!_closed) Presets.Remove(preset);
        })
        : Task.CompletedTask;
    [RelayCommand]
    Task SetHomeAsync() => Capabilities.SetHome
        ? PresetActionAsync(async ct => { await _agent.SetCameraPtzHomeAsync(LiveChannels.Device(Channel), ct); PresetStatus = "موقعیت خانه تنظیم شد."; })
        : Task.CompletedTask;
    [RelayCommand]
    void Step(string direction)
    {
        var camera = CameraDirection(direction);
        // Not awaited; the nudge releases itself after its delay.
        if (camera is not null) NudgeAsync(camera.Value.pan, camera.Value.tilt);
    }
    public void Hold(string direction)
    {
        var camera = CameraDirection(direction);
        if (camera is not null) Direction(camera.Value.pan, camera.Value.tilt);
    }
    (int pan, int tilt)? CameraDirection(string direction)
    {
        // Unknown strings map to (0, 0), and the caller then ignores them.
        var (pan, tilt) = direction switch { "left" => (-1, 0), "right" => (1, 0), "up" => (0, 1), "down" => (0, -1), _ => (0, 0) };
        if (pan == 0 && tilt == 0) return null;
        var orientation = CameraDisplayOrientation.Get(Channel);
        if (orientation.Flip) tilt = -tilt;
        if (orientation.Mirror) pan = -pan;
        // Flip and mirror are applied before rotation. With rotation 90, "right" (1, 0) becomes
        // (0, 1).
        return orientation.Rotation switch { 90 => (-tilt, pan), 180 => (-pan, -tilt), 270 => (tilt, -pan), _ => (pan, tilt) };
    }
    /// <summary>
    /// Rounds before stepping, so 4.6 becomes 6; the range is clamped to 1..10.
    /// </summary>
    [RelayCommand] void Faster() => Speed = Math.Min(10, Math.Round(Speed) + 1);
    [RelayCommand] void Slower() => Speed = Math.Max(1, Math.Round(Speed) - 1);
    public void Direction(int pan, int tilt)
    {
        // Speed 5 gives a component of 0.5. The immediate Tick sends the move without waiting for
        // the next timer tick.
        Move(new(pan * Speed / 10, tilt * Speed / 10, 0));
        Tick(null, EventArgs.Empty);
    }
    CancellationTokenSource? _nudge;
    /// <summary>
    /// Moves for 400 − Speed×10 ms (350 ms at speed 5), then releases. A newer nudge or a Move
    /// cancels the delay, and the cancelled nudge then leaves the release to whoever replaced it.
    /// </summary>
    public async Task NudgeAsync(int pan, int tilt)
    {
        if (_closed || PresetBusy) return;
        _nudge?.Cancel();
        _nudge?.Dispose();
        _nudge = null;
        Direction(pan, tilt);
        var cancellation = _nudge = new();
        try { await Task.Delay(TimeSpan.FromMilliseconds(400 - Speed * 10), cancellation.Token); }
        catch (OperationCanceledException) { return; }
        // Only the most recent nudge may release.
        if (ReferenceEquals(_nudge, cancellation)) Release();
    }
    public string SpeedLabel => PersianDisplay.Digits(((int)Speed).ToString());
    [ObservableProperty] double _speed;
    partial void OnSpeedChanged(double value)
    {
        _home.PtzSpeeds[_cameraId] = value;
        OnPropertyChanged(nameof(SpeedLabel));
        // While a zoom is held, a speed change rescales the zoom at once; pan and tilt keep the
        // old speed until the next Move.
        if (_held && _desired.Zoom != 0) _desired = new(0, 0, Math.Sign(_desired.Zoom) * value / 10);
    }
    [ObservableProperty] string? _error;
    readonly CancellationTokenSource _lifetime = new();
    public LivePtzViewModel(HomeViewModel home, int channel, CameraPtzInfo capabilities, string? displayTitle = null)
    {
        _displayTitle = displayTitle;
        _home = home; _agent = home.AgentFor(channel); Channel = channel; Capabilities = capabilities;
        _cameraId = home.Tiles.FirstOrDefault(t => t.Channel == channel)?.CameraId ?? Guid.Empty;
        // Speed is kept per camera in the home view model and defaults to 5.
        _speed = home.PtzSpeeds.GetValueOrDefault(_cameraId, 5);
        _timer = new() { Interval = TimeSpan.FromMilliseconds(200) };
        _timer.Tick += Tick;
        _timer.Start();
    }
    public void Move(CameraPtzMove velocity)
    {
        var role = _home.Shell.Session?.Role;
        if (_closed || PresetBusy || !OwnsCurrentChannel || role != "admin" && role != "operator") return;
        // A zero velocity is treated as letting go.
        if (velocity == new CameraPtzMove(0, 0, 0)) { Release(); return; }
        _nudge?.Cancel();
        _held = true;
        // Rounding to one decimal lets repeated identical inputs compare equal to _sent, so Tick
        // does not resend them.
        _desired = new(Math.Round(velocity.Pan, 1), Math.Round(velocity.Tilt, 1), Math.Round(velocity.Zoom, 1));
    }
    public void Zoom(int direction) => Move(new(0, 0, direction * Speed / 10));
    async void Tick(object? sender, EventArgs e)
    {
        // Skips the send when the velocity equals the last one sent less than 2 s ago; otherwise
        // it sends the new or repeated velocity.
        if (_closed || !_held || _sending || (_sent == _desired && Stopwatch.GetElapsedTime(_lastSend).TotalSeconds < 2)) return;
        _sending = true;
        var epoch = _epoch;
        await _commands.WaitAsync();
        try
        {
            if (_closed || !OwnsCurrentChannel || !_held || epoch != _epoch) return;
            var velocity = _desired;
            _lastSend = Stopwatch.GetTimestamp();
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(3));
            await _agent.MoveCameraPtzAsync(LiveChannels.Device(Channel), velocity, timeout.Token);
            // Records the send only if no release happened during the call.
            if (epoch == _epoch && _held) _sent = velocity;
            Error = null;
        }
        catch (Exception) { Error = "حرکت دوربین انجام نشد."; Release(); }
        finally { _commands.Release(); _sending = false; }
    }
    public void Release()
    {
        _nudge?.Cancel();
        _held = false; _epoch++; _sent = null; _desired = new(0, 0, 0);
        // Not awaited; the stop queues behind any move still holding the semaphore, so it reaches
        // the camera after that move.
        StopAsync();
    }
    async Task StopAsync()
    {
        await _commands.WaitAsync();
        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(4));
            // Looks up the camera's current channel by id, so the stop follows the camera to its
            // current channel; it is skipped when no tile holds it.
            var cameraChannel = _home.Tiles.FirstOrDefault(t => t.CameraId == _cameraId)?.Channel;
            if (cameraChannel is > 0) await _agent.StopCameraPtzAsync(LiveChannels.Device(cameraChannel.Value), timeout.Token);
        }
        catch (Exception) { Error = "توقف دوربین تأیید نشد."; }
        finally { _commands.Release(); }
    }
    [RelayCommand]
    async Task GoHomeAsync()
    {
        if (!Capabilities.Home || _closed || !OwnsCurrentChannel) return;
        // Stops motion first; the home request then waits its turn behind that stop.
        Release();
        await _commands.WaitAsync();
        try
        {
            if (_closed) return;
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(4));
            await _agent.HomeCameraPtzAsync(LiveChannels.Device(Channel), timeout.Token);
        }
        catch (Exception) { Error = "بازگشت به خانه انجام نشد."; }
        finally { _commands.Release(); }
    }
    /// <summary>
    /// Repeated calls do nothing after the first. Cancelling the lifetime aborts a running preset
    /// request. Release then queues a final stop, which still runs because StopAsync does not check
    /// _closed.
    /// </summary>
    public void Dispose()
    {
        if (_closed) return;
        _closed = true;
        _lifetime.Cancel();
        _lifetime.Dispose();
        _timer.Stop();
        _timer.Tick -= Tick;
        Release();
        _nudge?.Dispose();
        _nudge = null;
    }
}
