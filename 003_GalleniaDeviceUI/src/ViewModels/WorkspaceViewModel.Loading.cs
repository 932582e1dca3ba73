/*
 * Loads and refreshes the data behind each workspace section: camera rows and their stats, users
 * and camera access, storage inventory and recording policy, system and license details, and
 * playback days and segments. ActivateAsync records the section, switches per-section activity
 * (network, storage, module polling) on or off, raises the computed section flags, then awaits the
 * loader for that section. Many loaders capture a counter such as _cameraLoadGeneration,
 * _segmentVersion or _cameraStreamsVersion before an await and drop the reply if the counter has
 * moved since. Playback data flows from channel to days to one day's segments, which pass through
 * ReplaceSegments into RebuildTimeline.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>صفحهٔ بازپخش و دوربین‌ها که بعد از ورود نمایش می‌دهیم.</summary>
public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Unlike the other collections, this one is replaced as a whole by LoadCameraRowsAsync, so
    /// anything holding the old instance must re-read the property after its change notification.
    /// </summary>
    public ObservableCollection<CameraRowViewModel> Cameras { get; private set; } = [];
    public ObservableCollection<UserRowViewModel> Users { get; } = [];
    public ObservableCollection<DiskCardViewModel> Volumes { get; } = [];
    public ObservableCollection<LicensePackRowViewModel> LicensePackRows { get; } = [];
    public ObservableCollection<CameraAccessViewModel> CameraAccess { get; } = [];
    public ObservableCollection<DiscoveredCameraViewModel> DiscoveredCameras { get; } = [];
    public ObservableCollection<int> PlaybackChannels { get; } = [];
    public ObservableCollection<PlaybackDayViewModel> PlaybackDays { get; } = [];
    public ObservableCollection<PlaybackSegment> PlaybackSegments { get; } = [];
    /// <summary>
    /// Reads the shell's agent on every access rather than keeping its own copy.
    /// </summary>
    internal AgentClient Agent => _shell.Agent;

    [RelayCommand(CanExecute = nameof(CanSaveCameraProfiles))]
    private async Task SaveCameraProfilesAsync()
    {
        // The method can still be reached when the command's CanExecute state is out of date, so
        // the condition is checked again here.
        if (!CanSaveCameraProfiles) return;
        // The version and session are captured before the await. A result that arrives after the
        // editor was reloaded or the session changed is dropped, not written over newer
        // state.
        int version = _cameraStreamsVersion;
        var session = _shell.Session;
        // With no cancellation source the save runs under None, so the catch below never swallows
        // anything for it.
        var ct = _cameraStreamsCancellation?.Token ?? CancellationToken.None;
        var request = new CameraStreamsRequest(RecordProfile.Key, DisplayProfile.Key);
        CameraStreamsBusy = true;
        CameraStreamsError = CameraStreamsMessage = null;
        try
        {
            var saved = await Agent.SaveCameraStreamsAsync(_editingCameraChannel, request, ct);
            if (version != _cameraStreamsVersion || session != _shell.Session) return;
            _savedCameraStreams = saved;
            CameraStreamsMessage = "پروفایل‌ها ذخیره شدند؛ تصویر این دوربین با وقفه‌ای کوتاه به‌روز می‌شود.";
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
        }
        catch (Exception)
        {
            // Only a save that belongs to the current editor version reports an error; a failure
            // after a reload stays silent.
            if (version == _cameraStreamsVersion)
                CameraStreamsError = "ذخیرهٔ پروفایل‌ها انجام نشد؛ فهرست را دوباره دریافت و تلاش کنید.";
        }
        finally
        {
            // After a reload the newer load owns the busy flag, so a stale save leaves it alone.
            if (version == _cameraStreamsVersion)
                CameraStreamsBusy = false;
        }
    }

    private void RebuildTimeline()
    {
        // Lost ranges stay empty while the timeline is loading, so storage losses are never drawn
        // against a segment list that is still being filled.
        TimelineSegments = Gallenia.Device.UI.Controls.TimelineSegments.Coalesce(PlaybackSegments);
        TimelineLost = TimelineLoading
            ? []
            : Gallenia.Device.UI.Controls.TimelineSegments.Uncovered(LostStorageRanges, PlaybackSegments);
        RebuildLanes();
    }

    private void ReplaceSegments(IEnumerable<PlaybackSegment> list)
    {
        _replacingSegments = true; // سینک بک‌اند بین دو Clear اجرا نشود
        try
        {
            PlaybackSegments.Clear();
            // Segments are sorted by Start before insertion, so the collection is in time order
            // whatever order the server used.
            foreach (var s in list.OrderBy(s => s.Start))
                PlaybackSegments.Add(s);
        }
        finally
        {
            _replacingSegments = false;
        }
        // The timeline is rebuilt once, after the flag is cleared and the whole list is in place,
        // not on every Add.
        RebuildTimeline();
    }

    public WorkspaceViewModel(ShellViewModel shell)
    {
        _shell = shell;
        // The child view models get the shell's agent as it is at construction, while the lambdas
        // read IsAdmin and ActiveUsername afresh each time they are called.
        Network = new NetworkViewModel(shell.Agent, () => shell.IsAdmin, () => shell.ActiveUsername);
        SystemTime = new SystemTimeViewModel(shell.Agent);
        Phones = new ConnectedPhonesViewModel(shell.Agent, () => shell.IsAdmin);
        SystemUpdate = new SystemUpdateViewModel(shell.Agent);
        StorageCalculator = new StorageCalculatorViewModel();
        // The first option has no day limit; LoadStorageAsync falls back to it when the stored
        // retention matches no option.
        RetentionOptions = [new(null), new(7), new(14), new(30), new(60), new(90)];
        PlaybackSpeeds = [0.25, 0.5, 1, 2, 4, 8];
        UserRoles = ["admin", "operator", "viewer"];
        InitPlaybackPickers();
        InitSyncPlayback();
        ObserveSystemTabs();
        shell.PropertyChanged += OnShellPropertyChanged;
        PropertyChanged += OnCameraListPropertyChanged;
        DiscoveredCameras.CollectionChanged += OnDiscoveredCamerasChanged;
    }

    public ShellViewModel Shell => _shell;
    public NetworkViewModel Network { get; }
    public SystemTimeViewModel SystemTime { get; }
    public ConnectedPhonesViewModel Phones { get; }

    public bool HasOpenDialog => FolderEditorOpen || FolderMoveOpen || CameraOrderOpen
        || StoragePrepareOpen || NetworkDiskOpen || CameraEditorOpen || UserEditorOpen || ConfirmOpen
        || ShowPasswordEditor || ExportSheetOpen || ExportJobsOpen || Network.ReviewOpen;

    [RelayCommand]
    private void DismissBanner()
    {
        Error = null;
        Message = null;
        // ScanError is reset to an empty string, not null, because HasScanError reads its Length.
        ScanError = "";
    }

    public bool ShowCameraCards => !ScanSectionOpen || ScanCollapsed;
    public int ScanRowSpan => ScanCollapsed ? 1 : 2;
    public bool HasScanError => ScanError.Length > 0;
    public bool ScanTilesVisible => ScanSectionOpen && !ScanCollapsed && DiscoveredCameras.Count > 0;
    /// <summary>
    /// True both when no license is loaded and when OnlineLicensing is false or unset.
    /// </summary>
    public bool LicenseManual => License?.OnlineLicensing != true;
    public IReadOnlyList<RetentionOption> RetentionOptions { get; }

    public bool IsPlayback => Section == "playback";
    public bool IsCameras => Section == "cameras";
    public bool IsStorage => Section == "storage";
    public bool OverwriteWhenFull => !StopWhenFull;
    public bool IsUsers => Section == "users";
    public bool IsSystem => Section == "system";
    public bool IsMonitoringPage => Section == "monitoring";
    public bool IsReportsPage => Section == "reports";
    public bool IsModulePage => IsMonitoringPage || IsReportsPage;
    public bool CanManageCameras => _shell.IsAdmin;
    /// <summary>بالا/پایین و جابجایی کارت دوربین فقط برای مدیر جدول را عوض می‌کند.</summary>
    public bool CameraReadOnly => !CanManageCameras;
    public bool IsCameraIpMode => CameraEditorMode == "ip";
    public bool IsCameraAddMode => CameraEditorMode == "add";
    public bool IsCameraEditMode => CameraEditorMode == "edit";
    public bool IsAdminRole => UserRole == "admin";
    public bool IsOperatorRole => UserRole == "operator";
    public bool IsViewerRole => UserRole == "viewer";
    /// <summary>
    /// Any section name not listed, including unknown ones, gets the system title.
    /// </summary>
    public string SectionTitle => Section switch
    {
        "playback" => "بازپخش",
        "cameras" => "دوربین‌ها",
        "storage" => "هاردها",
        "users" => "کاربران",
        "monitoring" => "مانیتورینگ",
        "reports" => "گزارش‌ها",
        _ => "سیستم",
    };

    public bool HasSelectedCameras => SelectedCameraCount > 0;
    public bool CanRunBulkCameraAction => HasSelectedCameras && CanManageCameras;
    public bool HasDiscoveredCameras => DiscoveredCameras.Count > 0;
    public bool HasPlaybackSegments => PlaybackSegments.Count > 0;
    /// <summary>
    /// This reads HasClockSegments rather than PlaybackSegments, so it can differ from
    /// HasPlaybackSegments.
    /// </summary>
    public bool NoPlaybackSegments => !HasClockSegments && !TimelineLoading;
    public IReadOnlyList<double> PlaybackSpeeds { get; }
    public IReadOnlyList<string> UserRoles { get; }
    public bool PlayingForward => PlaybackPlaying && !PlaybackReverse;
    public bool PlayingBackward => PlaybackPlaying && PlaybackReverse;

    /// <summary>
    /// Both direction flags derive from PlaybackPlaying and PlaybackReverse, so a change to either
    /// needs this call.
    /// </summary>
    private void NotifyDirection()
    {
        OnPropertyChanged(nameof(PlayingForward));
        OnPropertyChanged(nameof(PlayingBackward));
    }

    public async Task ActivateAsync(string section)
    {
        // Side effects run first, then the computed section flags are announced by hand, and only
        // then is data loaded, so the new page shows before its load finishes.
        Section = section;
        Network.SetActive(section == "system");
        if (section == "system")
        {
            OpenRequestedLicenseTab();
            OpenRequestedMonitoringTab();
            SyncSystemTabs(active: true);
        }
        else ResetSystemTabs();
        SetStorageActive(section == "storage");
        // Module polling runs only for playback and system; the refresh is started without being
        // awaited so activation does not wait on it.
        if (section is "playback" or "system") { StartModulePolling(); _ = RefreshModulesAsync(); }
        else StopModulePolling();
        // Leaving playback abandons any cut in progress and stops playback.
        if (section != "playback") CancelCut();
        if (section != "playback") PlaybackPlaying = false;
        CameraPageActive = section == "cameras";
        OnPropertyChanged(nameof(SectionTitle));
        OnPropertyChanged(nameof(IsPlayback));
        OnPropertyChanged(nameof(IsCameras));
        OnPropertyChanged(nameof(IsStorage));
        OnPropertyChanged(nameof(IsUsers));
        OnPropertyChanged(nameof(IsSystem));
        OnPropertyChanged(nameof(IsMonitoringPage));
        OnPropertyChanged(nameof(IsReportsPage));
        OnPropertyChanged(nameof(IsModulePage));
        // Banners from the previous section are cleared before the new load can set its own.
        Message = Error = null;
        // The monitoring section and unknown names load nothing here.
        switch (section)
        {
            case "playback":
                await LoadPlaybackChannelsAsync();
                break;
            case "cameras":
                await LoadCamerasAsync();
                break;
            case "storage":
                await LoadStorageAsync();
                break;
            case "users":
                await LoadUsersAsync();
                break;
            case "system":
                await LoadSystemAsync();
                break;
            case "reports":
                await RefreshLicenseAsync();
                break;
        }
    }

    public void DeactivatePlayback()
    {
        // Turns off everything ActivateAsync may have started, whatever the current section, and
        // also clears QuickPlaybackRange.
        QuickPlaybackRange = null;
        Network.SetActive(false);
        ResetSystemTabs();
        SetStorageActive(false);
        PlaybackPlaying = false;
        CameraPageActive = false;
        CancelCut();
        StopModulePolling();
    }

    private Task LoadCamerasAsync() => RunAsync(LoadCameraRowsAsync);

    /// <summary>فهرست دوربین و کارت‌ها سریع نمایش داده می‌شوند؛ هم‌زمان با آن آمار ضبط جداگانه می‌آید و
    /// پس از رسیدنش به‌صورت لاکال روی کارت‌ها قرار می‌گیرد. ردیفِ لیست و کارت یک نمونهٔ
    /// <see cref="CameraRowViewModel"/> مشترک‌اند، پس آمار روی هر دو فوراً دیده می‌شود.</summary>
    private async Task LoadCameraRowsAsync()
    {
        // The counter is bumped before the request. Example: load A takes generation 3, a
        // poll-triggered reload takes 4; when A's reply arrives 3 ≠ 4 and it is dropped.
        int generation = ++_cameraLoadGeneration;
        var cameras = await _shell.Agent.GetCamerasAsync();
        if (generation != _cameraLoadGeneration) return;
        // The old rows are kept so their snapshots can be released after the new list has been
        // announced.
        var previousRows = Cameras;
        Cameras = new ObservableCollection<CameraRowViewModel>(cameras
            .OrderBy(c => c.Channel)
            .Select(info => new CameraRowViewModel(this, info)));
        // با هر تغییر ردیف‌ها جستجو تازه می‌شود تا همان صفحه و دکمهٔ بعد/قبلی تکان نخورد.
        Cameras.CollectionChanged += (_, _) => RefreshCameraSearch();
        OnPropertyChanged(nameof(Cameras));
        RefreshCameraSearch();
        // Snapshots of replaced rows are released only after the new collection is in place.
        foreach (var row in previousRows)
            row.DisposeSnapshot();
        RefreshSelectionCount();
        // فهرست پیش از بارگذاری پوشه‌ها روی صفحه می‌نشیند.
        await Dispatcher.UIThread.InvokeAsync(() => { }, DispatcherPriority.Background);
        await LoadFoldersAsync();
        try
        {
            // A null license sets capacity 0; a failed request leaves the previous capacity
            // unchanged.
            CameraOrderCapacity = (await Agent.GetLicenseAsync())?.TotalChannels ?? 0;
        }
        catch (Exception)
        {
        }
        RefreshEmptyCameraPositions();
        // Stats are loaded without awaiting, tagged with this generation so a later reload makes
        // them stale.
        _ = LoadCameraStatsInBackgroundAsync(generation);
    }

    private async Task LoadCameraStatsInBackgroundAsync(int generation)
    {
        try
        {
            var stats = await _shell.Agent.GetCameraStatsAsync();
            // Stats for a superseded list are discarded rather than applied to rows they do not
            // belong to.
            if (generation != _cameraLoadGeneration) return;
            // Duplicate channels in the reply make ToDictionary throw; the catch absorbs it and no
            // row gets stats.
            var byChannel = stats.ToDictionary(s => s.Channel);
            foreach (var row in Cameras)
                row.SetStats(byChannel.GetValueOrDefault(row.Channel));
        }
        catch (Exception)
        {
            // Stats are informational; leave the already visible camera list usable.
        }
    }

    [RelayCommand]
    private Task RefreshCamerasAsync() => LoadCamerasAsync();

    /// <summary>
    /// Polls every five seconds until the token is cancelled; a cancelled delay ends the loop at
    /// once.
    /// </summary>
    private async Task PollCameraStatesAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try { await Task.Delay(TimeSpan.FromSeconds(5), ct); }
            catch (OperationCanceledException) { break; }
            try
            {
                var cameras = await _shell.Agent.GetCamerasAsync(ct);
                if (ct.IsCancellationRequested) break;
                // اگر دوربینی اضافه/حذف شده یا کانال یا پوشه‌اش عوض شده باشد، کل فهرست تازه می‌شود؛
                // وگرنه فقط وضعیت‌ها.
                if (cameras.Count != Cameras.Count
                    || cameras.Any(info => !Cameras.Any(row => row.CameraId == info.CameraId
                        && row.Channel == info.Channel && row.GroupId == info.GroupId)))
                {
                    // Called directly rather than through LoadCamerasAsync; continue skips the
                    // state update because the reload already carries fresh states.
                    await LoadCameraRowsAsync();
                    continue;
                }
                // پوشه‌های کناری از سرور هم زنده بمانند، مگر وقتی که مدیر مشغول
                // ویرایش/انتخاب مقصد باشد.
                if (!CameraEditorOpen && !FolderEditorOpen && !FolderMoveOpen) await LoadFoldersAsync();
                // وضعیت تشخیص حرکت داخلی دوربینِ در حال ویرایش هم تازه می‌شود.
                if (CameraEditorOpen && IsCameraEditMode && CameraMotionLoaded)
                {
                    try
                    {
                        var nm = await Agent.GetNativeMotionStatusAsync(_editingCameraChannel, ct);
                        // A null reply shows the "not checked yet" text instead of keeping an old
                        // status.
                        CameraNativeMotionStatus = nm?.Message ?? "هنوز بررسی نشده";
                    }
                    catch (Exception)
                    {
                    }
                }
                // فقط وضعیت کارت‌های موجود به‌روز می‌شود تا فهرست نپرد.
                foreach (var info in cameras)
                {
                    // Rows are matched by channel only; channels without a row are ignored.
                    var row = Cameras.FirstOrDefault(c => c.Channel == info.Channel);
                    if (row != null)
                    {
                        row.State = info.State;
                    }
                }
            }
            catch (Exception)
            {
                // آمار فقط اطلاع‌رسانی‌ست؛ خطای موقت اتصال نباید فضای کاری را ناپایدار کند.
            }
        }
    }

    private Task LoadUsersAsync() => RunAsync(LoadUserRowsAsync);

    /// <summary>Also called from inside a running action (save, delete), where RunAsync would drop it.</summary>
    private async Task LoadUserRowsAsync()
    {
        var users = await _shell.Agent.GetUsersAsync();
        Users.Clear();
        // Usernames are ordered case-insensitively.
        foreach (var user in users.OrderBy(u => u.Username, StringComparer.OrdinalIgnoreCase))
            Users.Add(new UserRowViewModel(this, user));

        // The camera request runs after the users are shown; if it fails, the users stay and
        // CameraAccess keeps its old contents because it is cleared only after success.
        var cameras = await _shell.Agent.GetCamerasAsync();
        CameraAccess.Clear();
        foreach (var camera in cameras.OrderBy(c => c.Channel))
            CameraAccess.Add(new CameraAccessViewModel(camera));
    }

    private async Task LoadStorageAsync()
    {
        // Without an active polling source the token is already cancelled, and the check after the
        // policy request ensures no policy is applied under it.
        var ct = _storagePolling?.Token ?? new CancellationToken(true);
        // The lambda reads _storagePolling when it runs, not when it is assigned, so each refresh
        // uses the current source.
        StorageCalculator.Refresh = () => StorageCalculator.FillAsync(Agent, _storagePolling?.Token ?? new CancellationToken(true));
        // Fires only when the calculator is open and still holds just the single manual-entry row.
        if (StorageCalculator.Open && StorageCalculator.Rows.Count == 1 && StorageCalculator.Rows[0].Name == "ورودی دستی")
            StorageCalculator.FillCommand.Execute(null); // برنامهٔ ضبط را با فهرست دوربین‌ها پر کن
        try
        {
            await RefreshStorageInventoryAsync(refreshVolumes: true, ct);
            var policy = await _shell.Agent.GetRecordingPolicyAsync(ct);
            ct.ThrowIfCancellationRequested();
            // While set, SaveRecordingPolicyAsync returns early, so values taken from the server
            // are not written back to it.
            _loadingPolicy = true;
            try
            {
                StopWhenFull = policy.WhenFull == "stop";
                // Example: a stored MaxDays of 45 matches no option, so the first option with no
                // limit is selected.
                SelectedRetention = RetentionOptions.FirstOrDefault(o => o.Days == policy.MaxDays)
                    ?? RetentionOptions[0];
            }
            finally
            {
                _loadingPolicy = false;
            }
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // کاربر به بخش دیگری رفته است.
        }
        catch (Exception)
        {
            StorageNotice = "خواندن هاردها انجام نشد؛ اتصال دستگاه را بررسی کنید.";
        }
    }

    [RelayCommand]
    private void SetWhenFull(string? mode) => StopWhenFull = mode == "stop";

    private async Task SaveRecordingPolicyAsync()
    {
        // Also does nothing when storage cannot be prepared.
        if (_loadingPolicy || !CanPrepareStorage) return;
        await RunAsync(async () =>
        {
            await _shell.Agent.SetRecordingPolicyAsync(
                new RecordingPolicy(StopWhenFull ? "stop" : "overwrite", SelectedRetention?.Days));
            Message = "سیاست ضبط ذخیره شد.";
        });
    }

    private async Task LoadSystemAsync()
    {
        await RunAsync(async () =>
        {
            SystemInfo = await _shell.Agent.GetSystemAsync();
            License = await _shell.Agent.GetLicenseAsync();
            LicensePackRows.Clear();
            // With no license loaded the pack list is left empty.
            foreach (var pack in License?.Packs ?? [])
                LicensePackRows.Add(new LicensePackRowViewModel(pack));
            await _shell.RefreshLicenseAsync();
        });
    }

    Guid _playbackCameraId; // شناسهٔ پایدار دوربینِ انتخاب‌شده در بازپخش

    /// <summary>کلید پایدارِ دوربین را به ردیف بازپخش می‌بندد؛ از موضع لیست فقط برای همین پیوند استفاده می‌شود.</summary>
    public void BindPlaybackCamera(IReadOnlyDictionary<Guid, int> positions)
    {
        // Binds only if no id is held yet and a channel is selected. If no camera sits at that
        // position, FirstOrDefault yields Guid.Empty and the id stays unbound.
        if (_playbackCameraId == Guid.Empty && SelectedPlaybackChannel is { } p)
            _playbackCameraId = positions.FirstOrDefault(kv => kv.Value == p).Key;
    }

    /// <summary>
    /// بازچینش لیست دوربین‌های بازپخش (زبانهٔ «دوربین»). دوربین قبلی بازپخش وقتی در فهرست جدید هم
    /// هست، جای تازه‌اش را می‌گیرد؛ وگرنه انتخاب بازنشانی می‌شود.
    /// </summary>
    public void RefreshCameraPositions(IReadOnlyDictionary<Guid, int> positions)
    {
        BindPlaybackCamera(positions);
        int p = 0;
        // When the lookup fails, the stale id is cleared and the first listed channel, or none, is
        // selected.
        bool found = _playbackCameraId != Guid.Empty && positions.TryGetValue(_playbackCameraId, out p);
        // Example: the bound camera is at 3 and the new map also has it at 3, so the loaded days
        // and segments are kept.
        if (found && SelectedPlaybackChannel == p)
            return; // همان دوربین سرِ جای خودش (جزء تغییرکرده نیست) — ردیف‌های بازپخش دست‌نخورده
        if (!found) _playbackCameraId = Guid.Empty;
        // Any other outcome stops playback and clears all per-channel playback data before the
        // channel list is rebuilt.
        PlaybackPlaying = false;
        PlaybackFile = "";
        ClearSyncStreams();
        PlaybackSegments.Clear();
        PlaybackDays.Clear();
        PlaybackMotion = [];
        _motionVersion++;
        PlaybackChannels.Clear();
        // Positions are listed in ascending order. Example: {A:3, B:1} gives [1, 3]; if A was
        // bound, 3 stays selected, otherwise 1.
        foreach (var position in positions.Values.Order())
            PlaybackChannels.Add(position);
        SelectedPlaybackChannel = found ? p : PlaybackChannels.Count != 0 ? PlaybackChannels[0] : null;
        // Binds again so a freshly chosen first channel gets its camera id after the old one was
        // cleared.
        BindPlaybackCamera(positions);
    }

    private async Task LoadPlaybackDaysAsync()
    {
        // A call made while days are loading returns at once; the finally below reloads if the
        // channel changed meanwhile.
        if (_loadingDays || SelectedPlaybackChannel is not int channel) return;
        _loadingDays = true; PlaybackPlaying = false; PlaybackFile = ""; _currentPlaybackSegment = null; _segmentVersion++;
        _coverTo = _coverFrom = default;
        TimelineLoading = true;
        ReplaceSegments([]);
        PlaybackMotion = []; _motionVersion++;
        try
        {
            var days = await _shell.Agent.GetPlaybackDaysAsync(channel);
            // A reply for a channel that is no longer selected is discarded; the finally starts a
            // load for the new channel.
            if (SelectedPlaybackChannel != channel) return;
            PlaybackDays.Clear();
            var cal = Loc.Cal; // تقویم فعال
            // Newest day first, so the default selection is the most recent recording.
            foreach (var day in days.OrderByDescending(d => d))
            {
                // Each date is shown in the active calendar as four-digit year, two-digit month
                // and day, with digits converted by PersianDisplay.
                var gregorian = day.ToDateTime(TimeOnly.MinValue);
                PlaybackDays.Add(new PlaybackDayViewModel(day,
                    PersianDisplay.Digits($"{cal.GetYear(gregorian):0000}/{cal.GetMonth(gregorian):00}/{cal.GetDayOfMonth(gregorian):00}")));
            }
            SelectedPlaybackDay = PlaybackDays.FirstOrDefault();
            // Only when there are no days does this method end the loading state itself.
            if (SelectedPlaybackDay is null) { ReplaceSegments([]); TimelineLoading = false; }
        }
        catch (Exception) { Error = "فهرست روزهای ضبط‌شده دریافت نشد."; TimelineLoading = false; }
        finally
        {
            _loadingDays = false;
            // The reload happens only while the playback section is active, so leaving it does not
            // start more requests.
            if (SelectedPlaybackChannel != channel && Section == "playback") _ = LoadPlaybackDaysAsync();
        }
    }

    private async Task LoadPlaybackSegmentsAsync(DateOnly day)
    {
        // Returns without touching the timeline while _handoff is set or no channel is selected.
        if (_handoff || SelectedPlaybackChannel is not int channel) return;
        var version = ++_segmentVersion;
        _loadingSegments = true;
        // Local midnight is converted to UTC and the range runs 24 hours from it. Example: at
        // UTC+03:30 the 10th covers 20:30 UTC on the 9th to 20:30 UTC on the 10th.
        var localStart = day.ToDateTime(TimeOnly.MinValue, DateTimeKind.Local);
        var start = localStart.ToUniversalTime();
        var end = start.AddDays(1);
        TimelineDayStart = new DateTimeOffset(start, TimeSpan.Zero);
        TimelineDayEnd = TimelineDayStart.AddDays(1);
        TimelineStart = TimelineDayStart;
        TimelineHours = 24;
        PlaybackPosition = TimelineStart;
        _coverTo = _coverFrom = default;
        ReplaceSegments([]);
        PlaybackMotion = [];
        // Bumping the version marks any lost-range load still in flight as stale before the list
        // is emptied.
        _lostRangeVersion++;
        LostStorageRanges = [];
        TimelineLoading = true;
        UpdatePlaybackLabel();
        try
        {
            var list = await _shell.Agent.GetPlaybackSegmentsAsync(channel, start, end);
            // A newer day request or a channel change discards this reply.
            if (version != _segmentVersion || SelectedPlaybackChannel != channel) return;
            ReplaceSegments(list);
            // The covered range is recorded only after the segments have been applied.
            _coverFrom = start; _coverTo = end;
            ReloadSyncStreams(start, end, true);
            await LoadPlaybackMotionAsync(channel, start, end);
            // Lost ranges are skipped if another day was requested while motion data loaded.
            if (version != _segmentVersion) return;
            await LoadLostStorageRangesAsync(channel, start, end);
            UpdatePlaybackLabel();
        }
        catch (Exception) { if (version == _segmentVersion) Error = "بازه‌های ضبط‌شده دریافت نشدند."; }
        finally
        {
            // Only the latest request clears the loading flags, so a stale one cannot hide a
            // spinner that a newer load still needs.
            if (version == _segmentVersion)
            {
                _loadingSegments = false;
                TimelineLoading = false;
            }
        }
    }
}
