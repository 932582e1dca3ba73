using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Avalonia;
using Avalonia.Media.Imaging;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>Workspace modules — exports, USB, cloud status, Melbelia and camera fences.</summary>
public sealed partial class WorkspaceViewModel : PageViewModel
{
    [RelayCommand]
    private async Task CreateExportAsync() => await ModuleAction(async ct =>
    {
        // An export needs cut mode and an end strictly after the start.
        if (!CutMode || CutEnd <= CutStart) throw new InvalidOperationException("پایان بازهٔ خروجی باید پس از آغاز آن باشد.");
        if (ExportTitle.Length > 120) throw new InvalidOperationException("عنوان باید حداکثر ۱۲۰ نویسه باشد.");
        if (ExportAudioOnly && ExportToCloud) throw new InvalidOperationException("خروجی فقط صدا به فضای ابری فرستاده نمی‌شود؛ تیک فضای ابری را بردارید.");
        if (ExportAudioOnly && IsMultiPlayback && ExportComposite) throw new InvalidOperationException("خروجی ترکیبی صدا ندارد؛ برای فایل صوتی «فایل جدا» را انتخاب کنید.");

        var destinations = new List<string>();
        // Download applies only in the browser, USB only outside it. A ticked option that does not
        // fit the platform is dropped silently.
        if (ExportToDownload && IsBrowser) destinations.Add("download");
        if (ExportToUsb && !IsBrowser)
        {
            if (SelectedUsb is null) throw new InvalidOperationException("فلش مقصد را انتخاب کنید.");
            destinations.Add("usb:" + SelectedUsb.Name);
        }
        if (ExportToCloud)
        {
            if (!CanUseCloud) throw new InvalidOperationException(CloudReason);
            destinations.Add("cloud");
        }
        IReadOnlyList<string>? melbeliaRecipients = null;
        if (ExportToMelbelia)
        {
            if (!MelbeliaLicensed) throw new InvalidOperationException(MelbeliaReason);
            destinations.Add("melbelia");
            var selected = ExportMelbeliaRecipients.Where(r => r.Selected).Select(r => r.ChatId).ToArray();
            // An empty recipient list is allowed. Only an existing list with nothing ticked is
            // refused.
            if (ExportMelbeliaRecipients.Count > 0 && selected.Length == 0) throw new InvalidOperationException("دست‌کم یک گیرندهٔ ویسپا را انتخاب کنید.");
            // No list means every recipient; a subset is passed only when the user narrowed it.
            if (selected.Length < ExportMelbeliaRecipients.Count) melbeliaRecipients = selected;
        }
        if (destinations.Count == 0) throw new InvalidOperationException("دست‌کم یک مقصد را انتخاب کنید.");
        // A recording can be cut from several cameras at once. One
        // request per camera because each export is rendered from that
        // camera's own segments; the grid layout is shared.
        var cameras = IsMultiPlayback
            ? PlaybackLanes.Where(l => l.ExportSelected).Select(l => l.Channel).ToArray()
            : new[] { SelectedPlaybackChannel ?? 0 };
        if (cameras.Length == 0) throw new InvalidOperationException("دست‌کم یک دوربین را برای خروجی انتخاب کنید.");
        var requests = new List<(int Channel, ExportRequest Request)>();
        if (cameras.Length == 1)
        {
            requests.Add((cameras[0], new ExportRequest(cameras[0], CutStart, CutEnd, destinations, ExportTitle)));
        }
        else if (ExportComposite)
        {
            // One file, the cameras tiled into the player's own grid. Bounded:
            // a grid of long recordings is rendered in one run.
            if ((CutEnd - CutStart).TotalMinutes > 60) throw new InvalidOperationException("خروجی ترکیبی حداکثر ۶۰ دقیقه است؛ بازهٔ کوتاه‌تری انتخاب کنید.");
            // The grid layout is passed only when every lane is exported. A subset sends 0.
            var layout = cameras.Length == PlaybackLanes.Count ? PlaybackGridColumns : 0;
            // The composite job is filed under the first camera.
            requests.Add((cameras[0], new ExportRequest(cameras[0], CutStart, CutEnd, destinations, ExportTitle) { Channels = cameras, Columns = layout }));
        }
        else
        {
            foreach (var channel in cameras)
            {
                // Several jobs need distinct names; each stays within the title limit.
                var title = ExportTitle.Trim().Length == 0 ? "" : PersianDisplay.Digits($"{ExportTitle.Trim()} - کانال {channel}");
                requests.Add((channel, new ExportRequest(channel, CutStart, CutEnd, destinations, title.Length <= 120 ? title : title[..120])));
            }
        }
        var failed = new List<string>();
        var made = 0;
        foreach (var (channel, request) in requests)
        {
            try
            {
                // Recipients and the audio flag are the same for every request in the batch.
                var job = await Agent.CreateExportAsync(request with { MelbeliaRecipients = melbeliaRecipients, AudioOnly = ExportAudioOnly }, ct);
                // Jobs bound for download are fetched once they finish.
                if (destinations.Contains("download")) _autoDownload.Add(job.Id);
                made++;
            }
            catch (AgentApiException ex) when (requests.Count > 1)
            {
                // One failing camera shouldn't discard the others from a batch.
                failed.Add(PersianDisplay.Digits($"کانال {channel}: ") + ex.Message);
            }
        }
        // With nothing made, the collected per-camera errors become the error. A single request's
        // failure has already propagated.
        if (made == 0) throw new InvalidOperationException(failed.Count > 0 ? string.Join("؛ ", failed) : "خروجی ساخته نشد.");
        ExportSheetOpen = false;
        CutMode = false;
        ExportJobsOpen = true;
        ExportTitle = "";
        await RefreshModulesAsync();
        // Set after the refresh because a failed refresh can overwrite ModuleError.
        if (failed.Count > 0) ModuleError = "برخی خروجی‌ها ساخته نشدند — " + string.Join("؛ ", failed);
    });

