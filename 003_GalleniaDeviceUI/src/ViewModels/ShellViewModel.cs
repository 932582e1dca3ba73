/*
 * Polls the device agent for live alarm events and arm state, and relays device-change topics to
 * the USB, license, workspace and `DeviceChanged` listeners. Each alarm batch goes to the video
 * wall, then either the live home page or a toast list of at most four notices, each with a cached
 * camera thumbnail and a severity-based expiry. Notices carry a `Version` counter: adding or
 * removing one bumps it, so an older expiry timer finds a mismatch and leaves the notice alone.
 * `WatchDeviceChanges` must run again whenever `Agent` is replaced, so the `Changed` handler moves
 * to the new client.
 */
using System.Collections.ObjectModel;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Walls;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// ناحیهٔ عمومی بالای تمام صفحات دستگاه.
/// </summary>
public sealed partial class ShellViewModel : ObservableObject
{
    /// <summary>
    /// -1 means no feed has been read yet; the first successful response only sets this baseline,
    /// and its events are never shown.
    /// </summary>
    long _alarmCursor = -1;
    /// <summary>
    /// Guard so repeated calls start only one endless polling loop per instance.
    /// </summary>
    bool _alarmLivePolling;

    /// <summary>
    /// Last decoded snapshot per channel, shown at once on a new notice for that channel until a
    /// fresh snapshot replaces it.
    /// </summary>
    readonly Dictionary<int, Bitmap> _noticeStills = [];
    bool _armPolling;

    /// <summary>نظارت بر رخدادهای زندهٔ هشدار، مستقل از صفحهٔ فعال.</summary>
    async Task PollAlarmLiveAsync()
    {
        // Viewer platforms never poll alarms, and the flag stays set forever because the loop
        // below never exits.
        if (_alarmLivePolling || UiPlatform.IsViewer) return;
        _alarmLivePolling = true;
        while (true)
        {
            var active = false;
            // Polls only after setup, with a session or outside the browser, and while `Home` is
            // null or does not report sources; otherwise it just waits 10 seconds.
            if (SetupCompleted && (Session is not null || !UiPlatform.IsBrowser)
                               && Home?.HasSources != true)
            {
                try
                {
                    // The client is captured before the await so a reply from a client swapped out
                    // meanwhile can be recognised and dropped.
                    var agent = Agent;
                    var feed = await agent.GetAlarmLiveAsync(_alarmCursor);
                    // پس از ورود یا خروج، رخداد بازی به‌عنوان خبر جدید نمایش داده نمی‌شود.
                    if (feed is not null && ReferenceEquals(agent, Agent))
                    {
                        // Taken before the cursor is overwritten: for example, at cursor -1 a feed
                        // with three events only moves the cursor, and the next feed's events are
                        // shown.
                        var first = _alarmCursor < 0;
                        _alarmCursor = feed.Cursor;
                        active = feed.Active;
                        if (!first && feed.Events.Length > 0) ShowLiveAlarms(feed.Events);
                    }
                }
                catch { }
            }
            // An active feed is polled every 1.5 seconds; an inactive, failed, skipped or
            // discarded round waits 10 seconds.
            await Task.Delay(active
                ? TimeSpan.FromMilliseconds(1500)
                : TimeSpan.FromSeconds(10));
        }
    }

