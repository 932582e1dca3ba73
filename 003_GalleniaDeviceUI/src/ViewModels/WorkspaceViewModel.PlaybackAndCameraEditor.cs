/*
 * Drives playback of recorded segments on a day timeline, plus the camera editor, bulk camera
 * actions and the network camera scan. TimelineSeek is the hub: PlaybackEnded, TogglePlayback,
 * SkipPlayback, JumpToStart and TickPlayback all turn a wanted time into a segment, file and
 * offset through it. Version counters (_cloudSeekVersion, _segmentVersion) are bumped by each new
 * request, so results that arrive after an await are dropped if a newer request has started. The
 * scan state _scanCancel and _scanId is shared between ScanNetworkAsync and CancelScanAsync.
 */
using System.Runtime.CompilerServices;
using System.Timers;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    // Set just before a seek that must leave playback paused; read and cleared by that seek.
    private bool _skipKeepsPaused;

    public async void TimelineSeek(DateTimeOffset position)
    {
        // The flag is read and cleared before any other step, so only the seek that directly
        // follows SkipPlayback sees it; later seeks, such as those from PlaybackEnded, resume
        // normally.
        var keepPaused = _skipKeepsPaused;
        _skipKeepsPaused = false;
        if (QuickPlaybackRange is { } quickSeek)
        {
            // With a quick range of 10:00–10:05, a seek to 09:58 snaps to 10:00, while a seek to
            // 10:05 or later stops playback without seeking.
            if (position >= quickSeek.End) { PlaybackPlaying = false; return; }
            if (position < quickSeek.Start) position = quickSeek.Start;
        }
        // Multi playback still bumps the version, so a single-channel seek that is waiting for
        // cloud preparation sees itself as stale and stops.
        if (IsMultiPlayback) { _cloudSeekVersion++; MultiSeek(position); return; }
        // These snapshots let the code check, after the cloud await, whether a newer seek, a new
        // session or a channel switch has taken over.
        var seekVersion = ++_cloudSeekVersion;
        var seekSession = _shell.Session;
        var seekChannel = SelectedPlaybackChannel;
        // Reverse play skips the motion filter; forward play replaces position with the time
        // MotionTimeline.Seek returns, and stops with a message when it returns null.
        if (MotionOnly && !PlaybackReverse)
        {
            if (MotionTimeline.Seek(PlaybackMotion, position, false) is not { } motionAt)
            {
                PlaybackPlaying = false;
                Message = "حرکتی در این بازه ثبت نشده است.";
                return;
            }
            position = motionAt;
        }
        // Start is inclusive and End is exclusive, so a position exactly at a segment's End
        // belongs to the next segment.
        var segment = PlaybackSegments
            .FirstOrDefault(s => s.Start <= position && s.End > position);
        if (segment is null)
        {
            // No segment covers the position, so the nearest one by gap is chosen. With segments
            // 08:00–09:00 and 10:00–11:00, a seek to 09:40 has gaps of 40 and 20 minutes, so the
            // second segment wins and the position becomes 10:00.
            segment = PlaybackSegments
                .OrderBy(s => position < s.Start ? s.Start - position
                    : position > s.End ? position - s.End : TimeSpan.Zero)
                .FirstOrDefault();
            if (segment is null)
            {
                PlaybackPlaying = false;
                Message = "در این روز ضبطی وجود ندارد.";
                return;
            }
            // A position after the segment lands 1 ms before End, because End itself is outside
            // the segment.
            position = position < segment.Start ? segment.Start : segment.End.AddMilliseconds(-1);
        }
        Message = null;
        Error = null;
        _currentPlaybackSegment = segment;
        // Cloud segments must be prepared by the agent before they can play outside the browser,
        // so playback pauses while that runs.
        if (segment.Source == "cloud" && !IsBrowser)
        {
            PlaybackPlaying = false;
            Message = "در حال دریافت بخش ابری…";
            try { await Agent.PrepareCloudPlaybackAsync(SelectedPlaybackChannel ?? 0, segment.Start); }
            catch { if (seekVersion == _cloudSeekVersion && seekSession == _shell.Session) Message = "دریافت ضبط ابری انجام نشد؛ ارتباط را بررسی کنید."; return; }
            // Another seek may have replaced _currentPlaybackSegment during the await; publishing
            // this result would then play the wrong file.
            if (seekVersion != _cloudSeekVersion || seekSession != _shell.Session || seekChannel != SelectedPlaybackChannel || _currentPlaybackSegment != segment) return;
            Message = null;
        }
        PlaybackFile = segment.File;
        // This is seconds into the segment's file: a segment starting at 10:00:00 with position
        // 10:02:30 gives an offset of 150.
        PlaybackOffset = Math.Max(0, (position - segment.Start).TotalSeconds);
        PlaybackPosition = position;
        PlaybackPlaying = !keepPaused;
        UpdatePlaybackLabel();
    }

    public void PlaybackEnded()
    {
        if (!PlaybackPlaying) return;
        if (IsMultiPlayback) { SyncLaneEnded(PrimaryLane); return; }
        if (PlaybackReverse)
        {
            // Reverse play takes the last segment, in list order, that starts earlier and ends
            // within 1 s after the current start. It then seeks 0.5 s before that segment's end so
            // playback begins inside it.
            var prev = _currentPlaybackSegment is { } from
                ? PlaybackSegments.LastOrDefault(s => s.End <= from.Start.AddSeconds(1) && s.Start < from.Start)
                : null;
            // At the first segment, reverse play stops and the direction returns to forward.
            if (prev is null) { PlaybackPlaying = false; PlaybackReverse = false; return; }
            TimelineSeek(prev.End.AddSeconds(-0.5));
            return;
        }
        var current = _currentPlaybackSegment;
        if (current is null) { PlaybackPlaying = false; return; }
        // When the next segment overlaps the current one, the seek starts at current.End so the
        // overlap is not played twice. For example, current 10:00–10:30 and next 10:29–11:00 gives
        // a seek to 10:30.
        var next = PlaybackSegments.Where(s => s.Start > current.Start && s.End > current.End).MinBy(s => s.Start);
        if (next is null) { PlaybackPlaying = false; return; }
        TimelineSeek(next.Start < current.End ? current.End : next.Start);
    }

    public void TimelineRangeChanged(DateTimeOffset start, double hours)
    {
        // A window that reaches outside the quick range drops the range, so ticks are no longer
        // clamped to it.
        if (QuickPlaybackRange is { } quick && (start < quick.Start || start.AddHours(hours) > quick.End))
            QuickPlaybackRange = null;
        start = TimelineControl.ClampToDay(start, hours, TimelineDayStart, TimelineDayEnd);
        TimelineStart = start;
        TimelineHours = hours;
        var end = start.AddHours(hours);
        // Coverage holds what the last successful fetch loaded. The _coverTo > _coverFrom test
        // stops an empty coverage from skipping the fetch.
        if (start >= _coverFrom && end <= _coverTo && _coverTo > _coverFrom)
        {
            return;
        }
        if (SelectedPlaybackChannel is { } channel)
        {
            // A window inside the known day queries the whole day, so later pans within that day
            // are served from coverage without a new fetch.
            var queryStart = TimelineDayEnd > TimelineDayStart && start >= TimelineDayStart && end <= TimelineDayEnd
                ? TimelineDayStart : start;
            var queryEnd = queryStart == TimelineDayStart && TimelineDayEnd > TimelineDayStart
                ? TimelineDayEnd : end;
            // This call is not awaited; RefreshPlaybackRangeAsync handles its own errors and
            // loading flag.
            _ = RefreshPlaybackRangeAsync(channel, queryStart, queryEnd);
        }
    }

    private async Task RefreshPlaybackRangeAsync(int channel, DateTimeOffset start, DateTimeOffset end)
    {
        // Only the newest request may publish results or clear TimelineLoading; older ones return
        // quietly.
        var version = ++_segmentVersion;
        TimelineLoading = true;
        try
        {
            var segments = await _shell.Agent.GetPlaybackSegmentsAsync(channel, start, end);
            if (version != _segmentVersion || SelectedPlaybackChannel != channel) return;
            ReplaceSegments(segments);
            // Coverage is set right after the segments are replaced, before the motion and storage
            // loads that may still fail.
            _coverFrom = start;
            _coverTo = end;
            ReloadSyncStreams(start, end, false);
            await LoadPlaybackMotionAsync(channel, start, end);
            // The version is checked again between loads, because a newer range may have started
            // during the motion load.
            if (version != _segmentVersion) return;
            await LoadLostStorageRangesAsync(channel, start, end);
        }
        catch
        {
            if (version == _segmentVersion) Error = "بازهٔ زمانی انتخاب‌شده دریافت نشد.";
        }
        finally
        {
            if (version == _segmentVersion) TimelineLoading = false;
        }
    }

    [RelayCommand]
    private void TogglePlayback()
    {
        if (IsMultiPlayback)
        {
            if (PlaybackPlaying) PlaybackPlaying = false;
            else MultiSeek(PlaybackPosition);
            return;
        }
        if (PlaybackPlaying)
        {
            PlaybackPlaying = false;
            return;
        }
        // Resuming recomputes the offset, because ticks have moved PlaybackPosition since the file
        // was loaded. Motion-only play goes through a seek instead, so the position snaps to
        // motion.
        if (_currentPlaybackSegment is { } current && !string.IsNullOrWhiteSpace(PlaybackFile))
        {
            if (MotionOnly)
            {
                TimelineSeek(PlaybackPosition);
                return;
            }
            PlaybackOffset = Math.Max(0, (PlaybackPosition - current.Start).TotalSeconds);
            PlaybackPlaying = true;
            return;
        }
        // With nothing loaded yet, playback starts at the first segment in list order.
        var first = PlaybackSegments.FirstOrDefault();
        if (first is not null) TimelineSeek(first.Start);
    }

    [RelayCommand]
    private void PlayForward() => PlayDirection(reverse: false);

    [RelayCommand]
    private void PlayBackward() => PlayDirection(reverse: true);

    private void PlayDirection(bool reverse)
    {
        // Pressing the current direction while playing pauses. Pressing the other direction only
        // switches PlaybackReverse and keeps playing.
        if (PlaybackPlaying && PlaybackReverse == reverse) { PlaybackPlaying = false; return; }
        PlaybackReverse = reverse;
        if (!PlaybackPlaying) TogglePlayback();
    }

    [RelayCommand]
    private void SkipPlayback(string? seconds)
    {
        // Skips move along ClockSegments, not PlaybackSegments, and the step is parsed with the
        // invariant culture, so "-10" and "30" both work.
        var clock = ClockSegments.OrderBy(s => s.Start).ToArray();
        if (!double.TryParse(seconds, System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.InvariantCulture, out var delta) || clock.Length == 0) return;
        var target = PlaybackPosition.AddSeconds(delta);
        // A target in a gap snaps: backward to 1 s before the latest earlier end, or the first
        // start; forward to the next start, or 1 s before the last end. With clock 10:00–10:10 and
        // 10:20–10:30, position 10:25 and -600 give 10:09:59.
        if (!clock.Any(s => s.Start <= target && s.End > target))
            target = delta < 0
                ? clock.Where(s => s.End <= target).Select(s => s.End.AddSeconds(-1))
                    .DefaultIfEmpty(clock[0].Start).Max()
                : clock.Where(s => s.Start > target).Select(s => s.Start)
                    .DefaultIfEmpty(clock.Max(s => s.End).AddSeconds(-1)).Min();
        var resume = PlaybackPlaying;
        // The flag carries the paused state to the end of the seek, even when that end comes after
        // a cloud await; the line after the call settles the pause when the seek returns at once.
        _skipKeepsPaused = !resume;
        TimelineSeek(target);
        if (!resume) PlaybackPlaying = false;
    }

    [RelayCommand]
    private void JumpToStart()
    {
        var first = ClockSegments.MinBy(s => s.Start);
        if (first is not null) TimelineSeek(first.Start);
    }

    public void TickPlayback()
    {
        if (!PlaybackPlaying) return;
        // Each call moves the position by PlaybackSpeed seconds in the current direction, for
        // example -2 s per call at speed 2 in reverse.
        PlaybackPosition = PlaybackPosition.AddSeconds(PlaybackReverse ? -PlaybackSpeed : PlaybackSpeed);
        // Leaving the quick range parks the position on the edge in the direction of travel and
        // stops.
        if (QuickPlaybackRange is { } quick && (PlaybackPosition >= quick.End || PlaybackPosition < quick.Start))
        {
            PlaybackPosition = PlaybackReverse ? quick.Start : quick.End;
            PlaybackPlaying = false;
            UpdatePlaybackLabel();
            return;
        }
        if (IsMultiPlayback)
        {
            TickMulti();
            UpdatePlaybackLabel();
            return;
        }
        // During forward motion-only play, leaving every motion interval triggers a seek, which
        // jumps to the time MotionTimeline.Seek gives or stops playback.
        if (!PlaybackReverse && MotionOnly
            && !PlaybackMotion.Any(i => i.Start <= PlaybackPosition && i.End > PlaybackPosition))
            TimelineSeek(PlaybackPosition);
        UpdatePlaybackLabel();
    }

    private void UpdatePlaybackLabel()
    {
        // Shows local time in the invariant 24-hour format, with the digits converted by
        // PersianDisplay.Digits.
        PlaybackTimeLabel = PersianDisplay.Digits(PlaybackPosition.ToLocalTime().ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
    }

    [RelayCommand]
    private void AddCamera() => OpenCameraEditor("add", null);

    [RelayCommand]
    private void EditCamera(CameraRowViewModel? row)
    {
        OpenCameraEditor("edit", row);
    }

    [RelayCommand]
    private void ChangeCameraIp(CameraRowViewModel? row) => OpenCameraEditor("ip", row);

    [RelayCommand]
    private void CloseCameraEditor()
    {
        // Closing clears the password so it is not kept after the editor is closed.
        StopCameraBrandWatch();
        ResetCameraProfiles();
        CameraPassword = "";
        CameraEditorOpen = false;
        Error = null;
    }

    private void OpenCameraEditor(string mode, CameraRowViewModel? row)
    {
        // Managers may open any mode; others may open only "edit", and only when they can view
        // camera profiles.
        if (!CanManageCameras && (mode != "edit" || !CanViewCameraProfiles)) return;
        ResetCameraProfiles();
        CameraEditorMode = mode;
        // Channel 0 marks a new camera, because "add" passes no row.
        _editingCameraChannel = row?.Channel ?? 0;
        CameraName = row?.Name ?? "";
        CameraRecordingEnabled = row?.RequestedEnabled ?? true;
        CameraAudioEnabled = row?.AudioEnabled ?? true;
        _editingCameraGroup = row?.GroupId;
        // An existing camera keeps its group, and a new one takes the selected folder; the value
        // is null when that id is not in FolderChoices.
        CameraFolder = FolderChoices.FirstOrDefault(g => g.Id == (row is null ? SelectedFolder?.Id : row.GroupId));
        CameraHost = row?.Host ?? "";
        CameraUsername = row?.Username ?? "";
        CameraPassword = "";
        CameraIp = row?.Host ?? "";
        CameraPrefix = "24";
        CameraGateway = "";
        Error = null;
        CameraSourceMode = 0;
        CameraRtspLink = "";
        CameraHttpPort = CameraRtspPort = CameraRtspPath = CameraTestMessage = "";
        CameraTestOk = false;
        ResetNvrInputs();
        // Only "edit" loads the row's brand and recording policy; "add" and "ip" start from
        // defaults.
        LoadCameraBrand(mode == "edit" ? row?.CameraInfo : null);
        LoadRecordingPolicy(mode == "edit" ? row?.CameraInfo.Recording : null);
        CameraEditorOpen = true;
        if (mode != "ip")
        {
            // For "add" there is no row, so Guid.Empty is passed.
            _ = LoadCameraStorageAsync(row?.CameraId ?? Guid.Empty);
        }
        if (mode == "edit")
        {
            // Motion and processing settings load only for managers, while profiles load for any
            // viewer allowed into "edit".
            if (CanManageCameras)
            {
                LoadCameraMotionAsync(_editingCameraChannel);
                LoadCameraProcessingAsync(_editingCameraChannel);
            }
            LoadCameraProfilesAsync();
        }
    }

    [RelayCommand]
    private void RequestDeleteCamera(CameraRowViewModel? row)
    {
        if (!CanManageCameras) return;
        if (row is null) return;
        ConfirmTitle = "حذف دوربین";
        ConfirmMessage = $"دوربین کانال {row.Channel} حذف شود؟";
        // Deletion waits in _confirmAction until the dialog is confirmed; the row is captured now,
        // so its channel is fixed.
        _confirmAction = async () =>
        {
            await _shell.Agent.DeleteCameraAsync(row.Channel);
            await LoadCameraRowsAsync();
        };
        ConfirmOpen = true;
    }

    [RelayCommand]
    private void BulkCameraAction(string action)
        => RunCameraAction(Cameras.Where(c => c.Selected).Select(c => c.Channel).ToArray(), action);

    private void RunCameraAction(int[] channels, string action)
    {
        // The channel array is built when the command runs, so later changes to the selection do
        // not change the action. Only "delete" asks for confirmation.
        if (channels.Length == 0 || !CanManageCameras) return;
        if (action == "delete")
        {
            ConfirmTitle = "حذف دوربین‌ها";
            ConfirmMessage = $"{channels.Length} دوربین انتخاب‌شده حذف شوند؟";
            _confirmAction = async () => { await _shell.Agent.BulkCamerasAsync(new BulkCameraRequest(channels, "delete", null, null)); await LoadCameraRowsAsync(); };
            ConfirmOpen = true;
            return;
        }
        _ = RunAsync(async () =>
        {
            // Scan credentials are sent only for "set-credentials"; every other action sends null
            // for both.
            var result = await _shell.Agent.BulkCamerasAsync(new BulkCameraRequest(channels, action,
                action == "set-credentials" ? Credential(ScanUsername) : null,
                action == "set-credentials" ? Credential(ScanPassword) : null));
            Message = result.Message;
            await LoadCameraRowsAsync();
        });
    }

    private async Task LoadPreviewAsync(DiscoveredCameraViewModel tile, CancellationToken ct)
    {
        // A tile's own credentials win over the scan-wide ones; a tile that needs credentials and
        // has none gets no preview.
        string? user = Credential(tile.Username) ?? Credential(ScanUsername), pass = Credential(tile.Password) ?? Credential(ScanPassword);
        if (tile.NeedsCredentials && (user is null || pass is null)) return;
        try
        {
            // PreviewGate limits how many previews load at once. The wait stays outside the inner
            // try, so a wait cut short by cancellation does not release a slot it never took.
            await PreviewGate.WaitAsync(ct);
            try
            {
                var image = await _shell.Agent.PreviewDiscoveredCameraAsync(new ScanPreviewRequest(tile.Host, user, pass, tile.HttpPort, tile.RtspPort), ct);
                // Images that are empty, or that arrive after cancellation, are dropped. Any error
                // leaves the tile's old thumbnail in place.
                if (image is { Length: > 0 } && !ct.IsCancellationRequested)
                    tile.Thumbnail = new Bitmap(new MemoryStream(image));
                return;
            }
            finally { PreviewGate.Release(); }
        }
        catch
        {
        }
    }

    public int ScanSelectedCount => DiscoveredCameras.Count(c => c.Selected && !c.IsAdded);
    // نشان سر ستون و گزینهٔ همه: سه‌حالت (خالی/بخشی/تمام).
    public bool? ScanAllSelected
    {
        get
        {
            // Cameras already added are ignored. No addable cameras, or none selected, gives
            // false; all selected gives true; some selected gives null.
            var addable = DiscoveredCameras.Where(c => !c.IsAdded).ToArray();
            if (addable.Length == 0 || addable.All(c => !c.Selected)) return false;
            return addable.All(c => c.Selected) ? true : null;
        }
        set
        {
            // Setting null or false clears every addable camera; only true selects them all.
            var selected = value == true;
            foreach (var candidate in DiscoveredCameras.Where(c => !c.IsAdded)) candidate.Selected = selected;
            // The value has no backing field, so the change is raised here by hand.
            OnPropertyChanged(nameof(ScanAllSelected));
        }
    }

    [RelayCommand]
    private async Task OpenScanSection()
    {
        ScanSectionOpen = true;
        ScanCollapsed = false;
        try
        {
            var disks = await Agent.GetRecordingDisksAsync();
            // The first choice, with a null volume, is the automatic pick; only healthy disks
            // follow. A failure keeps the previous list.
            ScanRecordingDisks = [new StorageDiskChoice(null, "خودکار (پیشنهادی)", null, null, true),
                 ..disks.Where(d => d.Healthy).Select(d => new StorageDiskChoice(d.VolumeId, DiskLabel(d), null, null, true))];
        }
        catch { }
    }

    [RelayCommand]
    private void ToggleScanCollapsed() => ScanCollapsed = !ScanCollapsed;

    [RelayCommand]
    private async Task CloseScanSectionAsync()
    {
        // The running scan is cancelled before the list is cleared, so a late poll cannot refill
        // it.
        await CancelScanAsync();
        ScanSectionOpen = false;
        DiscoveredCameras.Clear();
        ScanError = "";
        ScanStatusText = "";
    }

    [RelayCommand]
    private async Task CancelScanAsync()
    {
        if (!ScanBusy) return;
        ScanStatusText = "در حال لغو جستجو…";
        try
        {
            // The local token ends the polling loop, and the agent call stops the scan on its
            // side, by id.
            _scanCancel?.Cancel();
            if (_scanId is { } id) await _shell.Agent.CancelCameraScanAsync(id);
        }
        catch
        {
        }
    }

    [RelayCommand]
    private async Task ScanNetworkAsync()
    {
        if (ScanBusy) return;
        ScanSectionOpen = true;
        ScanCollapsed = false;
        // The section opens before the permission check, so the refusal shows in ScanError.
        if (!CanManageCameras) { ScanError = "جستجوی شبکه فقط برای مدیر مجاز است."; return; }
        ScanBusy = true;
        ScanError = "";
        ScanProgress = 0;
        ScanStatusText = "در حال شروع جستجو…";
        DiscoveredCameras.Clear();
        // _scanCancel is shared with CancelScanAsync. The finally clears it before using disposes
        // the source.
        using var cancel = _scanCancel = new CancellationTokenSource();
        try
        {
            var started = await _shell.Agent.StartCameraScanAsync(new CameraScanRequest(
                NullIfEmpty(ScanSubnet), Credential(ScanUsername), Credential(ScanPassword), ScanAllowPublic), cancel.Token);
            _scanId = started.ScanId;
            var status = started;
            while (true)
            {
                AddNewDiscovered(status.Cameras);
                // With 50 of 200 hosts probed, progress is 25. Zero hosts gives 0, and the value
                // is capped at 100.
                ScanProgress = status.TotalHosts == 0 ? 0 : Math.Min(100, 100.0 * status.ProbedHosts / status.TotalHosts);
                ScanStatusText = PersianDisplay.Digits($"{DiscoveredCameras.Count} دوربین پیدا شد، {status.ProbedHosts} از {status.TotalHosts} نشانی بررسی شد");
                if (status.Completed) break;
                await Task.Delay(600, cancel.Token);
                status = await _shell.Agent.GetCameraScanAsync(started.ScanId, cancel.Token);
            }
            ScanProgress = 100;
            // A completed status may still be marked Cancelled when the scan was stopped on the
            // agent side.
            ScanStatusText = status.Cancelled
                ? PersianDisplay.Digits($"جستجو لغو شد؛ {DiscoveredCameras.Count} دوربین تا اینجا پیدا شد.")
                : DiscoveredCameras.Count == 0 ? "دوربینی در این محدوده پیدا نشد."
                : PersianDisplay.Digits($"جستجو تمام شد؛ {DiscoveredCameras.Count} دوربین پیدا شد.");
        }
        catch (OperationCanceledException)
        {
            // Reached when the local token cancels the delay or a request.
            ScanStatusText = PersianDisplay.Digits($"جستجو لغو شد؛ {DiscoveredCameras.Count} دوربین تا اینجا پیدا شد.");
        }
        catch (AgentApiException ex)
        {
            ScanError = ex.Message;
            ScanStatusText = "";
        }
        catch (Exception)
        {
            ScanError = "جستجوی شبکه انجام نشد.";
            ScanStatusText = "";
        }
        finally
        {
            // Resetting these lets a new scan start and makes CancelScanAsync do nothing until
            // then.
            ScanBusy = false;
            _scanCancel = null;
            _scanId = null;
        }
    }
}
