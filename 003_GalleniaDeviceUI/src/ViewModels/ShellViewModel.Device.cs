/*
 * Device-facing behaviour of the shell view model. A five-second loop follows the agent's
 * lite-mode setting. The info panel's pairing and cloud state is kept in sync. Playback and
 * camera-editor requests from the live grid are held as a pending target and resumed after
 * navigation settles. Dismissed notices are stored locally. A one-second timer drives the startup
 * and idle-return countdown. Reboot, power-off and factory-reset requests are confirmed and then
 * watched for errors. USB events are queued as toasts. Generation and revision counters let stale
 * async results be dropped.
 */
using System.IO;
using System.Text.Json;
using Avalonia.Input;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class ShellViewModel : ObservableObject
{
    /// <summary>
    /// Runs until polling is turned off or a newer poll bumps _displayPollGeneration.
    /// DeviceLiteMode always follows the device. The display mode is re-applied only when there is
    /// no local override and the resolved mode differs from the current one. Fetch errors are
    /// swallowed and the loop waits five seconds either way.
    /// </summary>
    private async Task PollDisplayModeAsync(int generation)
    {
        while (_displayPolling && generation == _displayPollGeneration)
        {
            try
            {
                var settings = await Agent.GetStartupSettingsAsync();
                // Checked again after the await because polling may have stopped or been
                // superseded while the fetch was in flight; without it a stale loop would
                // overwrite newer state.
                if (!_displayPolling || generation != _displayPollGeneration) break;
                DeviceLiteMode = settings.LiteMode;
                // Resolve folds the device flag together with the browser and software-GL
                // conditions, so an unchanged result skips ApplyDevice entirely.
                if (!_localDisplayMode
                    && DisplayMode.IsLite != DisplayModeService.Resolve(
                        settings.LiteMode, UiPlatform.IsBrowser, DisplayRendering.IsSoftwareGl))
                {
                    DisplayMode.ApplyDevice(settings.LiteMode);
                }
            }
            catch (Exception) { /* read-only; next tick retries */ }
            await Task.Delay(TimeSpan.FromSeconds(5));
        }
    }

    public InfoViewModel Info { get; } = new();
    /// <summary>
    /// Created on first access. In the browser, usage comes from the agent and yields a null sample
    /// while nobody is signed in; on other platforms RemoteSource is left null.
    /// </summary>
    public SystemUsageMonitor Usage => _usage ??= new SystemUsageMonitor
    {
        RemoteSource = UiPlatform.IsBrowser
            ? cancellationToken => Session is null
                ? Task.FromResult<SystemUsageSample?>(null)
                : Agent.GetSystemUsageAsync(cancellationToken)
            : null,
        OpenBandwidth = OpenBandwidthMonitor,
    };
    /// <summary>
    /// Users who can navigate modules go straight to the monitoring bandwidth section. Admin-only
    /// navigators land on the system section with MonitoringRequested set and the info panel
    /// closed. Otherwise nothing happens.
    /// </summary>
    public void OpenBandwidthMonitor()
    {
        if (SetupCompleted && CanNavigateModules)
        {
            Workspace?.Monitoring.ShowSectionCommand.Execute("bandwidth");
            Navigate("monitoring");
        }
        else if (SetupCompleted && CanNavigateAdmin)
        {
            ShowInfo = false;
            if (Workspace is not null) Workspace.MonitoringRequested = true;
            Navigate("system");
        }
    }

    /// <summary>
    /// Pairing is active only after setup and only while the info panel or the system section is
    /// visible; the last argument is true only when the cloud flag compares equal to false.
    /// </summary>
    private void SyncInfoPairing()
    {
        Info.ConfigurePairing(
            Agent,
            SetupCompleted && (ShowInfo || Section == "system"),
            IsAdmin,
            _pairingCloudEnabled == false);
    }

    /// <summary>
    /// Bumping the revision makes any RefreshInfoPairingCloudAsync that captured an older revision
    /// discard its result, so a local change wins over a fetch that was already running.
    /// </summary>
    public void UpdateInfoPairingCloud(bool enabled)
    {
        _pairingCloudRevision++;
        _pairingCloudEnabled = enabled;
        SyncInfoPairing();
    }

    private async Task RefreshInfoPairingCloudAsync()
    {
        // The revision is captured before the await. The fetched value is applied only if the
        // panel is still open and no newer update arrived. A null reply or an exception leaves the
        // current preference untouched.
        var revision = _pairingCloudRevision;
        try
        {
            var cloudSettings = await Agent.GetCloudAsync();
            if (cloudSettings is not null && ShowInfo && revision == _pairingCloudRevision)
            {
                UpdateInfoPairingCloud(cloudSettings.Enabled);
            }
        }
        catch (Exception)
        {
            // A temporarily unavailable service should not clear the cloud preference.
        }
    }

    [RelayCommand]
    private void OpenInfo()
    {
        // Viewer mode never opens the panel. Ports can be opened after setup by an admin, or when
        // nobody is signed in. The device load starts without waiting and is told whether a
        // session exists.
        if (UiPlatform.IsViewer) return;
        Info.SelectedTab = 0;
        ShowInfo = true;
        Info.CanOpenPorts = SetupCompleted && (Session is null || IsAdmin);
        Info.LoadDeviceAsync(Agent, Session is not null);
        Info.OpenPorts = ClaimAndOpenCloudPortsAsync;
    }

    [RelayCommand]
    private void CloseInfo()
    {
        ShowInfo = false;
        // Clearing the device data on close means the next OpenInfo shows freshly loaded values.
        Info.ClearDevice();
    }

    /// <summary>True while the shell chrome should be hidden, so video edges run to the window.</summary>
    public bool ChromeFullscreen => LiveFullscreen || PlaybackFullscreen;

    /// <summary>Toggles between the sidebar grid and the full-screen camera (taskbar/breadcrumbs collapse).</summary>
    [RelayCommand]
    private void ToggleLiveFullscreen()
    {
        // Fullscreen toggles only on the live section after setup with no dialog open; elsewhere
        // the command is a no-op.
        if (SetupCompleted && Section == LiveSection && !IsDialogOpen) LiveFullscreen = !LiveFullscreen;
    }

    [RelayCommand]
    private void ExitLiveFullscreen() => LiveFullscreen = false;

    /// <summary>Whether the signed-in account may open a channel's playback; the agent
    /// enforces the same rule, this only keeps the button from offering a doomed click.</summary>
    public bool CanAccessLiveChannel(int channel)
    {
        // Channels start at 1. With several sources the per-channel session from Home is used,
        // otherwise the shell session. No session or an admin role allows everything. A CameraIds
        // list restricts by the tile's camera id. Otherwise an empty Channels list allows all,
        // else the mapped device channel must be listed; for example, Channels [1,2] allows a tile
        // whose LiveChannels.Device result is 2.
        if (channel <= 0) return false;
        var session = Home is { HasSources: true } home ? home.SessionFor(channel) : Session;
        var device = LiveChannels.Device(channel);
        if (session is null || session.Role == "admin") return true;
        if (session.CameraIds is { } allowedIds)
        {
            var tile = Home?.TileOf(channel);
            return tile is not null && allowedIds.Contains(tile.DeviceCameraId);
        }
        return session.Channels.Count == 0 || session.Channels.Contains(device);
    }

    /// <summary>
    /// Never true in viewer mode. Without a session editing is allowed; with one, the workspace
    /// must report CanManageCameras.
    /// </summary>
    public bool CanEditLiveCameras => !UiPlatform.IsViewer && (Session is null || Workspace?.CanManageCameras == true);

    /// <summary>Loads the camera in the playback module.</summary>
    public void OpenPlaybackFor(int channel, PlaybackRange? range = null)
    {
        // An inaccessible channel is ignored silently rather than navigating to a page that would
        // refuse it.
        if (CanAccessLiveChannel(channel)) RequestLiveTarget("playback", channel, range);
    }

    public void OpenCameraEditorFor(int channel)
    {
        // Channel 0 skips the access check, which would always reject it.
        if (CanEditLiveCameras && (channel == 0 || CanAccessLiveChannel(channel)))
            RequestLiveTarget("cameras", channel);
    }

    private void RequestLiveTarget(string section, int channel, PlaybackRange? range = null)
    {
        // Any earlier pending or running target is cancelled first. Without a session the target
        // is only stored; with one it is resumed after the navigation settles.
        if (!SetupCompleted) return;
        CancelLiveTarget();
        _pendingLiveTarget = (section, channel, range);
        Navigate(section);
        if (Session is not null) QueueLiveTarget();
    }

    // Navigation publishes its selection before the page is constructed. RelativePanel and
    // Avalonia's layout pass can hit their re-entrancy guards if a request is applied on
    // that same stack. A background dispatcher post preserves the command but runs after
    // the visual tree has settled.
    private void QueueLiveTarget()
    {
        Dispatcher.UIThread.Post(ResumeLiveTarget, DispatcherPriority.Background);
    }

    private async void ResumeLiveTarget()
    {
        // While nobody is signed in, or login is shown or busy, the target is left pending for a
        // later call. Once taken, it is dropped if the section changed, cannot be opened, the
        // channel is no longer accessible or there is no workspace.
        if (_pendingLiveTarget is not var (section, channel, range)
            || Session is null || ShowLogin || LoginBusy) return;
        _pendingLiveTarget = null;
        if (Section != section || !CanOpen(section)
            || channel > 0 && !CanAccessLiveChannel(channel) || Workspace is null) return;

        // Each attempt owns its cancellation source so CancelLiveTarget can abort it.
        _liveNavigation = new CancellationTokenSource();
        var cancellation = _liveNavigation;
        try
        {
            if (section == "playback") await Workspace.OpenLivePlaybackAsync(channel, cancellation.Token, range);
            else await Workspace.OpenLiveCameraEditorAsync(channel, cancellation.Token);
        }
        catch (OperationCanceledException) { }
        catch (Exception)
        {
            // Errors after a cancellation are expected and are not shown.
            if (!cancellation.IsCancellationRequested) Workspace.Error = "باز کردن دوربین انجام نشد؛ دوباره تلاش کنید.";
        }
        finally
        {
            // Only clears the field if no newer attempt has replaced it; the source is disposed in
            // every case.
            if (ReferenceEquals(_liveNavigation, cancellation)) _liveNavigation = null;
            cancellation.Dispose();
        }
    }

    private void CancelLiveTarget()
    {
        // Cancelling here lets the running attempt's finally block dispose its own source.
        _pendingLiveTarget = null;
        _liveNavigation?.Cancel();
    }

    private async Task RefreshDeviceNoticesAsync()
    {
        try
        {
            // The flag is set before reading, so a failed or corrupt read is not retried. The
            // browser uses a stored preference; other platforms use a JSON file in the UI settings
            // directory.
            if (!_noticeDismissalsLoaded)
            {
                _noticeDismissalsLoaded = true;
                var path = Path.Combine(UiSettings.DirectoryPath, "notice-dismissals.json");
                var stored = UiPlatform.IsBrowser
                    ? UiPlatform.Current.ReadPreference("notice-dismissals")
                    : File.Exists(path) ? File.ReadAllText(path) : null;
                if (stored is not null)
                    _dismissedNotices.UnionWith(JsonSerializer.Deserialize<string[]>(stored) ?? []);
            }

            // Non-dismissible notices always stay visible.
            var visible = (await Agent.GetNoticesAsync())
                .Where(n => !n.Dismissible || !_dismissedNotices.Contains(n.Id))
                .Select(n => new DeviceNoticeRow(this, n)).ToArray();
            // DeviceNotices is replaced only when the notice sequence actually differs, so
            // identical polls do not rebuild the bound rows.
            if (!DeviceNotices.Select(r => r.Notice).SequenceEqual(visible.Select(r => r.Notice)))
                DeviceNotices = visible;
        }
        catch (Exception)
        {
            // Supplemental; never interrupt device startup on a fetch failure.
        }
    }

    [RelayCommand]
    private void DismissNotice(DeviceNoticeRow? row)
    {
        // Null or non-dismissible rows are ignored. The row is removed by notice id, and at most
        // 512 ids are written out. Only IOException is caught around the write.
        if (row is null || !row.CanDismiss) return;
        _dismissedNotices.Add(row.Notice.Id);
        DeviceNotices = DeviceNotices.Where(n => n.Notice.Id != row.Notice.Id).ToArray();
        try
        {
            var json = JsonSerializer.Serialize(_dismissedNotices .TakeLast(512).ToArray());
            if (UiPlatform.IsBrowser)
            {
                UiPlatform.Current.WritePreference("notice-dismissals", json);
            }
            else
            {
                // The settings directory may not exist yet on first use.
                Directory.CreateDirectory(UiSettings.DirectoryPath);
                File.WriteAllText(Path.Combine(UiSettings.DirectoryPath, "notice-dismissals.json"), json);
            }
        }
        catch (IOException) { }
    }

    /// <summary>
    /// Created on first access and given the shell so it can read shell state.
    /// </summary>
    public StartupViewModel Startup => _startup ??= new(this);
    public string? StartupLoadError { get; private set; }

    public async Task InitializeStartupAsync()
    {
        // If CancelStartup runs during the fetch, the generation changes: the settings are still
        // saved but the sequence does not start. A fetch or validation failure only records
        // StartupLoadError.
        var generation = _startupGeneration;
        try
        {
            var settings = await Agent.GetStartupSettingsAsync();
            settings.Validate();
            SetStartupSettings(settings);
            StartupLoadError = null;
            if (generation == _startupGeneration && !IsDialogOpen) RunStartupSequence(settings);
        }
        catch (Exception)
        {
            StartupLoadError = "تنظیمات آغاز دریافت نشد؛ نمای زنده در دسترس است.";
        }
    }

    /// <summary>
    /// Stores the settings used for idle returns and re-arms the idle return. The one-second timer
    /// is created once and restarted here; each tick calls AdvanceStartup.
    /// </summary>
    public void SetStartupSettings(StartupSettings settings)
    {
        settings.Validate();
        _savedStartup = settings;
        DeviceLiteMode = settings.LiteMode;
        if (!_localDisplayMode) DisplayMode.ApplyDevice(settings.LiteMode);
        _idleReturned = false;
        _startupTimer ??= new DispatcherTimer(
            TimeSpan.FromSeconds(1), DispatcherPriority.Background, (_, _) => AdvanceStartup(DateTimeOffset.UtcNow));
        _startupTimer.Start();
    }

    public void RunStartupSequence(StartupSettings settings, bool rehearsal = false, bool idle = false)
    {
        settings.Validate();
        // Skipped after setup is incomplete, or while Home is missing, a dialog, a system
        // operation or the info panel is open. The fullscreen delay applies only when the result
        // will be fullscreen; for example, a delay of 3 with Fullscreen true gives 3 normally and
        // 5 on an idle return, and with Fullscreen false gives 0 or 5.
        if (!SetupCompleted || Home is null || IsDialogOpen || SystemOperationStarted || ShowInfo) return;
        CancelStartup();
        Home.StopTour();
        _pendingStartup = settings;
        // Rehearsals and idle returns always pause at least five seconds.
        var delay = (settings.Fullscreen || settings.Tour && settings.TourFullscreen)
            ? settings.FullscreenDelaySeconds : 0;
        if (rehearsal || idle) delay = Math.Max(5, delay);
        _startupDue = DateTimeOffset.UtcNow.AddSeconds(delay);
        // Cameras get up to 15 seconds past the due time to appear before the sequence gives up
        // waiting for them.
        _startupCameraDeadline = _startupDue.AddSeconds(15);
        StartupPending = true;
        // Called at once so the countdown text appears without waiting for the first timer tick.
        AdvanceStartup(DateTimeOffset.UtcNow);
    }

    [RelayCommand]
    public void CancelStartup()
    {
        // Bumping the generation stops an in-flight InitializeStartupAsync from starting the
        // sequence.
        _startupGeneration++;
        _pendingStartup = null;
        StartupPending = false;
        StartupCountdown = "";
    }

    public void AdvanceStartup(DateTimeOffset now)
    {
        // A pending sequence is cancelled as soon as any overlay or system operation appears.
        // Remaining seconds round up and never go below zero; for example, 2.3 seconds left shows
        // 3, and past due shows 0.
        if (_pendingStartup is { } settings)
        {
            if (IsDialogOpen || ShowInfo || Startup.IsOpen || SystemOperationStarted) { CancelStartup(); return; }
            var remaining = Math.Max(0, (int)Math.Ceiling((_startupDue - now).TotalSeconds));
            StartupCountdown = PersianDisplay.Digits(
                $"بازگشت به نمای آغاز در {remaining} ثانیه، برای لغو لمس کنید");
            if (remaining > 0) return;
            // Return to a fresh live grid before a one-camera tour/fullscreen could apply.
            Home!.RefreshStartupCameras();
            // An empty grid waits until the camera deadline, after which the startup proceeds
            // anyway.
            if (Home.Tiles.Count == 0 && now < _startupCameraDeadline)
            { StartupCountdown = "آماده\u200Cسازی نمای آغاز، هر ورودی برای لغو"; return; }
            _pendingStartup = null;
            StartupPending = false;
            LiveFullscreen = false;
            var targetPage = settings.StartPage;
            // Without a session, or if the start page is not allowed, the live section is used.
            if (targetPage != LiveSection && Session is not null && CanOpen(targetPage)) OpenSection(targetPage);
            else Section = LiveSection;
            Home.ApplyStartup(settings);
            // Fullscreen and tour settings apply only when the sequence ended on the live section.
            if (Section == LiveSection)
            {
                LiveFullscreen = settings.Fullscreen || settings.Tour && settings.TourFullscreen;
                Home.TourEnabled = settings.Tour;
            }
            return;
        }

        // Runs only when no sequence is pending. _idleReturned stops a retrigger on every tick
        // until SetStartupSettings resets it. For example, with IdleMinutes 10 the first tick ten
        // minutes after the last activity starts an idle return.
        if (_savedStartup is { IdleMinutes: > 0 } idleSettings && !_idleReturned && SetupCompleted
            && !IsDialogOpen && !Startup.IsOpen && !ShowInfo && !SystemActionBusy
            && !SystemOperationStarted
            && now - _lastActivity >= TimeSpan.FromMinutes(idleSettings.IdleMinutes))
        {
            _idleReturned = true;
            RunStartupSequence(idleSettings, idle: true);
        }
    }

    /// <summary>
    /// Never available in the browser. It also needs the appliance, completed setup, and either no
    /// session or an admin, and no operation already started.
    /// </summary>
    public bool CanControlSystem => ApplianceAvailable
        && !UiPlatform.IsBrowser && SetupCompleted
        && (Session is null || IsAdmin) && !SystemOperationStarted;
    public bool IsFactoryReset => RequestedSystemAction == "factory-reset";
    /// <summary>
    /// Any action other than the two named ones falls back to the reboot text.
    /// </summary>
    public string SystemConfirmationText => RequestedSystemAction switch
    {
        "poweroff" => "دستگاه خاموش شود؟ ضبط تصاویر متوقف می\u200Cشود.",
        "factory-reset" => "بازگشت به تنظیمات کارخانه",
        _ => "دستگاه راه\u200Cاندازی مجدد شود؟",
    };
    public string SystemConfirmLabel => RequestedSystemAction switch
    {
        "poweroff" => "خاموش کردن",
        "factory-reset" => "بازگشت به تنظیمات کارخانه",
        _ => "راه\u200Cاندازی مجدد",
    };

    [RelayCommand]
    private void OpenSystemAction(string action)
    {
        // Only the three listed actions are accepted. Without a session the action is parked,
        // login opens with cleared fields, and live is the section after login. Otherwise the
        // confirmation opens with the password and erase flag reset.
        if (action is not ("reboot" or "poweroff" or "factory-reset")
            || !CanControlSystem || SystemActionBusy)
            return;
        // Sign in first when nobody is logged in; the action auto-opens after authorization.
        if (Session is null)
        {
            _pendingSystemAction = action;
            _pendingSection = LiveSection;
            LoginPassword = "";
            LoginError = null;
            ShowRecovery = false;
            ShowLogin = true;
            return;
        }
        RequestedSystemAction = action;
        FactoryResetPassword = "";
        EraseRecordings = false;
        SystemActionError = null;
        ShowSystemConfirmation = true;
    }

    private bool ResumeSystemActionAfterLogin()
    {
        // Returns true whenever an action was pending, even when a non-admin signed in and the
        // action is dropped.
        var action = _pendingSystemAction;
        if (action is null) return false;
        _pendingSystemAction = null;
        if (IsAdmin) OpenSystemAction(action);
        return true;
    }

    [RelayCommand]
    private void CancelSystemAction()
    {
        // Ignored while a request is in flight, so the dialog stays until the call returns.
        if (SystemActionBusy) return;
        ShowSystemConfirmation = false;
        FactoryResetPassword = "";
        EraseRecordings = false;
        SystemActionError = null;
    }

    [RelayCommand]
    private async Task ConfirmSystemActionAsync()
    {
        // A factory reset needs a non-empty password before anything is sent. On success, live,
        // playback and analytics are deactivated and the error watcher starts without being
        // awaited. The password is cleared whatever the outcome.
        if (!ShowSystemConfirmation || !IsAdmin || SystemActionBusy || SystemOperationStarted) return;
        if (IsFactoryReset && string.IsNullOrEmpty(FactoryResetPassword))
        { SystemActionError = "برای تأیید، رمز عبور حساب مدیر خود را وارد کنید."; return; }
        SystemActionBusy = true;
        SystemActionError = null;
        try
        {
            if (IsFactoryReset)
                await Agent.FactoryResetAsync(new FactoryResetRequest(FactoryResetPassword, EraseRecordings));
            else
                await Agent.PowerAsync(new PowerRequest(RequestedSystemAction));
            SystemProgressMessage = RequestedSystemAction switch
            {
                "poweroff" => "در حال خاموش شدن...",
                "factory-reset" => "در حال بازگشت به تنظیمات کارخانه...",
                _ => "در حال راه\u200Cاندازی مجدد...",
            };
            SystemOperationStarted = true;
            ShowSystemConfirmation = false;
            _home?.SetActive(false);
            _workspace?.DeactivatePlayback();
            _analytics?.SetActive(false);
            _ = WatchSystemOperationAsync();
        }
        catch (AgentApiException exception) { SystemActionError = exception.Message; }
        catch (Exception) { SystemActionError = "درخواست تأیید نشد. ارتباط با سرویس دستگاه را بررسی کنید."; }
        finally { FactoryResetPassword = ""; SystemActionBusy = false; }
    }

    private async Task WatchSystemOperationAsync()
    {
        // Polls every two seconds. A null reply or a failed request means keep waiting. The first
        // reported error is shown and ends the loop.
        while (SystemOperationStarted)
        {
            await Task.Delay(TimeSpan.FromSeconds(2));
            try
            {
                if (await Agent.GetSystemOperationErrorAsync() is not { } error) continue;
                SystemOperationError = error;
                SystemProgressMessage = "عملیات دستگاه کامل نشد.";
            }
            catch (Exception) { continue; }
            break;
        }
    }

    // The first poll after login only seeds the baseline, so old events are never announced.
    private async Task PollUsbEventsAsync()
    {
        // Viewer mode never polls. Otherwise the loop has no exit and runs every two seconds for
        // the view model's lifetime.
        if (UiPlatform.IsViewer) return;
        while (true)
        {
            await Task.Delay(TimeSpan.FromSeconds(2));
            // After logout the baseline must be established again, so events that happen
            // while nobody is signed in never surface at the next login.
            if (Session is null) { _usbBaseline = false; continue; }
            // A cloud push may be in flight; let it land before querying the device.
            if (PushedRecently(_usbFetchedAt)) continue;
            await FetchUsbEventsAsync();
        }
    }

    /// <summary>Shows new events; the first batch after login only seeds the baseline,
    /// so nothing that happened while logged out is announced at the next login.</summary>
    public void ShowUsbEvents(IReadOnlyList<UsbEvent> events)
    {
        // Events are keyed by id plus UTC ticks. ToArray runs the Add calls before any Clear. Once
        // more than 500 keys are held the set is emptied, so an old event seen again afterwards
        // counts as fresh. The first batch after login only seeds the baseline.
        var fresh = events.Where(e => _seenUsbEvents.Add($"{e.Id}:{e.Time.UtcTicks}")).ToArray();
        if (_seenUsbEvents.Count > 500) _seenUsbEvents.Clear();
        if (!_usbBaseline)
        {
            _usbBaseline = true;
            return;
        }
        foreach (var usbEvent in fresh) _pendingUsbEvents.Enqueue(usbEvent);
        // Only one display loop runs at a time; a loop already running picks up newly queued
        // events in its while condition.
        if (!_usbShowing) _ = ShowNextUsbEventAsync();
    }

    private async Task ShowNextUsbEventAsync()
    {
        // Each toast stays for UsbToastDuration. Disconnects are marked as warnings, and the
        // finally block resets the flag even if an await throws.
        _usbShowing = true;
        try
        {
            while (_pendingUsbEvents.TryDequeue(out var usbEvent))
            {
                UsbToastTitle = usbEvent.Kind == "license"
                    ? "فلش لایسنس"
                    : "فلش خروجی";
                UsbToastText = usbEvent.Message;
                UsbToastWarning = !usbEvent.Connected;
                UsbToastVisible = true;
                await Task.Delay(UsbToastDuration);
                UsbToastVisible = false;
                await Task.Delay(TimeSpan.FromMilliseconds(400)); // fade-out before the next event
            }
        }
        finally
        { _usbShowing = false; }
    }

    /// <summary>
    /// The toolkit generates public change-notifying properties from these fields.
    /// </summary>
    [ObservableProperty]
    private bool _alarmArmed;

    [ObservableProperty]
    private bool _alarmArmAvailable;

    [ObservableProperty]
    private bool _alarmArmBusy;

    [ObservableProperty]
    private PageViewModel? _currentPage;

    [ObservableProperty]
    private string? _fatalError;

    [ObservableProperty]
    private string _clock = "";

    [ObservableProperty]
    private string _clockTime = "";

    [ObservableProperty]
    private string _clockDate = "";
}
