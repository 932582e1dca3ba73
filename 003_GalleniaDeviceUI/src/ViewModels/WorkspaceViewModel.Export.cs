/*
 * Builds the workspace's license summary and drives the clip-cut and export panel.
 * RebuildLicenseOverview turns the current License into feature tiles, grouped license entries,
 * USB-key groups and numbered per-feature rows, then raises change notifications for summary
 * properties computed elsewhere. Most other members are computed properties that derive enablement
 * and Persian status text from License, ModuleCloud, the session role and the cut range, so
 * NotifyRange and NotifyModules must run after those inputs change for bindings to refresh. The
 * cut commands keep CutStart before CutEnd, and the export sheet opens only in cut mode with an
 * export role and the export license, then loads recipients and USB drives.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Avalonia;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>محتوای کارت خلاصه از مجوز و خطاهای همگام‌سازی را تولید می‌کند.</summary>
    private void RebuildLicenseOverview()
    {
        // License is read once into a local, and every collection below is built from that same
        // snapshot.
        var detail = License;
        // With no license the pack list is empty, so every group ends up empty and the channel row
        // shows zero channels.
        var packs = detail?.Packs ?? [];

        // There is one tile per feature in ModuleFeatures.All, and it is marked granted only when
        // a license exists and grants that key.
        LicenseFeatureTiles.Clear();
        foreach (var key in ModuleFeatures.All)
            LicenseFeatureTiles.Add(new(key, detail is not null && ModuleFeatures.Has(detail, key)));

        // هر دسترسی یک بسته دارد؛ بسته‌ها را بر اساس شبکه→فلش گروه می‌زنیم.
        var entries = packs.GroupBy(LicenseEntryRow.KeyOf)
            .Select(g => new LicenseEntryRow(g.Key, [.. g])).ToArray();

        OnlineLicenses.Clear();
        foreach (var e in entries.Where(e => e.Online)) OnlineLicenses.Add(e);

        // Keys are deduplicated by serial. Sorting descending on Valid puts a valid key first, so
        // a serial reported both valid and invalid is kept as valid. Each key row then collects
        // the offline entries whose UsbSerial matches it.
        LicenseUsbKeys.Clear();
        var keys = (detail?.UsbKeys ?? [])
            .GroupBy(k => k.Serial).Select(g => g.OrderByDescending(k => k.Valid).First()).ToArray();
        foreach (var key in keys)
            LicenseUsbKeys.Add(new(key, [.. entries.Where(e => e.Offline && e.UsbSerial == key.Serial)]));

        // Offline entries with no serial, or with a serial that matches no listed key, are
        // collected here, so every offline entry appears either under a key or in this list.
        OtherOfflineLicenses.Clear();
        foreach (var e in entries.Where(e => e.Offline && (e.UsbSerial is null || keys.All(k => k.Serial != e.UsbSerial))))
            OtherOfflineLicenses.Add(e);

        LicenseItemRows.Clear();
        // بسته بدون ویژگی یا با ویژگی «channels» پایهٔ کانال‌های ضبط است، نه یک قفل کنار ویژگی‌ها.
        var channelPacks = packs.Where(p => p.Feature is null or "channels").ToArray();
        // Row 1 is the channel total. Its online and offline counts come only from live channel
        // packs, it is marked as having a value only when TotalChannels is above zero (a null
        // license gives false), and it is flagged grace if any channel pack has status "grace".
        LicenseItemRows.Add(new(1, "کانال‌های ضبط", IconFor("channels"),
            Count(channelPacks, IsOnline), Count(channelPacks, IsOffline),
            PersianDisplay.Digits($"{detail?.TotalChannels ?? 0} کانال"), detail?.TotalChannels > 0,
            channelPacks.Any(p => p.Status == "grace")));

        // The counter is pre-incremented when each row is added, so the first feature gets row 2.
        var featureRow = 1; // ردیف 1 مجموع کانال‌های ضبط است.
        foreach (var feature in ModuleFeatures.All)
        {
            var fp = packs.Where(p => p.Feature == feature).ToArray();
            var granted = detail is not null && ModuleFeatures.Has(detail, feature);
            // 0 به معنی همهٔ کانال‌هاست.
            var value = !granted ? "—" : (fp.Where(Live).Sum(p => p.Channels) is var c && c > 0 ? PersianDisplay.Digits($"{c} کانال") : "همهٔ دوربین‌ها");
            LicenseItemRows.Add(new(++featureRow, ModuleFeatures.Name(feature), IconFor(feature),
                Count(fp, IsOnline), Count(fp, IsOffline), value, granted, fp.Any(p => p.Status == "grace")));
        }

        // These properties are computed from the collections and License, so they are re-announced
        // once everything has been rebuilt.
        foreach (var name in (string[])[nameof(LicenseChannelsText), nameof(LicenseChannelsDetail), nameof(LicenseFeaturesSummary), nameof(LicenseHasIssues), nameof(NoOnlineLicenses), nameof(NoUsbKeys), nameof(HasOtherOfflineLicenses), nameof(OnlineLicensesSummary), nameof(OfflineLicensesSummary)])
            OnPropertyChanged(name);
    }

    /// <summary>
    /// This counts distinct entry keys, not packs. Two live online packs that share a key count as
    /// one.
    /// </summary>
    private static int Count(IEnumerable<LicensePack> packs, Func<LicensePack, bool> kind)
        => packs.Where(p => kind(p) && Live(p)).Select(LicenseEntryRow.KeyOf).Distinct().Count();

    /// <summary>آیکون ویژگی از منابع Application.</summary>
    internal static Avalonia.Media.Geometry? IconFor(string feature)
    {
        // Any feature without its own icon, "channels" included, falls back to the camera icon.
        var key = feature switch
        {
            "export" => "IconDownload", "cloud" => "IconCloud", "remote" => "IconPlay", "melbelia" => "IconMessage",
            "analytics" => "IconFaceScan", "usb" => "IconUsb", "stream" => "IconLink", "netquality" => "IconPulse",
            "topology" => "IconTopology", "tamper" => "IconLensAlert", "alarm" => "IconShield", _ => "IconCamera"
        };
        // Returns null when there is no running Application, the resource is missing, or it is not
        // a Geometry.
        return Avalonia.Application.Current?.TryGetResource(key, null, out var r) == true ? r as Avalonia.Media.Geometry : null;
    }

    public ObservableCollection<ExportJobRow> ExportJobs { get; } = [];
    public ObservableCollection<UsbChoice> UsbDevices { get; } = [];

    public bool IsBrowser => Gallenia.Device.UI.Services.UiPlatform.IsBrowser;
    public string LocalExportLabel => IsBrowser ? "دریافت در این مرورگر" : "فلش USB";
    /// <summary>
    /// A missing session gives false.
    /// </summary>
    public bool CanExportRole => _shell.Session?.Role is "admin" or "operator";
    public bool ExportLicensed
    {
        get { var detail = License; return detail is not null && ModuleFeatures.Has(detail, "export"); }
    }
    public bool CloudLicensed
    {
        get { var detail = License; return detail is not null && ModuleFeatures.Has(detail, "cloud"); }
    }
    public bool MelbeliaLicensed
    {
        get { var detail = License; return detail is not null && ModuleFeatures.Has(detail, "melbelia"); }
    }

    public bool CanEditMelbelia => _shell.IsAdmin && MelbeliaLicensed;

    /// <summary>
    /// Requiring clock segments matters because BeginCut indexes the first segment.
    /// </summary>
    public bool CanCut => CanExportRole && ExportLicensed && HasClockSegments;
    public string CutHint
        => !CanExportRole ? "دسترسی اپراتور لازم است" : !ExportLicensed ? "نیاز به ماژول خروجی" : "انتخاب بازه برای خروجی";
    /// <summary>
    /// Messages are checked in order: browser first, then the license, then whether any drive is
    /// attached.
    /// </summary>
    public string UsbReason
        => IsBrowser ? "پس از آماده شدن، فایل از فهرست خروجی‌ها دریافت می‌شود"
            : !ExportLicensed ? "نیاز به ماژول خروجی"
            : UsbDevices.Count == 0 ? "فلش متصل نیست؛ فلش را وصل و تازه‌سازی کنید"
            : "پس از کپی، فلش به‌صورت ایمن آزاد می‌شود";
    /// <summary>
    /// A null ModuleCloud falls into the owner branch, so the later branches read ModuleCloud
    /// directly. The quota counts as full when either bytes or files reach their limit.
    /// </summary>
    public string CloudReason
        => !CloudLicensed ? "نیاز به ماژول فضای ابری"
            : ModuleCloud?.Owner is null ? "ابتدا دستگاه را به حساب مالک متصل کنید"
            : ModuleCloud.Plan is null ? "پلن فضای ابری فعال نیست"
            : ModuleCloud.Plan.UsedBytes >= ModuleCloud.Plan.QuotaBytes || ModuleCloud.Plan.UsedFiles >= ModuleCloud.Plan.MaxFiles
                ? "سهمیهٔ پلن تکمیل شده است" : !ModuleCloud.Enabled ? "اتصال ابری غیرفعال است" : "کلیپ در حساب مالک ذخیره می‌شود";
    /// <summary>
    /// This is the boolean form of the CloudReason checks and holds only when every one of them
    /// passes.
    /// </summary>
    public bool CanUseCloud
        => CloudLicensed && ModuleCloud is { Enabled: true, Owner: not null, Plan: { } plan } && plan.QuotaBytes > plan.UsedBytes && plan.MaxFiles > plan.UsedFiles;
    public string MelbeliaReason
        => !MelbeliaLicensed ? "نیاز به ماژول ویسپا"
            : ExportMelbeliaRecipients.Count <= 1
                ? "ارسال به گیرندهٔ ذخیره‌شده در تنظیمات"
                : "فقط برای گیرندگان علامت‌خورده فرستاده می‌شود";

    /// <summary>گیرندگان ویسپا در پنل خروجی به‌تنهایی علامت‌گذاری و ذخیره می‌شوند.</summary>
    public ObservableCollection<ExportMelbeliaRecipientRow> ExportMelbeliaRecipients { get; } = [];
    public bool ShowExportMelbeliaRecipients => ExportToMelbelia && ExportMelbeliaRecipients.Count > 0;

    private async Task LoadExportMelbeliaRecipientsAsync()
    {
        try
        {
            // It uses the module polling token when one exists, otherwise no cancellation.
            var activeRecipients = (await Agent.GetExportMelbeliaRecipientsAsync(_modulePolling?.Token ?? CancellationToken.None)).ToArray();
            // Unchecked chat ids are saved before the list is rebuilt, so a reload keeps the
            // user's unchecks while new recipients start out checked.
            var deselected = ExportMelbeliaRecipients.Where(r => !r.Selected).Select(r => r.ChatId).ToHashSet();
            ExportMelbeliaRecipients.Clear();
            foreach (var subscriber in activeRecipients)
                ExportMelbeliaRecipients.Add(new(subscriber.ChatId,
                    string.IsNullOrWhiteSpace(subscriber.Name) ? "گیرندهٔ ویسپا" : subscriber.Name,
                    !deselected.Contains(subscriber.ChatId)));
        }
        catch (Exception) { }
        // These notifications also run when the fetch failed and the list was left unchanged.
        OnPropertyChanged(nameof(ShowExportMelbeliaRecipients));
        OnPropertyChanged(nameof(MelbeliaReason));
        LoadMelbeliaAvatarsAsync();
    }
    /// <summary>آیا حساب مالک فعال و عمل ابری در دسترس است؟</summary>
    public bool CloudOwnerConnected => ModuleCloud is { Enabled: true, Online: true, Owner: not null };
    public string CloudOwnerLabel => ModuleCloud?.Owner?.Name ?? "هنوز به حساب مالک متصل نشده";
    /// <summary>
    /// Everything except the last four digits is masked. An 11-digit number shows 7 bullets and
    /// then 4 digits, and a number of four digits or fewer is shown whole.
    /// </summary>
    public string CloudOwnerPhone
        => ModuleCloud?.Owner is { } owner
            ? Bidi.Ltr(new string('•', Math.Max(0, owner.Phone.Length - 4)) + owner.Phone[^Math.Min(4, owner.Phone.Length)..])
            : "";
    public string CloudPlanLabel => ModuleCloud?.Plan?.Name ?? "بدون پلن فعال";
    public string CloudUsageLabel => ModuleCloud?.Plan is { } plan
        ? $"{PersianDisplay.Size(plan.UsedBytes)} از {PersianDisplay.Size(plan.QuotaBytes)}، {PersianDisplay.Digits($"{plan.UsedFiles} از {plan.MaxFiles} فایل")}"
        : "برای دریافت پلن به حساب ابری مراجعه کنید";
    /// <summary>
    /// For example, 3 GB used of a 10 GB quota gives 30. The result is clamped to 0–100, and no
    /// plan or a zero quota gives 0.
    /// </summary>
    public double CloudUsagePercent
        => ModuleCloud?.Plan is { QuotaBytes: > 0 } plan ? Math.Clamp(plan.UsedBytes * 100d / plan.QuotaBytes, 0, 100) : 0;
    public string RemotePlaybackLabel
        => License is { } detail && ModuleFeatures.Has(detail, "remote")
            ? (ModuleCloud?.Owner is not null ? (ModuleCloud.RemotePlaybackState == "connected" ? "بازپخش از راه دور آماده است" : "بازپخش از راه دور: در حال اتصال") : "بازپخش از راه دور: در انتظار اتصال مالک")
            : "نیاز به ماژول بازپخش از راه دور";

    /// <summary>شروع بازه انتخابی به‌صورت فارسی برای سربرگ.</summary>
    public string CutStartLabel => PersianDisplay.Date(CutStart, true, false);

    /// <summary>پایان بازه انتخابی به‌صورت فارسی برای سربرگ.</summary>
    public string CutEndLabel => PersianDisplay.Date(CutEnd, true, false);
    /// <summary>
    /// Minutes are whole total minutes and seconds are the seconds component. For example, 90.5 s
    /// shows 01:30, and a reversed range shows 00:00.
    /// </summary>
    public string CutDurationLabel
        => PersianDisplay.Digits($"{Math.Max(0, (int)(CutEnd - CutStart).TotalMinutes):00}:{Math.Max(0, (CutEnd - CutStart).Seconds):00}");
    /// <summary>
    /// In single-channel mode a null selected channel is shown as 0.
    /// </summary>
    public string CutSummary => (IsMultiPlayback ? "کانال‌های " + SyncChannelsLabel : "کانال " + PersianDisplay.Digits(SelectedPlaybackChannel.GetValueOrDefault().ToString(CultureInfo.InvariantCulture)))
        + "، مدت " + CutDurationLabel;

    /// <summary>برچسب بازه زمانی نمایشگر.</summary>
    public string ZoomLabel => PersianDisplay.Digits(TimelineHours >= 1
        ? $"{TimelineHours:0} ساعت" : $"{TimelineHours * 60:0} دقیقه");
    /// <summary>
    /// The badge counts only active jobs, not every listed job.
    /// </summary>
    public string JobsBadge => PersianDisplay.Digits(ExportJobs.Count(j => j.Active).ToString(CultureInfo.InvariantCulture));
    public bool HasActiveJobs => ExportJobs.Any(j => j.Active);
    public bool NoExportJobs => ExportJobs.Count == 0;
    public string MelbeliaTokenHint => MelbeliaHasToken ? "توکن ذخیره شده؛ برای تغییر وارد کنید" : "توکن ربات را وارد کنید";

    /// <summary>
    /// The cut labels are computed, so this must be called after CutStart or CutEnd changes.
    /// </summary>
    private void NotifyRange()
    {
        OnPropertyChanged(nameof(CutStartLabel));
        OnPropertyChanged(nameof(CutEndLabel));
        OnPropertyChanged(nameof(CutDurationLabel));
        OnPropertyChanged(nameof(CutSummary));
    }

    /// <summary>
    /// License changes are first pushed to each alert rule and to the alarms view, then every
    /// license- and cloud-dependent property is re-announced.
    /// </summary>
    private void NotifyModules()
    {
        foreach (var rule in AlertRules) rule.NotifyLicense();
        _alarms?.RefreshLicense();
        foreach (var name in (string[])[nameof(AlarmsLicensed), nameof(LegacyAlerts), nameof(CanExportRole), nameof(ExportLicensed), nameof(CloudLicensed), nameof(MelbeliaLicensed), nameof(CanEditMelbelia), nameof(CanCut), nameof(CutHint), nameof(UsbReason), nameof(CloudReason), nameof(CanUseCloud), nameof(MelbeliaReason), nameof(CloudOwnerLabel), nameof(CloudConnectionEnabled), nameof(CloudLastCheckin), nameof(CloudOwnerConnected), nameof(CloudLatencyLabel), nameof(CloudOwnerPhone), nameof(CloudPlanLabel), nameof(CloudUsageLabel), nameof(CloudUsagePercent),
            nameof(RemotePlaybackLabel), nameof(JobsBadge), nameof(HasActiveJobs), nameof(NoExportJobs)]) OnPropertyChanged(name);
    }

    // ── کلیپ‌بر ──
    [RelayCommand]
    private void BeginCut()
    {
        // CanCut includes HasClockSegments, so segments[0] below has a segment to read.
        if (!CanCut) return;
        ModuleError = ModuleMessage = null;
        var segments = ClockSegments.OrderBy(s => s.Start).ToArray();

        // بازه پیشنهادی از موقعیت پخش تا یک دقیقه بعد (محدود به انتهای آخرین تکه).
        var cursor = segments.Any(s => s.Start <= PlaybackPosition && s.End > PlaybackPosition)
            ? PlaybackPosition : segments[0].Start;
        CutStart = cursor;
        // For example, with the cursor at 10:00:00 and the last segment ending at 10:00:40, the
        // end is capped at 10:00:40 instead of 10:01:00.
        CutEnd = cursor.AddMinutes(1) < segments.Max(s => s.End) ? cursor.AddMinutes(1) : segments.Max(s => s.End);
        CutMode = true;
        // اگر زمان‌خط بازتر از یک ساعت است، روی یک ساعتِ اطراف بازه زوم می‌شود.
        if (TimelineHours > 1) TimelineRangeChanged(CutStart + (CutEnd - CutStart) / 2 - TimeSpan.FromMinutes(30), 1);
    }

    [RelayCommand]
    private void CancelCut() { CutMode = false; ExportSheetOpen = false; ExportJobsOpen = false; ModuleError = ModuleMessage = null; }

    public void SetCutRange(DateTimeOffset start, DateTimeOffset end)
    {
        // Calls outside cut mode, and empty or reversed ranges, are ignored.
        if (!CutMode || end <= start) return;
        CutStart = start; CutEnd = end;
    }

    [RelayCommand]
    private void CutFromHere()
    {
        if (!CutMode) return;
        CutStart = PlaybackPosition;
        // If moving the start passes the end, the end is pushed to one minute after the start so
        // the range stays positive.
        if (CutEnd <= CutStart) CutEnd = CutStart.AddMinutes(1);
    }

    [RelayCommand]
    private void CutToHere()
    {
        if (!CutMode) return;
        CutEnd = PlaybackPosition;
        // Likewise, the start is pulled to one minute before the new end.
        if (CutStart >= CutEnd) CutStart = CutEnd.AddMinutes(-1);
    }

    [RelayCommand]
    private void ZoomTimeline(string direction)
    {
        // The zoom levels are in hours, from a full day down to one minute, and "in" steps toward
        // the shorter spans.
        double[] levels = [24, 12, 6, 3, 1, .25, 1d / 12, 1d / 60];
        var index = Array.IndexOf(levels, TimelineHours);
        // A span not exactly in the table resets the index to 0, so zooming in from there goes to
        // 12 hours.
        if (index < 0) index = 0;
        // The index is clamped, so zooming past either end keeps the outermost level.
        var next = levels[Math.Clamp(index + (direction == "in" ? 1 : -1), 0, levels.Length - 1)];
        var center = CutMode ? CutStart + (CutEnd - CutStart) / 2 : PlaybackPosition;
        // The new window starts half a span before the centre, so it stays centred on the cut
        // midpoint or the playback head.
        TimelineRangeChanged(center - TimeSpan.FromHours(next / 2), next);
    }

    [RelayCommand]
    private async Task OpenExportSheetAsync()
    {
        // These are the same conditions the cut UI checks, repeated here in case the command is
        // invoked directly.
        if (!CutMode || !CanExportRole || !ExportLicensed) return;
        ExportJobsOpen = false; ExportSheetOpen = true; ModuleError = ModuleMessage = null;
        RefreshExportAudio();
        if (ExportToMelbelia) LoadExportMelbeliaRecipientsAsync();
        await RefreshUsbAsync();
    }

    [RelayCommand] private void CloseExportSheet() { ExportSheetOpen = false; ModuleError = ModuleMessage = null; }
    [RelayCommand]
    private async Task ToggleExportJobsAsync()
    {
        // The export sheet and the jobs panel are never open together.
        ExportSheetOpen = false; ExportJobsOpen = !ExportJobsOpen; ModuleError = ModuleMessage = null;
        if (ExportJobsOpen) { await RefreshModulesAsync(); await RefreshUsbAsync(); }
    }

    [RelayCommand]
    private Task RefreshUsbAsync() => ModuleAction(async ct =>
    {
        // Returns before touching UsbDevices, so in the browser or without the license or role the
        // drive list stays as it was.
        if (IsBrowser || !ExportLicensed || !CanExportRole) return;
        var found = await Agent.GetUsbAsync(ct);
        // The selected drive's name is saved so the same drive is reselected after the rebuild.
        // Otherwise the first drive is chosen, or none if the list is empty.
        var selected = SelectedUsb?.Name;
        UsbDevices.Clear();
        foreach (var d in found) UsbDevices.Add(new(d));
        SelectedUsb = UsbDevices.FirstOrDefault(s => s.Name == selected) ?? UsbDevices.FirstOrDefault();
        // NotifyModules is called so that UsbReason and the related labels reflect the new drive
        // count.
        NotifyModules();
    });
}