    /// <summary>نمایش رخدادهای زندهٔ هشدار، از بیشترین شدت.</summary>
    public void ShowLiveAlarms(IReadOnlyList<AlarmLiveEvent> alarms)
    {
        // Highest severity rank first, and ties in arrival order by ascending `Seq`, so the most
        // severe notice ends up deepest in the list because each insert goes to the top.
        foreach (var alarm in alarms.OrderByDescending(a => AlarmNotices.Rank(a.Severity))
                                    .ThenBy(a => a.Seq))
        {
            var text = Loc.T(alarm.AlarmName) + " · " + Loc.T(AlarmNotices.Trigger(alarm.Trigger));
            // Camera-bound events (channel above zero) always reach the wall, whether or not a
            // notice is shown as well.
            if (alarm.Channel > 0) WallManager.Instance.ShowAlarm(alarm.Channel, alarm.Severity, text);
            var onLiveHome = Section == LiveSection && !ShowLogin;
            // When the live page is showing without the login overlay and its `Home` accepts the
            // alarm, no toast is added.
            if (onLiveHome && Home?.ShowAlarm(alarm, text) == true) continue;
            AddAlarmNotice(alarm);
        }

        // صدا یک‌بار برای بیشترین شدت دستهٔ جدید.
        var loudest = alarms.Where(a => a.Sound).MaxBy(a => AlarmNotices.Rank(a.Severity));
        if (loudest is not null)
        {
            // A failed beep is ignored so sound problems never break alarm display.
            try { UiPlatform.Current.AlarmBeep(loudest.Severity); }
            catch { }
        }
    }

    void AddAlarmNotice(AlarmLiveEvent alarm)
    {
        // Matching on both alarm id and channel replaces an earlier notice for the same alarm,
        // moving it to the top instead of duplicating it.
        var old = AlarmNoticeList.FirstOrDefault(n => n.Alarm.AlarmId == alarm.AlarmId
            && n.Alarm.Channel == alarm.Channel);
        if (old is not null) AlarmNoticeList.Remove(old);
        var notice = new AlarmNotice(alarm);
        AlarmNoticeList.Insert(0, notice);
        while (AlarmNoticeList.Count > 4) AlarmNoticeList.RemoveAt(AlarmNoticeList.Count - 1);
        // `HasAlarmNotices` is computed, so it must be raised by hand after every list change.
        OnPropertyChanged(nameof(HasAlarmNotices));
        // Not awaited; the thumbnail fills in later and its failures are swallowed inside.
        LoadNoticeStillAsync(notice);
        // The bumped version is handed to the expiry timer; any later bump by `RemoveNotice` makes
        // that timer do nothing.
        var version = ++notice.Version;
        ExpireNoticeAsync(notice, version);
    }

    /// <summary>تصویر لحظه‌ای دوربین اعلان؛ خطا بی‌صدا نادیده گرفته می‌شود.</summary>
    async Task LoadNoticeStillAsync(AlarmNotice notice)
    {
        var channel = notice.Alarm.Channel;
        // Channels of zero or below have no camera to snapshot.
        if (channel <= 0) return;
        try
        {
            // The cached still is shown right away, then a new snapshot is fetched anyway and
            // replaces it.
            if (_noticeStills.TryGetValue(channel, out var cached)) notice.Thumbnail = cached;
            var buffer = await Agent.GetCameraSnapshotAsync(channel);
            // رمزگشایی بیرون از نخ UI انجام می‌شود تا آن را منجمد نکند.
            var bitmap = await Task.Run(() =>
            {
                using var stream = new MemoryStream(buffer);
                // Decodes to 200 pixels wide for the small notice preview.
                return Bitmap.DecodeToWidth(stream, 200);
            });
            // The cache keeps only the newest still per channel.
            _noticeStills[channel] = bitmap;
            notice.Thumbnail = bitmap;
        }
        catch { }
    }

    async Task ExpireNoticeAsync(AlarmNotice notice, int version)
    {
        // The delay length depends on severity.
        await Task.Delay(AlarmNotices.Lifetime(notice.Alarm.Severity));
        // A mismatch means the notice was closed or re-armed since this timer started.
        if (version == notice.Version) RemoveNotice(notice);
    }

    void RemoveNotice(AlarmNotice notice)
    {
        // Bumped even if the notice is already gone, cancelling any pending expiry.
        notice.Version++;
        // Raised only when something was actually removed.
        if (AlarmNoticeList.Remove(notice)) OnPropertyChanged(nameof(HasAlarmNotices));
    }

