/*
 * Implements the camera editor's recording and storage controls and the playback grid's extra
 * camera lanes. Schedule commands edit a 168-character week string in RecordingWeek, one character
 * per hour, and BuildRecordingPolicy combines it with the mode and retention text into a
 * normalized policy. LoadCameraStorageAsync fills the disk choices and the saved assignment from
 * the agent, and StorageAssignmentChanged and StorageAssignment compare and rebuild that
 * assignment from the current picks. Each async loader takes a version counter and the current
 * session before awaiting and applies its result only if neither changed, so a slow reply cannot
 * overwrite newer state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Threading.Channels;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Builds the policy from RecordingMode, RecordingWeek and the retention text; a null retention
    /// means no day limit, and RecordingSchedule.Normalize gets the final say on the combined
    /// values.
    /// </summary>
    private CameraRecordingPolicy BuildRecordingPolicy()
    {
        int? retention = null;
        string raw = Credential(RetentionDaysText);
        // When Credential yields null the retention stays null, so a blank field means no limit.
        if (raw is not null)
        {
            // NumberStyles.None rejects signs, spaces and separators, so "-5" or " 7" fail here,
            // as does any value above RecordingSchedule.MaxRetentionDays.
            if (!int.TryParse(raw, NumberStyles.None, CultureInfo.InvariantCulture, out int days) || days > RecordingSchedule.MaxRetentionDays)
            {
                throw new InvalidOperationException("مدت نگهداری ضبط را به روز (۱ تا ۳۶۵۰) وارد کنید یا خالی بگذارید.");
            }
            // With no sign allowed, only 0 can reach the null branch, so "0" is treated the same
            // as a blank field.
            retention = days <= 0 ? null : days;
        }
        return RecordingSchedule.Normalize(new CameraRecordingPolicy(RecordingMode, RecordingWeek, retention));
    }

    [RelayCommand]
    private void SetRecordingMode(string mode)
    {
        // Any other mode string is ignored, leaving RecordingMode as it was.
        if (mode != "continuous" && mode != "motion" && mode != "schedule")
        {
            return;
        }
        RecordingMode = mode;
        // Once the motion settings are loaded and the chosen mode relies on motion, motion
        // detection is switched on and the native-motion preference is cleared together.
        if (RecordingPolicyUsesMotion && CameraMotionLoaded)
        {
            CameraMotionEnabled = true;
            CameraPreferNativeMotion = false;
        }
    }

    [RelayCommand]
    private void SetSchedulePaint(string slot)
    {
        // Only 0, 1 or 2 are accepted, and PaintCode casts this value straight to RecordingSlot,
        // so other input is dropped rather than cast.
        if (int.TryParse(slot, NumberStyles.None, CultureInfo.InvariantCulture, out int value) &&
            value is >= 0 and <= 2)
        {
            SchedulePaintSlot = value;
        }
    }

    private char PaintCode => RecordingSchedule.Code((RecordingSlot)SchedulePaintSlot);

    /// <summary>
    /// 168 is 7 days × 24 hours, so every hour of the week gets the current paint code.
    /// </summary>
    [RelayCommand]
    private void FillSchedule() => RecordingWeek = new string(PaintCode, 168);

    [RelayCommand]
    private void ClearSchedule() => RecordingWeek = RecordingSchedule.Fill(RecordingSlot.Off);

    [RelayCommand]
    private void DayNightSchedule()
    {
        // Index = day × 24 + hour; hours 7 through 18 of every day get '1' and the remaining
        // twelve hours get '2'. For example, index 31 is day 1, hour 7, so it gets '1'.
        char[] schedule = new char[168];
        for (int index = 0; index < schedule.Length; index++)
        {
            int hour = index % 24;
            schedule[index] = hour is >= 7 and < 19 ? '1' : '2';
        }
        RecordingWeek = new string(schedule);
    }

    [RelayCommand]
    private void PaintScheduleDay(string day)
    {
        // Only day indexes 0–6 are accepted; anything else would place the 24-hour span outside
        // the 168-character week.
        if (!int.TryParse(day, NumberStyles.None, CultureInfo.InvariantCulture, out int dayIndex) ||
            dayIndex is < 0 or >= 7)
        {
            return;
        }

        char[] schedule = Week();
        // Day 3, for example, covers characters 72 to 95; the span points into schedule, so
        // filling it edits the array that is written back below.
        Span<char> painted = schedule.AsSpan(dayIndex * 24, 24);
        char code = PaintCode;
        // A day already fully in the paint slot clears to 'off' instead, so the same
        // button both sets and removes one day without switching off the whole schedule.
        if (!painted.ContainsAnyExcept(code))
        {
            code = '0';
        }
        painted.Fill(code);
        RecordingWeek = new string(schedule);
    }

    [RelayCommand]
    private void CopyScheduleDay()
    {
        char[] schedule = Week();
        // The clamp keeps the source day inside the week even if ScheduleCopyDay holds an
        // out-of-range value.
        int day = Math.Clamp(ScheduleCopyDay, 0, 6);
        // The chosen day is copied out first and then written over all seven days, the source day
        // included, so the week becomes that day repeated.
        char[] copied = schedule.AsSpan(day * 24, 24).ToArray();
        for (int target = 0; target < 7; target++)
        {
            copied.CopyTo(schedule, target * 24);
        }
        RecordingWeek = new string(schedule);
    }

    [RelayCommand]
    private void StepRetentionDays(string delta)
    {
        // AllowLeadingSign lets the buttons pass "+1" or "-1"; a value that does not parse does
        // nothing.
        if (!int.TryParse(delta, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int step))
        {
            return;
        }

        // Text that does not parse counts as 0, the same as the "off" state.
        int current = int.TryParse(Credential(RetentionDaysText), NumberStyles.None,
            CultureInfo.InvariantCulture, out int days) ? days : 0;
        // Leaving "off" (keep forever) and pressing + should land on a sensible week,
        // not a phantom "1 day".
        int next = current == 0 && step > 0 ? 7 : Math.Clamp(current + step, 0, RecordingSchedule.MaxRetentionDays);
        RetentionDaysText = next == 0
            ? ""
            : PersianDisplay.Digits(next.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Returns a writable copy of the week; when RecordingWeek fails validation, editing starts
    /// from an all-continuous week so the paint and copy commands always work on 168 characters.
    /// </summary>
    private char[] Week()
    {
        string valid = RecordingSchedule.ValidSchedule(RecordingWeek)
            ? RecordingWeek
            : RecordingSchedule.Fill(RecordingSlot.Continuous);
        return valid.ToCharArray();
    }

    /// <summary>Parses the agent's streaming snapshot. Only streams with live consumers
    /// are reported, one metric per channel entry.</summary>
    internal static StreamMetric[] ReadStreamMetrics(System.Text.Json.Nodes.JsonNode status)
    {
        var metrics = new List<StreamMetric>();
        // A snapshot with no "streams" array yields no rows instead of failing.
        if (status["streams"] is not System.Text.Json.Nodes.JsonArray streams)
        {
            return [];
        }
        foreach (System.Text.Json.Nodes.JsonNode? stream in streams)
        {
            // Streams without a channel list or with no consumers are skipped, which is how only
            // watched streams are reported.
            if (stream?["channels"] is not System.Text.Json.Nodes.JsonArray channels ||
                (stream["consumerCount"]?.GetValue<int>() ?? 0) <= 0)
            {
                continue;
            }
            foreach (System.Text.Json.Nodes.JsonNode? entry in channels)
            {
                // Entries with a missing channel or one of 0 or less are skipped.
                int channel = entry?["channel"]?.GetValue<int>() ?? 0;
                if (channel <= 0)
                {
                    continue;
                }
                // The name is left empty here; fps, bitrate and state belong to the whole stream,
                // so every channel entry of one stream carries the same numbers, and only the
                // "main" stream kind gets the first label.
                metrics.Add(new StreamMetric(
                    channel,
                    "",
                    entry!["stream"]?.GetValue<string>() == "main" ? "اصلی" : "نمایش",
                    stream["fps"]?.GetValue<double>(),
                    stream["bitrateKbps"]?.GetValue<double>(),
                    stream["state"]?.GetValue<string>() == "streaming"));
            }
        }
        // OrderBy is a stable sort, so rows for the same channel keep the order they had in the
        // snapshot.
        return [.. metrics.OrderBy(row => row.Channel)];
    }

    /// <summary>
    /// Produces one entry per channel in ascending order, taking the name from the first row of
    /// each group; rows from ReadStreamMetrics carry an empty name.
    /// </summary>
    private static CameraStreamMetrics[] GroupStreamMetrics(IEnumerable<StreamMetric> rows) =>
        [.. rows.GroupBy(row => row.Channel)
            .OrderBy(group => group.Key)
            .Select(group => new CameraStreamMetrics(
                group.Key,
                group.First().Name,
                [.. group]))];

    /// <summary>
    /// Excludes the automatic entry, whose Id is null, and the cloud entry, leaving only physical
    /// volumes that can be picked as fallbacks.
    /// </summary>
    public StorageDiskChoice[] FallbackRecordingDisks =>
        [.. RecordingDisks.Where(disk => disk.Id is not null and not "cloud")];

    public ObservableCollection<StorageDiskChoice> OrderedFallbackDisks { get; } = [];

    public bool CanEditCameraStorage => CanManageCameras && CameraStorageLoaded;

    /// <summary>
    /// Compares the editor's picks with _savedStorageAssignment in steps: target (cloud or local),
    /// then the primary volume when local, then whether the fallback mode is automatic (null list),
    /// then the order of an explicit list.
    /// </summary>
    private bool StorageAssignmentChanged()
    {
        string desiredTarget = AssignedRecordingDisk?.Id == "cloud" ? "cloud" : "local";
        if (desiredTarget != _savedStorageAssignment.Target)
        {
            return true;
        }

        bool usingCloud = AssignedRecordingDisk?.Id == "cloud";
        // The volume id is skipped for cloud because StorageAssignment keeps the saved VolumeId in
        // that case, so it cannot differ.
        if (!usingCloud && AssignedRecordingDisk?.Id != _savedStorageAssignment.VolumeId)
        {
            return true;
        }

        // AnyHealthyFallback corresponds to a null saved fallback list; a mismatch here means the
        // automatic/explicit mode itself changed.
        if (AnyHealthyFallback != (_savedStorageAssignment.FallbackVolumeIds is null))
        {
            return true;
        }

        // Only an explicit list is compared item by item, and order counts: [a, b] against a saved
        // [b, a] reports a change.
        return !AnyHealthyFallback &&
               !OrderedFallbackDisks.Select(disk => disk.Id).SequenceEqual(
                   _savedStorageAssignment.FallbackVolumeIds ?? []);
    }

    private CameraStorageAssignment StorageAssignment()
    {
        // For cloud, the saved local volume is carried over unchanged, and a null fallback list
        // stands for "any healthy disk".
        bool usingCloud = AssignedRecordingDisk?.Id == "cloud";
        return new CameraStorageAssignment(
            usingCloud ? _savedStorageAssignment.VolumeId : AssignedRecordingDisk?.Id,
            AnyHealthyFallback
                ? null
                : [.. OrderedFallbackDisks.Where(disk => disk.Id != "cloud").Select(disk => disk.Id!)])
        {
            Target = usingCloud ? "cloud" : "local"
        };
    }

    private async Task LoadCameraStorageAsync(Guid cameraId)
    {
        // Taking the counter, channel and session before the first await lets each later check
        // drop the result if the editor was reopened, closed or the session changed meanwhile.
        int version = ++_storageEditorVersion;
        int channel = _editingCameraChannel;
        LoginResponse? session = _shell.Session;
        _storageCameraId = cameraId;
        CameraStorageLoaded = RecordingOnFallback = false;
        CameraStorageError = null;
        CurrentRecordingDisk = "—";
        // Until the disk list and saved assignment both arrive, only accept the agent's
        // automatic policy. Substituting an arbitrary disk here could silently move an existing
        // camera when a slow dependency delays the storage response.
        RecordingDisks = [new StorageDiskChoice(null, "خودکار (پیشنهادی)", null, null, true)];
        AssignedRecordingDisk = RecordingDisks[0];
        AnyHealthyFallback = true;
        OrderedFallbackDisks.Clear();
        try
        {
            // Every await below is followed by the same staleness check before any state is
            // written.
            RecordingDisk[] disks = await Agent.GetRecordingDisksAsync();
            // A brand-new camera has no saved assignment yet, so skip the agent round trip.
            CameraStorageStatus status = cameraId == Guid.Empty
                ? new CameraStorageStatus(new CameraStorageAssignment(null), null, "starting")
                : await Agent.GetCameraStorageAsync(channel);
            if (version != _storageEditorVersion || !CameraEditorOpen || session != _shell.Session)
            {
                return;
            }
            _savedStorageAssignment = status.Assignment;
            List<StorageDiskChoice> choices =
                [.. disks.Select(d => new StorageDiskChoice(
                    d.VolumeId,
                    DiskLabel(d),
                    $"{d.Model} / {d.Serial}",
                    DiskCapacityLabel(d)))];
            // Saved fallback ids and the saved primary volume that the agent no longer reports are
            // added as placeholders, which also guarantees the First lookups below find a match
            // for every saved id.
            foreach (string id in (status.Assignment.FallbackVolumeIds ?? [])
                                  .Concat(status.Assignment.VolumeId is string saved ? [saved] : []))
            {
                if (choices.All(c => c.Id != id))
                {
                    // The volume is offline or gone — keep it listed (disabled) rather than
                    // silently rewriting the assignment without it on save.
                    choices.Add(new StorageDiskChoice(id, "هارد قبلی (در دسترس نیست)"));
                }
            }
            CloudStatus? cloud = null;
            // Only HTTP failures are swallowed here; a null result still produces a cloud entry,
            // with a reason, rather than failing the whole storage load.
            try { cloud = await Agent.GetCloudAsync(); } catch (HttpRequestException) { }
            if (version != _storageEditorVersion || !CameraEditorOpen || session != _shell.Session)
            {
                return;
            }

            // Cloud counts as licensed only when it is enabled, linked to an owner, and the
            // owner's plan includes cloud recording.
            bool cloudLicensed = cloud is { Enabled: true, Owner: not null, Plan: not null }
                && cloud.Plan.CloudRecording;
            // The arms are checked in order and the first failing condition supplies the reason;
            // for example, enabled with no owner gives the owner message even if the plan is also
            // missing.
            string cloudReason = cloud switch
            {
                null => "وضعیت اتصال ابری دریافت نشد.",
                { Enabled: false } => "اتصال ابری خاموش است.",
                { Owner: null } => "دستگاه را به حساب ابری مالک متصل کنید.",
                { Plan: null } => "حساب مالک پلن فعالی ندارد.",
                _ when !cloudLicensed => "پلن فعلی ضبط ابری ندارد.",
                _ when disks.Length == 0 => "ضبط فقط ابری (بدون هارد محلی)",
                _ => "ضبط روی هارد و ارسال به ابر"
            };
            choices.Add(new StorageDiskChoice("cloud", "ابر پاتیکا", null, cloudReason, cloudLicensed));
            RecordingDisks =
            [
                new StorageDiskChoice(null, "خودکار (پیشنهادی)", null, null, true),
                ..choices
            ];
            // A null saved VolumeId with a local target matches the automatic entry, whose Id is
            // null.
            AssignedRecordingDisk = RecordingDisks.First(c => c.Id ==
                (status.Assignment.Target == "cloud" ? "cloud" : status.Assignment.VolumeId));
            // A null saved fallback list means automatic fallback; otherwise the saved order is
            // rebuilt exactly.
            AnyHealthyFallback = status.Assignment.FallbackVolumeIds is null;
            foreach (string id in status.Assignment.FallbackVolumeIds ?? [])
            {
                OrderedFallbackDisks.Add(RecordingDisks.First(c => c.Id == id));
            }
            CurrentRecordingDisk = status.CurrentVolumeId switch
            {
                "cloud-only" => "ابر پاتیکا (بدون هارد محلی)",
                _ when status.State == "no-healthy-storage" => "بدون هارد سالم",
                _ => choices.FirstOrDefault(c => c.Id == status.CurrentVolumeId)?.Label ?? "—"
            };
            // True when recording currently runs on a volume other than the assigned one; with
            // either side unknown it stays false.
            RecordingOnFallback = status.Assignment.VolumeId is not null &&
                status.CurrentVolumeId is not null &&
                status.Assignment.VolumeId != status.CurrentVolumeId;
            CameraStorageLoaded = true;
        }
        catch (Exception)
        {
            // Only the most recent load reports an error, so an older failed request cannot show a
            // message over a newer editor.
            if (version == _storageEditorVersion)
            {
                CameraStorageError = "اطلاعات هارد دریافت نشد؛ دوباره باز کنید.";
            }
        }
    }

    public static string DiskLabel(RecordingDisk disk)
    {
        // Bidi.Ltr is applied to the model and serial only, and the capacity text follows after a
        // comma.
        return Bidi.Ltr($"{disk.Model} / {disk.Serial}") + "، " + DiskCapacityLabel(disk);
    }

    private static string DiskCapacityLabel(RecordingDisk disk)
    {
        // 1_073_741_824 is 2^30 bytes; a Size of 500_107_862_016 gives 465.76, shown as "465.8",
        // and "0.#" drops a trailing ".0".
        return PersianDisplay.Digits(
                   $"{disk.Size / 1_073_741_824.0:0.#} گیگابایت، {disk.Free / 1_073_741_824.0:0.#} آزاد") +
               (disk.Healthy ? "" : "، در دسترس نیست");
    }

    [RelayCommand]
    private void AddFallbackDisk()
    {
        // Rejects the automatic entry, cloud, the current primary disk and any disk already in the
        // list.
        if (!CanEditCameraStorage || FallbackDiskToAdd?.Id is null or "cloud" ||
            FallbackDiskToAdd.Id == AssignedRecordingDisk?.Id ||
            OrderedFallbackDisks.Any(d => d.Id == FallbackDiskToAdd.Id))
        {
            return;
        }
        OrderedFallbackDisks.Add(FallbackDiskToAdd);
    }

    [RelayCommand]
    private void RemoveFallbackDisk(StorageDiskChoice disk)
    {
        if (CanEditCameraStorage)
        {
            // Removing a disk that is not in the list leaves it unchanged.
            OrderedFallbackDisks.Remove(disk);
        }
    }

    [RelayCommand]
    private void RaiseFallbackDisk(StorageDiskChoice disk)
    {
        // An index of 0 (already first) or -1 (not in the list) leaves the order unchanged.
        int index = OrderedFallbackDisks.IndexOf(disk);
        if (CanEditCameraStorage && index > 0)
        {
            OrderedFallbackDisks.Move(index, index - 1);
        }
    }

    /// <summary>
    /// Computed properties that NotifyStorageLog raises by hand, because they depend on several
    /// paging fields.
    /// </summary>
    public string StorageLogPageLabel =>
        PersianDisplay.Digits($"صفحهٔ {StorageLogPage} از {StorageLogPageCount}  ·  {StorageLogTotal} رویداد");

    public bool StorageLogEmpty => StorageLogOpen && !StorageLogLoading && StorageLogError is null &&
                                   StorageIncidentRows.Length == 0;

    public bool CanStorageLogLoadMore => StorageLogOpen && !StorageLogLoading && StorageLogPage < StorageLogPageCount;

    private void NotifyStorageLog()
    {
        foreach (string property in new[] { nameof(StorageLogPageLabel), nameof(StorageLogEmpty), nameof(CanStorageLogLoadMore) })
        {
            OnPropertyChanged(property);
        }
        // The load-more command's CanExecute depends on the same fields, so it must be asked to
        // re-check as well.
        StorageLogLoadMoreCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand]
    private async Task ShowStorageIncidentsAsync()
    {
        // Closes the camera editor and switches to the storage section before loading page 1.
        CameraEditorOpen = false;
        Section = "storage";
        StorageLogOpen = true;
        await LoadStorageIncidentsAsync(1);
    }

    [RelayCommand]
    private async Task ToggleStorageLogAsync()
    {
        if (StorageLogOpen)
        {
            // Bumping the counter before clearing marks any load tagged with the earlier value as
            // out of date.
            _storageLogVersion++;
            StorageLogOpen = false;
            StorageIncidentRows = [];
            StorageLogError = null;
            return;
        }
        StorageLogOpen = true;
        await LoadStorageIncidentsAsync(1);
    }

    [RelayCommand(CanExecute = nameof(CanStorageLogLoadMore))]
    private Task StorageLogLoadMoreAsync() => LoadStorageIncidentsAsync(StorageLogPage + 1, append: true);

    [RelayCommand]
    private Task StorageLogRefreshAsync() => LoadStorageIncidentsAsync(StorageLogPage);

    private async Task LoadLostStorageRangesAsync(int channel, DateTimeOffset start, DateTimeOffset end)
    {
        // The channel, camera and session are taken before the await; the result is applied only
        // if all of them and the counter still match.
        int version = ++_lostRangeVersion;
        Guid cameraId = _playbackCameraId;
        LoginResponse? session = _shell.Session;
        try
        {
            LostStorageRange[] ranges = await Agent.GetLostStorageRangesAsync(channel, start, end);
            if (version == _lostRangeVersion && SelectedPlaybackChannel == channel &&
                _playbackCameraId == cameraId && session == _shell.Session)
            {
                LostStorageRanges = ranges;
            }
        }
        catch (Exception)
        {
            if (version == _lostRangeVersion)
            {
                // Clear the gaps rather than leaving the previous channel's losses
                // painted over the wrong timeline.
                LostStorageRanges = [];
            }
        }
    }

    public ObservableCollection<PlaybackStreamViewModel> SyncStreams { get; } = [];

    /// <summary>Cameras available as additional playback lanes.</summary>
    public ObservableCollection<int> SyncCandidates { get; } = [];

    /// <summary>The primary lane for SelectedPlaybackChannel.</summary>
    private PlaybackStreamViewModel PrimaryLane => _primaryLane ??=
        new PlaybackStreamViewModel(SelectedPlaybackChannel.GetValueOrDefault(), LaneColors[0], true);

    /// <summary>
    /// Builds a new list on each read with the primary lane always first, followed by the sync
    /// lanes in their order.
    /// </summary>
    public IReadOnlyList<PlaybackStreamViewModel> PlaybackLanes =>
        [PrimaryLane, .. SyncStreams];

    public bool IsMultiPlayback => SyncStreams.Count > 0;

    public int MaxSyncCameras => 16;

    /// <summary>Grid layouts a player chooses from.</summary>
    public IReadOnlyList<int> PlaybackLayouts { get; } = [1, 2, 4, 9, 16];

    /// <summary>Columns for the chosen grid: 1 for single view, 2 for a quad, 3 for 9
    /// cells, 4 for 16 cells.</summary>
    public int PlaybackGridColumns => PlaybackLayout switch
    {
        > 9 => 4,
        > 4 => 3,
        > 1 => 2,
        _ => 1
    };

    /// <summary>How many empty "add a camera" cells to show: the chosen grid size minus
    /// the primary live cell minus the sync cells already added.</summary>
    public int EmptySyncSlots => SelectedPlaybackChannel is null
        ? 0
        : Math.Max(0, PlaybackLayout - 1 - SyncStreams.Count);

    public ObservableCollection<SyncPickerChoice> SyncPickerChoices { get; } = [];

    public bool SyncPickerEmpty => SyncPickerChoices.Count == 0;

    /// <summary>Per-cell border/title strip is shown once more than one cell is on screen,
    /// either through the grid layout or additional sync lanes.</summary>
    public bool ShowCellLabels => PlaybackLayout > 1 || IsMultiPlayback;

    [RelayCommand]
    private void SetPlaybackLayout(int tiles)
    {
        // Only the listed sizes 1, 2, 4, 9 and 16 are accepted.
        if (!PlaybackLayouts.Contains(tiles))
        {
            return;
        }
        // Which cameras occupy which cells is purely a layout decision — nothing to
        // reconcile. The selection stays exactly as the player made it.
        PlaybackLayout = tiles;
    }

    /// <summary>Copy the loaded camera names onto every lane.</summary>
    private void ApplySyncCameraNames()
    {
        foreach (PlaybackStreamViewModel lane in PlaybackLanes)
        {
            // Channels with no cached name get null.
            lane.CameraName = _syncCameraNames.GetValueOrDefault(lane.Channel);
        }
        // PrimaryLaneLabel reads the primary lane's title, which is refreshed here, so it is
        // raised by hand.
        OnPropertyChanged(nameof(PrimaryLaneLabel));
    }

    [RelayCommand]
    private void OpenSyncPicker(PlaybackStreamViewModel? replace)
    {
        // A null target means the picked camera is added as a new lane; otherwise it replaces that
        // lane.
        _syncPickerTarget = replace;
        RefreshSyncPickerChoices();
        SyncPickerOpen = true;
        // Names load in the background; the picker opens at once with whatever names are already
        // cached.
        _ = LoadSyncCameraNamesAsync();
    }

    [RelayCommand]
    private void CloseSyncPicker()
    {
        SyncPickerOpen = false;
        _syncPickerTarget = null;
    }

    [RelayCommand]
    private void PickSyncChannel(int channel)
    {
        // The target is read before CloseSyncPicker, which clears _syncPickerTarget.
        PlaybackStreamViewModel? target = _syncPickerTarget;
        CloseSyncPicker();
        // Channels no longer in SyncCandidates are ignored.
        if (!SyncCandidates.Contains(channel))
        {
            return;
        }
        if (target is not null)
        {
            int index = SyncStreams.IndexOf(target);
            if (index >= 0)
            {
                // Replacing keeps the same slot — the player re-pointed that lane at a
                // different camera.
                AddSyncStreamAt(channel, index);
                RemoveSyncStream(target);
                return;
            }
        }
        // A target that is no longer among the sync lanes falls through to a plain append.
        AddSyncStream(channel);
    }

    /// <summary>Rebuilds the picker from scratch: every candidate plus the name already
    /// fetched for it.</summary>
    private void RefreshSyncPickerChoices()
    {
        SyncPickerChoices.Clear();
        foreach (int channel in SyncCandidates)
        {
            SyncPickerChoices.Add(new SyncPickerChoice(
                channel,
                _syncCameraNames.GetValueOrDefault(channel),
                LaneColors[Math.Min(LaneColors.Count - 1, PlaybackLanes.Count)]));
        }
        OnPropertyChanged(nameof(SyncPickerEmpty));
    }

    private async Task LoadSyncCameraNamesAsync()
    {
        try
        {
            // Names are merged into the cache; blank names are skipped, so a name learned earlier
            // is kept rather than blanked.
            foreach (CameraInfo camera in await Agent.GetCamerasAsync())
            {
                if (!string.IsNullOrWhiteSpace(camera.Name))
                {
                    _syncCameraNames[camera.Channel] = camera.Name.Trim();
                }
            }
            // The picker is rebuilt only if it is still open when the names arrive.
            if (SyncPickerOpen)
            {
                RefreshSyncPickerChoices();
            }
            ApplySyncCameraNames();
        }
        catch (Exception)
        {
            // Names are a nicety, never a blocker.
        }
    }

    /// <summary>
    /// One timeline row per lane: the primary plus each sync lane, or a single row otherwise.
    /// </summary>
    public double TimelineHeight => TimelineControl.HeightFor(IsMultiPlayback ? SyncStreams.Count + 1 : 1);

    public IBrush PrimaryLaneBrush => PrimaryLane.Brush;

    public Thickness PrimaryCellBorder => ShowCellLabels ? new Thickness(0, 3, 0, 0) : new Thickness();

    public Thickness PrimaryCellMargin => ShowCellLabels ? new Thickness(1) : new Thickness();

    public string PrimaryLaneLabel => PrimaryLane.Title;

    public bool ExportSeparate
    {
        // Both properties share ExportComposite as their only stored value, so setting one always
        // flips the other.
        get => !ExportComposite;
        set => ExportComposite = !value;
    }

    /// <summary>
    /// Lists the channels in lane order, primary first.
    /// </summary>
    public string SyncChannelsLabel => PersianDisplay.Digits(string.Join("، ", PlaybackLanes.Select(l => l.Channel)));

    private void InitSyncPlayback()
    {
        // The guard keeps the two handlers from being attached twice, which would fire every
        // notification and candidate refresh twice.
        if (_syncInitialized)
        {
            return;
        }
        _syncInitialized = true;
        SyncStreams.CollectionChanged += (_, _) => NotifySync();
        PlaybackChannels.CollectionChanged += (_, _) => RefreshSyncCandidates();
    }
}
