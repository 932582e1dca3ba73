/*
 * Handles the workspace's cloud account login and logout, the cloud connection switch, the cloud
 * speed test, the graphics check, saving finished export clips to the computer, and the license
 * summary text. Most commands capture `_shell.Session` before awaiting the `Agent` and skip UI
 * updates if the session changed meanwhile. After `ModuleCloud` is replaced, `NotifyCloudAccount`
 * refreshes the properties derived from it. Export downloads are serialized by `_downloadGate` and
 * report progress into the download panel properties.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Replaces `CloudQueue` with the queue state the agent returns; on any failure the previous
    /// `CloudQueue` is kept, so `CloudQueueGap` and its banner stay as they were.
    /// </summary>
    [RelayCommand]
    private async Task AcknowledgeCloudGapAsync()
    {
        try { CloudQueue = await Agent.AcknowledgeCloudGapAsync(); }
        catch (Exception) { /* keep previous banner */ }
    }

    /// <summary>
    /// Raises PropertyChanged for every account- and cloud-disk-derived property in one pass, after
    /// login or logout replaces `ModuleCloud`; a property derived from that state is refreshed here
    /// only if its name is in this array.
    /// </summary>
    private void NotifyCloudAccount()
    {
        foreach (var p in new[] { nameof(CloudAccountSignedIn), nameof(CloudAccountSignedOut), nameof(CloudLinkProblem), nameof(HasCloudLinkProblem),
            nameof(CloudAccountSummary), nameof(CloudAccountPlanText), nameof(CanEditCloudAccount),
            nameof(CloudDiskVisible), nameof(CloudDiskTotal), nameof(CloudDiskUsed), nameof(CloudDiskFree), nameof(CloudDiskPercent),
            nameof(CloudDiskPlanName), nameof(CloudDiskCameras), nameof(CloudDiskRetention), nameof(CloudDiskStatus), nameof(CloudDiskReady),
            nameof(CloudDiskUsageRows), nameof(HasCloudDiskUsageRows) })
            OnPropertyChanged(p);
    }

    /// <summary>
    /// Switching between the login and register forms clears `AccountMessage`, so a validation
    /// message from the other form is not left showing.
    /// </summary>
    [RelayCommand]
    private void ToggleAccountMode()
    {
        AccountRegisterMode = !AccountRegisterMode;
        AccountMessage = null;
    }

    /// <summary>
    /// Enters switch mode and shows a warning that signing into another account removes the device
    /// from the current account and registers it on the new one.
    /// </summary>
    [RelayCommand]
    private void StartAccountSwitch()
    {
        AccountSwitching = true;
        AccountMessage = "با ورود به حساب دیگر، دستگاه از حساب فعلی حذف و روی حساب جدید ثبت می‌شود.";
    }

    /// <summary>
    /// Leaving switch mode also clears the typed password, so it does not stay in the form.
    /// </summary>
    [RelayCommand]
    private void CancelAccountSwitch()
    {
        AccountSwitching = false;
        AccountMessage = null;
        AccountPassword = "";
    }

    /// <summary>
    /// Only admins can submit, and `AccountBusy` allows one request at a time. Phone and password
    /// are always required; a name is required only in register mode.
    /// </summary>
    [RelayCommand]
    private async Task SubmitCloudAccountAsync()
    {
        if (!_shell.IsAdmin || AccountBusy) return;
        if (string.IsNullOrWhiteSpace(AccountPhone) || string.IsNullOrEmpty(AccountPassword))
        {
            AccountMessage = "شمارهٔ موبایل و گذرواژه را وارد کنید.";
            return;
        }
        if (AccountRegisterMode && string.IsNullOrWhiteSpace(AccountName))
        {
            AccountMessage = "نام را وارد کنید.";
            return;
        }

        // If the session changes during the await, `ModuleCloud` is still updated, but the form
        // reset, messages and refresh are skipped.
        var session = _shell.Session;
        AccountBusy = true;
        AccountMessage = "در حال ارتباط با ابرنو…";
        try
        {
            // The name is sent only in register mode, and a blank email is sent as null.
            var request = new CloudAccountLoginRequest(
                AccountPhone,
                AccountPassword,
                AccountRegisterMode,
                AccountRegisterMode ? AccountName : null,
                string.IsNullOrWhiteSpace(AccountEmail) ? null : AccountEmail);
            var status = await Agent.LoginCloudAccountAsync(request);
            ModuleCloud = status;
            if (session != _shell.Session) return;
            AccountPassword = "";
            AccountSwitching = false;
            AccountRegisterMode = false;
            AccountMessage = "دستگاه با موفقیت روی حساب ثبت شد.";
            NotifyCloudAccount();
            // Awaited inside the try, so if the storage refresh throws, its exception message
            // replaces the success message.
            await RefreshStorageInventoryAsync(true);
        }
        catch (Exception ex)
        {
            // The error is shown only while the session that started the request is still current.
            if (session == _shell.Session) AccountMessage = ex.Message;
        }
        finally
        {
            // Runs even on the early return after a session change, so the form is never left
            // busy.
            AccountBusy = false;
        }
    }

    /// <summary>
    /// Follows the same pattern as login: the admin and busy guard, session capture, unconditional
    /// `ModuleCloud` update, then a storage refresh whose failure overwrites the success message.
    /// </summary>
    [RelayCommand]
    private async Task LogoutCloudAccountAsync()
    {
        if (!_shell.IsAdmin || AccountBusy) return;
        var session = _shell.Session;
        AccountBusy = true;
        AccountMessage = "در حال خروج از حساب…";
        try
        {
            var status = await Agent.LogoutCloudAccountAsync();
            ModuleCloud = status;
            if (session != _shell.Session) return;
            AccountSwitching = false;
            AccountMessage = "از حساب خارج شدید؛ دستگاه دیگر روی حسابی ثبت نیست.";
            NotifyCloudAccount();
            await RefreshStorageInventoryAsync(true);
        }
        catch (Exception ex)
        {
            if (session == _shell.Session) AccountMessage = ex.Message;
        }
        finally
        {
            AccountBusy = false;
        }
    }

    /// <summary>
    /// The confirmation message is set only after the agent call completes; any failure is left to
    /// `RunAsync`.
    /// </summary>
    [RelayCommand]
    private Task SendSupportLogsAsync() => RunAsync(async () =>
    {
        await _shell.Agent.SendSupportLogsAsync(CancellationToken.None);
        Message = "لاگ‌ها برای پشتیبانی ارسال شد.";
    });

    /// <summary>
    /// True for four queue states; a null `CloudQueue` matches none of them and yields false.
    /// </summary>
    public bool CloudQueueWarning => CloudQueue?.State is "blocked" or "offline" or "local-fallback" or "gap";
    public bool CloudQueueGap => CloudQueue?.State == "gap";

    /// <summary>
    /// Only the "stop" and "overwrite" policies have text; any other policy, or a null queue, gives
    /// an empty string, which `HasCloudPolicyText` uses to hide the line.
    /// </summary>
    public string CloudPolicyText => CloudQueue?.Policy switch
    {
        "stop" => "سیاست پر شدن فضا: توقف — وقتی فضای ابری پر شود قطعه‌های تازه ارسال نمی‌شوند (از تنظیمات ضبط دستگاه)",
        "overwrite" => "سیاست پر شدن فضا: بازنویسی — وقتی فضای ابری پر شود، قدیمی‌ترین ضبط ابری همان دوربین حذف می‌شود (نه دوربین یا دستگاه دیگر)؛ اگر همان دوربین ضبط قدیمی‌تری نداشته باشد، قطعهٔ جدید پذیرفته نمی‌شود و وضعیت «ارسال متوقف» نشان داده می‌شود",
        _ => "",
    };

    public bool HasCloudPolicyText => CloudPolicyText.Length > 0;

    /// <summary>
    /// `CloudOnly == true` makes both a null queue and false give an empty note.
    /// </summary>
    public string CloudOnlyNote => CloudQueue?.CloudOnly == true
        ? "هارد محلی ندارید؛ ضبط فقط ابری است و تنها یک صف کوچک موقت در حافظهٔ داخلی دستگاه نگه‌داری می‌شود."
        : "";

    public bool HasCloudOnlyNote => CloudOnlyNote.Length > 0;

    /// <summary>
    /// Builds four lines: GPU and driver with a fallback for empty values, hardware decode support
    /// for three codecs, H.264 encode support, and the agent's note. Each line is passed through
    /// `Loc.T`, then its digits are converted, and the lines are joined with newlines.
    /// </summary>
    [RelayCommand]
    private async Task CheckGraphicsAsync()
    {
        GraphicsText = "در حال بررسی…";
        try
        {
            var g = await _shell.Agent.GetGraphicsAsync();
            string[] lines =
            [
                $"کارت گرافیک: {(g.Gpu.Length > 0 ? g.Gpu : "نامشخص")} (درایور: {(g.Driver.Length > 0 ? g.Driver : "نامشخص")})",
                $"دیکد سخت\u200Cافزاری H.264: {HardwareSupport(g.H264Decode)}، H.265: {HardwareSupport(g.HevcDecode)}، VP9: {HardwareSupport(g.Vp9Decode)}",
                "انکد سخت\u200Cافزاری H.264: " + HardwareSupport(g.H264Encode),
                g.Note,
            ];
            GraphicsText = string.Join(Environment.NewLine, lines.Select(line => PersianDisplay.Digits(Loc.T(line))));
        }
        catch (Exception)
        {
            GraphicsText = "بررسی گرافیک انجام نشد (فقط مدیر).";
        }
    }

    /// <summary>
    /// The setter stores nothing; it starts `ChangeCloudConnectionAsync` and ignores no-op, busy or
    /// non-admin changes. The getter keeps reading `ModuleCloud` until that call re-raises this
    /// property in its finally, which also snaps a rejected toggle back.
    /// </summary>
    public bool CloudConnectionEnabled
    {
        get => ModuleCloud?.Enabled == true;
        set
        {
            if (value == CloudConnectionEnabled || _cloudConnectionBusy || !_shell.IsAdmin) return;
            _ = ChangeCloudConnectionAsync(value);
        }
    }

    /// <summary>
    /// Reads the full connection settings and writes them back with only `Enabled` changed via
    /// `with`, so the other fields are preserved; then it re-reads cloud status rather than
    /// assuming the new value.
    /// </summary>
    private async Task ChangeCloudConnectionAsync(bool enabled)
    {
        _cloudConnectionBusy = true;
        var session = _shell.Session;
        try
        {
            var current = await Agent.GetCloudConnectionAsync();
            await Agent.SetCloudConnectionAsync(current with { Enabled = enabled });
            if (session != _shell.Session) return;
            var updated = await Agent.GetCloudAsync();
            ModuleCloud = updated;
            CloudConnectionMessage = enabled
                ? "ارتباط فعال شد؛ ارسال‌های در صف ادامه می‌یابند."
                : "ارتباط غیرفعال شد؛ ضبط محلی و صف ارسال حفظ می‌شوند.";
        }
        catch (Exception)
        {
            if (session == _shell.Session)
                CloudConnectionMessage = "تنظیم ارتباط ذخیره نشد.";
        }
        finally
        {
            // Re-raising here on both success and failure makes the switch show the actual
            // `ModuleCloud.Enabled` value.
            _cloudConnectionBusy = false;
            OnPropertyChanged(nameof(CloudConnectionEnabled));
        }
    }

    /// <summary>
    /// Shows the last check-in as a formatted date, or a "not connected yet" message while there
    /// has been none.
    /// </summary>
    public string CloudLastCheckin => ModuleCloud?.LastCheckinAt is { } last
        ? "آخرین ارتباط: " + PersianDisplay.Date(last, true, false)
        : "هنوز ارتباط برقرار نشده است";

    /// <summary>
    /// Empty when the agent reports no latency; otherwise shown in milliseconds rounded to a whole
    /// number, with Persian digits.
    /// </summary>
    public string CloudLatencyLabel => ModuleCloud?.LatencyMs is { } latency
        ? "تأخیر آخرین ارتباط: " + PersianDisplay.Digits($"{latency:0} میلی‌ثانیه")
        : "";

    /// <summary>
    /// Admin only. The summary table gets seven rows, each formatted with the invariant culture,
    /// then given Persian digits, then wrapped left-to-right.
    /// </summary>
    [RelayCommand]
    private async Task TestCloudSpeedAsync()
    {
        if (!_shell.IsAdmin) return;
        var session = _shell.Session;
        CloudTestBusy = true;
        CloudSpeedText = "در حال اندازه‌گیری…";
        try
        {
            var result = await Agent.TestCloudSpeedAsync();
            if (session != _shell.Session) return;
            CloudMetrics =
            [
                new("سرعت ارسال", Bidi.Ltr(PersianDisplay.Digits(string.Format(CultureInfo.InvariantCulture, "{0:0.##} Mbps", result.UploadMbps)))),
                new("تأخیر", Bidi.Ltr(PersianDisplay.Digits(string.Format(CultureInfo.InvariantCulture, "{0:0} ms", result.LatencyMs)))),
                new("نرخ موردنیاز", Bidi.Ltr(PersianDisplay.Digits(string.Format(CultureInfo.InvariantCulture, "{0:0.##} Mbps", result.RequiredMbps)))),
                new("ظرفیت پیشنهادی", Bidi.Ltr(PersianDisplay.Digits(string.Format(CultureInfo.InvariantCulture, "{0} دوربین", result.RecommendedCameras)))),
                new("روزانه", Bidi.Ltr(PersianDisplay.Digits(string.Format(CultureInfo.InvariantCulture, "{0:0.#} GB", result.DayGB)))),
                new("هفتگی", Bidi.Ltr(PersianDisplay.Digits(string.Format(CultureInfo.InvariantCulture, "{0:0.#} GB", result.WeekGB)))),
                new("ماهانه", Bidi.Ltr(PersianDisplay.Digits(string.Format(CultureInfo.InvariantCulture, "{0:0.#} GB", result.MonthGB)))),
            ];
            // Speed-test results per camera; Mbps is multiplied by 1000 to get Kbps, so 2.5 Mbps
            // becomes 2500.
            var measured = result.Cameras.Select(c => new StreamMetric(c.Channel, c.Name, "اصلی", c.Fps, c.Mbps * 1000, false)).ToArray();
            try
            {
                // Relay streams with a positive rate are kept and renamed from the speed test;
                // measured streams are added only for channels with no positive relay stream.
                // Example: relay gives channel 1 at 1800 Kbps and channel 2 at 0, so channel 1
                // comes from the relay and channel 2 from the speed test.
                var relayStatus = await Agent.GetRelayStatusAsync();
                var relay = ReadStreamMetrics(relayStatus);
                if (session != _shell.Session) return;
                // Each channel's name is its first non-blank speed-test name, otherwise a numbered
                // camera label; channels missing here keep the relay's own name.
                var names = result.Cameras
                    .GroupBy(c => c.Channel)
                    .ToDictionary(g => g.Key, g => g.Select(c => c.Name).FirstOrDefault(n => !string.IsNullOrWhiteSpace(n)) ?? "دوربین " + PersianDisplay.Digits(g.Key.ToString()));
                // The speed test is a fallback only where relay metrics are absent.
                CloudStreams = GroupStreamMetrics(relay.Where(s => s.Kbps > 0)
                    .Select(s => s with { Name = names.GetValueOrDefault(s.Channel, s.Name) })
                    .Concat(measured.Where(s => !relay.Any(r => r.Channel == s.Channel && r.Kbps > 0))));
            }
            catch (Exception)
            {
                // If relay status fails, only the speed-test streams are shown, still behind the
                // session check.
                if (session != _shell.Session) return;
                CloudStreams = GroupStreamMetrics(measured);
            }
            // Checked in order: no streams at all; required rate above the usable rate (not the
            // raw upload rate); any stream whose Kbps is not positive, which includes NaN;
            // otherwise sufficient.
            CloudSpeedText = CloudStreams.Length == 0
                ? "داده‌ای از جریان ضبط دریافت نشد."
                : result.RequiredMbps > result.UsableMbps
                    ? "پهنای باند برای همهٔ جریان‌های ضبط کافی نیست."
                    : CloudStreams.Any(c => c.Streams.Any(s => !(s.Kbps > 0))) ? "نرخ بعضی جریان‌ها هنوز اندازه‌گیری نشده است." : "سرعت ارسال برای جریان‌های اندازه‌گیری‌شده کافی است.";
        }
        catch (Exception)
        {
            // On failure both tables are emptied so stale results are not shown beside the error.
            if (session == _shell.Session)
            {
                CloudMetrics = [];
                CloudStreams = [];
                CloudSpeedText = "آزمون کامل نشد؛ اتصال ابری را بررسی کنید.";
            }
        }
        finally { CloudTestBusy = false; }
    }

    private static string HardwareSupport(bool supported) => supported ? "دارد" : "ندارد";

    // Export: where the finished clip is downloaded to. Desktop saves into a real folder on the computer;
    // the browser offers its own download.
    public bool SavesToComputer => UiPlatform.Current.DownloadFolder is not null;

    public string ExportDownloadLabel => SavesToComputer ? "دانلود روی کامپیوتر" : "دانلود در مرورگر";

    public string ExportDownloadHint => SavesToComputer
        ? "پس از آماده‌شدن کلیپ، روی همین کامپیوتر در پوشهٔ زیر ذخیره می‌شود."
        : "پس از آماده‌شدن کلیپ، دانلود خودکار در مرورگر شروع می‌شود.";

    /// <summary>
    /// Empty when the platform has no download folder, as in the browser.
    /// </summary>
    public string DownloadFolderLabel => UiPlatform.Current.DownloadFolder is { } folder ? Bidi.Ltr(folder) : "";

    /// <summary>
    /// Hidden while indeterminate; otherwise rounded to a whole number, so 42.6 shows as 43 with
    /// Persian digits.
    /// </summary>
    public string DownloadPercentLabel => DownloadIndeterminate ? "" : PersianDisplay.Digits($"{DownloadPercent:0}٪");

    public bool HasDownloadedFile => DownloadedFile is not null;

    public string DownloadedFileLabel => DownloadedFile is { } file ? Bidi.Ltr(file) : "";

    /// <summary>
    /// Stays visible after a download finishes, until the next download clears `DownloadedFile`.
    /// </summary>
    public bool ShowDownloadPanel => DownloadActive || HasDownloadedFile;

    /// <summary>
    /// A null folder means the dialog was cancelled. Only `InvalidOperationException` is turned
    /// into `ModuleError`; other exceptions propagate.
    /// </summary>
    [RelayCommand]
    private async Task ChooseDownloadFolderAsync()
    {
        try
        {
            var folder = await UiPlatform.Current.ChooseDownloadFolderAsync(null);
            if (folder is null) return;
            ModuleError = null;
            OnPropertyChanged(nameof(DownloadFolderLabel));
        }
        catch (InvalidOperationException ex) { ModuleError = ex.Message; }
    }

    /// <summary>
    /// Does nothing until a download has produced a saved path.
    /// </summary>
    [RelayCommand]
    private void OpenDownloadFolder()
    {
        if (DownloadedFile is { } file)
            UiPlatform.Current.RevealFile(file);
    }

    [RelayCommand]
    private void SaveExportToComputer(ExportJobRow row) => StartComputerDownload(row.Job);

    /// <summary>
    /// On a desktop the clip is saved straight into the chosen folder. In a browser a file cannot be
    /// written onto the visitor's computer - every site can only trigger a download, and the only folder
    /// it touches is the browser's own (which already shows where it went). So the browser is given that
    /// download instead, with no dialog.
    /// </summary>
    private void StartComputerDownload(ExportJob job)
    {
        // Fire-and-forget: any exception is caught inside SaveToComputerAsync.
        _ = SaveToComputerAsync(job);
    }

    /// <summary>
    /// `_downloadGate` runs downloads one at a time, so a second request waits here until the first
    /// releases it. The panel state is reset before each start.
    /// </summary>
    private async Task SaveToComputerAsync(ExportJob job)
    {
        await _downloadGate.WaitAsync();
        try
        {
            DownloadedFile = null;
            DownloadPercent = 0;
            DownloadIndeterminate = false;
            DownloadActive = true;
            // Progress is reported back on the UI thread.
            var progress = new Progress<double>(value =>
            {
                // A negative report switches to indeterminate; values are clamped to 0–1 before
                // scaling, so 0.35 gives 35 and -1 gives 0.
                DownloadIndeterminate = value < 0;
                DownloadPercent = Math.Clamp(value, 0, 1) * 100;
            });
            // The job id is escaped so it forms a single path segment.
            var url = "/api/web/exports/" + Uri.EscapeDataString(job.Id);
            var name = ExportFileName(job);
            // The download runs on the thread pool; only progress reports come back to the UI thread.
            var savedPath = await Task.Run(() => UiPlatform.Current.DownloadToFolderAsync(url, name, progress, CancellationToken.None));
            // Kept so the panel can show the path and `OpenDownloadFolder` can reveal it.
            DownloadedFile = savedPath;
            ModuleError = null;
        }
        catch (InvalidOperationException ex) { ModuleError = ex.Message; }
        catch (Exception) { ModuleError = "دانلود روی کامپیوتر انجام نشد؛ دوباره تلاش کنید."; }
        finally
        {
            // Released in finally so a failed download never blocks later ones.
            DownloadActive = false;
            _downloadGate.Release();
        }
    }

    /// <summary>
    /// The file name uses the job start in local time, "grid" when more than one channel is set,
    /// otherwise "ch" plus the channel number, and .mp3 for audio-only jobs.
    /// </summary>
    public static string ExportFileName(ExportJob job)
    {
        var when = job.From.ToLocalTime().ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
        var cameras = job.Channels is { Count: > 1 } ? "grid" : "ch" + job.Channel.ToString(CultureInfo.InvariantCulture);
        // The camera name goes into a file name, so every character a file system rejects - and any
        // control character - is dropped rather than escaped.
        var invalidFileNameCharacters = Path.GetInvalidFileNameChars();
        // Example: a title of " Gate/1. " becomes "Gate1", and the file is named "Gate1 -
        // Gallenia-ch3-" plus the time and extension. Which characters are dropped depends on the
        // platform's invalid-name set.
        var safeName = new string(job.Title.Trim()
            .Where(c => !invalidFileNameCharacters.Contains(c) && !char.IsControl(c))
            .ToArray())
            .Trim()
            .TrimEnd('.');
        // Long names are cut to 60 characters and then trimmed of surrounding whitespace.
        if (safeName.Length > 60)
            safeName = safeName[..60].Trim();
        // An empty cleaned title drops the prefix, giving just "Gallenia-grid-" plus the time and
        // extension.
        var namePrefix = safeName.Length == 0 ? "" : safeName + " - ";
        return $"{namePrefix}Gallenia-{cameras}-{when}{(job.AudioOnly ? ".mp3" : ".mp4")}";
    }

    public ObservableCollection<LicenseFeatureTile> LicenseFeatureTiles { get; } = [];
    public ObservableCollection<LicenseItemRow> LicenseItemRows { get; } = [];
    public ObservableCollection<LicenseEntryRow> OnlineLicenses { get; } = [];
    public ObservableCollection<LicenseUsbCard> LicenseUsbKeys { get; } = [];
    public ObservableCollection<LicenseEntryRow> OtherOfflineLicenses { get; } = [];

    /// <summary>
    /// Shows 0 while `License` has not arrived yet.
    /// </summary>
    public string LicenseChannelsText => PersianDisplay.Digits((License?.TotalChannels ?? 0).ToString(CultureInfo.InvariantCulture));
    /// <summary>
    /// Added channels are total minus base, floored at zero: base 8 with total 12 gives 4, and
    /// total 6 with base 8 gives 0.
    /// </summary>
    public string LicenseChannelsDetail => License is null
        ? "در حال دریافت وضعیت مجوز"
        : PersianDisplay.Digits($"{License.BaseChannels} کانال پایه + {Math.Max(0, License.TotalChannels - License.BaseChannels)} کانال افزوده");
    public string LicenseFeaturesSummary => PersianDisplay.Digits(
        $"{LicenseFeatureTiles.Count(t => t.Active)} از {LicenseFeatureTiles.Count} قابلیت فعال");
    /// <summary>
    /// A null license gives a null count, and the comparison is then false.
    /// </summary>
    public bool LicenseHasIssues => License?.Issues.Count > 0;
    public bool NoOnlineLicenses => OnlineLicenses.Count == 0;
    public bool NoUsbKeys => LicenseUsbKeys.Count == 0;
    public bool HasOtherOfflineLicenses => OtherOfflineLicenses.Count > 0;
    public string OnlineLicensesSummary => PersianDisplay.Digits(
        $"{OnlineLicenses.Count(l => l.Live)} مجوز فعال");
    /// <summary>
    /// Live offline licenses are summed across every connected USB key plus the other offline list.
    /// </summary>
    public string OfflineLicensesSummary => PersianDisplay.Digits(
        $"{LicenseUsbKeys.Count} فلش متصل · {LicenseUsbKeys.Sum(k => k.Licenses.Count(l => l.Live)) + OtherOfflineLicenses.Count(l => l.Live)} مجوز فعال");

    /// <summary>
    /// A source listed in neither `IsOnline` nor `IsOffline` counts as neither.
    /// </summary>
    internal static bool IsOnline(LicensePack pack) => pack.Source is "online" or "remote" or "demo";
    internal static bool IsOffline(LicensePack pack) => pack.Source is "offline" or "dongle" or "code";
    /// <summary>
    /// A pack in its grace status still counts as live.
    /// </summary>
    private static bool Live(LicensePack pack) => pack.Status is "active" or "grace";
}