    [RelayCommand]
    private Task DownloadExportAsync(ExportJobRow row) => ModuleAction(_ =>
        UiPlatform.Current.DownloadAsync("/api/web/exports/" + Uri.EscapeDataString(row.Id), row.Job.AudioOnly ? "Gallenia-audio.mp3" : "Gallenia-clip.mp4"));

    [RelayCommand]
    private Task CancelExportAsync(ExportJobRow row) => ModuleAction(async ct => { await Agent.DeleteExportAsync(row.Id, ct); await RefreshModulesAsync(); });

    /// <summary>Asks for confirmation before an export action runs.</summary>
    public void AskExportConfirm(string title, string message, Func<Task> action)
    {
        ConfirmTitle = title; ConfirmMessage = message; _confirmAction = action; ConfirmOpen = true;
    }

    /// <summary>Switches the public link off at once — the recording itself stays.</summary>
    public Task RevokeExportLinkAsync(string jobId) => ModuleAction(async ct =>
    {
        await Agent.RevokeExportLinkAsync(jobId, ct);
        await RefreshModulesAsync();
        ModuleMessage = "لینک اشتراک لغو شد.";
    });

    /// <summary>Replaces the export's public link with a fresh one.</summary>
    public Task RegenerateExportLinkAsync(string jobId) => ModuleAction(async ct =>
    {
        await Agent.RegenerateExportLinkAsync(jobId, ct);
        await RefreshModulesAsync();
        ModuleMessage = "لینک جدید ساخته شد.";
    });

    /// <summary>Shows a message produced outside the workspace's own actions in the module status.</summary>
    public void NoteExportMessage(string message)
    {
        // Clears the error so the message is not shown beside a stale one.
        ModuleError = null;
        ModuleMessage = message;
    }

    /// <summary>Removes the export's cloud copy.</summary>
    public Task DeleteExportCloudAsync(string jobId) => ModuleAction(async ct =>
    {
        await Agent.DeleteExportCloudAsync(jobId, ct);
        await RefreshModulesAsync();
        ModuleMessage = "نسخهٔ ابری حذف شد.";
    });

