/*
 * Drives multi-camera synchronized playback, where a primary camera and up to a fixed number of
 * sync cameras play side by side against one shared clock, PlaybackPosition. Adding a camera
 * creates a PlaybackStreamViewModel, gives it an unused lane colour and loads its segments and
 * motion in the background. A Version counter and the shell session drop answers that arrive after
 * the camera, range or session has changed. On each seek or tick, every tile is matched to the
 * segment under the clock. Each tile gets a local file or a cloud recording prepared first, and
 * when a tile's segment ends it moves to the adjacent segment.
 */
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel
{
    private void NotifySync()
    {
        // Candidates and lanes are rebuilt before the notifications go out, so bindings read the
        // new state.
        RefreshSyncCandidates();
        RebuildLanes();
        string[] properties =
        [
            nameof(IsMultiPlayback), nameof(PlaybackGridColumns), nameof(TimelineHeight),
            nameof(PlaybackLanes), nameof(CanAddSyncCamera), nameof(CanCut), nameof(CutHint),
            nameof(CutSummary), nameof(SyncChannelsLabel), nameof(PrimaryCellBorder),
            nameof(PrimaryCellMargin), nameof(EmptySyncSlots),
            nameof(PlaybackLayout), nameof(ShowCellLabels),
        ];
        foreach (var property in properties)
            OnPropertyChanged(property);
        ApplySyncCameraNames();
    }

    /// <summary>دوربین‌هایی که ضبط دارند و نه اصلی‌اند و نه پیش‌تر همگام شده‌اند</summary>
    private void RefreshSyncCandidates()
    {
        // A channel is a candidate only if it has recordings, is not the primary and is not
        // already a sync stream.
        var candidates = PlaybackChannels
            .Where(c => c != SelectedPlaybackChannel && SyncStreams.All(s => s.Channel != c)).ToArray();
        // فقط وقتی مجموعه عوض شده باشد به‌روز شود تا فهرست با هر فراخوانی بازسازی نشود.
        if (!SyncCandidates.SequenceEqual(candidates))
        {
            SyncCandidates.Clear();
            foreach (var c in candidates) SyncCandidates.Add(c);
        }
        // This is raised even when the set is unchanged, because SyncStreams or the primary may
        // have changed.
        OnPropertyChanged(nameof(CanAddSyncCamera));
    }

    /// <summary>Another camera can join while a main camera is chosen, a candidate is left and the grid has room.</summary>
    public bool CanAddSyncCamera => SelectedPlaybackChannel is not null && SyncCandidates.Count > 0
        && SyncStreams.Count + 1 < MaxSyncCameras;

    private void RebuildLanes()
    {
        // The primary lane always mirrors the main timeline data, even in single playback.
        PrimaryLane.Segments = TimelineSegments;
        PrimaryLane.Motion = PlaybackMotion;
        // تک-پخش: تایم‌لاین به روال خودش و بدون لاین‌ها نشان داده می‌شود
        TimelineLanes = IsMultiPlayback
            ? PlaybackLanes.Select(l => new TimelineLane(l.Channel, l.Label, l.Color,
                l.IsPrimary ? TimelineSegments : Gallenia.Device.UI.Controls.TimelineSegments.Coalesce(l.Segments, null), l.Motion)).ToArray()
            : null;
    }

    // ---------- انتخاب دوربین همگام ----------

    public void AddSyncStream(int channel)
    {
        // A channel that is already primary or already synced is refused because it is not in
        // SyncCandidates.
        if (!CanAddSyncCamera || !SyncCandidates.Contains(channel)) return;
        AddSyncStreamAt(channel, SyncStreams.Count);
        // آرایش تا جای دادن همهٔ دوربین‌ها بزرگ می‌شود
        if (SyncStreams.Count + 1 > PlaybackLayout)
            PlaybackLayout = PlaybackLayouts.FirstOrDefault(l => l >= SyncStreams.Count + 1, PlaybackLayouts[^1]);
    }

    private void AddSyncStreamAt(int channel, int index)
    {
        // The new stream takes the first LaneColors entry that no current lane uses, so colours
        // stay distinct.
        HashSet<Avalonia.Media.Color> used = [.. PlaybackLanes.Select(l => l.Color)];
        var stream = new PlaybackStreamViewModel(channel, LaneColors.First(c => !used.Contains(c)),
            false, RemoveSyncStream)
        {
            PlaybackSpeed = PlaybackSpeed,
            PlaybackReverse = PlaybackReverse,
            OriginalAspect = PlaybackOriginalAspect,
            Loading = true,
        };
        // Only segment or motion changes redraw the lanes, and a stream that has already been
        // removed no longer affects them.
        stream.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName is not (nameof(PlaybackStreamViewModel.Segments)
                or nameof(PlaybackStreamViewModel.Motion)))
                return;
            if (!SyncStreams.Contains(stream)) return;
            RebuildLanes();
            OnPropertyChanged(nameof(CanCut));
        };
        // The index is clamped into 0..Count, so any position the caller passes is a valid insert.
        SyncStreams.Insert(Math.Clamp(index, 0, SyncStreams.Count), stream);

        var (from, to) = SyncRange();
        _ = LoadSyncStreamAsync(stream, from, to, added: true);
    }

    /// <summary>یک دوربین همگام را برمی‌دارد و پخش آن را متوقف می‌کند.</summary>
    public void RemoveSyncStream(PlaybackStreamViewModel stream)
    {
        // A stream that is not in the list is ignored, so a second removal does nothing.
        if (!SyncStreams.Remove(stream)) return;
        // پاسخ‌های درحال‌پرواز این ستون کنار گذاشته شوند
        stream.Version++;
        stream.PrepareVersion++;
        // کاشیِ برداشته‌شده از نواختن بازمی‌ایستد
        stream.TilePlaying = false;
        stream.PlaybackFile = "";
        stream.Current = null;
        // While other sync cameras remain, the primary keeps its current state.
        if (IsMultiPlayback) return;

        // در تک‌پخش نشانه‌های ستون اصلی پاک می‌شوند
        PrimaryNoRecording = false;
        PrimaryLane.Ended = null;
        // بازگشت به تک‌پخش: اگر ستون اصلی برشی در دست ندارد، پخش از همان لحظه دوباره جست‌وجو می‌شود.
        if (PlaybackPlaying && (_currentPlaybackSegment is null || string.IsNullOrEmpty(PlaybackFile)))
            TimelineSeek(PlaybackPosition);
    }

    public void ClearSyncStreams()
    {
        // ستون‌های همگام باید دستی خاموش شوند
        foreach (var stream in SyncStreams.ToArray())
        {
            // Each stream is stopped before the list is emptied, because it is not stopped
            // otherwise.
            stream.Version++;
            stream.PrepareVersion++;
            stream.TilePlaying = false;
            stream.PlaybackFile = "";
        }
        SyncStreams.Clear();
        PrimaryNoRecording = false;
        PrimaryLane.Ended = null;
        PrimaryLane.Current = null;
        SyncPickerOpen = false;
        _syncPickerTarget = null;
        // Layout 1 returns the grid to a single tile.
        PlaybackLayout = 1;
    }

    private void OnSyncPrimaryChannelChanged(int? channel)
    {
        // A null channel leaves the primary lane on channel 0 with no camera name.
        PrimaryLane.Channel = channel ?? 0;
        PrimaryLane.CameraName = channel is { } c ? _syncCameraNames.GetValueOrDefault(c) : null;

        // اگر دوربینِ اصلیِ تازه پیش‌تر همگام بوده، از همگام‌ها برداشته می‌شود
        if (SyncStreams.FirstOrDefault(s => s.Channel == channel) is { } clash)
            RemoveSyncStream(clash);

        RefreshSyncCandidates();
        RebuildLanes();
        OnPropertyChanged(nameof(PrimaryLaneLabel));
        OnPropertyChanged(nameof(SyncChannelsLabel));
        OnPropertyChanged(nameof(EmptySyncSlots));
    }

    /// <summary>
    /// The list is copied first because RemoveSyncStream changes SyncStreams during the loop.
    /// </summary>
    private void PruneSyncStreams()
    {
        // پس از تکمیل فهرست دوربین‌ها: حذف دوربین‌هایی که دیگر ضبط ندارند
        foreach (var stream in SyncStreams.Where(s => !PlaybackChannels.Contains(s.Channel)).ToArray())
            RemoveSyncStream(stream);
        RefreshSyncCandidates();
    }

    // ---------- داده همگام ----------

    /// <summary>پنجرهٔ بارگیری همگام منطبق بر همان بازهٔ فعلی</summary>
    private (DateTimeOffset From, DateTimeOffset To) SyncRange()
    {
        // The loaded cover range wins, then the timeline day, and as a last resort TimelineStart
        // plus TimelineHours.
        if (_coverTo > _coverFrom) return (_coverFrom, _coverTo);
        return TimelineDayEnd > TimelineDayStart
            ? (TimelineDayStart, TimelineDayEnd)
            : (TimelineStart, TimelineStart.AddHours(TimelineHours));
    }

    /// <summary>بارگیری دوباره دوربین‌های همگام؛ هر کدام حرکت خودش را دارد</summary>
    private void ReloadSyncStreams(DateTimeOffset from, DateTimeOffset to, bool newDay)
    {
        // Nothing is reloaded in single playback.
        if (!IsMultiPlayback) return;
        foreach (var stream in SyncStreams)
        {
            if (newDay)
            {
                // داده‌های روز پیشین پاک می‌شوند تا نوار کهنه نمایش داده نشود
                stream.Segments = [];
                stream.Motion = [];
                stream.Current = stream.Ended = null;
                stream.PlaybackFile = "";
                stream.TilePlaying = false;
            }
            stream.Loading = true;
            _ = LoadSyncStreamAsync(stream, from, to, added: false);
        }
        // Lanes are rebuilt at once so cleared day data disappears before the new loads finish.
        RebuildLanes();
    }

    /// <summary>بازه‌های ضبط و حرکتِ یک دوربین همگام را بارگیری می‌کند؛ پاسخ‌های کهنه کنار گذاشته می‌شوند.</summary>
    private async Task LoadSyncStreamAsync(PlaybackStreamViewModel stream, DateTimeOffset from, DateTimeOffset to, bool added)
    {
        // The captured version and session are checked after each await. A newer load, a removal
        // or a session change makes this answer stale.
        int version = ++stream.Version;
        var session = _shell.Session;
        try
        {
            var segments = await Agent.GetPlaybackSegmentsAsync(stream.Channel, from, to);
            if (version != stream.Version || session != _shell.Session) return;   // دوربین یا بازه عوض شده؛ این پاسخ کهنه است
            // Segments are stored sorted by start.
            stream.Segments = segments.OrderBy(s => s.Start).ToArray();
            stream.Loading = false;
            // During playback a newly added stream forces every tile to resync. A reload only
            // rechecks tiles whose segment is no longer near the clock. When paused, only this
            // lane is updated.
            if (PlaybackPlaying) SyncTiles(added);
            else SyncLane(stream, force: false);

            var intervals = await Agent.GetMotionIntervalsAsync(stream.Channel, from, to);
            if (version != stream.Version || session != _shell.Session) return;
            // Motion is cut to the stream's recorded segments, as for the main camera.
            stream.Motion = MotionTimeline.Merge(intervals.SelectMany(i => stream.Segments.Select(s =>
                new MotionInterval(i.Start > s.Start ? i.Start : s.Start, i.End < s.End ? i.End : s.End))), from, to);
        }
        catch (Exception)
        {
            if (version != stream.Version || session != _shell.Session) return;
            stream.Loading = false;
            // A failed load marks "no recording" only if the stream has no segments from an
            // earlier load.
            stream.NoRecording = stream.Segments.Count == 0;
            Error = PersianDisplay.Digits($"بازه‌های ضبط‌شدهٔ کانال {stream.Channel} دریافت نشدند.");
        }
    }

    // ---------- پخش همگام ----------

    private IEnumerable<PlaybackSegment> ClockSegments =>
        IsMultiPlayback ? PlaybackSegments.Concat(SyncStreams.SelectMany(s => s.Segments)) : PlaybackSegments;

    /// <summary>«فقط حرکت» باید روی حرکت‌های هر دوربین بچرخد نه فقط اصلی</summary>
    private IReadOnlyList<MotionInterval> ClockMotion =>
        IsMultiPlayback
            ? MotionTimeline.Merge(PlaybackMotion.Concat(SyncStreams.SelectMany(s => s.Motion)), DateTimeOffset.MinValue, DateTimeOffset.MaxValue)
            : PlaybackMotion;

    /// <summary>
    /// This is true when either the primary or any sync stream has at least one segment.
    /// </summary>
    private bool HasClockSegments =>
        HasPlaybackSegments || SyncStreams.Any(s => s.Segments.Count > 0);

    /// <summary>
    /// The primary lane reads the workspace segment list, and sync lanes read their own.
    /// </summary>
    private IReadOnlyList<PlaybackSegment> SegmentsOf(PlaybackStreamViewModel lane) =>
        lane.IsPrimary ? PlaybackSegments : lane.Segments;

    /// <summary>برشی که زمان در آن می‌افتد؛ در پخش معکوس لبهٔ پایانی هم شمرده می‌شود.</summary>
    private static PlaybackSegment? SegmentAt(IEnumerable<PlaybackSegment> list, DateTimeOffset time, bool reverse) =>
        reverse
            ? list.FirstOrDefault(s => s.Start < time && s.End >= time)
            : list.FirstOrDefault(s => s.Start <= time && s.End > time);

    /// <summary>
    /// The offset is clamped to stay 0.2 s before the segment's end. For a 60 s segment with the
    /// clock 75 s past its start, the offset is 59.8.
    /// </summary>
    private double OffsetIn(PlaybackSegment segment) =>
        Math.Clamp((PlaybackPosition - segment.Start).TotalSeconds, 0,
            Math.Max(0, (segment.End - segment.Start).TotalSeconds - 0.2));

    /// <summary>
    /// The slack grows with speed: 4 s at speeds of 1 or less, and 10 s at speed 4.
    /// </summary>
    private bool Near(PlaybackSegment segment)
    {
        var slack = TimeSpan.FromSeconds(2 + 2 * Math.Max(1, PlaybackSpeed));
        return PlaybackPosition >= segment.Start - slack && PlaybackPosition <= segment.End + slack;
    }

    /// <summary>همهٔ کاشی‌ها را با ساعت مشترکِ پخش هم‌گام می‌کند.</summary>
    private void SyncTiles(bool force)
    {
        // Tiles are only synced in multi playback.
        if (!IsMultiPlayback) return;
        foreach (var lane in PlaybackLanes)
            SyncLane(lane, force);
    }

    private void SyncLane(PlaybackStreamViewModel lane, bool force)
    {
        if (!lane.IsPrimary)
        {
            // Sync tiles copy speed, direction and aspect from the shared controls. The primary
            // uses the workspace values directly.
            lane.PlaybackSpeed = PlaybackSpeed;
            lane.PlaybackReverse = PlaybackReverse;
            lane.OriginalAspect = PlaybackOriginalAspect;
        }
        if (force) lane.Ended = null;   // پس از پرش، پایان برش پیشین فراموش می‌شود

        // Unless forced, a lane keeps a segment that is still near the clock and only has its play
        // state updated.
        if (!force && lane.Current is { } p && Near(p))
        {
            if (!lane.IsPrimary) lane.TilePlaying = PlaybackPlaying && lane.PlaybackFile.Length > 0;
            return;
        }
        var loaded = SegmentAt(SegmentsOf(lane), PlaybackPosition, PlaybackReverse);
        // A segment that just ended is not picked again, which stops a finished clip from
        // restarting.
        if (loaded is not null && loaded.Equals(lane.Ended)) loaded = null;
        else lane.Ended = null;

        // نه برشی در این لحظه هست و نه برشی در دست: کاشی «بدون ضبط» نشان داده می‌شود
        if (!force && loaded is null && lane.Current is null)
        {
            if (lane.IsPrimary) PrimaryNoRecording = true;
            else { lane.NoRecording = !lane.Loading; lane.TilePlaying = false; }
            return;
        }
        // A forced sync with no segment still reaches Assign, which clears the lane's file.
        Assign(lane, loaded);
    }

    private void Assign(PlaybackStreamViewModel lane, PlaybackSegment? segment)
    {
        lane.Current = segment;
        // Raising PrepareVersion makes any cloud preparation still running for the previous
        // segment drop its result.
        lane.PrepareVersion++;
        if (lane.IsPrimary)
        {
            _currentPlaybackSegment = segment;
            PrimaryNoRecording = segment is null;
        }
        else lane.NoRecording = segment is null && !lane.Loading;

        if (segment is null)
        {
            SetLaneFile(lane, "", 0);
            return;
        }
        // Outside the browser, a cloud segment is cleared first and its file is only set once
        // preparation succeeds.
        if (segment.Source == "cloud" && !IsBrowser)
        {
            SetLaneFile(lane, "", 0);
            _ = PrepareLaneCloudAsync(lane, segment);
            return;
        }
        SetLaneFile(lane, segment.File, OffsetIn(segment));
    }

    private void SetLaneFile(PlaybackStreamViewModel lane, string file, double offset)
    {
        if (lane.IsPrimary)
        {
            // The offset is kept when a file is cleared, because the empty file means there is
            // nothing to seek.
            if (file.Length > 0) PlaybackOffset = offset;
            PlaybackFile = file;
        }
        else
        {
            if (file.Length > 0) lane.PlaybackOffset = offset;
            // برش تازه هنگام توقف پخش نمی‌شود
            lane.PlaybackFile = file;
            // A tile plays only while the shared clock is playing and it has a file.
            lane.TilePlaying = PlaybackPlaying && file.Length > 0;
        }
    }

    /// <summary>ضبط ابری را برای یک کاشی آماده می‌کند و سپس فایل آن را می‌گذارد.</summary>
    private async Task PrepareLaneCloudAsync(PlaybackStreamViewModel lane, PlaybackSegment segment)
    {
        int version = lane.PrepareVersion;
        var session = _shell.Session;
        // A primary lane with no selected channel asks for channel 0.
        int channel = lane.IsPrimary ? SelectedPlaybackChannel.GetValueOrDefault() : lane.Channel;
        try
        {
            await Agent.PrepareCloudPlaybackAsync(channel, segment.Start);
        }
        catch (Exception)
        {
            // The error is shown only if this preparation is still the current one.
            if (version == lane.PrepareVersion && session == _shell.Session)
                Message = "دریافت ضبط ابری انجام نشد؛ ارتباط را بررسی کنید.";
            return;
        }
        if (version != lane.PrepareVersion || session != _shell.Session) return;
        // The file is set only if multi playback is still on and the lane still holds this exact
        // segment.
        if (!IsMultiPlayback || !Equals(lane.Current, segment)) return;
        SetLaneFile(lane, segment.File, OffsetIn(segment));
    }

    /// <summary>پایان برش یک کاشی: برش پیوستهٔ بعدی (یا قبلی در پخش معکوس) نواخته می‌شود.</summary>
    public void SyncLaneEnded(PlaybackStreamViewModel lane)
    {
        // An end event is ignored when paused, in single playback, or when the lane holds no
        // segment.
        if (!PlaybackPlaying || !IsMultiPlayback || lane.Current is not { } current) return;
        var list = SegmentsOf(lane);
        // Forward playback takes the earliest segment that starts after the current one and no
        // later than 1 s after it ends. Reverse playback takes the latest earlier segment that
        // reaches to within 1 s of the current start.
        PlaybackSegment? next = PlaybackReverse
            ? list.Where(s => s.Start < current.Start && s.End >= current.Start.AddSeconds(-1)).MaxBy(s => s.Start)
            : list.Where(s => s.Start > current.Start && s.Start <= current.End.AddSeconds(1)).MinBy(s => s.Start);
        if (next is null)
        {
            // برش بعدی نیست: این برش تمام‌شده علامت می‌خورد تا دوباره بارگذاری نشود.
            lane.Ended = current;
            Assign(lane, null);
            return;
        }
        Assign(lane, next);
    }

    private void MultiSeek(DateTimeOffset position)
    {
        // چند-پخش روی ساعت مشترک همهٔ دوربین‌ها جابه‌جا می‌شود.
        if (MotionOnly && !PlaybackReverse)
        {
            // In motion-only forward play, the target moves to the next motion of any camera, and
            // playback stops when there is none.
            var outside = MotionTimeline.Seek(ClockMotion, position, false);
            if (outside is not { } jumped) { PlaybackPlaying = false; Message = "حرکتی در این بازه ثبت نشده است."; return; }
            position = jumped;
        }
        var all = ClockSegments.ToArray();
        if (!all.Any(s => s.Start <= position && s.End > position))
        {
            // A position in a gap snaps to the nearest segment of any camera: to its start when
            // the position is before it, else 1 ms before its end, since End is exclusive.
            var target = all.OrderBy(s => position < s.Start ? s.Start - position : position > s.End ? position - s.End : TimeSpan.Zero).FirstOrDefault();
            if (target is null) { PlaybackPlaying = false; Message = "در این روز ضبطی وجود ندارد."; return; }
            position = position < target.Start ? target.Start : target.End.AddMilliseconds(-1);
        }
        Message = null;
        Error = null;
        PlaybackPosition = position;
        UpdatePlaybackLabel();
        // A running clock forces every tile to resync. A paused clock is started instead.
        if (PlaybackPlaying) SyncTiles(force: true);
        else PlaybackPlaying = true;
    }

    private void OnSyncPlayingChanged(bool playing)
    {
        if (!IsMultiPlayback) return;
        if (playing) SyncTiles(force: true);
        else
        {
            // Pausing stops only the sync tiles. The primary follows PlaybackPlaying itself.
            foreach (var lane in SyncStreams)
                lane.TilePlaying = false;
        }
    }

    private void TickMulti()
    {
        var position = PlaybackPosition;
        // In motion-only forward play, leaving all motion hands over to MultiSeek.
        if (!PlaybackReverse && MotionOnly &&
            !ClockMotion.Any(i => i.Start <= position && i.End > position))
        {
            MultiSeek(position);            // خودِ MultiSeek حرکت بعدی را با SyncTiles می‌دهد
            return;
        }
        var all = ClockSegments.ToArray();
        if (!all.Any(s => s.Start <= position && s.End > position))
        {
            // In a gap, forward play jumps to the next segment start. Reverse play jumps to 0.5 s
            // before the latest segment end at or before the clock.
            var jump = PlaybackReverse
                ? all.Where(s => s.End <= position).Max(s => (DateTimeOffset?)s.End.AddSeconds(-0.5))
                : all.Where(s => s.Start > position).Min(s => (DateTimeOffset?)s.Start);
            if (jump is not { } next)
            {
                PlaybackPlaying = false;
                // With nothing left to reach, playback stops and reverse is turned off.
                if (PlaybackReverse) PlaybackReverse = false;
                return;
            }
            PlaybackPosition = next;
        }
        SyncTiles(force: false);
    }
}
