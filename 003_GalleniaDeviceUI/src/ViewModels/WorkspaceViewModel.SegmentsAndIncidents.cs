/*
 * Loads pages of storage incidents as display text and opens playback of one camera's day at a
 * given moment. Before awaiting the agent, both paths capture the current session, and the
 * incident path also bumps a version counter. If either has changed when the reply arrives, the
 * result is dropped, so a stale response cannot overwrite newer state. Playback loading waits
 * until no day, segment or busy work is running, then holds the _loadingDays and _loadingSegments
 * flags. It resets playback, loads days, segments and motion in that order, and releases the flags
 * in finally.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    public async Task LoadStorageIncidentsAsync(int page = 1, bool append = false)
    {
        // Bumping the version makes any earlier call still in flight see a mismatch, so it
        // discards its rows and leaves the loading and error state alone.
        var session = _shell.Session; var version = ++_storageLogVersion;
        StorageLogLoading = true; StorageLogError = null;
        try
        {
            // The page is clamped to at least 1, and the page size is fixed at 8.
            var history = await Agent.GetStorageIncidentPageAsync(Math.Max(1, page), 8);
            if (session != _shell.Session || version != _storageLogVersion) return;
            // Each incident becomes one multi-line string: the disk and outage span, then one line
            // per lost camera range and one per camera move. A missing end, resume time or target
            // volume falls back to fixed text.
            var rows = history.Items.Select(i => $"{DiskLabel(i.Disk)}\nقطع/خرابی: از {FormatDate(i.Start)} تا {(i.End is { } end ? FormatDate(end) : "ادامه دارد")}{string.Concat(i.LostRanges.Select(r => $"\nتصاویر از دست رفته: {CameraLabel(r.CameraId)}، از {FormatDate(r.Start)} تا {FormatDate(r.End)}"))}{string.Concat(i.Moves.Select(m => $"\n{CameraLabel(m.CameraId)} ← {(m.ToVolumeId is null ? "بدون هارد سالم" : m.ToDisk is { } target ? DiskLabel(target) : "هارد جایگزین")}، وقفه ضبط: {FormatDate(m.At)} — {(m.ResumedAt is { } r ? FormatDate(r) : m.EndedAt is { } e ? FormatDate(e) : "در انتظار ضبط")}{(m.ResumedAt is { } rr ? "، ضبط از " + FormatDate(rr) + " تا " + (m.EndedAt is { } ee ? FormatDate(ee) : "اکنون") : "")}"))}").ToArray();
            StorageIncidentRows = append ? StorageIncidentRows.Concat(rows).ToArray() : rows;
            StorageLogTotal = history.Total;
            // Ceiling division: Total 17 with PageSize 8 gives (17+7)/8 = 3. Total 0 still yields
            // one page, and a PageSize of 0 is treated as 1.
            StorageLogPageCount = Math.Max(1, (history.Total + history.PageSize - 1) / Math.Max(1, history.PageSize));
            StorageLogPage = history.Page;
        }
        catch (Exception) { if (version == _storageLogVersion) { if (!append) StorageIncidentRows = Array.Empty<string>(); StorageLogError = "رویدادهای هارد دریافت نشد."; } }
        finally { if (version == _storageLogVersion) StorageLogLoading = false; }
    }
    /// <summary>Opens playback of a camera at an event's moment.</summary>
    public Task OpenAnalyticsMomentAsync(int channel, DateTimeOffset moment) => LoadPlaybackSegmentsAsync(channel, moment);

    // A load started under one session goes on only while that session is still signed in.
    private bool Validate(LoginResponse? session, int channel) => session is not null && session == _shell.Session;

    private async Task LoadPlaybackSegmentsAsync(int channel, DateTimeOffset moment)
    {
        var session = _shell.Session;
        // Polls every 20 ms and gives up if the session changes while waiting.
        while (_loadingDays || _loadingSegments || Busy)
        {
            if (!Validate(session, channel)) return;
            await Task.Delay(20);
        }
        if (!Validate(session, channel)) return;
        // Holding both flags makes any other load that polls them wait.
        _loadingDays = _loadingSegments = true;
        try
        {
            CancelCut();
            PlaybackPlaying = false; PlaybackFile = ""; _currentPlaybackSegment = null;
            PlaybackSegments.Clear(); PlaybackMotion = Array.Empty<MotionInterval>(); _motionVersion++;
            MotionOnly = false;
            PlaybackReverse = false; PlaybackSpeed = 1.0;
            if (!PlaybackChannels.Contains(channel)) PlaybackChannels.Add(channel);
            SelectedPlaybackChannel = channel;
            // The window runs from local midnight of the moment's day to the next local midnight,
            // converted to UTC.
            var day = DateOnly.FromDateTime(moment.LocalDateTime);
            var local = day.ToDateTime(TimeOnly.MinValue, DateTimeKind.Local);
            var startUtc = new DateTimeOffset(local).ToUniversalTime();
            var end = day.AddDays(1);
            var localEnd = new DateTimeOffset(end.ToDateTime(TimeOnly.MinValue, DateTimeKind.Local)).ToUniversalTime();
            var timeFirstDays = await Agent.GetPlaybackDaysAsync(channel);
            // Results are discarded if the user picked another channel during the await.
            if (!Validate(session, channel) || SelectedPlaybackChannel != channel) return;
            PlaybackDays.Clear();
            // The target day is added even when the agent lists no recordings for it, so the First
            // lookup below always finds it. Days are ordered newest first.
            foreach (var availableDay in timeFirstDays.Append(day).Distinct().OrderDescending())
                PlaybackDays.Add(new PlaybackDayViewModel(availableDay, PersianDisplay.Date(new DateTimeOffset(availableDay.ToDateTime(TimeOnly.MinValue)), false, false)));
            SelectedPlaybackDay = PlaybackDays.First(item => item.Date == day);
            var timeFirstSegments = await Agent.GetPlaybackSegmentsAsync(channel, startUtc, localEnd);
            if (!Validate(session, channel) || SelectedPlaybackChannel != channel || SelectedPlaybackDay?.Date != day) return;
            foreach (var segment in timeFirstSegments.OrderBy(s => s.Start)) PlaybackSegments.Add(segment);
            TimelineStart = startUtc; TimelineHours = 24; PlaybackPosition = moment; UpdatePlaybackLabel();
            // Seeking happens only after the segments are filled, so the position can be matched
            // against them.
            Error = null; TimelineSeek(moment);
            await LoadPlaybackMotionAsync(channel, startUtc, localEnd);
        }
        catch (Exception) { if (Validate(session, channel)) Error = "فیلم رویداد دریافت نشد؛ دوباره تلاش کنید."; }
        finally
        {
            _loadingDays = _loadingSegments = false;
            // If the selected channel changed while this load held the flags, that channel's days
            // are reloaded here without being awaited.
            if (Validate(session, channel) && SelectedPlaybackChannel != channel) LoadPlaybackDaysAsync();
        }
    }
}