    [RelayCommand]
    private Task RetryExportAsync(ExportJobRow row) => ModuleAction(async ct => { await Agent.RetryExportAsync(row.Id, ct); await RefreshModulesAsync(); });

    [RelayCommand]
    private Task EjectUsbAsync() => ModuleAction(async ct =>
    {
        if (SelectedUsb is null) throw new InvalidOperationException("فلش مقصد را انتخاب کنید.");
        await Agent.EjectUsbAsync(SelectedUsb.Name, ct);
        // Gone from the machine, so it is gone from the choice and from this page.
        UsbDevices.Remove(SelectedUsb);
        // Selection moves to the first remaining drive, or null when none is left.
        SelectedUsb = UsbDevices.FirstOrDefault();
        ModuleMessage = "اکنون فلش را می‌توانید جدا کنید.";
        NotifyModules();
    });

    /// <summary>
    /// Keeps an existing token, so repeated starts do not orphan running requests.
    /// </summary>
    public void StartModulePolling() { _modulePolling ??= new CancellationTokenSource(); }

    public void StopModulePolling()
    {
        _modulePolling?.Cancel();
        _modulePolling?.Dispose();
        _modulePolling = null;
    }

    private void ResetModulesSession()
    {
        CloudConnectionMessage = null; CloudMetrics = Array.Empty<CloudTestMetric>(); CloudStreams = Array.Empty<CameraStreamMetrics>();
        CloudSpeedText = "آزمون سرعت پس از ورود مدیر در دسترس است.";
        ResetAlerts();
        StopModulePolling();
        CancelCut();
        ClearSyncStreams();
        ExportJobs.Clear(); UsbDevices.Clear(); SelectedUsb = null;
        // Clearing the loaded flag makes the next session fetch bot settings again.
        MelbeliaToken = MelbeliaChatId = MelbeliaBaseUrl = ""; MelbeliaHasToken = false;
        _melbeliaLoaded = false;
        ModuleCloud = null; License = null; NotifyModules();
    }

    /// <summary>
    /// A poll does nothing while a refresh runs, or while changes are pushed live and the last full
    /// refresh is younger than PushedFallback. Otherwise it does a full refresh.
    /// </summary>
    public Task PollModulesAsync()
        => _moduleRefreshing || (Agent.ChangesLive && DateTimeOffset.UtcNow - _modulesFullAt < PushedFallback) ? Task.CompletedTask : RefreshModulesAsync();

    /// <summary>Fetches only what the announced changes concern. Outside the playback and system
    /// sections, or while polling is stopped, the next poll does a full refresh instead.</summary>
    public void OnDeviceChanged(IReadOnlySet<string> topics)
    {
        // MinValue makes the age check in PollModulesAsync fail, so the next poll refreshes
        // everything.
        if (_modulePolling is null || Section is not "playback" and not "system") { _modulesFullAt = DateTimeOffset.MinValue; return; }
        _ = RefreshModulesAsync(topics);
    }

    public Task RefreshModulesAsync() => RefreshModulesAsync(null);

