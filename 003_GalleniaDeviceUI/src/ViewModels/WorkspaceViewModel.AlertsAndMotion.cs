/*
 * Manages the alert-notification screen, the bot recipient list, alert history with photos, motion
 * markers for playback, and motion and analytics loading for the camera editor. Avatars and alert
 * photos are cached in _melbeliaAvatars and _alertPhotos by id. A null entry in these caches means
 * a fetch is pending or has failed. Each async loader captures _shell.Session first and drops its
 * result if the session has changed by the time it returns. LoadAlertsAsync builds the rule
 * editors and camera matrix once per session, then refreshes history on every call and starts
 * photo loading. ResetAlerts detaches and disposes every cached bitmap and returns all of this
 * state to empty.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>مشترکان ثبت‌شده در ربات ویسپای دستگاه را دریافت می‌کند.</summary>
    [RelayCommand]
    private Task FetchMelbeliaSubscribersAsync() => ModuleAction(async ct =>
    {
        // Merges subscribers into the existing rows by ChatId. Unknown ids are added unselected,
        // with a placeholder name if the subscriber has none. For known rows, only the name is
        // updated, and only when a non-blank name arrives, so a blank name never overwrites a
        // manual label and the selection is kept.
        var subscribers = await Agent.GetMelbeliaSubscribersAsync(ct);
        foreach (var member in subscribers)
        {
            var row = MelbeliaRecipients.FirstOrDefault(r => r.ChatId == member.ChatId);
            var named = !string.IsNullOrWhiteSpace(member.Name);
            if (row is null)
                MelbeliaRecipients.Add(new MelbeliaRecipientRow(this, member.ChatId, named ? member.Name! : "مشترک ویسپا", false)
                { Placeholder = !named });
            else if (named)
            {
                row.Name = member.Name!;
                row.Placeholder = false;
            }
        }
        // Refreshes the count bindings and starts avatar fetching for any ids that were just
        // added.
        NotifyRecipients();
        ModuleMessage = "مشترکان دریافت شدند؛ گیرندگان را انتخاب و ذخیره کنید.";
    });

    [RelayCommand]
    private void AddMelbeliaRecipient()
    {
        var id = MelbeliaChatId.Trim();
        // \A and \z anchor the whole string, so surrounding text is rejected, and unlike $, \z
        // also rejects a trailing newline. Spaces were already trimmed, so " vc_ plus 40 hex
        // digits " is accepted.
        if (!Regex.IsMatch(id, "\\Avc_[0-9a-fA-F]{40}\\z"))
        {
            ModuleError = "شناسه باید vc_ و سپس ۴۰ رقم هگز باشد.";
            return;
        }
        // The cap is checked before the duplicate lookup, so with 100 rows even re-selecting an
        // existing id is refused.
        if (MelbeliaRecipients.Count >= 100)
        {
            ModuleError = "حداکثر ۱۰۰ گیرنده مجاز است.";
            return;
        }
        // A duplicate id adds no second row; it only marks the existing row as selected.
        var existing = MelbeliaRecipients.FirstOrDefault(r => r.ChatId == id);
        if (existing is null)
            MelbeliaRecipients.Add(new MelbeliaRecipientRow(this, id, "گیرندهٔ دستی", true) { Placeholder = true });
        else
            existing.Selected = true;
        MelbeliaChatId = "";
        ModuleError = null;
        NotifyRecipients();
    }

    internal void NotifyRecipients()
    {
        OnPropertyChanged(nameof(RecipientCount));
        OnPropertyChanged(nameof(HasMelbeliaRecipients));
        // Not awaited; download and decode errors are caught inside LoadMelbeliaAvatarsAsync.
        _ = LoadMelbeliaAvatarsAsync();
    }

    internal async Task LoadMelbeliaAvatarsAsync()
    {
        var session = _shell.Session;
        // Ids from both lists are deduplicated, so one call fetches an id at most once even when
        // it appears in both lists.
        var ids = MelbeliaRecipients.Select(r => r.ChatId)
            .Concat(ExportMelbeliaRecipients.Select(r => r.ChatId))
            .Distinct().ToArray();
        await Task.WhenAll(ids.Select(async id =>
        {
            // تصویر هر شناسه را فقط یک‌بار می‌گیریم (کش عمری برنامه).
            if (!_melbeliaAvatars.ContainsKey(id))
            {
                // Writing null before the first await reserves the key, so a concurrent call sees
                // ContainsKey as true and starts no second download. After a failure the null
                // stays, so that avatar is not retried until ResetAlerts clears the cache.
                _melbeliaAvatars[id] = null;
                // _avatarGate is a field, so it limits concurrent downloads across all calls, not
                // only within this one.
                await _avatarGate.WaitAsync();
                try
                {
                    try
                    {
                        var bytes = await Agent.GetMelbeliaAvatarAsync(id);
                        // Decoding runs on the thread pool and scales the image to 64 pixels wide.
                        var bitmap = await Task.Run(() =>
                        {
                            using var stream = new MemoryStream(bytes);
                            return Bitmap.DecodeToWidth(stream, 64);
                        });
                        // A bitmap that arrives after a session change is disposed instead of
                        // stored, so a previous session's avatar is never shown.
                        if (session != _shell.Session)
                        {
                            bitmap.Dispose();
                            return;
                        }
                        _melbeliaAvatars[id] = bitmap;
                    }
                    catch (Exception)
                    {
                        // تصویر پروفایل اختیاری است.
                    }
                }
                finally
                {
                    _avatarGate.Release();
                }
            }
            // This runs even for ids that were already cached, so rows added later still get the
            // bitmap. A null entry, meaning pending or failed, leaves the rows unchanged.
            if (_melbeliaAvatars.GetValueOrDefault(id) is not { } avatar) return;
            foreach (var row in MelbeliaRecipients.Where(r => r.ChatId == id)) row.Avatar = avatar;
            foreach (var row in ExportMelbeliaRecipients.Where(r => r.ChatId == id)) row.Avatar = avatar;
        }));
    }

    /// <summary>
    /// Only admins load alerts. The first call after a reset builds everything, while later calls
    /// (AlertsLoaded true) only refresh history.
    /// </summary>
    private async Task LoadAlertsAsync(CancellationToken ct)
    {
        if (!_shell.IsAdmin) return;
        var session = _shell.Session;
        try
        {
            if (!AlertsLoaded)
            {
                var settings = await Agent.GetAlertsAsync(ct);
                var cameras = await Agent.GetCamerasAsync(ct);
                // Both responses are discarded if the session changed or cancellation was
                // requested while they were awaited.
                if (session != _shell.Session || ct.IsCancellationRequested) return;
                AlertDeviceName = DefaultDeviceName(settings.DeviceName);
                // Quiet hours count as enabled exactly when the saved list is non-empty, which
                // matches SaveAlertsAsync sending an empty list when they are disabled.
                QuietEnabled = settings.QuietHours.Length > 0;
                QuietSchedule.Clear();
                foreach (var useInit in AlertScheduleRow.Rows(settings.QuietHours)) QuietSchedule.Add(useInit);
                AlertRules.Clear();
                // One rule row is built per entry of AlertCategories.All, in that order.
                // Categories missing from the settings get a disabled rule, and saved rules for
                // categories outside All are dropped.
                foreach (var category in AlertCategories.All)
                {
                    var selected = settings.Rules.FirstOrDefault(r => r.Category == category) ?? new AlertRule(category, false);
                    AlertRules.Add(new AlertRuleRow(this, selected, cameras));
                }
                AlertMatrixColumns.Clear();
                // Only rules whose CameraApplies is true become matrix columns. Each camera row
                // has one cell per column, and rows are numbered from 1. First throws if a rule
                // has no entry for a camera's channel; that exception lands in the general catch
                // below.
                foreach (var key in AlertRules.Where(r => r.CameraApplies)) AlertMatrixColumns.Add(key);
                AlertMatrix.Clear();
                var row = 0;
                foreach (var camera in cameras)
                    AlertMatrix.Add(new(++row, camera.Channel, camera.Name, camera.Host,
                        [.. AlertMatrixColumns.Select(rule => new AlertMatrixCell(rule,
                            rule.Cameras.First(c => c.Channel == camera.Channel)))]));
                BuildAlertFilters();
                AlertsLoaded = true;
                OnPropertyChanged(nameof(NoAlertCameras));
                RefreshAlertMatrix(resetPage: true);
            }

            // The alarm module is loaded at most once, only when licensed, and not while it is
            // already busy.
            if (AlarmsLicensed && !Alarms.Loaded && !Alarms.Busy) await Alarms.LoadAsync(ct);

            var history = await Agent.GetAlertHistoryAsync(ct);
            if (session != _shell.Session || ct.IsCancellationRequested) return;
            // When alarms are licensed and saved, motion and fence entries without an AlarmId are
            // hidden. For example, a "motion" item with a null AlarmId is dropped, while the same
            // item with an AlarmId is kept.
            if (AlarmsLicensed && Alarms.Saved)
                history = [.. history.Where(h => h.AlarmId is not null || h.Category is not ("motion" or "fence"))];
            // ToArray snapshots the stale rows first, because removing items while enumerating
            // AlertHistory would fail.
            foreach (var removed in AlertHistory.Where(r => history.All(h => h.Id != r.Item.Id)).ToArray())
                AlertHistory.Remove(removed);
            // New items are inserted at index 0 in reverse order, so they end up in the history's
            // order. Changed items are replaced at their current position.
            foreach (var item in Enumerable.Reverse(history))
            {
                var existing = AlertHistory.FirstOrDefault(r => r.Item.Id == item.Id);
                // Items that compare equal are skipped, so the row and its photo stay as they are.
                // A replacement row is seeded from the photo cache, so it does not lose a bitmap
                // that was already fetched.
                if (existing is not null && existing.Item == item) continue;
                var fresh = new AlertHistoryRow(item) { Photo = _alertPhotos.GetValueOrDefault(item.Id) };
                if (existing is not null) AlertHistory[AlertHistory.IndexOf(existing)] = fresh;
                else AlertHistory.Insert(0, fresh);
            }
            OnPropertyChanged(nameof(NoAlertHistory));
            _ = LoadAlertPhotosAsync();
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception)
        {
            // Cancellation is ignored silently, and later refresh failures are too. An error is
            // reported only when the initial load failed.
            if (!AlertsLoaded) ModuleError = "دریافت تنظیمات اعلان‌ها انجام نشد.";
        }
    }

    /// <summary>عکس فریم هشدارهای اخیر را هر کدام فقط یک‌بار می‌گیرد و به ردیف می‌دهد.</summary>
    private async Task LoadAlertPhotosAsync()
    {
        var session = _shell.Session;
        // The semaphore is local, so each call runs at most two downloads at once. Only the first
        // 30 history rows that have a photo not yet in the cache are fetched, and the candidate
        // list is fixed before any download starts.
        using var gate = new SemaphoreSlim(2);
        await Task.WhenAll(AlertHistory.Take(30).Where(r => r.Item.HasPhoto && !_alertPhotos.ContainsKey(r.Item.Id))
            .ToArray()
            .Select(async row =>
            {
                var id = row.Item.Id;
                // Same reservation as for avatars: a failed photo stays null and is not retried
                // until ResetAlerts.
                _alertPhotos[id] = null;
                await gate.WaitAsync();
                try
                {
                    byte[] bytes;
                    try
                    {
                        bytes = await Agent.GetAlertPhotoAsync(id);
                        var bitmap = await Task.Run(() =>
                        {
                            using var stream = new MemoryStream(bytes);
                            // Photos are decoded on the thread pool at 320 pixels wide.
                            return Bitmap.DecodeToWidth(stream, 320);
                        });
                        // A photo that arrives after a session change is disposed rather than
                        // cached.
                        if (session != _shell.Session)
                        {
                            bitmap.Dispose();
                            return;
                        }
                        _alertPhotos[id] = bitmap;
                        // The photo is assigned to the rows that match at completion time, which
                        // covers rows replaced while the download ran.
                        foreach (var target in AlertHistory.Where(r => r.Item.Id == id)) target.Photo = bitmap;
                    }
                    catch (Exception)
                    {
                        // عکس اختیاری است؛ نبودنش ردیف را خراب نمی‌کند.
                    }
                }
                finally
                {
                    gate.Release();
                }
            }));
    }

    [RelayCommand]
    private Task AcknowledgeAlertAsync(AlertHistoryRow row) => ModuleAction(async ct =>
    {
        // Because AlertsLoaded is already true, the reload after acknowledging only refreshes
        // history.
        await Agent.AcknowledgeAlertAsync(row.Item.Id, ct);
        await LoadAlertsAsync(ct);
    });

    [RelayCommand]
    private Task RefreshAlertsAsync() => ModuleAction(LoadAlertsAsync);

    [RelayCommand]
    private Task SaveAlertsAsync() => ModuleAction(async ct =>
    {
        // This check runs before anything is sent, so enabling quiet hours with no day selected
        // never reaches the agent.
        if (QuietEnabled && QuietSchedule.All(s => !s.Enabled))
            throw new InvalidOperationException("برای ساعت‌های سکوت دست‌کم یک روز را انتخاب کنید.");
        await Agent.SaveAlertsAsync(new AlertSettings
        {
            DeviceName = AlertDeviceName.Trim(),
            Rules = AlertRules.Select(r => r.Build()).ToArray(),
            QuietHours = QuietEnabled
                ? QuietSchedule.Where(s => s.Enabled).Select(s => s.Build()).ToArray()
                : [],
        }, ct);
        ModuleMessage = "قانون‌های اعلان ذخیره شدند.";
    });

    /// <summary>
    /// Rows drop their Avatar and Photo references before the cached bitmaps are disposed, so no
    /// row is left pointing at a disposed bitmap. The final NotifyRecipients runs with empty lists,
    /// so it fetches nothing.
    /// </summary>
    private void ResetAlerts()
    {
        foreach (var row in AlertMatrix)
        {
            row.Snapshot?.Dispose();
            row.Snapshot = null;
        }
        foreach (var recipient in MelbeliaRecipients) recipient.Avatar = null;
        foreach (var recipient in ExportMelbeliaRecipients) recipient.Avatar = null;
        foreach (var avatar in _melbeliaAvatars.Values) avatar?.Dispose();
        _melbeliaAvatars.Clear();
        foreach (var row in AlertHistory) row.Photo = null;
        foreach (var photo in _alertPhotos.Values) photo?.Dispose();
        _alertPhotos.Clear();
        _alarms?.Reset();
        AlertsLoaded = false;
        AlertRules.Clear();
        AlertMatrixColumns.Clear();
        AlertMatrix.Clear();
        QuietSchedule.Clear();
        _alertFiltered = [];
        AlertMatrixPage = [];
        AlertFilters.Clear();
        _alertFilter = null;
        _alertSearch = "";
        AlertPage = 0;
        AlertHistory.Clear();
        MelbeliaRecipients.Clear();
        MelbeliaBotLabel = "ربات بررسی نشده";
        PlaybackMotion = [];
        MotionOnly = false;
        NotifyRecipients();
    }

    /// <summary>نشانگرهای حرکت بازهٔ بازپخش را بارگذاری می‌کند.</summary>
    public async Task LoadPlaybackMotionAsync(int channel, DateTimeOffset from, DateTimeOffset to)
    {
        // Every call increments the version. A response is dropped if a newer call started, the
        // session changed, or another channel was selected. Markers are cleared at once, and after
        // an error they are cleared again only if this call is still the latest.
        var version = ++_motionVersion;
        var session = _shell.Session;
        PlaybackMotion = [];
        try
        {
            var raw = await Agent.GetMotionIntervalsAsync(channel, from, to);
            if (version != _motionVersion || session != _shell.Session || SelectedPlaybackChannel != channel) return;
            // بازه‌های حرکت به قطعه‌های بازپخش فعلی بریده و سپس ادغام می‌شوند.
            PlaybackMotion = MotionTimeline.Merge(raw.SelectMany(i => PlaybackSegments.Select(s =>
                new MotionInterval(i.Start > s.Start ? i.Start : s.Start, i.End < s.End ? i.End : s.End))), from, to);
        }
        catch (Exception) { if (version == _motionVersion) PlaybackMotion = []; }
    }

    [RelayCommand]
    private void NextMotion()
    {
        // If the position is inside an interval, the search starts from that interval's end. For
        // example, at 10:03 inside 10:00–10:05 it searches from 10:05, so the seek moves past the
        // current motion. When nothing is found, playback is paused.
        var intervals = ClockMotion;
        var current = intervals.FirstOrDefault(i => i.Start <= PlaybackPosition && i.End > PlaybackPosition);
        if (MotionTimeline.Seek(intervals, current?.End ?? PlaybackPosition) is { } position)
            TimelineSeek(position);
        else
        {
            PlaybackPlaying = false;
            Message = "حرکت بعدی در این بازه ثبت نشده است.";
        }
    }

    [RelayCommand]
    private void PreviousMotion()
    {
        // Searches backwards directly from the current position.
        if (MotionTimeline.Seek(ClockMotion, PlaybackPosition, previous: true) is { } position)
            TimelineSeek(position);
        else
            Message = "حرکت قبلی در این بازه ثبت نشده است.";
    }

    private async Task LoadCameraProcessingAsync(int channel)
    {
        // The flags are reset before the await, so the editor shows a not-loaded state. The result
        // is dropped if the editor closed or switched channel in the meantime, and on an error
        // Loaded stays false.
        CameraProcessingLoaded = false;
        CameraProcessingEnabled = false;
        try
        {
            var status = await Agent.GetAnalyticsStatusAsync();
            if (_editingCameraChannel != channel || !CameraEditorOpen || status is null) return;
            // _savedCameraProcessing keeps the loaded value so that saving can be skipped when the
            // toggle is unchanged.
            CameraProcessingEnabled = _savedCameraProcessing = status.EnabledChannels.Contains(channel);
            CameraProcessingLoaded = true;
        }
        catch (Exception)
        {
        }
    }

    private async Task SaveCameraProcessingAsync()
    {
        // The channel list is fetched again and only the edited channel is toggled. For example,
        // enabled {1,3} with attendance {3}, after disabling channel 3, sends [1], enabled true
        // and attendance []. A null attendance list stays null.
        if (CameraProcessingEnabled == _savedCameraProcessing) return;
        var status = await Agent.GetAnalyticsStatusAsync()
            ?? throw new InvalidOperationException("وضعیت پردازش تصویر دریافت نشد.");
        var terms = status.EnabledChannels.ToHashSet();
        if (CameraProcessingEnabled) terms.Add(_editingCameraChannel);
        else terms.Remove(_editingCameraChannel);
        var ok = await Agent.SetAnalyticsChannelsAsync(new(
            terms.Order().ToArray(),
            terms.Count > 0,
            status.AttendanceChannels?.Where(terms.Contains).ToArray()));
        if (!ok) throw new InvalidOperationException("تنظیم پردازش تصویر در دسترس نیست.");
    }

    /// <summary>گزینه‌های حساسیت تشخیص حرکت برای ویرایشگر دوربین.</summary>
    public IReadOnlyList<MotionSensitivityChoice> MotionSensitivities { get; } = MotionSensitivityChoice.All;

    private async Task LoadCameraMotionAsync(int channel)
    {
        CameraMotionLoaded = false;
        CameraMotionEnabled = false;
        // Index 1 of the choices is the fallback, both before loading finishes and when the saved
        // sensitivity matches no choice.
        CameraMotionSensitivity = MotionSensitivities[1];
        try
        {
            var settings = await Agent.GetMotionAsync();
            if (_editingCameraChannel != channel || !CameraEditorOpen) return;
            var camera = settings.Cameras.FirstOrDefault(c => c.Channel == channel);
            // Without a saved entry, _loadedMotionCamera gets defaults: disabled, "medium" and no
            // masks.
            _loadedMotionCamera = camera ?? new MotionCamera(channel, false, "medium", null);
            CameraPreferNativeMotion = _loadedMotionCamera.PreferCameraEvents;
            try
            {
                // A failed native-motion check only changes the status text. The editor channel is
                // checked again because this is a second await.
                var status = await Agent.GetNativeMotionStatusAsync(channel);
                CameraNativeMotionStatus = status?.Message ?? "هنوز بررسی نشده";
            }
            catch (Exception)
            {
                CameraNativeMotionStatus = "بررسی پس از ذخیره و فعال‌سازی حرکت";
            }
            if (_editingCameraChannel != channel || !CameraEditorOpen) return;
            CameraMotionEnabled = camera?.Enabled ?? false;
            _cameraMotionMasks = camera?.Masks;
            CameraMotionSensitivity = MotionSensitivities.FirstOrDefault(s => s.Value == camera?.Sensitivity)
                ?? MotionSensitivities[1];
            CameraMotionLoaded = true;
        }
        catch (Exception)
        {
            // When GetMotionAsync fails, CameraMotionLoaded stays false and the error is shown.
            Error = "تنظیمات تشخیص حرکت دریافت نشد.";
        }
    }

    /// <summary>
    /// In multi-lane playback the lanes marked for export are used. Otherwise the selected channel
    /// is used, or an empty array when none is selected.
    /// </summary>
    private int[] ExportChannels => IsMultiPlayback
        ? [.. PlaybackLanes.Where(l => l.ExportSelected).Select(l => l.Channel)]
        : SelectedPlaybackChannel is { } channel ? [channel] : [];

    /// <summary>خروجی صوتی تنها وقتی ممکن است که دست‌کم یک دوربین انتخاب‌شده صدا داشته باشد.</summary>
    public bool CanExportAudio => Cameras.Count == 0
        || ExportChannels.Any(c => Cameras.FirstOrDefault(r => r.Channel == c)?.AudioEnabled ?? true);

    /// <summary>توضیح وضعیت خروجی صوتی.</summary>
    public string ExportAudioHint => CanExportAudio
        ? ExportAudioOnly
            ? (ExportChannels.Length > 1 ? "برای هر دوربین یک فایل MP3 جدا ساخته می‌شود. " : "")
              + "فایل MP3 روی همهٔ گوشی‌ها و رایانه‌ها پخش می‌شود؛ به فضای ابری فرستاده نمی‌شود."
            : "به‌جای کلیپ تصویری، فقط صدای ضبط‌شدهٔ دوربین با قالب MP3 ساخته می‌شود."
        : "صدای دوربین انتخاب‌شده خاموش است؛ برای خروجی صوتی، صدای دوربین را در تنظیمات آن روشن کنید.";

    /// <summary>پس از تغییر انتخاب خطوط، اگر صدایی در دسترس نماند خروجی صوتی خاموش می‌شود.</summary>
    public void RefreshExportAudio()
    {
        // CanExportAudio is true when no cameras are listed, or when a chosen channel is not found
        // among them (?? true). It is false when no channel is chosen but cameras exist. When it
        // is false, audio-only is switched off before the bindings are notified.
        if (!CanExportAudio) ExportAudioOnly = false;
        OnPropertyChanged(nameof(CanExportAudio));
        OnPropertyChanged(nameof(ExportAudioHint));
    }

    /// <summary>آیا انتقال، گروهی است.</summary>
    public bool FolderMoveIsBatch => _movingCameras.Length > 1;

    /// <summary>خلاصهٔ انتقال گروهی با عدد فارسی.</summary>
    public string FolderMoveBatchText => PersianDisplay.Digits(
        $"{_movingCameras.Length} دوربین انتخاب‌شده");
}