    [RelayCommand]
    void CloseAlarmNotice(AlarmNotice notice)
    {
        if (notice is not null) RemoveNotice(notice);
    }

    /// <summary>باز کردن پخش زندهٔ کانال آن رخداد.</summary>
    [RelayCommand]
    void OpenAlarmNotice(AlarmNotice notice)
    {
        if (notice is null) return;
        // The notice closes even when the camera cannot be opened below.
        RemoveNotice(notice);
        // Notices without a camera, or for channels the user may not watch, just close.
        if (!notice.HasCamera || !CanAccessLiveChannel(notice.Alarm.Channel)) return;
        Navigate(LiveSection);
        var label = Loc.T(notice.Alarm.AlarmName) + " · "
                    + Loc.T(AlarmNotices.Trigger(notice.Alarm.Trigger));
        // التقاط فوکوس پس از برقراری صفحهٔ زنده؛ post ترتیب صف را حفظ می‌کند.
        Dispatcher.UIThread.Post(() => Home?.OpenAlarmCamera(notice.Alarm, label), DispatcherPriority.Background);
    }
    /// <summary>
    /// Shown only when the device offers arming, the user is an operator, and this is not a viewer.
    /// </summary>
    public bool ShowArmSwitch => AlarmArmAvailable && IsOperator && !UiPlatform.IsViewer;
    public string ArmLabel => AlarmArmed ? "مسلح" : "غیرمسلح";
    public string ArmTip => AlarmArmed ? "سیستم مسلح است؛ برای غیرمسلح کردن بزنید"
                                        : "سیستم غیرمسلح است؛ برای مسلح کردن بزنید";

    /// <summary>اعمال وضعیت تسلیح در پوسته و صفحهٔ هشدارها.</summary>
    public void ShowArmState(AlarmArmState state)
    {
        // Sets the shell state, and also the alarms page when a workspace exists.
        AlarmArmed = state.Armed;
        AlarmArmAvailable = state.Available;
        _workspace?.Alarms.ShowArmState(state);
    }

    /// <summary>نظارت دوره‌ای بر وضعیت تسلیح.</summary>
    async Task PollArmStateAsync()
    {
        // Same single-loop guard as the alarm poll; viewers never poll arm state.
        if (_armPolling || UiPlatform.IsViewer) return;
        _armPolling = true;
        while (true)
        {
            // Without a session or operator rights, and on a null reply, arming is treated as
            // unavailable.
            if (Session is not null && IsOperator)
            {
                try
                {
                    var state = await Agent.GetAlarmStateAsync();
                    if (state is not null) ShowArmState(state);
                    else AlarmArmAvailable = false;
                }
                catch { }
            }
            else AlarmArmAvailable = false;
            // `ShowArmSwitch` is computed, so it is raised every cycle whatever happened above.
            OnPropertyChanged(nameof(ShowArmSwitch));
            await Task.Delay(TimeSpan.FromSeconds(20));
        }
    }

    [RelayCommand]
    async Task ToggleArmAsync()
    {
        // The busy flag rejects overlapping toggles; on failure the shown state stays as it was,
        // and `finally` always clears the flag.
        if (AlarmArmBusy) return;
        AlarmArmBusy = true;
        try { ShowArmState(await Agent.SetArmedAsync(!AlarmArmed)); }
        catch { }
        finally { AlarmArmBusy = false; }
    }
    /// <summary>موضوع‌های تغییر دستگاه را به شنونده‌ها می‌رساند.</summary>
    public event Action<IReadOnlySet<string>>? DeviceChanged;
    /// <summary>
    /// The client whose `Changed` event currently holds `OnDeviceChanged`.
    /// </summary>
    AgentClient? _changesAgent;
    DateTimeOffset _usbFetchedAt;
    DateTimeOffset _licenseRefreshedAt;
    const string LiveSection = "live";
    DateTimeOffset _lastActivity;
    string? _pendingSection;