    private async Task RefreshModulesOnceAsync(IReadOnlySet<string>? topics)
    {
        var all = topics is null || topics.Contains("*");
        // Without live change notices every topic counts as wanted, since nothing says what
        // changed.
        bool Wants(string topic) => all || !Agent.ChangesLive || (topics?.Contains(topic) ?? false);
        var started = DateTimeOffset.UtcNow;
        var ct = _modulePolling?.Token ?? CancellationToken.None;
        // Answers that arrive after the session changed are dropped.
        var session = _shell.Session;
        try
        {
            if (Wants("license") || Wants("cloud"))
            {
                // Read the account and subscription once per cycle so every branch below works
                // from the same states.
                var license = Wants("license") ? await Agent.GetLicenseAsync(ct) : License;
                var cloud = Wants("cloud") ? await Agent.GetCloudAsync(ct) : ModuleCloud;
                // Checked after every await that returns agent data. A reset session or stopped
                // polling discards the answer instead of showing it under the new session.
                if (session != _shell.Session || ct.IsCancellationRequested) return;
                // Assigned only when different. Every binding to these properties is a binding to the
                // whole object, so re-announcing an identical answer would re-evaluate all of them.
                if (!SameAnswer(License, license, AgentJson.Default.LicenseSummary)) License = license;
                if (!SameAnswer(ModuleCloud, cloud, AgentJson.Default.CloudStatus)) ModuleCloud = cloud;
                if (Wants("cloud"))
                {
                    // Without a cloud owner there is no queue to ask for.
                    try { CloudQueue = cloud?.Owner is null ? null : await Agent.GetCloudQueueAsync(ct); }
                    catch (Exception) when (!ct.IsCancellationRequested) { CloudQueue = null; }
                }
            }
            // Also re-read on a licence change, because the licence decides whether exports are
            // listed at all.
            if (CanExportRole && ExportLicensed && (Wants("exports") || Wants("license")))
            {
                var jobs = await Agent.GetExportsAsync(ct);
                if (session != _shell.Session || ct.IsCancellationRequested) return;
                // Snapshot first: removing rows while enumerating the live collection would throw.
                // Rows the agent no longer returns are dropped.
                foreach (var row in ExportJobs.ToArray().Where(j => jobs.All(n => n.Id != j.Id))) ExportJobs.Remove(row);
                foreach (var job in jobs)
                {
                    var row = ExportJobs.FirstOrDefault(j => j.Id == job.Id);
                    // New jobs go to the top of the list.
                    if (row is null) ExportJobs.Insert(0, new ExportJobRow(this, job));
                    else row.Update(job);
                    // Failed and cancelled jobs also leave the auto-download set, so it only holds
                    // jobs still running.
                    if (!_autoDownload.Contains(job.Id) || job.State is not ("done" or "failed" or "cancelled")) continue;
                    _autoDownload.Remove(job.Id);
                    if (job.State == "done" && SavesToComputer)
                        // A machine that saves to the computer writes the bundle itself;
                        // otherwise the platform downloads it.
                        StartComputerDownload(job);
                    else if (job.State == "done")
                        try
                        {
                            await UiPlatform.Current.DownloadAsync("/api/web/exports/" + Uri.EscapeDataString(job.Id), job.AudioOnly ? "Gallenia-audio.mp3" : "Gallenia-clip.mp4");
                        }
                        catch (Exception)
                        {
                            // The file is ready even when this machine could not save it;
                            // the queue row still holds a button that fetches it again.
                            ModuleError = "دانلود خودکار انجام نشد؛ از فهرست خروجی‌ها دکمهٔ دانلود را بزنید.";
                        }
                }
            }
            if (IsSystem && CanEditMelbelia && !_melbeliaLoaded && (all || Wants("license")))
            {
                // The settings count as loaded only after the session check, so a reset during the
                // request leads to another load.
                var settings = await Agent.GetMelbeliaAsync(ct); if (session != _shell.Session || ct.IsCancellationRequested) return; _melbeliaLoaded = true;
                if (settings is not null) ApplyMelbelia(settings);
            }
            if (IsSystem && _shell.IsAdmin && Wants("alerts")) await LoadAlertsAsync(ct);
            // Without the export licence or role, a pending cut and the job list are cleared.
            if (!ExportLicensed || !CanExportRole) { CancelCut(); ExportJobs.Clear(); }
            NotifyModules();
            // Only a full cycle resets the fallback clock. It takes the cycle's start time, so
            // changes made while the cycle ran still fall inside the next window.
            if (all) _modulesFullAt = started;
            return;
        }
        catch (OperationCanceledException) { }
        catch (Exception)
        {
            // Background failures stay silent unless an export panel is open.
            if (ExportJobsOpen || ExportSheetOpen) ModuleError = "دریافت وضعیت خروجی انجام نشد؛ دوباره تلاش کنید.";
        }
    }
    /// <summary>Two answers are the same when they are the same object or serialize to the same JSON.</summary>
    internal static bool SameAnswer<T>(T? current, T? next, System.Text.Json.Serialization.Metadata.JsonTypeInfo<T> type) where T : class
        => ReferenceEquals(current, next) || (current is not null && next is not null && JsonSerializer.Serialize(current, type) == JsonSerializer.Serialize(next, type));

