/*
 * Loads recorded playback for a camera chosen on the live page, coalesces overlapping module
 * refreshes, and saves an edited camera name. The playback load waits for other loads to finish,
 * clears playback state, fetches days and segments from the agent, and then fills the day list,
 * segment list and timeline for the chosen window. After each await it compares its arguments with
 * the latest request in _playbackRequest, so a newer request makes an older load return. Module
 * refreshes that arrive during a run are merged into a pending topic set and run afterwards, with
 * their callers awaiting a shared completion source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// The latest requested playback, compared by tuple equality, which uses PlaybackRange's own
    /// equality.
    /// </summary>
    private (int Channel, PlaybackRange? Range) _playbackRequest;

    /// <summary>Opens playback of a camera from the live page, at a range when one is given.</summary>
    public Task OpenLivePlaybackAsync(int channel, CancellationToken cancellationToken, PlaybackRange? range = null)
    {
        // Stored before loading so that an earlier load still running sees the change at its next
        // check and returns.
        _playbackRequest = (channel, range);
        return LoadPlaybackAsync(channel, range, cancellationToken);
    }

    // A newer request from the live page replaces this one.
    private bool PlaybackRequestChanged(int channel, PlaybackRange? range) => _playbackRequest != (channel, range);

    private async Task LoadPlaybackAsync(int channel, PlaybackRange? range = null, CancellationToken cancellationToken = default)
    {
        // Polls every 20 ms until day and segment loads and Busy clear; cancellation makes
        // Task.Delay throw rather than return.
        while (_loadingDays || _loadingSegments || Busy)
        {
            if (PlaybackRequestChanged(channel, range)) return;
            await Task.Delay(20, cancellationToken);
        }
        if (PlaybackRequestChanged(channel, range)) return;
        _handoff = _loadingSegments = _loadingDays = true;
        _segmentVersion++;
        TimelineLoading = true;
        try
        {
            CancelCut();
            PlaybackPlaying = false;
            ClearSyncStreams();
            PlaybackFile = "";
            _currentPlaybackSegment = null;
            PlaybackSegments.Clear();
            PlaybackMotion = [];
            _motionVersion++;
            MotionOnly = false;
            PlaybackReverse = false;
            PlaybackSpeed = 1;
            if (!PlaybackChannels.Contains(channel))
                PlaybackChannels.Add(channel);
            SelectedPlaybackChannel = channel;
            // Without a range the window is local midnight to the next midnight, so a call at
            // 14:30 covers 00:00 to 24:00 of that day.
            var dayOfRange = DateOnly.FromDateTime(range?.Start.LocalDateTime ?? DateTime.Now);
            var t = new DateTimeOffset(dayOfRange.ToDateTime(TimeOnly.MinValue, DateTimeKind.Local));
            var start = range?.Start ?? t;
            var end = range?.End ?? t.AddDays(1);
            var days = await Agent.GetPlaybackDaysAsync(channel, cancellationToken);
            if (PlaybackRequestChanged(channel, range) || SelectedPlaybackChannel != channel) return;
            var segments = await Agent.GetPlaybackSegmentsAsync(channel, start, end, cancellationToken);
            if (PlaybackRequestChanged(channel, range) || SelectedPlaybackChannel != channel) return;
            var autoResolved = false;
            // An instant request with no segment overlapping the window looks back 24 hours and
            // takes the segment that starts before start and ends latest.
            if (range?.Instant == true && !segments.Any(s => s.Start < end && s.End > start))
            {
                var latest = await Agent.GetPlaybackSegmentsAsync(channel, start.AddHours(-24), start, cancellationToken);
                if (PlaybackRequestChanged(channel, range) || SelectedPlaybackChannel != channel) return;
                if (latest.Where(s => s.Start < start).MaxBy(s => s.End) is { } previous)
                {
                    // Worked example with start 10:00: a segment 09:00–09:50 gives a window
                    // 09:49:50–09:50, and a segment 09:00–10:05 gives 09:59:50–10:00; a segment
                    // shorter than 10 seconds clamps start to its own start.
                    end = previous.End > start ? start : previous.End;
                    start = end.AddSeconds(-10);
                    if (start < previous.Start)
                        start = previous.Start;
                    range = new PlaybackRange(start, end, true);
                    // The resolved range stands for the same request from here on.
                    _playbackRequest = (channel, range);
                    dayOfRange = DateOnly.FromDateTime(start.LocalDateTime);
                    segments = latest;
                    autoResolved = true;
                }
            }
            QuickPlaybackRange = range;
            PlaybackDays.Clear();
            // dayOfRange is appended so the First call below always finds a match; Distinct drops
            // the duplicate and the list runs newest first.
            foreach (var d in days.Append(dayOfRange).Distinct().OrderDescending())
                PlaybackDays.Add(new(d, PersianDisplay.Date(new DateTimeOffset(d.ToDateTime(TimeOnly.MinValue)))));
            SelectedPlaybackDay = PlaybackDays.First(d => d.Date == dayOfRange);
            // Only segments that intersect the window are kept, which also trims the 24-hour
            // lookback to the resolved window.
            foreach (var segment in segments.Where(s => s.Start < end && s.End > start).OrderBy(s => s.Start))
                PlaybackSegments.Add(segment);
            _coverFrom = start;
            _coverTo = end;
            TimelineStart = start;
            TimelineHours = (end - start).TotalHours;
            RebuildTimeline();
            PlaybackPosition = TimelineStart;
            UpdatePlaybackLabel();
            Error = null;
            // With no range the latest recording of the day is chosen, and otherwise the earliest
            // in the window.
            var first = range is null ? PlaybackSegments.LastOrDefault() : PlaybackSegments.FirstOrDefault();
            if (first is not null)
            {
                // A segment that began before the window is sought at the window start.
                TimelineSeek(first.Start < TimelineStart ? TimelineStart : first.Start);
                // The notice is shown only when the seek has started playback.
                if (autoResolved && PlaybackPlaying)
                    Message = "پخش از آخرین ضبط موجود: " + PersianDisplay.Date(start, true);
            }
            else
            {
                Message = range?.Instant == true ? "برای این دوربین در ۲۴ ساعت اخیر ضبط قابل پخشی پیدا نشد."
                    : range is null ? "امروز برای این دوربین ضبطی وجود ندارد." : "در این بازه برای این دوربین ضبطی وجود ندارد.";
            }
            // Skips the lost-storage ranges if a newer request arrived during the motion load.
            await LoadPlaybackMotionAsync(channel, start, end);
            if (PlaybackRequestChanged(channel, range)) return;
            await LoadLostStorageRangesAsync(channel, start, end);
        }
        finally
        {
            // Runs on early return, cancellation or failure too, so the next waiting load can
            // leave its polling loop.
            _handoff = _loadingSegments = _loadingDays = false;
            TimelineLoading = false;
            // If this request is still current but another channel was selected meanwhile, that
            // channel's days are reloaded without awaiting.
            if (!PlaybackRequestChanged(channel, range) && SelectedPlaybackChannel != channel)
                LoadPlaybackDaysAsync();
        }
    }

    /// <summary>
    /// A null topic set means everything and is queued as "*" while a run is active.
    /// </summary>
    private async Task RefreshModulesAsync(IReadOnlySet<string>? topics)
    {
        if (_shell.Session is null)
            return;
        if (_moduleRefreshing)
        {
            if (topics is null)
                _moduleAgain.Add("*");
            else
                _moduleAgain.UnionWith(topics);
            // All callers arriving during a run share one completion source;
            // RunContinuationsAsynchronously keeps their continuations from running inline inside
            // the loop that completes it.
            await (_moduleAgainDone ??= new(TaskCreationOptions.RunContinuationsAsynchronously)).Task;
            return;
        }
        _moduleRefreshing = true;
        try
        {
            await RefreshModulesOnceAsync(topics);
            while (_moduleAgain.Count > 0 && _shell.Session is not null)
            {
                // Snapshot then clear, so topics added during this pass go to a further round.
                var again = _moduleAgain.ToHashSet(StringComparer.Ordinal);
                _moduleAgain.Clear();
                // Waiters are taken before the pass, and callers arriving during it create a new
                // source and wait for the following round.
                var done = _moduleAgainDone;
                _moduleAgainDone = null;
                try { await RefreshModulesOnceAsync(again); }
                finally { done?.TrySetResult(); }
            }
        }
        finally
        {
            // On failure or a lost session, pending topics are dropped and any remaining waiters
            // are released.
            _moduleRefreshing = false;
            _moduleAgain.Clear();
            _moduleAgainDone?.TrySetResult();
            _moduleAgainDone = null;
        }
    }

    public async Task SaveCameraNameAsync(CameraRowViewModel? row)
    {
        if (row is null)
            return;
        var name = row.Name?.Trim() ?? "";
        // A blank name or missing permission reverts the row to the last saved name.
        if (!CanManageCameras || name.Length == 0)
        {
            row.Name = row.SavedName;
            return;
        }
        if (row.Name != name)
            row.Name = name;
        if (name == row.SavedName)
            return;
        Error = null;
        try
        {
            // SavedName changes only after the agent accepts the name, and the home page then
            // shows the new name.
            await _shell.Agent.UpdateCameraAsync(row.Channel, new(name));
            row.SavedName = name;
            Message = "نام دوربین ذخیره شد.";
            _shell.Home?.SetCameraName(row.CameraId, name);
        }
        catch (Exception ex)
        {
            row.Name = row.SavedName;
            // Messages of InvalidOperationException and AgentApiException are shown as they are,
            // while any other error gets a generic message.
            Error = ex is InvalidOperationException or AgentApiException ? ex.Message : "انجام درخواست با خطا روبه‌رو شد. اطلاعات و دسترسی دستگاه را بررسی کنید.";
        }
    }
}