    void WatchDeviceChanges()
    {
        // The same client is skipped so the handler is never attached twice.
        if (ReferenceEquals(_changesAgent, Agent)) return;
        // Detaching from the old client stops a replaced agent from still driving this shell.
        if (_changesAgent is not null) _changesAgent.Changed -= OnDeviceChanged;
        _changesAgent = Agent;
        Agent.Changed += OnDeviceChanged;
    }

    void OnDeviceChanged(IReadOnlySet<string> topics)
    {
        // Change pushes are ignored while logged out.
        if (Session is null) return;
        // The "*" topic stands for every topic.
        var all = topics.Contains("*");
        if (all || topics.Contains("usb"))
        {
            // Not awaited; viewers skip USB events.
            if (!UiPlatform.IsViewer) FetchUsbEventsAsync();
        }
        // Either a "license" or a "notices" topic triggers the same license refresh.
        if (all || topics.Contains("license") || topics.Contains("notices")) RefreshLicenseAsync();
        // The workspace is notified before outside `DeviceChanged` subscribers.
        _workspace?.OnDeviceChanged(topics);
        DeviceChanged?.Invoke(topics);
    }

    /// <summary>
    /// آیا خوراک زندهٔ تغییرات برقرار است و آخرین واکشی هنوز تازه است.
    /// </summary>
    bool PushedRecently(DateTimeOffset last) =>
        Agent.ChangesLive && DateTimeOffset.UtcNow - last < PushedFallback;

    async Task FetchUsbEventsAsync()
    {
        try
        {
            // The start time is stored rather than the finish time, so a change made during the
            // request is still newer than the stamp.
            var began = DateTimeOffset.UtcNow;
            ShowUsbEvents(await Agent.GetUsbEventsAsync());
            // Set only on success; a failed fetch keeps the older stamp.
            _usbFetchedAt = began;
        }
        catch { }
    }

    [ObservableProperty] string? _usageServerName;
    [ObservableProperty] IBrush? _usageServerColor;

    public bool ShowClientLanguage => UiPlatform.IsViewer;

    /// <summary>
    /// `IsMainApp`, `ShowPowerMenu` and `CanControlSystem` all depend on setup completion.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(IsMainApp), nameof(ShowPowerMenu), nameof(CanControlSystem))]
    [ObservableProperty] bool _setupCompleted;
    [ObservableProperty] bool _isContainer;
    /// <summary>
    /// The shell starts on the live section.
    /// </summary>
    [ObservableProperty] string _section = LiveSection;
    [ObservableProperty] LoginResponse? _session;
    [ObservableProperty] bool _showDeveloperAbout;
    [ObservableProperty] bool _showLogin;
    [ObservableProperty] bool _showRecovery;
    [ObservableProperty] string _loginUsername = "daadbin";
    [ObservableProperty] string _loginPassword = "";
    [ObservableProperty] string? _loginError;
    [ObservableProperty] bool _loginBusy;
    [ObservableProperty] string? _licenseWarning;

    [ObservableProperty] bool _licensePromptOpen;
    [ObservableProperty] string _licensePromptSerial = "";
    [ObservableProperty] string _licensePromptText = "";
    [ObservableProperty] string? _licensePromptMessage;
    [ObservableProperty] bool _licensePromptBusy;
    [ObservableProperty] bool _licensePromptDemoAvailable;
    [ObservableProperty] bool _licensePromptOnline;
    [ObservableProperty] bool _licensePromptManual;
    [ObservableProperty] string? _licensePromptStatus;
    bool _licensePromptDismissed;