    /// <summary>Shows what the agent holds. The token field stays empty: the agent never returns
    /// it, and sending back what we loaded should not erase it.</summary>
    private void ApplyMelbelia(MelbeliaSettings s)
    {
        MelbeliaToken = ""; MelbeliaHasToken = s.HasToken;
        MelbeliaChatId = ""; MelbeliaBaseUrl = s.BaseUrl ?? "";
        MelbeliaBotLabel = s.BotUsername is { Length: > 0 } bot ? Bidi.Ltr("@" + bot) : "ربات بررسی نشده";
        // Keep chat titles already known here; names the agent returns take precedence.
        var names = MelbeliaRecipients.Where(r => !r.Placeholder).ToDictionary(r => r.ChatId, r => r.Name);
        foreach (var (chat, name) in s.RecipientNames ?? new Dictionary<string, string>())
            names[chat] = name;
        MelbeliaRecipients.Clear();
        // The recipient list wins. Otherwise the single ChatId is used, and a blank one gives no
        // rows.
        foreach (var chat in (s.Recipients is { Count: > 0 } configured ? configured : string.IsNullOrWhiteSpace(s.ChatId) ? [] : [s.ChatId]))
            // A recipient stored by its bare identifier has no title to show and is marked so,
            // instead of being dropped from the sends.
            MelbeliaRecipients.Add(names.TryGetValue(chat, out var known) ? new MelbeliaRecipientRow(this, chat, known, true) : new MelbeliaRecipientRow(this, chat, "گیرندهٔ ذخیره‌شده", true) { Placeholder = true });
        NotifyRecipients();
        MelbeliaSendExports = s.SendExports; MelbeliaAlerts = s.SendAnalyticsAlerts;
        MelbeliaKnown = s.KnownPerson; MelbeliaUnknown = s.UnknownFace; MelbeliaPlate = s.Plate;
        // Whole megabytes, truncated. 25_500_000 bytes shows as ۲۵.
        MelbeliaMaxMegabytes = PersianDisplay.Digits((s.MaxVideoBytes / 1_000_000).ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
    [RelayCommand]
    private Task SaveMelbeliaAsync() => ModuleAction(async ct =>
    {
        // Persian digits are mapped to ASCII first, so "۲۵" parses as 25. Text that does not parse
        // becomes 0 and fails the range check.
        var maxMb = long.TryParse(string.Concat(MelbeliaMaxMegabytes.Select(c => c is >= '۰' and <= '۹' ? (char)('0' + c - '۰') : c)), out var mb) ? mb : 0;
        if (maxMb is < 1 or > 50) throw new InvalidOperationException("محدودیت حجم باید بین ۱ تا ۵۰ مگابایت باشد.");
        // A blank token field is sent as null, and ApplyMelbelia leaves the field blank. The limit
        // goes back in bytes, so 50 becomes 50_000_000.
        var settings = await Agent.SaveMelbeliaAsync(new MelbeliaSettings(
            string.IsNullOrWhiteSpace(MelbeliaToken) ? null : MelbeliaToken, "", MelbeliaBaseUrl, MelbeliaSendExports, MelbeliaAlerts, maxMb * 1_000_000, false, MelbeliaKnown, MelbeliaUnknown, MelbeliaPlate)
        {
            Recipients = MelbeliaRecipients.Where(r => r.Selected).Select(r => r.ChatId).ToArray(),
            // Only what this machine actually knows. A recipient carried over without a title
            // keeps none.
            RecipientNames = MelbeliaRecipients.Where(r => r.Selected && !r.Placeholder).ToDictionary(r => r.ChatId, r => r.Name),
        }, ct);
        // The returned settings replace the form, which also empties the token field again.
        ApplyMelbelia(settings);
        ModuleMessage = "تنظیمات ویسپا ذخیره شد.";
    });

    [RelayCommand]
    private Task TestMelbeliaAsync() => ModuleAction(async ct => { await Agent.TestMelbeliaAsync(ct); ModuleMessage = "پیام آزمایشی با تنظیمات ذخیره‌شده ارسال شد."; });

    private async Task ModuleAction(Func<CancellationToken, Task> action)
    {
        // A second action while one is running is ignored, not queued.
        if (ModuleBusy) return;
        ModuleBusy = true; ModuleError = ModuleMessage = null;
        // Stopping polling cancels the running action through this token. With polling stopped,
        // actions run without cancellation.
        try { await action(_modulePolling?.Token ?? CancellationToken.None); }
        catch (OperationCanceledException) { }
        catch (Exception ex) { ModuleError = ex is AgentApiException or InvalidOperationException ? ex.Message : "انجام درخواست ممکن نشد؛ دوباره تلاش کنید."; }
        finally { ModuleBusy = false; }
    }

    /// <summary>
    /// Starts from the loaded record, so fields this form does not edit keep their values.
    /// Sensitivity defaults to "medium".
    /// </summary>
    private MotionCamera BuildMotionCamera()
        => (_loadedMotionCamera ?? new MotionCamera(_editingCameraChannel)) with
        {
            Enabled = CameraMotionEnabled,
            PreferCameraEvents = CameraPreferNativeMotion,
            Sensitivity = CameraMotionSensitivity?.Value ?? "medium",
            Masks = _cameraMotionMasks,
        };

    [RelayCommand]
    private async Task OpenCameraFenceAsync()
    {
        if (!CanManageCameras || !CameraMotionLoaded) return; // detections must be loaded before any fence edit
        // A camera with no loaded record starts from defaults for its channel.
        var motion = _loadedMotionCamera ?? new MotionCamera(_editingCameraChannel);
        CameraFenceEnabled = motion.FenceEnabled;
        CameraFenceRegions = motion.Masks?.ToArray() ?? [];
        FenceAnyMotion = motion.FenceSubjects.Contains("any");
        FencePeople = motion.FenceSubjects.Contains("person");
        FenceAnimals = motion.FenceSubjects.Contains("animal");
        FenceBirds = motion.FenceSubjects.Contains("bird");
        CameraFenceOpen = true;
        CameraFenceError = null;
        await RefreshCameraFenceFrameAsync();
    }

    [RelayCommand]
    private void ClearCameraFence() => CameraFenceRegions = Array.Empty<MotionMask>();

    [RelayCommand]
    private void CloseCameraFence()
    {
        CameraFenceOpen = false;
        _fenceFrameCancellation?.Cancel();
        // The frame is unbound before disposal so the view never holds a disposed bitmap.
        var old = CameraFenceFrame;
        CameraFenceFrame = null;
        old?.Dispose();
    }

    [RelayCommand]
    private async Task RefreshCameraFenceFrameAsync()
    {
        _fenceFrameCancellation?.Cancel();
        _fenceFrameCancellation?.Dispose();
        // Each call cancels the previous fetch so only the latest frame lands. The 12-second
        // timeout ends as a cancellation, which leaves the error text unchanged.
        var cancellation = _fenceFrameCancellation = new CancellationTokenSource(TimeSpan.FromSeconds(12));
        try
        {
            var data = await Agent.GetCameraSnapshotAsync(_editingCameraChannel, cancellation.Token);
            // Decoding runs off the UI thread.
            var image = await Task.Run(() => { using var stream = new MemoryStream(data); return new Bitmap(stream); }, cancellation.Token);
            // A frame that arrives after a newer request or after closing is disposed, not shown.
            if (cancellation.IsCancellationRequested || !CameraFenceOpen) { image.Dispose(); return; }
            var old = CameraFenceFrame; CameraFenceFrame = image; old?.Dispose(); CameraFenceError = null;
        }
        catch (OperationCanceledException) { }
        catch (Exception) { CameraFenceError = "تصویر دوربین دریافت نشد؛ تازه‌سازی را بزنید."; }
    }
}
