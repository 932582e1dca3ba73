/*
 * Backs a device clock settings screen. While active, it polls the agent for the system time
 * status and advances the shown clock every second from a local stopwatch, so it does not need a
 * request per tick. The user can save either an NTP server or a manual date and time. SetActive
 * owns the timer and the cancellation source. Tick calls RefreshAsync when the status is missing
 * or stale, and ApplyStatus pushes each status into bindable properties. SaveAsync bumps a
 * revision counter so that a refresh already in flight discards its result.
 */
using System.Diagnostics;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class SystemTimeViewModel : ObservableObject
{
    private readonly AgentClient _agent;
    private readonly DispatcherTimer _timer;
    private CancellationTokenSource? _active;
    private SystemTimeStatus? _status;
    /// <summary>
    /// Stopwatch timestamp taken when _status arrived; the elapsed time since then is added to the
    /// device's reported time.
    /// </summary>
    private long _statusReadAt;
    private bool _refreshing;
    /// <summary>
    /// Incremented by each save; a refresh captures it before awaiting and drops its result if it
    /// changed.
    /// </summary>
    private int _revision;

    [ObservableProperty] private string _clock = "—";
    [ObservableProperty] private string _deviceDate = "";
    [ObservableProperty] private string _timeZone = "";
    [ObservableProperty] private string _syncStatus = "";
    [ObservableProperty] private string? _activeServer;
    [ObservableProperty] private bool _synchronized;
    [ObservableProperty] private bool _ntpUnavailable;
    [ObservableProperty] private bool _useNtp;
    [ObservableProperty] private string? _hostClockNote;
    [ObservableProperty] private bool _ready;
    [ObservableProperty] private bool _busy;
    [ObservableProperty] private string _server = "";
    [ObservableProperty] private PersianDateTimeSelection? _manual;
    [ObservableProperty] private string? _error;
    [ObservableProperty] private string? _message;

    public SystemTimeViewModel(AgentClient agent)
    {
        _agent = agent;
        _timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background,
            (_, _) => Tick());
        // The timer stays idle until SetActive(true).
        _timer.Stop();
    }

    public void SetActive(bool active)
    {
        // Repeating the current state is ignored, so activation never creates a second token
        // source or a second refresh.
        if (active == (_active is not null))
            return;
        if (active)
        {
            _active = new CancellationTokenSource();
            _timer.Start();
            _ = RefreshAsync(_active.Token);
            return;
        }
        _timer.Stop();
        _active?.Cancel();
        _active?.Dispose();
        _active = null;
        _status = null;
        // Cleared here because a cancelled refresh deliberately leaves the flag set in its finally
        // block.
        _refreshing = false;
        Ready = Busy = false;
        Error = Message = null;
    }

    private void Tick()
    {
        var active = _active;
        // While a save runs, the clock freezes and no refresh is issued.
        if (active is null || Busy)
            return;
        UpdateClock();
        // For example, a status read 10 or more seconds ago triggers a new read.
        if (_status is null || Stopwatch.GetElapsedTime(_statusReadAt) >= TimeSpan.FromSeconds(10))
            _ = RefreshAsync(active.Token);
    }

    private async Task RefreshAsync(CancellationToken ct)
    {
        // Allows only one refresh in flight, and none during a save.
        if (_refreshing || Busy) return;
        _refreshing = true;
        var revision = _revision;
        try
        {
            var status = await _agent.GetSystemTimeAsync(ct);
            if (ct.IsCancellationRequested || revision != _revision) return;
            // Only the first successful read fills the editable fields, so later polls do not
            // overwrite the user's edits.
            ApplyStatus(status, initialize: !Ready);
            if (!Ready) Error = null;
            Ready = true;
        }
        catch (Exception)
        {
            // An error appears only before the first successful read; later polling failures keep
            // the last status silently.
            if (!ct.IsCancellationRequested && revision == _revision && !Ready)
                Error = "خواندن ساعت دستگاه انجام نشد.";
        }
        finally
        {
            // On cancellation SetActive has already reset the flag, so this avoids clearing the
            // flag of a refresh started after reactivation.
            if (!ct.IsCancellationRequested) _refreshing = false;
        }
    }

    private void ApplyStatus(SystemTimeStatus status, bool initialize)
    {
        _status = status;
        _statusReadAt = Stopwatch.GetTimestamp();
        TimeZone = status.TimeZone;
        Synchronized = status.Synchronized;
        NtpUnavailable = !status.NtpAvailable;
        ActiveServer = status.ActiveServer;
        // Stays null unless the host manages the clock. The note then depends on the offset being
        // absent, under 2 seconds in magnitude, or larger; for example, an offset of -3.6 is shown
        // as 4 seconds.
        HostClockNote = !status.HostManaged ? null
            : status.OffsetSeconds is not { } offset
                ? "ساعت این کانتینر از ساعت روتر می\u200Cآید؛ سرور NTP در دسترس نیست."
            : Math.Abs(offset) < 2
                ? "ساعت روتر با NTP همگام است."
            : $"ساعت روتر {PersianDisplay.Digits(Math.Abs(offset).ToString("0"))} ثانیه با NTP اختلاف دارد؛ «ذخیره و همگام\u200Cسازی» را بزنید یا NTP روتر را فعال کنید.";
        // The label reads synchronized, waiting for NTP when enabled, or manual otherwise.
        SyncStatus = status.Synchronized ? "همگام\u200Cشده"
            : status.NtpEnabled ? "در انتظار پاسخ NTP" : "ساعت دستی";
        if (initialize)
        {
            UseNtp = status.NtpEnabled;
            // Prefers the configured server, then the active one, and otherwise leaves the field
            // empty.
            Server = status.ConfiguredServer ?? status.ActiveServer ?? "";
            ResetManual();
        }
        UpdateClock();
    }

    private void UpdateClock()
    {
        if (_status is null) return;
        // A status saying 12:00:00 that was read 3.5 seconds ago displays 12:00:03.
        var now = _status.Now.Add(Stopwatch.GetElapsedTime(_statusReadAt));
        Clock = PersianDisplay.Digits(now.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
        DeviceDate = PersianDisplay.Date(now, includeTime: true, useSourceOffset: true);
    }

    private void ResetManual()
    {
        if (_status is null) return;
        TimeZoneInfo zone;
        try
        {
            zone = TimeZoneInfo.FindSystemTimeZoneById(_status.TimeZone);
        }
        catch (Exception ex) when
            (ex is TimeZoneNotFoundException or InvalidTimeZoneException)
        {
            // If the zone id is unknown on this machine, a fixed zone is built from the device's
            // reported offset.
            zone = TimeZoneInfo.CreateCustomTimeZone(
                "device", _status.Now.Offset, _status.TimeZone, _status.TimeZone);
        }
        Manual = new PersianDateTimeSelection(_status.Now.DateTime.Add(
            Stopwatch.GetElapsedTime(_statusReadAt)), zone, true);
    }

    [RelayCommand]
    private void SelectMode(string mode)
    {
        if (!Ready || Busy) return;
        // Any mode other than "ntp" means manual; switching to manual reseeds the picker from the
        // current device time.
        UseNtp = mode == "ntp";
        Error = Message = null;
        if (!UseNtp) ResetManual();
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        // Requires an active screen, a loaded status and no save in progress.
        if (_active is not { } active || !Ready || Busy) return;
        var ct = active.Token;
        Error = Message = null;
        var selected = Manual?.Read();
        var host = Server.Trim();
        if (UseNtp)
        {
            if (NtpUnavailable || host.Length == 0)
            {
                Error = NtpUnavailable
                    ? "سرویس NTP روی این دستگاه نصب نشده است."
                    : "نشانی سرور NTP را وارد کنید.";
                return;
            }
        }
        else if (selected is null)
        {
            Error = "تاریخ و ساعت دستگاه را انتخاب کنید.";
            return;
        }
        Busy = true;
        // Invalidates any refresh that started before this save.
        _revision++;
        try
        {
            var status = await _agent.SaveSystemTimeAsync(UseNtp
                ? new SystemTimeRequest("ntp", null, host)
                : new SystemTimeRequest("manual", selected, null), ct);
            if (ct.IsCancellationRequested) return;
            // Reinitializes the fields from what the device reports after saving.
            ApplyStatus(status, initialize: true);
            Message = UseNtp ? "نشانی سرور ذخیره شد." : "تاریخ و ساعت دستگاه تنظیم شد.";
        }
        catch (AgentApiException ex)
        {
            // Agent errors show their own message; any other failure gets a generic one.
            if (!ct.IsCancellationRequested) Error = ex.Message;
        }
        catch (Exception)
        {
            if (!ct.IsCancellationRequested)
                Error = "اعمال تنظیمات ساعت انجام نشد.";
        }
        finally
        {
            if (!ct.IsCancellationRequested) Busy = false;
        }
    }

}
