/*
 * Runs a network settings screen. While the screen is both active and open, it polls an agent for
 * network and port settings and mirrors the replies into observable collections and editor fields.
 * Each kind of edit validates its input, fills Changes with before/after rows, stores the request
 * it built and sets _reviewKind; ApplyAsync then sends the request chosen by that kind. Changes
 * that come back with a pending record can be confirmed only by the user who made them, and only
 * while the countdown still has seconds left. A generation counter, bumped whenever polling
 * restarts or the session changes, makes any async reply that lands afterwards be dropped.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class NetworkViewModel : ObservableObject
{
    /// <summary>
    /// RefreshAsync updates rows in place by adapter name rather than rebuilding, so bound views
    /// keep their items across polls.
    /// </summary>
    public ObservableCollection<NetworkAdapterRow> Adapters { get; } = new();
    /// <summary>
    /// Every Review* method clears and refills this list before the review dialog opens, so it only
    /// ever shows one pending edit.
    /// </summary>
    public ObservableCollection<NetworkChangeRow> Changes { get; } = new();
    /// <summary>
    /// Rebuilt from scratch on every successful refresh from the UPnP mappings in the response.
    /// </summary>
    public ObservableCollection<NetworkMappingRow> Mappings { get; } = new();

    /// <summary>
    /// Together with _active this decides whether polling runs; each change goes through
    /// OnIsOpenChanged into UpdatePolling.
    /// </summary>
    [ObservableProperty] private bool _isOpen;
    [ObservableProperty] private bool _busy;
    [ObservableProperty] private NetworkAdapterRow? _selectedAdapter;
    [ObservableProperty] private bool _dhcp = true;
    [ObservableProperty] private string _address = "";
    [ObservableProperty] private string _mask = "255.255.255.0";
    [ObservableProperty] private string _gateway = "";
    [ObservableProperty] private string _dns1 = "";
    [ObservableProperty] private string _dns2 = "";
    [ObservableProperty] private string _hostname = "";
    [ObservableProperty] private bool _discoveryEnabled = true;
    [ObservableProperty] private bool _upnpEnabled = true;
    [ObservableProperty] private string _discoveryMessage = "در حال دریافت وضعیت…";
    [ObservableProperty] private string _upnpMessage = "در حال دریافت وضعیت…";
    [ObservableProperty] private string _externalIp = "—";
    [ObservableProperty] private string? _error;
    [ObservableProperty] private string _notice = "";
    /// <summary>
    /// While true, CanEdit and CanEditPorts are false, so the editors are locked until the review
    /// is applied or cancelled.
    /// </summary>
    [ObservableProperty] private bool _reviewOpen;
    /// <summary>
    /// The Phase of this value drives PendingActive, CanConfirm and Countdown; OnPendingChanged
    /// recomputes the countdown as soon as it is replaced.
    /// </summary>
    [ObservableProperty] private NetworkPendingChange? _pending;
    [ObservableProperty] private int _secondsLeft;

    private readonly AgentClient _agent;
    /// <summary>
    /// Both are callbacks, so every evaluation reads the current session's role and user name
    /// instead of values captured at construction.
    /// </summary>
    private readonly Func<bool> _admin;
    private readonly Func<string> _username;
    /// <summary>
    /// Ticks once per second while polling is on; UpdatePolling starts and stops it.
    /// </summary>
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromSeconds(1) };
    /// <summary>
    /// Token source for the current polling period. Null means polling is off, and RefreshAsync
    /// then returns at once.
    /// </summary>
    private CancellationTokenSource? _poll;
    private bool _active;
    private bool _loaded;
    /// <summary>
    /// Stops a tick-driven refresh from starting while a previous one is still awaiting the agent.
    /// </summary>
    private bool _refreshing;
    /// <summary>
    /// Taken from the agent's system info on each refresh; when true, CanEdit is false and
    /// LocalDisplayAvailable is hidden.
    /// </summary>
    private bool _container;
    /// <summary>
    /// Incremented by SessionChanged and UpdatePolling. Async methods capture it before awaiting
    /// and drop their results if it has moved.
    /// </summary>
    private int _generation;
    private int _ticks;
    /// <summary>
    /// Last settings response. The review methods use it as the "before" column and RolesSummary
    /// and the status texts read it.
    /// </summary>
    private NetworkSettingsResponse? _snapshot;
    /// <summary>
    /// The _review* fields hold the request built at review time, so ApplyAsync sends exactly what
    /// the dialog showed rather than rereading the editors.
    /// </summary>
    private NetworkAdapterSettings? _reviewAdapter;
    private string _reviewName = "";
    private string _reviewHostname = "";
    private string _reviewKind = "";
    private NetworkExposureSettings? _reviewExposure;

    public NetworkViewModel(AgentClient agent, Func<bool> admin, Func<string> username)
    {
        _agent = agent;
        _admin = admin;
        _username = username;
        // Each tick refreshes the countdowns; every third tick (3, 6, 9...) starts a refresh, so
        // settings are polled about every three seconds. The refresh task is not awaited here;
        // _refreshing prevents overlap.
        _timer.Tick += (_, _) =>
        {
            UpdateCountdown(DateTimeOffset.UtcNow);
            if (++_ticks % 3 == 0) RefreshAsync();
        };
    }

    public bool LocalDisplayAvailable => !_container;
    public bool IsAdmin => _admin();
    public bool ReadOnly => !IsAdmin;
    public bool IsStatic => !Dhcp;
    /// <summary>
    /// Editing needs an admin, a loaded snapshot, no container, no request in flight, no open
    /// review, and no active network or port change.
    /// </summary>
    public bool CanEdit => !_container && IsAdmin && _loaded && !Busy && !PendingActive && !ReviewOpen && PortPending is null;
    public bool CanEditAdapter => CanEdit && SelectedAdapter is not null;
    /// <summary>
    /// Only these four phases block editing; other phases, such as "rolled-back" or "confirmed",
    /// count as finished.
    /// </summary>
    public bool PendingActive => Pending?.Phase is "applying" or "awaiting-confirmation" or "restoring" or "rollback-failed";
    public bool CanApply => IsAdmin && ReviewOpen && !Busy && !PendingActive;
    // The owner can resolve it from their own client; another session gets
    // automatic rollback, never a confirmation for a change it did not review.
    public bool CanConfirm => IsAdmin && !Busy && Pending?.Phase == "awaiting-confirmation" && SecondsLeft > 0 && Pending.Username == _username();
    public bool HasError => !string.IsNullOrWhiteSpace(Error);
    public bool HasNotice => Notice.Length > 0;
    /// <summary>
    /// Requires _loaded so that the empty list before the first response is not reported as "no
    /// adapters".
    /// </summary>
    public bool NoAdapters => _loaded && Adapters.Count == 0;
    /// <summary>
    /// While awaiting confirmation this shows the remaining seconds; in other phases it shows the
    /// pending message, and with no pending change it is empty.
    /// </summary>
    public string Countdown => Pending?.Phase == "awaiting-confirmation"
        ? $"تأیید تغییرات، {PersianDisplay.Digits(SecondsLeft.ToString())} ثانیه تا بازگشت خودکار"
        : Pending?.Message ?? "";
    /// <summary>
    /// Depends on _reviewKind, which is a plain field, so OpenReview raises this property's change
    /// notice itself.
    /// </summary>
    public string ReviewHint => _reviewKind == "exposure"
        ? "این تنظیمات بلافاصله ذخیره می‌شوند."
        : "پس از اعمال، برای حفظ تغییرات ۶۰ ثانیه فرصت دارید؛ در غیر این صورت تنظیمات قبلی بازمی‌گردند.";

    /// <summary>
    /// Called by the host when the screen gains or loses focus; any change restarts or stops
    /// polling.
    /// </summary>
    public void SetActive(bool active)
    {
        _active = active;
        UpdatePolling();
    }

    /// <summary>
    /// Clears all per-session state. The generation bump and the token cancel come first, so
    /// replies still in flight for the old session are discarded instead of being applied after the
    /// reset.
    /// </summary>
    public void SessionChanged()
    {
        _generation++;
        _poll?.Cancel();
        _poll?.Dispose();
        _poll = null;
        _timer.Stop();
        // If the screen was open, this also runs UpdatePolling through OnIsOpenChanged; polling
        // stays off until Open is invoked again.
        IsOpen = false;
        ReviewOpen = false;
        _loaded = false;
        _snapshot = null;
        Pending = null;
        ResetPorts();
        ResetMulti();
        Adapters.Clear();
        SelectedAdapter = null;
        Mappings.Clear();
        Error = null;
        Notice = "";
        Notify();
    }

    /// <summary>
    /// Always tears down the current polling period first, then starts a new one only when the
    /// screen is both active and open. Stopping also closes any open review.
    /// </summary>
    private void UpdatePolling()
    {
        _generation++;
        _poll?.Cancel();
        _poll?.Dispose();
        _poll = null;
        _timer.Stop();
        if (!_active || !IsOpen)
        {
            ReviewOpen = false;
            return;
        }
        // The new token source must exist before RefreshAsync runs, because RefreshAsync returns
        // early when _poll is null.
        _poll = new CancellationTokenSource();
        _timer.Start();
        RefreshAsync();
    }

    [RelayCommand] private void Open() => IsOpen = true;
    [RelayCommand] private void Close() => IsOpen = false;

    partial void OnIsOpenChanged(bool value) => UpdatePolling();
    /// <summary>
    /// Busy feeds most Can* properties and both commands' CanExecute, so every change re-announces
    /// them.
    /// </summary>
    partial void OnBusyChanged(bool value) => Notify();

    partial void OnSelectedAdapterChanged(NetworkAdapterRow? value)
    {
        if (value is not null) LoadEditor(value.Info.Settings ?? new(true, "", "255.255.255.0", "", "", ""));
        SelectedAdapterChangedMulti();
        Notify();
    }

    partial void OnDhcpChanged(bool value) => OnPropertyChanged(nameof(IsStatic));
    partial void OnNoticeChanged(string value) => OnPropertyChanged(nameof(HasNotice));
    partial void OnErrorChanged(string? value) => OnPropertyChanged(nameof(HasError));
    partial void OnReviewOpenChanged(bool value) => Notify();

    partial void OnPendingChanged(NetworkPendingChange? value)
    {
        UpdateCountdown(DateTimeOffset.UtcNow);
        Notify();
    }

    /// <summary>
    /// Fills only the adapter editor fields; hostname and exposure toggles are reloaded separately
    /// in RefreshAsync.
    /// </summary>
    private void LoadEditor(NetworkAdapterSettings config)
    {
        Dhcp = config.Dhcp;
        Address = config.Address;
        Mask = config.Mask;
        Gateway = config.Gateway;
        Dns1 = config.Dns1;
        Dns2 = config.Dns2;
    }

    /// <summary>
    /// The computed properties have no backing observable fields, so they are re-announced here in
    /// bulk and the Apply and Confirm commands re-query CanExecute.
    /// </summary>
    private void Notify()
    {
        NotifyPorts();
        NotifyPresentation();
        NotifyMulti();
        foreach (var name in new[] { nameof(IsAdmin), nameof(ReadOnly), nameof(CanEdit), nameof(CanEditAdapter), nameof(CanApply), nameof(CanConfirm), nameof(PendingActive), nameof(Countdown), nameof(NoAdapters), nameof(LocalDisplayAvailable) }) OnPropertyChanged(name);
        ApplyCommand.NotifyCanExecuteChanged();
        ConfirmCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Rounds up, so a change expiring 12.3 s from now shows 13; once past expiry it clamps to 0,
    /// which makes CanConfirm false. NotifyPorts is called because the port countdown reads the
    /// clock too.
    /// </summary>
    public void UpdateCountdown(DateTimeOffset now)
    {
        NotifyPorts();
        SecondsLeft = Pending?.ExpiresAt is { } expires ? Math.Max(0, (int)Math.Ceiling((expires - now).TotalSeconds)) : 0;
        OnPropertyChanged(nameof(Countdown));
        OnPropertyChanged(nameof(CanConfirm));
        ConfirmCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand]
    public async Task RefreshAsync()
    {
        // Skips when a refresh is already running or polling is off; a skipped call is simply
        // picked up by a later tick.
        if (_refreshing || !_active || !IsOpen || _poll is null) return;
        _refreshing = true;
        // The generation and token are captured before the first await so the stale-reply check
        // below compares against the state at the start.
        var generation = _generation;
        var ct = _poll.Token;
        try
        {
            var system = await _agent.GetSystemAsync();
            _container = system?.IsContainer ?? false;
            var response = await _agent.GetNetworkSettingsAsync(ct);
            // Drops the reply if the session changed or polling restarted while the request was
            // out.
            if (generation != _generation || ct.IsCancellationRequested) return;
            var previousPending = Pending;
            var firstLoad = !_loaded;
            _snapshot = response;
            _loaded = true;
            var selectedName = SelectedAdapter?.Info.Name;
            // First removes rows whose adapter names are missing from the reply, then updates or
            // appends the rest. ToArray copies the list before removal so the collection is not
            // modified while it is being enumerated.
            foreach (var row in Adapters.Where(a => !(response.Adapters ?? []).Any(n => n.Name == a.Info.Name)).ToArray()) Adapters.Remove(row);
            foreach (var info in response.Adapters ?? [])
            {
                var row = Adapters.FirstOrDefault(a => a.Info.Name == info.Name);
                if (row is null) Adapters.Add(new(info)); else row.Update(info);
            }
            // Keeps the previous selection by name and falls back to the first adapter, or to null
            // when there are none. Reassigning the selection reloads the editor through
            // OnSelectedAdapterChanged.
            if (SelectedAdapter is null || !Adapters.Contains(SelectedAdapter)) SelectedAdapter = Adapters.FirstOrDefault(a => a.Info.Name == selectedName) ?? Adapters.FirstOrDefault();
            Pending = response.Pending;
            // A change counts as resolved when it is the same pending id with a new phase that is
            // no longer active. Example: id 7 going from "awaiting-confirmation" to "confirmed" is
            // resolved. A pending change that disappears is not resolved, because its id turns
            // into null.
            var resolved = !firstLoad && previousPending?.Id == Pending?.Id && previousPending?.Phase != Pending?.Phase && !PendingActive;
            // Editor fields are overwritten only on the first load or when a change resolves, so
            // the three-second poll does not wipe what the user is typing.
            if (firstLoad || resolved)
            {
                Hostname = response.Hostname;
                DiscoveryEnabled = response.Discovery?.Enabled ?? true;
                UpnpEnabled = response.Upnp?.Enabled ?? true;
                if (SelectedAdapter is not null) LoadEditor(SelectedAdapter.Info.Settings ?? new(true, "", "255.255.255.0", "", "", ""));
            }
            RefreshMulti(response, firstLoad || resolved);
            // This runs on every poll, so the notice is set again for as long as the agent reports
            // one of these final phases.
            if (Pending?.Phase is "rolled-back" or "confirmed") Notice = Pending.Message;
            DiscoveryMessage = response.Discovery?.Message ?? "وضعیت در دسترس نیست.";
            UpnpMessage = response.Upnp?.Message ?? "وضعیت در دسترس نیست.";
            ExternalIp = string.IsNullOrEmpty(response.Upnp?.ExternalIp) ? "—" : response.Upnp.ExternalIp;
            Mappings.Clear();
            foreach (var mapping in response.Upnp?.Mappings ?? []) Mappings.Add(new(mapping));
            Notify();
            // Ports are fetched after the network settings, using the same token and generation.
            await RefreshPorts(ct, generation);
        }
        catch (OperationCanceledException) { }
        catch (Exception ex) { if (generation == _generation) Error = PendingActive ? "ارتباط با سرویس قطع شد؛ بدون تأیید، تنظیمات خودکار بازمی‌گردند." : ex.Message; }
        finally { _refreshing = false; }
    }

    /// <summary>
    /// These commands are ignored unless the selected adapter can be edited.
    /// </summary>
    [RelayCommand] private void UseDhcp() { if (CanEditAdapter) Dhcp = true; }
    [RelayCommand] private void UseStatic() { if (CanEditAdapter) Dhcp = false; }

    /// <summary>
    /// Trims every field so that surrounding spaces neither fail validation nor get sent.
    /// </summary>
    NetworkAdapterSettings Editor() => new(Dhcp, Address.Trim(), Mask.Trim(), Gateway.Trim(), Dns1.Trim(), Dns2.Trim());

    [RelayCommand]
    private void ReviewAdapter()
    {
        if (!CanEditAdapter) return;
        Error = null;
        var edited = Editor();
        // Checked only in static mode. Address and mask are required; gateway and both DNS fields
        // may be empty, but any value given must pass Ip.
        if (!edited.Dhcp && (!Ip(edited.Address) || !Ip(edited.Mask) || new[] { edited.Gateway, edited.Dns1, edited.Dns2 }.Any(s => s.Length > 0 && !Ip(s))))
        {
            Error = "هر نشانی باید چهار بخش عددی بین ۰ تا ۲۵۵ داشته باشد.";
            return;
        }
        Changes.Clear();
        // An adapter without settings counts as DHCP, the same default that LoadEditor uses.
        var current = SelectedAdapter!.Info.Settings ?? new NetworkAdapterSettings(true, "", "255.255.255.0", "", "", "");
        // The last argument marks values written in Persian rather than Latin addresses or names.
        // The adapter row repeats the name on both sides to give context.
        Add("روش دریافت نشانی", current.Dhcp ? "خودکار" : "دستی", edited.Dhcp ? "خودکار" : "دستی", false);
        Add("کارت شبکه", SelectedAdapter.Info.Name, SelectedAdapter.Info.Name);
        // In DHCP mode the address fields are replaced on either side by the word DHCP, since they
        // do not apply.
        Add("نشانی شبکه", current.Dhcp ? "DHCP" : current.Address, edited.Dhcp ? "DHCP" : edited.Address);
        Add("ماسک شبکه", current.Dhcp ? "DHCP" : current.Mask, edited.Dhcp ? "DHCP" : edited.Mask);
        Add("دروازهٔ شبکه", current.Dhcp ? "DHCP" : current.Gateway, edited.Dhcp ? "DHCP" : edited.Gateway);
        Add("سرور نام اول", current.Dhcp ? "DHCP" : current.Dns1, edited.Dhcp ? "DHCP" : edited.Dns1);
        Add("سرور نام دوم", current.Dhcp ? "DHCP" : current.Dns2, edited.Dhcp ? "DHCP" : edited.Dns2);
        _reviewAdapter = edited;
        _reviewName = SelectedAdapter.Info.Name;
        _reviewKind = "adapter";
        OpenReview();
    }

    [RelayCommand]
    private void ReviewHostname()
    {
        if (!CanEdit) return;
        Error = null;
        // Accepts 1 to 63 ASCII letters, digits or hyphens with no hyphen at either end. "cam-01"
        // passes; "-cam" and "cam_1" fail.
        var name = Hostname.Trim();
        if (name.Length is < 1 or > 63 || !Regex.IsMatch(name, "^[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?$"))
        {
            Error = "نام دستگاه باید ۱ تا ۶۳ حرف لاتین، رقم یا خط تیره باشد و با خط تیره شروع یا تمام نشود.";
            return;
        }
        Changes.Clear();
        // _snapshot is set at the same time as _loaded, which CanEdit requires, so it is non-null
        // here.
        Add("نام دستگاه", _snapshot!.Hostname, name);
        _reviewHostname = name;
        _reviewKind = "hostname";
        OpenReview();
    }

    [RelayCommand]
    private void ReviewExposure()
    {
        string On(bool value) => value ? "روشن" : "خاموش";
        if (!CanEdit) return;
        Error = null;
        Changes.Clear();
        // A missing status counts as enabled, the same default RefreshAsync uses when it loads the
        // toggles.
        Add("دیده شدن در دستگاه‌های دیگر", On(_snapshot!.Discovery?.Enabled ?? true), On(DiscoveryEnabled), false);
        Add("باز کردن خودکار پورت‌ها", On(_snapshot.Upnp?.Enabled ?? true), On(UpnpEnabled), false);
        // In ApplyAsync this kind takes the final else branch, returns no pending change and so
        // needs no confirmation.
        _reviewExposure = new NetworkExposureSettings(DiscoveryEnabled, UpnpEnabled);
        _reviewKind = "exposure";
        OpenReview();
    }

    /// <summary>
    /// Empty values are shown as a dash. latin defaults to true for addresses, names and numbers.
    /// </summary>
    private void Add(string label, string before, string after, bool latin = true) => Changes.Add(new(label, before.Length == 0 ? "—" : before, after.Length == 0 ? "—" : after, latin));
    /// <summary>
    /// ReviewHint is announced before the dialog opens because it reads the _reviewKind set just
    /// before this call.
    /// </summary>
    private void OpenReview() { OnPropertyChanged(nameof(ReviewHint)); ReviewOpen = true; }
    /// <summary>
    /// While a request is in flight the dialog cannot be cancelled, so it stays open until
    /// ApplyAsync clears it.
    /// </summary>
    [RelayCommand] private void CancelReview() { if (!Busy) ReviewOpen = false; }

    [RelayCommand(CanExecute = nameof(CanApply))]
    private async Task ApplyAsync()
    {
        // Re-checked because the command can still be called directly between a state change and
        // the CanExecute re-query.
        if (!CanApply) return;
        Busy = true;
        Error = null;
        var generation = _generation;
        try
        {
            NetworkPendingChange? pending = null;
            PortChange? portChange = null;
            // Dispatches on the kind stored by the last review. Exposure and any unlisted kind
            // fall through to the final else.
            if (_reviewKind == "adapter") pending = await _agent.SetNetworkAdapterAsync(_reviewName, _reviewAdapter!);
            else if (_reviewKind == "hostname") pending = await _agent.SetNetworkHostnameAsync(_reviewHostname);
            else if (_reviewKind == "ports") portChange = await _agent.SetPortsAsync(_reviewPorts);
            else if (_reviewKind is "roles" or "routes" or "wifi" or "wifi-forget") pending = await ApplyMultiAsync();
            else await _agent.SetNetworkExposureAsync(_reviewExposure!);
            // If the session changed during the request, the UI updates are skipped; finally still
            // clears Busy and the refresh below still runs.
            if (generation != _generation) return;
            if (_reviewKind == "ports") PortPending = portChange;
            Pending = pending;
            ReviewOpen = false;
            // The notice depends on whether a pending change came back. The ports message then
            // overrides it for that kind.
            Notice = pending is null ? "تنظیمات شناسایی و دسترسی ذخیره شدند." : "در حال اعمال تنظیمات؛ تا تأیید نهایی در این صفحه بمانید.";
            if (_reviewKind == "ports")
                Notice = "پس از اتصال به نشانی جدید، پورت‌ها را پیش از پایان مهلت تأیید کنید.";
            AppliedMulti();
        }
        catch (Exception ex) { if (generation == _generation) Error = ex.Message; }
        finally { Busy = false; }
        // Outside the try, so a fresh snapshot is also fetched after a failed request.
        await RefreshAsync();
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task ConfirmAsync()
    {
        if (!CanConfirm) return;
        Busy = true;
        Error = null;
        var generation = _generation;
        try
        {
            // CanConfirm guarantees that Pending is present and belongs to this user.
            await _agent.ConfirmNetworkAsync(Pending!.Id);
            if (generation == _generation) Notice = "تنظیمات شبکه تأیید شدند.";
        }
        catch (Exception ex) { if (generation == _generation) Error = ex.Message; }
        finally { Busy = false; }
        await RefreshAsync();
    }

    private static bool Ip(string value)
    {
        var parts = value.Split('.');
        return parts.Length == 4 && parts.All(v => v.Length is >= 1 and <= 3 && v.All(c => c is >= '0' and <= '9') && byte.TryParse(v, out _));
    }

    // ----- Wi-Fi, routes and camera network role ---------------------

    private static readonly NetworkSecurityOption[] SecurityOptions =
    [
        new("auto", "WPA2 / WPA3 (خودکار)"),
        new("wpa2", "WPA2"),
        new("wpa3", "WPA3"),
        new("open", "باز، بدون رمز"),
    ];

    /// <summary>
    /// Uplink and camera lists start with an empty-name entry meaning automatic or none;
    /// RouteAdapters lists only real adapters.
    /// </summary>
    public ObservableCollection<NetworkRoleOption> UplinkOptions { get; } = [];
    public ObservableCollection<NetworkRoleOption> CameraOptions { get; } = [];
    /// <summary>
    /// A local draft of the route table. Edits stay here until ReviewRoutes and ApplyAsync send the
    /// whole array.
    /// </summary>
    public ObservableCollection<NetworkRouteRow> RouteDrafts { get; } = [];
    public ObservableCollection<NetworkRoleOption> RouteAdapters { get; } = [];
    public ObservableCollection<NetworkWifiRow> WifiNetworks { get; } = [];
    public IReadOnlyList<NetworkSecurityOption> WifiSecurities => SecurityOptions;

    [ObservableProperty] private NetworkRoleOption? _selectedUplink;
    [ObservableProperty] private NetworkRoleOption? _selectedCamera;
    [ObservableProperty] private string _routeDestination = "";
    [ObservableProperty] private string _routeGateway = "";
    [ObservableProperty] private string _routeMetric = "100";
    [ObservableProperty] private NetworkRoleOption? _routeAdapter;
    [ObservableProperty] private NetworkRouteRow? _editingRoute;
    [ObservableProperty] private bool _routesDirty;
    [ObservableProperty] private bool _scanning;
    [ObservableProperty] private string _wifiSsid = "";
    [ObservableProperty] private string _wifiPassword = "";
    [ObservableProperty] private bool _wifiHidden;
    /// <summary>
    /// Starts on the first option, "auto".
    /// </summary>
    [ObservableProperty] private NetworkSecurityOption _wifiSecurity = SecurityOptions[0];
    [ObservableProperty] private NetworkWifiRow? _selectedWifiNetwork;
    [ObservableProperty] private string _wifiMessage = "";

    private NetworkRolesRequest? _reviewRoles;
    private NetworkRoute[]? _reviewRoutes;
    private NetworkWifiConnectRequest? _reviewWifi;

    public bool SelectedIsWireless => SelectedAdapter?.IsWireless ?? false;
    public bool HasMultipleAdapters => Adapters.Count > 1;
    public bool CanScanWifi => CanEditAdapter && SelectedIsWireless && !Scanning;
    /// <summary>
    /// Forgetting needs a wireless adapter with a configured SSID.
    /// </summary>
    public bool CanForgetWifi => CanEditAdapter && SelectedIsWireless && SelectedAdapter!.Info.Wifi?.ConfiguredSsid is { Length: > 0 };
    public bool NoRoutes => RouteDrafts.Count == 0;
    public bool HasWifiNetworks => WifiNetworks.Count > 0;
    public string WifiScanLabel => Scanning && SelectedIsWireless ? "در حال جست‌وجو…"
        : HasWifiNetworks ? "جست‌وجوی دوباره" : "جست‌وجوی شبکه‌ها";
    public bool WifiNeedsPassword => WifiSecurity.Value != "open";
    public string RouteEditLabel => EditingRoute is null ? "افزودن مسیر" : "به‌روزرسانی مسیر";
    /// <summary>
    /// An empty adapter name means the role is unassigned, which gives the four combinations below.
    /// </summary>
    public string RolesSummary => _snapshot is null ? ""
        : (_snapshot.UplinkAdapter, _snapshot.CameraAdapter) switch
        {
            ("", "") => "همهٔ کارت‌ها خودکار؛ کارت سیمی برای اینترنت اولویت دارد.",
            ("", _) => "دوربین‌ها روی " + _snapshot.CameraAdapter + "؛ اینترنت از کارت‌های دیگر.",
            (_, "") => "خروجی اینترنت و سرویس‌های بیرونی فقط از " + _snapshot.UplinkAdapter + ".",
            _ => $"اینترنت و ابر از {_snapshot.UplinkAdapter}؛ دوربین‌ها روی {_snapshot.CameraAdapter}.",
        };

    partial void OnEditingRouteChanged(NetworkRouteRow? value) => OnPropertyChanged(nameof(RouteEditLabel));
    partial void OnScanningChanged(bool value) => NotifyMulti();

    /// <summary>
    /// Re-announces the computed Wi-Fi, route and role properties, which have no backing fields.
    /// </summary>
    private void NotifyMulti()
    {
        foreach (var name in new[]
        {
            nameof(SelectedIsWireless), nameof(HasMultipleAdapters), nameof(CanScanWifi),
            nameof(CanForgetWifi), nameof(NoRoutes), nameof(HasWifiNetworks), nameof(WifiScanLabel),
            nameof(RolesSummary), nameof(WifiNeedsPassword),
        }) OnPropertyChanged(name);
    }

    /// <summary>Resets everything a session may have left behind.</summary>
    private void ResetMulti()
    {
        UplinkOptions.Clear();
        CameraOptions.Clear();
        RouteDrafts.Clear();
        RouteAdapters.Clear();
        WifiNetworks.Clear();
        SelectedUplink = SelectedCamera = null;
        EditingRoute = null;
        RoutesDirty = false;
        WifiPassword = WifiSsid = WifiMessage = "";
    }

    /// <summary>Different adapter, different configured network: the editor
    /// must not show network A's SSID over a button that replaces network B.</summary>
    private void SelectedAdapterChangedMulti()
    {
        WifiNetworks.Clear();
        WifiMessage = WifiPassword = "";
        WifiHidden = false;
        // Prefills the SSID with the adapter's configured network, or leaves it empty when there
        // is none.
        WifiSsid = SelectedAdapter?.Info.Wifi?.ConfiguredSsid ?? "";
        NotifyMulti();
    }

    /// <summary>
    /// With reload set, the role selections and route drafts are rebuilt from the response even if
    /// the user has changed them.
    /// </summary>
    private void RefreshMulti(NetworkSettingsResponse response, bool reload)
    {
        var adapters = response.Adapters ?? [];
        // Sync leaves the lists alone when nothing changed, so the dropdown selections are not
        // reset by every poll.
        Sync(UplinkOptions, [new("", "خودکار (همهٔ کارت‌ها)"), .. adapters.Select(a => new NetworkRoleOption(a.Name, Label(a)))]);
        Sync(CameraOptions, [new("", "بدون کارت دوربین"), .. adapters.Select(a => new NetworkRoleOption(a.Name, Label(a)))]);
        Sync(RouteAdapters, adapters.Select(a => new NetworkRoleOption(a.Name, Label(a))).ToArray());
        // Selections are also set when nothing is selected yet. Index 0 exists because both lists
        // always start with the empty-name entry.
        if (reload || SelectedUplink is null || SelectedCamera is null)
        {
            SelectedUplink = UplinkOptions.FirstOrDefault(o => o.Name == response.UplinkAdapter) ?? UplinkOptions[0];
            SelectedCamera = CameraOptions.FirstOrDefault(o => o.Name == response.CameraAdapter) ?? CameraOptions[0];
        }
        // Unsaved route drafts survive polling; a reload discards them along with any route being
        // edited.
        if (reload || !RoutesDirty)
        {
            RouteDrafts.Clear();
            foreach (var route in response.Routes ?? []) RouteDrafts.Add(new(route));
            RoutesDirty = false;
            EditingRoute = null;
        }
        // Sets the route adapter only when none is chosen, preferring the camera adapter and
        // otherwise the first one.
        RouteAdapter ??= RouteAdapters.FirstOrDefault(o => o.Name == response.CameraAdapter) ?? RouteAdapters.FirstOrDefault();
        NotifyMulti();
    }

    internal static string Label(NetworkAdapterDetails adapter) =>
        adapter.Name + " · " + (adapter.Kind == "wireless" ? "بی\u200Cسیم" : "سیمی");

    /// <summary>Replaces a target only when its contents actually changed. An
    /// unconditional Clear+re-add would rebuild a collection the dropdown just
    /// bound, snapping the user's selection back on every snapshot.</summary>
    private static void Sync(ObservableCollection<NetworkRoleOption> target, NetworkRoleOption[] values)
    {
        // Compares element by element in order; any difference triggers a full rebuild.
        if (target.SequenceEqual(values)) return;
        target.Clear();
        foreach (var value in values) target.Add(value);
    }

    [RelayCommand]
    private void ReviewRoles()
    {
        if (!CanEdit || _snapshot is null) return;
        Error = null;
        var uplink = SelectedUplink?.Name ?? "";
        var camera = SelectedCamera?.Name ?? "";
        // Both roles empty is allowed, but naming the same adapter for both is rejected: "eth0"
        // and "eth0" fails, "" and "" passes.
        if (uplink.Length > 0 && uplink == camera)
        {
            Error = "یک کارت نمی‌تواند هم کارت اینترنت و هم کارت دوربین باشد.";
            return;
        }
        Changes.Clear();
        Add("کارت اینترنت و سرویس‌های بیرونی", _snapshot.UplinkAdapter.Length == 0 ? "خودکار" : _snapshot.UplinkAdapter, uplink.Length == 0 ? "خودکار" : uplink);
        Add("کارت دوربین‌ها", _snapshot.CameraAdapter.Length == 0 ? "ندارد" : _snapshot.CameraAdapter, camera.Length == 0 ? "ندارد" : camera);
        _reviewRoles = new NetworkRolesRequest(uplink, camera);
        _reviewKind = "roles";
        OpenReview();
    }

    [RelayCommand]
    private void SaveRoute()
    {
        if (!CanEdit) return;
        Error = null;
        // The destination is typed by hand, so Persian or Arabic-Indic digits are converted before
        // it is parsed.
        var destination = LatinDigits(RouteDestination.Trim());
        var gateway = RouteGateway.Trim();
        if (!Cidr(destination))
        {
            Error = "محدودهٔ مقصد باید به شکل 10.20.0.0/16 باشد.";
            return;
        }
        // Require the network base so the pending entry, the draft row and
        // the confirmed route render the same CIDR.
        var aligned = Aligned(destination);
        if (aligned is not null && aligned != destination)
        {
            Error = "محدوده با پیشوند هم‌خوان نیست؛ نشانی شبکه " + aligned + " است.";
            return;
        }
        if (gateway.Length > 0 && !Ip(gateway))
        {
            Error = "دروازه باید چهار بخش عددی بین ۰ تا ۲۵۵ داشته باشد.";
            return;
        }
        // NumberStyles.None rejects signs, spaces and separators, and the upper bound gives 0 to
        // 65535. "-5", "1,000" and "70000" all fail, as do values too large for int.
        if (!int.TryParse(LatinDigits(RouteMetric.Trim()), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var metric) || metric > 65535)
        {
            Error = "وزن مسیر باید عددی بین ۰ تا ۶۵۵۳۵ باشد.";
            return;
        }
        if (RouteAdapter is null)
        {
            Error = "کارت شبکهٔ مسیر را انتخاب کنید.";
            return;
        }
        var route = new NetworkRoute(destination, gateway, metric, RouteAdapter.Name);
        // Two routes may share a destination only with different metrics; the row being edited is
        // left out of the check.
        if (RouteDrafts.Any(r => r != EditingRoute && r.Info.Destination == route.Destination && r.Info.Metric == route.Metric))
        {
            Error = "مسیری با همین مقصد و وزن وجود دارد.";
            return;
        }
        var editing = EditingRoute;
        // An edited route replaces its row at the same index, so the table order is kept.
        if (editing is not null) RouteDrafts[RouteDrafts.IndexOf(editing)] = new(route);
        else RouteDrafts.Add(new(route));
        RouteDestination = RouteGateway = "";
        RouteMetric = "100";
        EditingRoute = null;
        // Marking the drafts dirty keeps RefreshMulti from overwriting them on the next poll.
        RoutesDirty = true;
        NotifyMulti();
    }

    /// <summary>
    /// Copies the row into the form. If the row's adapter is no longer listed, the current route
    /// adapter is kept.
    /// </summary>
    [RelayCommand]
    private void EditRoute(NetworkRouteRow? row)
    {
        if (!CanEdit || row is null) return;
        EditingRoute = row;
        RouteDestination = row.Info.Destination;
        RouteGateway = row.Info.Gateway;
        RouteMetric = row.Info.Metric.ToString(System.Globalization.CultureInfo.InvariantCulture);
        RouteAdapter = RouteAdapters.FirstOrDefault(o => o.Name == row.Info.Adapter) ?? RouteAdapter;
    }

    [RelayCommand]
    private void DeleteRoute(NetworkRouteRow? row)
    {
        if (!CanEdit || row is null) return;
        RouteDrafts.Remove(row);
        if (EditingRoute == row) EditingRoute = null;
        RoutesDirty = true;
        NotifyMulti();
    }

    /// <summary>
    /// Does not need CanEdit, only that no request is in flight. Reloading also resets the uplink
    /// and camera selections.
    /// </summary>
    [RelayCommand]
    private void ResetRoutes()
    {
        if (_snapshot is null || Busy) return;
        RoutesDirty = false;
        RefreshMulti(_snapshot, true);
    }

    [RelayCommand]
    private void ReviewRoutes()
    {
        if (!CanEdit || _snapshot is null) return;
        Error = null;
        Changes.Clear();
        var before = _snapshot.Routes ?? [];
        var after = RouteDrafts.Select(r => r.Info).ToArray();
        // Routes are compared by equality. A changed route appears twice: once as a removal of the
        // old entry and once as a row that shows the old and new description.
        foreach (var removed in before.Where(b => !after.Contains(b))) Add("حذف مسیر", removed.Destination, "—");
        foreach (var added in after.Where(a => !before.Contains(a)))
        {
            var old = before.FirstOrDefault(b => b.Destination == added.Destination);
            Add("مسیر " + added.Destination, old is null ? "—" : NetworkRouteRow.Describe(old), NetworkRouteRow.Describe(added));
        }
        // With no difference, no review opens and only a notice is shown.
        if (Changes.Count == 0)
        {
            Notice = "جدول مسیرها تغییری نکرده است.";
            return;
        }
        _reviewRoutes = after;
        _reviewKind = "routes";
        OpenReview();
    }

    [RelayCommand]
    private async Task ScanWifiAsync()
    {
        if (!CanScanWifi) return;
        // The adapter name is captured so that results are dropped if the user selects another
        // adapter during the scan.
        var adapter = SelectedAdapter!.Info.Name;
        var generation = _generation;
        Scanning = true;
        Error = null;
        WifiMessage = "در حال جست‌وجوی شبکه‌ها…";
        try
        {
            var networks = await _agent.ScanWifiAsync(adapter);
            if (generation != _generation || SelectedAdapter?.Info.Name != adapter) return;
            // The current SSID is marked only when the adapter reports it is connected.
            var current = SelectedAdapter?.WifiConnected == true ? SelectedAdapter.Info.Wifi?.Ssid : null;
            WifiNetworks.Clear();
            // Sorts the connected network first, then known networks, then by descending quality.
            foreach (var network in networks.OrderByDescending(n => n.Ssid == current).ThenByDescending(n => n.Known).ThenByDescending(n => n.Quality))
                WifiNetworks.Add(new(network, current is { Length: > 0 } && network.Ssid == current));
            NotifyMulti();
            WifiMessage = networks.Length == 0 ? "شبکه‌ای پیدا نشد؛ برای شبکهٔ پنهان نام آن را بنویسید." : PersianDisplay.Digits(networks.Length.ToString()) + " شبکه پیدا شد.";
        }
        catch (Exception ex)
        {
            if (generation == _generation) { Error = ex.Message; WifiMessage = ""; }
        }
        finally { Scanning = false; }
    }

    /// <summary>Choosing a network from the scan list prefills everything a
    /// user would otherwise retype; the selection is only a convenience.</summary>
    partial void OnSelectedWifiNetworkChanged(NetworkWifiRow? value)
    {
        if (value is null) return;
        WifiSsid = value.Info.Ssid;
        WifiHidden = false;
        WifiPassword = "";
        // Scan security "open" and "wpa3" map to their own options; anything else, including WPA2,
        // maps to "auto". Each of these values exists in SecurityOptions, so First finds a match.
        WifiSecurity = SecurityOptions.First(s => s.Value == value.Info.Security switch { "open" => "open", "wpa3" => "wpa3", _ => "auto" });
    }

    partial void OnWifiSecurityChanged(NetworkSecurityOption value)
    {
        // Open networks take no password, so any typed password is cleared.
        if (value.Value == "open") WifiPassword = "";
        OnPropertyChanged(nameof(WifiNeedsPassword));
    }

    [RelayCommand]
    private void ReviewWifi()
    {
        if (!CanEditAdapter || !SelectedIsWireless) return;
        Error = null;
        var ssid = WifiSsid.Trim();
        // The limit is 32 bytes of UTF-8, not 32 characters. A 20-character name in a script that
        // takes two bytes per character is 40 bytes and is rejected.
        if (ssid.Length is 0 or > 32 || System.Text.Encoding.UTF8.GetByteCount(ssid) > 32)
        {
            Error = "نام شبکهٔ بی‌سیم باید ۱ تا ۳۲ بایت باشد.";
            return;
        }
        // WPA passphrases are limited to printable ASCII characters.
        if (WifiNeedsPassword && (WifiPassword.Length is < 8 or > 63 || WifiPassword.Any(c => c is < (char)32 or > (char)126)))
        {
            Error = "رمز شبکهٔ بی‌سیم باید ۸ تا ۶۳ نویسهٔ لاتین (حرف، رقم یا نماد) باشد.";
            return;
        }
        var wifi = SelectedAdapter!.Info.Wifi;
        Changes.Clear();
        Add("کارت بی‌سیم", SelectedAdapter.Info.Name, SelectedAdapter.Info.Name);
        Add("شبکه", wifi?.ConfiguredSsid ?? "", ssid + (WifiHidden ? " (پنهان)" : ""), false);
        Add("امنیت", "", WifiSecurity.Label, false);
        // The password is masked in the review and the before column stays empty, since the old
        // values are not shown.
        Add("رمز", "", WifiNeedsPassword ? "••••••••" : "ندارد", false);
        // Open networks are sent with an empty password whatever the field holds.
        _reviewWifi = new NetworkWifiConnectRequest(ssid, WifiNeedsPassword ? WifiPassword : "", WifiHidden, WifiSecurity.Value);
        _reviewName = SelectedAdapter.Info.Name;
        _reviewKind = "wifi";
        OpenReview();
    }

    [RelayCommand]
    private void ReviewWifiForget()
    {
        if (!CanForgetWifi) return;
        Error = null;
        Changes.Clear();
        Add("شبکهٔ ذخیره‌شده", SelectedAdapter!.Info.Wifi!.ConfiguredSsid, "حذف و قطع اتصال", false);
        _reviewName = SelectedAdapter.Info.Name;
        _reviewKind = "wifi-forget";
        OpenReview();
    }

    /// <summary>
    /// Sends the request stored for the multi-adapter kinds; any other kind yields null.
    /// </summary>
    private async Task<NetworkPendingChange?> ApplyMultiAsync() => _reviewKind switch
    {
        "roles" => await _agent.SetNetworkRolesAsync(_reviewRoles!),
        "routes" => await _agent.SetNetworkRoutesAsync(_reviewRoutes!),
        "wifi" => await _agent.ConnectWifiAsync(_reviewName, _reviewWifi!),
        "wifi-forget" => await _agent.ForgetWifiAsync(_reviewName),
        _ => null,
    };

    private void AppliedMulti()
    {
        // The Wi-Fi password is cleared from both the field and the stored request once it has
        // been sent.
        if (_reviewKind == "wifi") { WifiPassword = ""; _reviewWifi = null; Notice = "در حال اتصال به شبکهٔ بی‌سیم؛ تا تأیید نهایی در این صفحه بمانید."; }
        if (_reviewKind == "routes") RoutesDirty = false;
    }

    /// <summary>
    /// Maps U+06F0–U+06F9 and U+0660–U+0669 to ASCII 0–9 and leaves other characters alone, so
    /// "۱۲/۸" becomes "12/8".
    /// </summary>
    private static string LatinDigits(string value) =>
        new(value.Select(c => c is >= '\u06f0' and <= '\u06f9' ? (char)('0' + c - '\u06f0') : c is >= '\u0660' and <= '\u0669' ? (char)('0' + c - '\u0660') : c).ToArray());

    /// <summary>The aligned network base of a CIDR. Alignment is enforced
    /// before the request is built.</summary>
    private static string? Aligned(string cidr)
    {
        // Relies on Cidr having passed, so the parses here cannot fail.
        var parts = cidr.Split('/');
        var prefix = int.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
        var bits = parts[0].Split('.').Aggregate(0u, (a, p) => (a << 8) | uint.Parse(p, System.Globalization.CultureInfo.InvariantCulture));
        // Prefix 0 gets its own branch because C# masks a uint shift count to 5 bits, so shifting
        // by 32 would leave all bits set. /16 gives 0xFFFF0000.
        var mask = prefix == 0 ? 0 : uint.MaxValue << (32 - prefix);
        var masked = bits & mask;
        var dotted = string.Join('.', Enumerable.Range(0, 4).Select(i => (masked >> (24 - 8 * i)) & 255));
        return $"{dotted}/{prefix}";
    }

    private static bool Cidr(string value)
    {
        var parts = value.Split('/');
        // The prefix must be one or two ASCII digits from 1 to 32, so "/0" and "/33" are rejected.
        return parts.Length == 2 && Ip(parts[0]) && parts[1].Length is 1 or 2 && parts[1].All(char.IsAsciiDigit)
            && int.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) is >= 1 and <= 32;
    }

    [RelayCommand]
    private void OpenPorts()
    {
        // Opens the screen and flags the ports section as requested.
        IsOpen = true;
        PortsRequested = true;
    }

    // ----- Service ports ---------------------

    [ObservableProperty] private bool _portsRequested;
    /// <summary>
    /// False until the first successful ports reply; CanEditPorts requires it.
    /// </summary>
    private bool _portsLoaded;
    [ObservableProperty] private bool _onvifEnabled;
    [ObservableProperty] private PortChange? _portPending;
    /// <summary>
    /// Saved and reviewed ports start from these defaults until the first ports reply replaces
    /// _savedPorts.
    /// </summary>
    private PortSettings _savedPorts = new(80, 443, 8787, 554, 8080, true, false, true, 5900, true);
    private PortSettings _reviewPorts = new(80, 443, 8787, 554, 8080, true, false, true, 5900, true);
    [ObservableProperty] private string _httpPort = "80";
    [ObservableProperty] private string _httpsPort = "443";
    [ObservableProperty] private string _discoveryPort = "8787";
    [ObservableProperty] private string _rtspPort = "554";
    [ObservableProperty] private string _onvifPort = "8080";
    [ObservableProperty] private bool _rtspEnabled = true;
    [ObservableProperty] private bool _webEnabled = true;
    [ObservableProperty] private string _vncPort = "5900";
    [ObservableProperty] private bool _vncEnabled = true;
    [ObservableProperty] private string _portsMessage = "";

    public string VncHint => $"نشانی VNC: {PortHost}:{_savedPorts.Vnc}. رمز VNC همان رمز حساب مدیر است. VNC فقط ۸ نویسهٔ اول رمز را بررسی می\u200Cکند. رمز هر مدیر پس از اولین ورود او به\u200Cروز می\u200Cشود.";
    public bool CanEditPorts => IsAdmin && _loaded && !Busy && !PendingActive && !ReviewOpen && _portsLoaded && PortPending is null;
    /// <summary>
    /// Reads the clock directly; the per-second NotifyPorts in UpdateCountdown keeps it current.
    /// </summary>
    public bool CanConfirmPorts => IsAdmin && !Busy && PortPending is { Phase: "awaiting-confirmation" } change
        && change.Username == _username() && change.ExpiresAt > DateTimeOffset.UtcNow;
    public bool HasPortPending => PortPending is not null;
    /// <summary>
    /// The cast truncates, so 12.7 s shows as 12, while SecondsLeft rounds up.
    /// </summary>
    public string PortCountdown => PortPending is { } change
        ? "تأیید پورت\u200Cها، " + PersianDisplay.Digits(Math.Max(0, (int)(change.ExpiresAt - DateTimeOffset.UtcNow).TotalSeconds).ToString()) + " ثانیه تا بازگشت خودکار"
        : "";

    private string PortHost => UiPlatform.IsBrowser
        ? _agent.ServiceAddress.Host
        : SelectedAdapter?.Info.Addresses?.FirstOrDefault(a => a.Contains('.'))?.Split('/')[0] ?? _snapshot?.Hostname ?? "gallenia";

    public string RtspAddress => $"rtsp://{PortHost}:{_savedPorts.Rtsp}/live/1/main";
    public string OnvifAddress => $"http://{PortHost}:{_savedPorts.Onvif}/onvif/device_service";
    /// <summary>
    /// Shows the pending change's target HTTPS port if there is one, otherwise the port from the
    /// last review.
    /// </summary>
    public string NewWebAddress => new UriBuilder("https", PortHost, (PortPending?.After ?? _reviewPorts).Https).Uri.AbsoluteUri;
    public bool WebAddressChanges => PortPending is { } change && (change.Before.Https != change.After.Https || change.Before.Http != change.After.Http);
    public string PortsHint => WebEnabled
        ? "برای اتصال، یک\u200Cبار با حساب خود وارد دستگاه شوید. نشانی\u200Cها بدون نام کاربری و رمز نمایش داده می\u200Cشوند."
        : "با خاموش\u200Cکردن پنل وب، فقط از نمایشگر متصل به دستگاه می\u200Cتوان تغییر را تأیید کرد؛ در غیر این صورت پس از ۶۰ ثانیه به حالت قبل برمی\u200Cگردد.";

    partial void OnWebEnabledChanged(bool value) => OnPropertyChanged(nameof(PortsHint));

    /// <summary>
    /// Both notify sets are raised because a port change affects the port properties and the
    /// general Can* flags.
    /// </summary>
    partial void OnPortPendingChanged(PortChange? value)
    {
        NotifyPorts();
        Notify();
    }

    private void NotifyPorts()
    {
        foreach (var name in new[]
        {
            nameof(CanEditPorts), nameof(CanConfirmPorts), nameof(HasPortPending), nameof(PortCountdown),
            nameof(RtspAddress), nameof(OnvifAddress), nameof(NewWebAddress), nameof(WebAddressChanges), nameof(VncHint),
        }) OnPropertyChanged(name);
    }

    /// <summary>
    /// Ports are reloaded from the next reply once the loaded flag is cleared.
    /// </summary>
    private void ResetPorts()
    {
        _portsLoaded = false;
        PortPending = null;
    }

    /// <summary>
    /// Errors are swallowed, so a failed fetch leaves the previous ports state and messages as they
    /// were.
    /// </summary>
    private async Task RefreshPorts(CancellationToken ct, int generation)
    {
        try
        {
            var response = await _agent.GetPortsAsync(ct);
            if (response.Settings is null) return;
            if (ct.IsCancellationRequested || generation != _generation) return;
            // Fields are reloaded only on first load or when a pending port change has just
            // disappeared, so edits survive ordinary polls.
            var reload = !_portsLoaded || (PortPending is not null && response.Pending is null);
            _savedPorts = response.Settings;
            PortPending = response.Pending;
            PortsMessage = response.Message;
            if (reload)
            {
                HttpPort = _savedPorts.Http.ToString();
                HttpsPort = _savedPorts.Https.ToString();
                DiscoveryPort = _savedPorts.Discovery.ToString();
                RtspPort = _savedPorts.Rtsp.ToString();
                OnvifPort = _savedPorts.Onvif.ToString();
                RtspEnabled = _savedPorts.RtspEnabled;
                WebEnabled = _savedPorts.WebEnabled;
                OnvifEnabled = _savedPorts.OnvifEnabled;
                VncPort = _savedPorts.Vnc.ToString();
                VncEnabled = _savedPorts.VncEnabled;
            }
            _portsLoaded = true;
            NotifyPorts();
        }
        catch (OperationCanceledException) { }
        catch (Exception) { }
    }

    /// <summary>
    /// A parse or validation failure that throws ArgumentException becomes the Error text and the
    /// review does not open.
    /// </summary>
    [RelayCommand]
    private void ReviewPorts()
    {
        if (!CanEditPorts) return;
        Error = null;
        try
        {
            var edited = new PortSettings(PortSettings.Parse(HttpPort), PortSettings.Parse(HttpsPort), PortSettings.Parse(DiscoveryPort),
                PortSettings.Parse(RtspPort), PortSettings.Parse(OnvifPort), RtspEnabled, OnvifEnabled, WebEnabled, PortSettings.Parse(VncPort), VncEnabled);
            edited.Validate(8554);
            // Stored before the rows are built because NewWebAddress, used in the last row, reads
            // _reviewPorts.
            _reviewPorts = edited;
            _reviewKind = "ports";
            Changes.Clear();
            Add("وب", _savedPorts.Http.ToString(), edited.Http.ToString());
            Add("وب امن", _savedPorts.Https.ToString(), edited.Https.ToString());
            Add("شناسایی", _savedPorts.Discovery.ToString(), edited.Discovery.ToString());
            Add("RTSP", _savedPorts.Rtsp.ToString(), edited.Rtsp.ToString());
            Add("ONVIF", _savedPorts.Onvif.ToString(), edited.Onvif.ToString());
            Add("پنل وب", _savedPorts.WebEnabled ? "روشن" : "خاموش", edited.WebEnabled ? "روشن" : "خاموش", false);
            Add("سرویس تصویر", _savedPorts.RtspEnabled ? "روشن" : "خاموش", edited.RtspEnabled ? "روشن" : "خاموش", false);
            Add("اتصال به دستگاه\u200Cهای دیگر", _savedPorts.OnvifEnabled ? "روشن" : "خاموش", edited.OnvifEnabled ? "روشن" : "خاموش", false);
            Add("VNC", _savedPorts.Vnc.ToString(), edited.Vnc.ToString());
            Add("نمایش و کنترل از راه دور (VNC)", _savedPorts.VncEnabled ? "روشن" : "خاموش", edited.VncEnabled ? "روشن" : "خاموش", false);
            Add("نشانی وب امن", new UriBuilder("https", PortHost, _savedPorts.Https).Uri.AbsoluteUri, NewWebAddress);
            OpenReview();
            // Re-announces NewWebAddress and the related properties now that _reviewPorts holds
            // the new values.
            NotifyPorts();
        }
        catch (ArgumentException ex) { Error = ex.Message; }
    }

    [RelayCommand]
    private async Task ConfirmPortsAsync()
    {
        // CanConfirmPorts guarantees an awaiting port change owned by this user that has not
        // expired yet.
        if (!CanConfirmPorts) return;
        Busy = true;
        Error = null;
        var generation = _generation;
        try
        {
            await _agent.ConfirmPortsAsync(PortPending!.Id);
            if (generation == _generation) Notice = "پورت\u200Cها تأیید شدند.";
        }
        catch (Exception ex) { if (generation == _generation) Error = ex.Message; }
        finally { Busy = false; }
        await RefreshAsync();
    }

    // ----- Status presentation ---------------------

    public string PrimaryIp => _snapshot?.Adapters?.FirstOrDefault(a => a.Primary)?.Addresses?.FirstOrDefault()?.Split('/')[0] ?? "—";
    /// <summary>
    /// True only when an adapter is marked primary and its link is up.
    /// </summary>
    public bool PrimaryConnected => _snapshot?.Adapters?.Any(a => a.Primary && a.LinkUp) ?? false;
    public string PrimaryLink => PrimaryConnected ? "متصل" : "بدون اتصال اصلی";

    /// <summary>
    /// Patterns are checked in order: a missing status, then disabled, then not listening.
    /// </summary>
    public string DiscoveryStatusText => _snapshot?.Discovery switch
    {
        null => "در انتظار وضعیت",
        { Enabled: false } => "خاموش",
        { Listening: false } => "در انتظار شبکه",
        _ => "قابل شناسایی",
    };

    public bool DiscoveryReady => _snapshot?.Discovery is { Enabled: true, Listening: true };

    public string DiscoverySummaryText => _snapshot?.Discovery switch
    {
        null => "نامشخص",
        { Enabled: true } => "روشن",
        _ => "خاموش",
    };

    /// <summary>
    /// The checks run in order, so a single failed mapping reports an error even when other
    /// mappings succeeded.
    /// </summary>
    public string UpnpStatusText
    {
        get
        {
            var upnp = _snapshot?.Upnp;
            if (upnp is null) return "در انتظار وضعیت";
            if (!upnp.Enabled) return "خاموش";
            if (!upnp.GatewayFound) return "دروازه پیدا نشد";
            if (upnp.Mappings?.Any(m => !m.Ok) ?? false) return "خطا در باز کردن پورت";
            return (upnp.Mappings?.Any(m => m.Ok) ?? false) ? "پورت باز است" : "دروازه پیدا شد";
        }
    }

    /// <summary>
    /// Ready needs the feature enabled, a gateway found, at least one mapping, and every mapping
    /// succeeded.
    /// </summary>
    public bool UpnpReady => _snapshot?.Upnp is { Enabled: true, GatewayFound: true, Mappings: { Length: > 0 } mappings } && mappings.All(m => m.Ok);
    /// <summary>
    /// A warning is shown whenever UPnP is enabled but not ready, including before any mapping
    /// exists.
    /// </summary>
    public bool UpnpWarning => _snapshot?.Upnp is { Enabled: true } && !UpnpReady;
    public bool HasExternalIp => ExternalIp is not ("" or "—");

    /// <summary>
    /// These status properties all read _snapshot, so Notify re-announces them after every refresh.
    /// </summary>
    private void NotifyPresentation()
    {
        foreach (var name in new[]
        {
            nameof(PrimaryIp), nameof(PrimaryConnected), nameof(PrimaryLink), nameof(DiscoveryStatusText), nameof(DiscoveryReady),
            nameof(DiscoverySummaryText), nameof(UpnpStatusText), nameof(UpnpReady), nameof(UpnpWarning), nameof(HasExternalIp),
        }) OnPropertyChanged(name);
    }
}
