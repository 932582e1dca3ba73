/*
 * Backs the camera editor's recorder import and the playback pickers. Discovery fills NvrInputs,
 * which are shown eight per page with previews fetched three at a time, and the selected input
 * numbers go back in a single import request. For playback, InitPlaybackPickers wires
 * PlaybackChannels, PlaybackDays, SyncStreams and property changes so that channel choices, names,
 * snapshots, highlighted day sets and recorded-hour totals follow the current Agent.
 * EnsurePickerAgent wipes the per-agent caches when Agent is replaced, and the playback loaders
 * recheck Agent after their awaits so that results from a replaced agent are dropped. The tail
 * maps the recording policy to mode flags, hint text and a weekly schedule summary.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text.Json.Nodes;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    [RelayCommand]
    private async Task DiscoverNvrAsync()
    {
        // The command does nothing unless the editor is open in add mode with recorder mode on and
        // camera management is allowed.
        if (!CanManageCameras || !CameraEditorOpen || !IsCameraAddMode || !CameraNvrMode)
        {
            return;
        }

        // The device fields and the session are read before RunAsync starts, so the lambda works
        // with the values captured at the moment of the click.
        var device = ReadNvr();
        var session = _shell.Session;
        await RunAsync(async () =>
        {
            // Discovery lists the recorder's inputs for the import page.
            await LoadNvrDevicesAsync(device, session!);
        });
    }

    private void UpdateNvrSelection()
    {
        // While _settingNvrSelection is set, per-item updates return early, so whoever sets the
        // flag must refresh the label after clearing it.
        if (_settingNvrSelection)
        {
            return;
        }
        OnPropertyChanged(nameof(NvrAllSelected));
        // The label is the selected count followed by the total. For example, 3 of 20 selected
        // inputs become "3 of 20" with the digits converted by PersianDisplay.Digits.
        NvrSelectionLabel = PersianDisplay.Digits($"{NvrInputs.Count(input => input.Selected)} از {NvrInputs.Length}");
    }

    [RelayCommand]
    private void PreviousNvrPage()
    {
        // NvrHasPreviousPage and NvrHasNextPage are recomputed by ShowNvrPage, so these guards
        // keep _nvrPage within range.
        if (NvrHasPreviousPage)
        {
            _nvrPage--;
            ShowNvrPage();
        }
    }

    [RelayCommand]
    private void NextNvrPage()
    {
        if (NvrHasNextPage)
        {
            _nvrPage++;
            ShowNvrPage();
        }
    }

    private void ShowNvrPage()
    {
        // Pages hold eight inputs. With 20 inputs, page index 2 skips 16 and takes the last 4.
        NvrPageInputs = NvrInputs.Skip(_nvrPage * 8).Take(8).ToArray();
        NvrHasPreviousPage = _nvrPage > 0;
        // Ceiling division: (20 + 7) / 8 = 3 pages.
        var pages = (NvrInputs.Length + 8 - 1) / 8;
        // On the last page, (2 + 1) * 8 = 24 is not below 20, so Next is disabled.
        NvrHasNextPage = (_nvrPage + 1) * 8 < NvrInputs.Length;
        NvrPageLabel = PersianDisplay.Digits($"{_nvrPage + 1} از {pages}");
        // The previous page's preview work is cancelled and disposed before a new token source
        // starts, so slow downloads from a page that was left stop at their next cancellation
        // check.
        _nvrPreviewWork?.Cancel();
        _nvrPreviewWork?.Dispose();
        _nvrPreviewWork = new CancellationTokenSource();
        _ = LoadNvrPreviewsAsync(NvrPageInputs, _nvrPreviewTicket, _nvrPreviewWork.Token);
    }

    private async Task LoadNvrPreviewsAsync(NvrInputChoice[] inputs, Guid ticket, CancellationToken ct)
    {
        // With an empty ticket no request is made, and every input on the page is marked
        // unavailable instead.
        if (ticket == Guid.Empty)
        {
            foreach (var input in inputs)
            {
                input.PreviewUnavailable = true;
            }
            return;
        }
        // Only inputs without a preview are fetched, so returning to a page reuses its bitmaps.
        // Chunking by three caps parallel requests; eight inputs run as batches of 3, 3 and 2, and
        // cancellation is checked between batches.
        foreach (var batch in inputs.Where(input => input.Preview is null).Chunk(3))
        {
            if (ct.IsCancellationRequested)
            {
                return;
            }
            await Task.WhenAll(batch.Select(async input =>
            {
                // Clearing the flag first lets a retry remove an earlier failure mark while the
                // download runs.
                input.PreviewUnavailable = false;
                try
                {
                    var bytes = await Agent.GetNvrPreviewAsync(ticket, input.Number, ct);
                    // A download that finishes after cancellation is discarded instead of being
                    // assigned to an input from a page that was left.
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    using var stream = new MemoryStream(bytes);
                    input.Preview = new Bitmap(stream);
                }
                catch (Exception)
                {
                    // A failure caused by cancellation leaves the flag alone; any other failure
                    // marks that one input unavailable without affecting the rest of the batch.
                    if (!ct.IsCancellationRequested)
                    {
                        input.PreviewUnavailable = true;
                    }
                }
            }));
        }
    }

    private async Task ImportSelectedNvrAsync()
    {
        var selected = NvrInputs.Where(input => input.Selected).Select(input => input.Number).ToArray();
        if (selected.Length == 0)
        {
            // Import with no selected input fails with an exception carrying the user-facing
            // message.
            throw new InvalidOperationException("ابتدا فهرست ورودی‌های NVR را دریافت و کانال‌ها را انتخاب کنید.");
        }
        // Storage assignment is sent only once the storage settings have loaded; otherwise null is
        // sent. The recording policy is built fresh from the editor.
        await Agent.ImportNvrAsync(new NvrImportRequest(
            ReadNvr(), selected, CameraRecordingEnabled,
            CameraAudioEnabled, CameraFolder?.Id,
            CameraStorageLoaded ? StorageAssignment() : null)
        { Recording = BuildRecordingPolicy() });
    }

    /// <summary>
    /// Kept in the same order as PlaybackChannels by OnPlaybackChannelsChanged, one choice per
    /// channel.
    /// </summary>
    public ObservableCollection<PlaybackChannelChoice> PlaybackChannelChoices { get; } = [];

    public PlaybackChannelChoice? SelectedPlaybackChannelChoice
    {
        // Has no backing field: it is the choice whose channel equals SelectedPlaybackChannel, or
        // null when none matches.
        get => PlaybackChannelChoices.FirstOrDefault(c => c.Channel == SelectedPlaybackChannel);
        set
        {
            // A null value is ignored, so clearing the list selection never clears the selected
            // channel.
            if (value is not null && value.Channel != SelectedPlaybackChannel)
            {
                SelectedPlaybackChannel = value.Channel;
            }
        }
    }

    public DateOnly? PlaybackPickedDate
    {
        get => SelectedPlaybackDay?.Date;
        set
        {
            // Null dates and the already-selected date return early, which keeps the two-way
            // binding with SelectedPlaybackDay from looping.
            if (value is not { } day || value == SelectedPlaybackDay?.Date)
            {
                return;
            }
            // A date not in PlaybackDays gets a standalone day view model that is selected but not
            // added to the list.
            SelectedPlaybackDay = PlaybackDays.FirstOrDefault(d => d.Date == day) ??
                new PlaybackDayViewModel(day, PersianDisplay.Date(new DateTimeOffset(
                    day.ToDateTime(TimeOnly.MinValue)), includeTime: false));
        }
    }

    private void InitPlaybackPickers()
    {
        // The handlers attached here are never detached in this code, so this should run once per
        // instance or every event will be handled several times.
        PlaybackChannels.CollectionChanged += OnPlaybackChannelsChanged;
        PlaybackDays.CollectionChanged += (_, _) =>
        {
            // _mainDaysAt stamps when the main day list last changed; the rebuild of the day sets
            // is coalesced through QueueDaySet.
            _mainDaysAt = DateTime.UtcNow;
            QueueDaySet();
        };
        SyncStreams.CollectionChanged += (_, _) =>
        {
            QueueDaySet();
            ApplyPlaybackTotals();
        };
        PropertyChanged += (_, e) =>
        {
            switch (e.PropertyName)
            {
                // A channel change re-announces the derived choice, recomputes totals, and
                // refreshes stats only while the playback section is shown.
                case nameof(SelectedPlaybackChannel):
                    OnPropertyChanged(nameof(SelectedPlaybackChannelChoice));
                    ApplyPlaybackTotals();
                    if (Section == "playback")
                    {
                        _ = RefreshPlaybackStatsAsync();
                    }
                    break;
                case nameof(SelectedPlaybackDay):
                    OnPropertyChanged(nameof(PlaybackPickedDate));
                    break;
                case nameof(TimelineLanes):
                    OnPropertyChanged(nameof(NoPlaybackSegments));
                    break;
            }
        };
    }

    private void EnsurePickerAgent()
    {
        // Agent identity is compared by reference; any new client instance invalidates every cache
        // below and clears the names and snapshots on existing choices.
        if (ReferenceEquals(_pickerAgent, Agent))
        {
            return;
        }
        _pickerAgent = Agent;
        _channelSnapshots.Clear();
        _snapshotsLoading.Clear();
        _snapshotFailed.Clear();
        _laneDays.Clear();
        _laneDaysLoading.Clear();
        _playbackStats = null;
        _playbackStatsAt = default;
        _syncCameraNames.Clear();
        foreach (var choice in PlaybackChannelChoices)
        {
            choice.Snapshot = null;
            choice.Name = null;
        }
    }

    private void OnPlaybackChannelsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        EnsurePickerAgent();
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add when e.NewItems is not null:
                // A negative NewStartingIndex means the position is unknown, so items are
                // appended.
                var position = e.NewStartingIndex < 0 ? PlaybackChannelChoices.Count : e.NewStartingIndex;
                foreach (int channel in e.NewItems)
                {
                    // Math.Min clamps the index to the current count, and position++ keeps a
                    // multi-item add in its original order.
                    PlaybackChannelChoices.Insert(Math.Min(position++, PlaybackChannelChoices.Count), NewChoice(channel));
                }
                break;
            case NotifyCollectionChangedAction.Remove when e.OldItems is not null:
                foreach (int channel in e.OldItems)
                {
                    var choice = PlaybackChannelChoices.FirstOrDefault(c => c.Channel == channel);
                    if (choice is not null)
                    {
                        PlaybackChannelChoices.Remove(choice);
                    }
                }
                break;
            // Reset, Replace and Move all rebuild the choices from PlaybackChannels and drop the
            // cached lane days.
            default:
                _laneDays.Clear();
                PlaybackChannelChoices.Clear();
                foreach (var channel in PlaybackChannels)
                {
                    PlaybackChannelChoices.Add(NewChoice(channel));
                }
                break;
        }
        OnPropertyChanged(nameof(SelectedPlaybackChannelChoice));
        if (e.Action is NotifyCollectionChangedAction.Add or NotifyCollectionChangedAction.Reset &&
            Section == "playback")
        {
            // Names are fetched again on a reset, or on an add when no name has been cached yet.
            if (e.Action == NotifyCollectionChangedAction.Reset || _syncCameraNames.Count == 0)
            {
                _ = LoadPlaybackChoiceNamesAsync();
            }
            _ = RefreshPlaybackStatsAsync();
        }
    }

    /// <summary>
    /// A new choice takes any cached name and any cached snapshot, whatever the snapshot's age.
    /// </summary>
    private PlaybackChannelChoice NewChoice(int channel) => new(channel)
    {
        Name = _syncCameraNames.GetValueOrDefault(channel),
        Snapshot = _channelSnapshots.TryGetValue(SnapshotKey(channel), out var cached)
            ? cached.Image : null,
    };

    /// <summary>کش بر کلید شناسهٔ دوربین است؛ نبودن تایل یا شناسهٔ خالی دوربین، کلید موقت می‌دهد.</summary>
    private Guid SnapshotKey(int channel) =>
        _shell.Home?.TileOf(channel)?.DeviceCameraId is { } id && id != Guid.Empty ? id : new Guid(channel, 0, 0, new byte[8]);

    /// <summary>نام‌های عامل فعال؛ همان فهرستی که پلیر همگام برای عنوان خط‌ها می‌خواند.</summary>
    private async Task LoadPlaybackChoiceNamesAsync()
    {
        var agent = Agent;
        // _namesLoading holds the agent whose names are being fetched, so a second call for the
        // same agent returns at once while a new agent can start its own fetch.
        if (ReferenceEquals(_namesLoading, agent))
        {
            return;
        }
        _namesLoading = agent;
        try
        {
            var cameras = await agent.GetCamerasAsync();
            // If Agent changed during the await, the names belong to the old agent and are
            // discarded.
            if (!ReferenceEquals(agent, Agent))
            {
                return;
            }
            foreach (var camera in cameras)
            {
                // Blank names are skipped and the dictionary is not cleared first, so a channel
                // keeps any earlier name it had.
                if (!string.IsNullOrWhiteSpace(camera.Name))
                {
                    _syncCameraNames[camera.Channel] = camera.Name.Trim();
                }
            }
            foreach (var choice in PlaybackChannelChoices)
            {
                choice.Name = _syncCameraNames.GetValueOrDefault(choice.Channel);
            }
            ApplySyncCameraNames();
        }
        catch (Exception)
        {
            // نبود نام کافی است: همان شماره‌ی کانال به جای آن می‌نشیند.
        }
        finally
        {
            // The marker is cleared only if it still points at this agent, so it cannot erase a
            // newer agent's in-flight marker.
            if (ReferenceEquals(_namesLoading, agent))
            {
                _namesLoading = null;
            }
        }
    }

    public void LoadPlaybackChannelSnapshots(IEnumerable<PlaybackChannelChoice> rows)
    {
        EnsurePickerAgent();
        if (_syncCameraNames.Count == 0)
        {
            _ = LoadPlaybackChoiceNamesAsync();
        }
        foreach (var row in rows.ToArray())
        {
            var key = SnapshotKey(row.Channel);
            // A failed key is skipped for one minute after the failure before it is tried again.
            if (_snapshotFailed.TryGetValue(key, out var failed) &&
                DateTime.UtcNow - failed < TimeSpan.FromMinutes(1))
            {
                continue;
            }
            // A fresh cached image fills only rows without a snapshot. A stale or missing entry
            // starts a load unless that channel is already loading. Note that loads are tracked
            // per channel while the cache is keyed by SnapshotKey.
            if (_channelSnapshots.TryGetValue(key, out var cached) &&
                DateTime.UtcNow - cached.At < SnapshotMaxAge)
            {
                row.Snapshot ??= cached.Image;
            }
            else if (_snapshotsLoading.Add(row.Channel))
            {
                _ = LoadChannelSnapshotAsync(row, key, Agent);
            }
        }
    }

    private async Task LoadChannelSnapshotAsync(PlaybackChannelChoice row, Guid key, AgentClient agent)
    {
        // _snapshotGate limits how many snapshot fetches run at once; later calls wait in turn.
        await _snapshotGate.WaitAsync();
        try
        {
            if (!ReferenceEquals(agent, Agent))
            {
                return;
            }
            var bytes = await agent.GetCameraSnapshotAsync(row.Channel);
            // Decoding and scaling to 128 pixels wide runs off the UI thread.
            var small = await Task.Run(() =>
            {
                using var stream = new MemoryStream(bytes);
                return Bitmap.DecodeToWidth(stream, 128, BitmapInterpolationMode.HighQuality);
            });
            if (!ReferenceEquals(agent, Agent))
            {
                return;
            }
            _channelSnapshots[key] = (small, DateTime.UtcNow);
            // Every choice that maps to the same key receives the image.
            foreach (var choice in PlaybackChannelChoices.Where(c => SnapshotKey(c.Channel) == key))
            {
                choice.Snapshot = small;
            }
        }
        catch (Exception)
        {
            if (ReferenceEquals(agent, Agent))
            {
                _snapshotFailed[key] = DateTime.UtcNow;
            }
        }
        finally
        {
            _snapshotGate.Release();
            // After an agent switch, EnsurePickerAgent has already emptied the loading set, so
            // only the current agent's load removes its channel.
            if (ReferenceEquals(agent, Agent))
            {
                _snapshotsLoading.Remove(row.Channel);
            }
        }
    }

    /// <summary>اجتماع روزهای با فیلم چند خط؛ دگرگونی‌های آغازین دسته‌جمعی یک بار پخش می‌شوند.</summary>
    private void QueueDaySet()
    {
        // Several collection events in one burst queue just one rebuild.
        if (_daySetQueued)
        {
            return;
        }
        _daySetQueued = true;
        // Background priority lets the pending higher-priority work finish first, so the rebuild
        // sees the settled collections.
        Dispatcher.UIThread.Post(() =>
        {
            _daySetQueued = false;
            RebuildDaySets();
        }, DispatcherPriority.Background);
    }

    private void RebuildDaySets()
    {
        var main = PlaybackDays.Select(d => d.Date).ToHashSet();
        // The sets are replaced only when their contents differ, so bindings are notified only on
        // a real change.
        if (!main.SetEquals(PlaybackDaySet))
        {
            PlaybackDaySet = main;
        }

        var other = new HashSet<DateOnly>();
        // Days from other lanes count only in multi playback; days already in the main set are
        // removed. With main {1, 2} and lanes {2, 3}, the other set is {3}.
        if (IsMultiPlayback)
        {
            foreach (var stream in SyncStreams)
            {
                if (_laneDays.TryGetValue(stream.Channel, out var lane))
                {
                    other.UnionWith(lane.Days);
                }
            }
        }
        other.ExceptWith(main);
        if (!other.SetEquals(PlaybackOtherDaySet))
        {
            PlaybackOtherDaySet = other;
        }
    }

    private async Task LoadLaneDaysAsync(int channel, AgentClient agent)
    {
        await _laneDaysGate.WaitAsync();
        try
        {
            if (!ReferenceEquals(agent, Agent))
            {
                return;
            }
            var days = await agent.GetPlaybackDaysAsync(channel);
            if (!ReferenceEquals(agent, Agent))
            {
                return;
            }
            // Days are cached per channel with their fetch time. A failure stores nothing, and the
            // loading marker is still cleared so the channel can be retried.
            _laneDays[channel] = (days.ToHashSet(), DateTime.UtcNow);
            RebuildDaySets();
        }
        catch (Exception)
        {
        }
        finally
        {
            _laneDaysGate.Release();
            if (ReferenceEquals(agent, Agent))
            {
                _laneDaysLoading.Remove(channel);
            }
        }
    }

    private async Task RefreshMainDaysAsync(int channel)
    {
        // At most one refresh runs at a time, and none runs while _loadingDays is set.
        if (_mainDaysRefreshing || _loadingDays)
        {
            return;
        }
        _mainDaysRefreshing = true;
        var agent = Agent;
        try
        {
            var days = await agent.GetPlaybackDaysAsync(channel);
            // The result is dropped if the agent or channel changed, or if a full load started
            // meanwhile.
            if (!ReferenceEquals(agent, Agent) || SelectedPlaybackChannel != channel || _loadingDays)
            {
                return;
            }
            _mainDaysAt = DateTime.UtcNow;
            // Only new days are merged, largest first. Each is inserted before the first day not
            // later than it, keeping the list newest first. For example, with [10, 8] and a new
            // day 9, TakeWhile counts 1, so 9 lands at index 1.
            foreach (var day in days.Where(d => PlaybackDays.All(p => p.Date != d)).OrderDescending())
            {
                var position = PlaybackDays.TakeWhile(p => p.Date > day).Count();
                PlaybackDays.Insert(position, new PlaybackDayViewModel(day,
                    PersianDisplay.Date(new DateTimeOffset(day.ToDateTime(TimeOnly.MinValue)), includeTime: false)));
            }
        }
        catch (Exception)
        {
            // فهرست موجود می‌ماند.
        }
        finally
        {
            _mainDaysRefreshing = false;
        }
    }

    private async Task RefreshPlaybackStatsAsync()
    {
        EnsurePickerAgent();
        var agent = Agent;
        // While a fetch for this agent is in flight, or cached stats are younger than StatsMaxAge,
        // the totals are recomputed from the cache without a new fetch.
        if (ReferenceEquals(_statsLoading, agent) ||
            _playbackStats is not null && DateTime.UtcNow - _playbackStatsAt < StatsMaxAge)
        {
            ApplyPlaybackTotals();
            return;
        }
        _statsLoading = agent;
        try
        {
            var stats = await agent.GetCameraStatsAsync();
            if (ReferenceEquals(agent, Agent))
            {
                // If a channel appears more than once, only its first record is kept.
                _playbackStats = stats.GroupBy(s => s.Channel)
                    .ToDictionary(g => g.Key, g => g.First());
            }
            if (ReferenceEquals(agent, Agent))
            {
                _playbackStatsAt = DateTime.UtcNow;
            }
        }
        catch (Exception)
        {
            if (ReferenceEquals(agent, Agent))
            {
                // A failure caches an empty map with a timestamp, which hides all totals and
                // suppresses retries until StatsMaxAge passes.
                _playbackStats = [];
                _playbackStatsAt = DateTime.UtcNow;
            }
        }
        finally
        {
            if (ReferenceEquals(_statsLoading, agent))
            {
                _statsLoading = null;
            }
        }
        // If Agent changed during the fetch and the playback section is still shown, the fetch is
        // repeated for the new agent.
        if (!ReferenceEquals(agent, Agent) && Section == "playback")
        {
            _ = RefreshPlaybackStatsAsync();
        }
        else
        {
            ApplyPlaybackTotals();
        }
    }

    /// <summary>نوار مجموع: در حالت پشت‌سرهم از خط فعال، در همگام از آن‌چه به خط‌ها چسبیده.</summary>
    private void ApplyPlaybackTotals()
    {
        // The header totals follow the selected channel, and each sync lane gets its own hour
        // label from the same stats.
        var stats = SelectedPlaybackChannel is { } active ? StatsOf(active) : null;
        PlaybackTotalVisible = stats is not null;
        PlaybackTotalText = stats is null ? "" : PersianDisplay.Digits(Hms(stats.RecordedHours));
        PlaybackTotalDaysText = stats is null ? "" : PersianDisplay.Digits($"روزهای دارای ضبط: {stats.RecordedDays}");
        PrimaryLane.TotalLabel = stats is null ? null : PlaybackTotalText;
        foreach (var stream in SyncStreams)
        {
            var lane = StatsOf(stream.Channel);
            stream.TotalLabel = lane is null ? null : PersianDisplay.Digits(Hms(lane.RecordedHours));
        }
    }

    private CameraRecordingStats? StatsOf(int channel) =>
        _playbackStats?.GetValueOrDefault(channel) is { Newest: not null } stats ? stats : null;

    public static string Hms(double hours)
    {
        // Negative hours clamp to zero, and the hour field is not wrapped. For example, 1.5 h
        // gives 5400 s and "1:30:00"; 26.25 h gives "26:15:00".
        var seconds = (long)Math.Round(Math.Max(0d, hours) * 3600d);
        return $"{seconds / 3600}:{seconds / 60 % 60:00}:{seconds % 60:00}";
    }

    // حالت پیکربندی، برنامه هفتگی (168 رقمی: ۰ خاموش، ۱ پیوسته، ۲ حرکتی؛ کل به وقت دستگاه؛
    // شنبه نخست) و ماندن.
    public bool RecordingModeContinuous => RecordingMode == "continuous";
    public bool RecordingModeMotion => RecordingMode == "motion";
    public bool RecordingModeScheduled => RecordingMode == "schedule";
    // نوار رنگ‌آمیزی جدول: قلم خاموش/پیوسته/حرکتی؛ یک حالت پایدار با حاشیه انتخاب‌شده.
    public bool SchedulePaintOff => SchedulePaintSlot == 0;
    public bool SchedulePaintContinuous => SchedulePaintSlot == 1;
    public bool SchedulePaintMotion => SchedulePaintSlot == 2;

    /// <summary>برنامه نوبت نقاشی در حالت حرکتی دارد.</summary>
    public bool RecordingPolicyUsesMotion =>
        RecordingSchedule.UsesMotion(new CameraRecordingPolicy(RecordingMode, RecordingWeek));

    public string[] ScheduleDayNames { get; } = ["شنبه", "یکشنبه", "دوشنبه", "سه‌شنبه", "چهارشنبه", "پنجشنبه", "جمعه"];

    public string RecordingPolicyHint => RecordingMode switch
    {
        "motion" => "فقط بخش‌هایی که حرکت دارند (با چند ثانیه قبل و بعد از حرکت) نگه داشته می‌شوند. اگر تشخیص حرکت در دسترس نباشد، ضبط پیوسته ادامه می‌یابد.",
        "schedule" => "روی جدول بکشید تا ساعت‌ها با قلم انتخاب‌شده رنگ شوند؛ زدن روی نام روز، کل آن روز را رنگ می‌کند. ساعت‌ها به وقت دستگاه است.",
        _ => "ضبط بدون وقفه در تمام ساعت‌ها.",
    };

    public string ScheduleSummary
    {
        get
        {
            // An invalid stored week is shown as if every hour were continuous, so the summary
            // reads 168 continuous hours.
            var schedule = RecordingSchedule.ValidSchedule(RecordingWeek)
                ? RecordingWeek : RecordingSchedule.Fill(RecordingSlot.Continuous);
            var continuous = schedule.Count(c => c == '1');
            var motion = schedule.Count(c => c == '2');
            // A week made up only of off slots reports that nothing is recorded at all.
            if (continuous == 0 && motion == 0)
            {
                return "در هیچ ساعتی ضبط نمی‌شود";
            }
            return PersianDisplay.Digits($"پیوسته {continuous} ساعت، حرکتی {motion} ساعت در هفته");
        }
    }

    private void LoadRecordingPolicy(CameraRecordingPolicy? policy)
    {
        // A null policy falls back to RecordingSchedule.Default, and any mode other than motion or
        // schedule is loaded as continuous.
        policy ??= RecordingSchedule.Default;

        RecordingMode = policy.Mode is "motion" or "schedule"
            ? policy.Mode : "continuous";
        RecordingWeek = RecordingSchedule.ValidSchedule(policy.Schedule)
            ? policy.Schedule : RecordingSchedule.Fill(RecordingSlot.Continuous);
        // Unset retention leaves the text empty; otherwise the number is formatted invariantly
        // before the digits are converted.
        RetentionDaysText = policy.RetentionDays is { } days
            ? PersianDisplay.Digits(days.ToString(System.Globalization.CultureInfo.InvariantCulture)) : "";
        // The paint pen resets to continuous and the copy source to the first day every time a
        // policy is loaded.
        SchedulePaintSlot = 1;
        ScheduleCopyDay = 0;
    }
}