    [ObservableProperty] string _recoveryUsername = "";
    [ObservableProperty] string _recoveryCode = "";
    [ObservableProperty] string _recoveryPassword = "";
    [ObservableProperty] string _recoveryConfirm = "";
    [ObservableProperty] string? _recoveryChallenge;
    [ObservableProperty] string? _recoverySerial;
    [ObservableProperty] string? _recoveryStatus;
    [ObservableProperty] bool _recoveryBusy;
    [ObservableProperty] int _recoveryStep;
    [ObservableProperty] bool _showMyPasswordChange;
    [ObservableProperty] bool _passwordChangeBusy;
    [ObservableProperty] string? _currentPassword;
    [ObservableProperty] string? _newPassword;
    [ObservableProperty] string? _confirmPassword;
    [ObservableProperty] string? _passwordChangeError;
    [ObservableProperty] string? _appVersionLabel;
    bool _localDisplayMode;
    bool _displayPolling;
    int _displayPollGeneration;
    [ObservableProperty] string _displayModeTip;
    [ObservableProperty] bool _showInfo;
    bool _openInfoPortsAfterLogin;
    bool? _pairingCloudEnabled;
    int _pairingCloudRevision;
    SystemUsageMonitor? _usage;

    /// <summary>
    /// Either fullscreen flag feeds `ChromeFullscreen`, so both raise it.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ChromeFullscreen))] bool _liveFullscreen;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ChromeFullscreen))] bool _playbackFullscreen;
    (string Section, int Channel, PlaybackRange? Range)? _pendingLiveTarget;
    (string Section, int Channel, PlaybackRange? Range)? _recoveringLiveTarget;
    CancellationTokenSource? _liveNavigation;

    /// <summary>اعلان‌های زندهٔ خرابی‌ها که اپراتور هنوز نبسته است.</summary>
    [ObservableProperty] DeviceNoticeRow[] _deviceNotices = [];
    readonly HashSet<string> _dismissedNotices = [];
    bool _noticeDismissalsLoaded;

    StartupViewModel? _startup;
    StartupSettings? _savedStartup;
    StartupSettings? _pendingStartup;
    DispatcherTimer? _startupTimer;
    DateTimeOffset _startupDue;
    DateTimeOffset _startupCameraDeadline;
    int _startupGeneration;
    bool _idleReturned;
    [ObservableProperty] bool _startupPending;
    [ObservableProperty] string? _startupCountdown;

    string? _pendingSystemAction;
    [ObservableProperty] bool _showSystemConfirmation;
    [ObservableProperty] bool _systemActionBusy;
    /// <summary>
    /// `CanControlSystem` depends on whether a system operation has started.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(CanControlSystem))]
    [ObservableProperty] bool _systemOperationStarted;
    [ObservableProperty] string? _systemProgressMessage;
    [ObservableProperty] string? _systemOperationError;
    [ObservableProperty] string? _systemActionError;
    [ObservableProperty] string? _factoryResetPassword;
    [ObservableProperty] bool _eraseRecordings;
    /// <summary>
    /// The confirmation text, button label and factory-reset flag all follow the requested action.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(IsFactoryReset), nameof(SystemConfirmationText), nameof(SystemConfirmLabel))]
    [ObservableProperty] string? _requestedSystemAction;

    [ObservableProperty] bool _usbToastVisible;
    [ObservableProperty] string? _usbToastText;
    [ObservableProperty] string? _usbToastTitle;
    [ObservableProperty] bool _usbToastWarning;
    readonly HashSet<string> _seenUsbEvents = [];
    readonly Queue<UsbEvent> _pendingUsbEvents = new();
    bool _usbBaseline;
    bool _usbShowing;

    HomeViewModel _home;
    WorkspaceViewModel? _workspace;
    PostSetupViewModel? _postSetup;
    AnalyticsViewModel? _analytics;

    public ObservableCollection<AlarmNotice> AlarmNoticeList { get; } = [];
    /// <summary>
    /// Raised by hand in `AddAlarmNotice` and `RemoveNotice`, since a collection change does not
    /// raise it.
    /// </summary>
    public bool HasAlarmNotices => AlarmNoticeList.Count > 0;
}
