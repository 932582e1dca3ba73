/*
 * Drives a network-map screen of switches and cameras from a topology report that the agent client
 * fetches repeatedly. SetActive starts or stops one background poll loop, which loads the
 * configured switch list once, then fetches the report every 3 seconds while a scan runs and every
 * 30 seconds otherwise. Each report goes through Apply, which fills the summary cards, refreshes
 * the switch rows and rebuilds the detail panel for the key in SelectedKey. Commands add, remove
 * and scan switches, change a camera's kind, and build an SNMP setup guide with a random read-only
 * community string. Each command that changes something on the agent writes failures to Notice
 * rather than throwing.
 */
using Avalonia.Data.Converters;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// نقشه سوییچ‌ها و دوربین‌ها در یک صفحه. همه‌چیز از گزارش دستگاه (GetTopologyAsync)
/// می‌آید و هر چند ثانیه خوانده می‌شود.
/// </summary>
public sealed partial class TopologyReportViewModel : ObservableObject
{
    /// <summary>
    /// Every fetch, save, scan and removal goes through this client.
    /// </summary>
    private readonly AgentClient agent;
    /// <summary>
    /// Checked on each SetActive call, so polling never starts when it returns false, even when the
    /// screen is shown.
    /// </summary>
    private readonly Func<bool> isAdmin;
    /// <summary>
    /// The running poll loop's cancellation source, or null when no loop runs; ScanAsync and
    /// AddSwitchAsync restart polling only when this is non-null.
    /// </summary>
    private CancellationTokenSource? _poll;
    /// <summary>
    /// One row for each switch address from the agent's saved settings, rebuilt by
    /// LoadSwitchesAsync and filled in from each report by UpdateSwitchRows.
    /// </summary>
    public ObservableCollection<TopologySwitchRow> Switches { get; } = [];

    [ObservableProperty] private bool _loaded;
    [ObservableProperty] private string _notice = "";
    /// <summary>
    /// Recomputed through OnNoticeChanged, since a computed property raises no change event of its
    /// own.
    /// </summary>
    public bool HasNotice => Notice.Length > 0;
    [ObservableProperty] private TopologyReport? _report;
    [ObservableProperty] private string? _selectedKey;
    public ObservableCollection<DetailFact> Facts { get; } = [];

    /// <summary>
    /// The keys must match the kind strings the agent accepts; choosing one while a camera is
    /// selected saves it at once through OnSelectedKindChanged.
    /// </summary>
    public IReadOnlyList<KindChoice> Kinds { get; } =
    [
        new KindChoice("auto", "خودکار (از روی مدل)"),
        new KindChoice("bullet", "بولت"),
        new KindChoice("dome", "دام"),
        new KindChoice("ptz", "اسپید دام (چرخان)"),
        new KindChoice("turret", "تورت"),
        new KindChoice("fisheye", "فیش\u200Cآی (۳۶۰ درجه)"),
    ];

    [ObservableProperty] private string _scannedText = "";
    [ObservableProperty] private bool _scanning;
    [ObservableProperty] private string _deviceAddress = "";
    [ObservableProperty] private string _switchCount = "—";
    [ObservableProperty] private string _switchNote = "";
    [ObservableProperty] private string _placedCount = "—";
    [ObservableProperty] private string _placedNote = "";
    [ObservableProperty] private string _powerTotal = "—";
    [ObservableProperty] private string _powerNote = "";
    [ObservableProperty] private string _downCount = "—";
    [ObservableProperty] private string _downNote = "";

    // جزئیات مورد انتخاب‌شده
    [ObservableProperty] private bool _hasSelection;
    [ObservableProperty] private bool _cameraSelected;
    [ObservableProperty] private bool _switchSelected;
    [ObservableProperty] private string _detailTitle = "";
    [ObservableProperty] private string _detailSub = "";
    [ObservableProperty] private string _detailKind = "bullet";
    [ObservableProperty] private string _pathText = "";
    /// <summary>
    /// The camera shown in the detail panel, or null when no camera is selected; SetKindAsync reads
    /// its channel.
    /// </summary>
    private TopologyCamera? _camera;
    [ObservableProperty] private KindChoice? _selectedKind;
    /// <summary>
    /// Set only while UpdateDetail resets SelectedKind, so that resetting the picker does not send
    /// a kind change to the agent.
    /// </summary>
    private bool _applyingKind;

    public TopologyReportViewModel(AgentClient agent, Func<bool> isAdmin)
    {
        this.agent = agent;
        this.isAdmin = isAdmin;
    }

    partial void OnNoticeChanged(string value) => OnPropertyChanged(nameof(HasNotice));
    partial void OnSelectedKeyChanged(string? value) => UpdateDetail();
    /// <summary>
    /// GuideCommands is built from GuideAddress, so its binding is refreshed whenever the address
    /// changes.
    /// </summary>
    partial void OnGuideAddressChanged(string value) => OnPropertyChanged(nameof(GuideCommands));
    partial void OnSelectedKindChanged(KindChoice? value)
    {
        // Ignores changes made by UpdateDetail itself, a cleared picker and a picker change with
        // no camera selected.
        if (_applyingKind || value == null || _camera == null) return;
        // Fire-and-forget; SetKindAsync catches its own errors and shows them in Notice.
        _ = SetKindAsync(_camera.Channel, value.Key);
    }

    // کدهای راه‌اندازی سوئیچ
    public string SuggestedCommunity { get; } = NewCommunityText();
    [ObservableProperty] private string _guideAddress = "<آدرس دستگاه>";
    [ObservableProperty] private bool _guideOpen;
    [ObservableProperty] private string _copyText = "کپی دستورها";
    [RelayCommand] private void ToggleGuide() => GuideOpen = !GuideOpen;
    [RelayCommand]
    private async Task CopyGuideAsync()
    {
        // The button label changes to a confirmation for two seconds and then reverts; nothing
        // stops overlapping clicks from each running their own timer.
        await ClipboardText.CopyAsync(GuideCommands);
        CopyText = "کپی شد";
        await Task.Delay(2000);
        CopyText = "کپی دستورها";
    }
    /// <summary>
    /// Copies the generated string into the add-switch form, so the switch added matches the
    /// community in the guide commands.
    /// </summary>
    [RelayCommand] private void UseSuggested() => NewCommunity = SuggestedCommunity;
    public string GuideCommands =>
        "enable\nconfigure terminal\nip access-list standard GALLENIA-SNMP\n permit host " + GuideAddress +
        "\n exit\nsnmp-server community " + SuggestedCommunity + " RO GALLENIA-SNMP\nend\nwrite memory";

    /// <summary>
    /// Makes the suggested community from 18 random bytes, each taken modulo the 56-character
    /// alphabet, behind a fixed three-letter prefix, giving 21 characters. For example byte 200
    /// gives 200 % 56 = 32, which is 'J'. The alphabet leaves out l, o, I, O, 0 and 1.
    /// </summary>
    private static string NewCommunityText()
    {
        var bytes = RandomNumberGenerator.GetBytes(18);
        const string alphabet = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        return "ptk" + new string(bytes.Select(b => alphabet[b % alphabet.Length]).ToArray());
    }

    [ObservableProperty] private bool _hasSwitches;
    [ObservableProperty] private string _newAddress = "";
    [ObservableProperty] private string _newCommunity = "";

    /// <summary>
    /// Bound to the guide toggle: an up arrow when the guide is open, a down arrow when it is
    /// closed.
    /// </summary>
    public static readonly IValueConverter OpenMark = new FuncValueConverter<bool, string>(open => open ? "▲" : "▼");

    /// <summary>
    /// Any kind not listed, "auto" among them, shows the bullet label.
    /// </summary>
    public static string KindName(string kind) => kind switch
    {
        "dome" => "دام",
        "ptz" => "اسپید دام (چرخان)",
        "turret" => "تورت",
        "fisheye" => "فیش\u200Cآی (۳۶۰ درجه)",
        _ => "بولت",
    };

    /// <summary>
    /// Always cancels and disposes any running loop first, so at most one loop runs. Calling with
    /// true restarts polling from the beginning, which ScanAsync and AddSwitchAsync rely on to get
    /// the fast interval straight away.
    /// </summary>
    public void SetActive(bool active)
    {
        _poll?.Cancel();
        _poll?.Dispose();
        _poll = null;
        if (!active || !isAdmin()) return;
        _poll = new CancellationTokenSource();
        _ = PollAsync(_poll.Token);
    }

    private async Task PollAsync(CancellationToken ct)
    {
        // A failed switch-list load is ignored so the report loop still runs; the when filter lets
        // it propagate only once cancellation has been requested.
        try { await LoadSwitchesAsync(ct); }
        catch (Exception) when (!ct.IsCancellationRequested) { }
        while (!ct.IsCancellationRequested)
        {
            try
            {
                var report = await agent.GetTopologyAsync(ct);
                // Stops here so that a report arriving after deactivation is not applied.
                if (ct.IsCancellationRequested) break;
                if (report == null)
                {
                    Notice = "سرویس دستگاه هنوز این گزارش را ندارد؛ دستگاه را به\u200Cروزرسانی کنید.";
                }
                else
                {
                    // Clears only the "service lacks this report" notice, which starts with that
                    // prefix, and keeps it while both the view model and the report say a scan is
                    // running. Any other notice, such as an error from a command, stays on screen.
                    if (!Scanning || !report.Scanning)
                        Notice = Notice.StartsWith("سرویس", StringComparison.Ordinal) ? "" : Notice;
                    Apply(report);
                }
                // Set after failures too, so the screen leaves its loading state even when the
                // first fetch fails.
                Loaded = true;
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested) { break; }
            catch (AgentApiException ex) { Notice = ex.Message; Loaded = true; }
            catch (Exception) { Notice = "دریافت نقشه انجام نشد؛ دوباره تلاش می\u200Cشود."; Loaded = true; }
            // در حین بررسی هر ۳ ثانیه، در غیر این صورت هر ۳۰ ثانیه.
            try { await Task.Delay(Scanning ? 3000 : 30000, ct); }
            catch (OperationCanceledException) { break; }
        }
    }

    private async Task LoadSwitchesAsync(CancellationToken ct)
    {
        // Rebuilds the rows from scratch, so removed switches disappear and new ones appear; if a
        // report is already loaded the new rows are filled at once instead of waiting for the next
        // poll.
        var settings = await agent.GetTopologySwitchesAsync(ct);
        Switches.Clear();
        foreach (var setting in settings)
            Switches.Add(new TopologySwitchRow(this, setting.Address));
        HasSwitches = Switches.Count > 0;
        if (Report is { } r) UpdateSwitchRows(r);
    }

    /// <summary>
    /// Values of 10 or more are rounded to whole numbers, smaller ones keep at most one decimal:
    /// 12.6 becomes "13", 3.2 stays "3.2", 4.0 becomes "4". Outside English the decimal point
    /// becomes the Arabic decimal separator before the digits are localised.
    /// </summary>
    internal static string Num(double v)
    {
        var text = v.ToString(v >= 10 ? "0" : "0.#", CultureInfo.InvariantCulture);
        return Loc.Digits(PersianDisplay.Digits(Loc.Language == "en" ? text : text.Replace('.', '٫')));
    }

    /// <summary>
    /// Converts the digits of an integer for display.
    /// </summary>
    internal static string Count(int n) => PersianDisplay.Digits(n.ToString(CultureInfo.InvariantCulture));

    /// <summary>
    /// 2500 gives "2.5" gigabit, 100 gives "100" megabit; null, zero and negative speeds show a
    /// dash.
    /// </summary>
    internal static string Speed(int? mbps)
    {
        if (mbps is >= 1000) return Num(mbps.Value / 1000d) + " " + Loc.T("گیگابیت");
        if (mbps is not > 0) return "—";
        return Num(mbps.Value) + " " + Loc.T("مگابیت");
    }

    public void Apply(TopologyReport r)
    {
        Scanning = r.Scanning;
        Report = r;
        // Keeps the previous address when the report lists none; the first address feeds the setup
        // guide.
        if (r.DeviceAddresses is { Length: > 0 } addresses)
        {
            GuideAddress = addresses[0];
            DeviceAddress = string.Join("  ", addresses);
        }
        ScannedText = r.Scanning
            ? "در حال بررسی سوییچ\u200Cها…"
            : r.ScannedAt is { } at
                ? LicenseEntryRow.Translated(Loc.T("آخرین بررسی شبکه: ") +
                    Loc.Digits(PersianDisplay.Digits(at.ToLocalTime().ToString("HH:mm", CultureInfo.InvariantCulture))))
                : "هنوز بررسی نشده";

        // The card counts only switches that answer; the note shows how many do not.
        var reachable = r.Switches.Count(s => s.Reachable);
        SwitchCount = Count(reachable);
        SwitchNote = r.Switches.Length == 0
            ? "هنوز سوییچی اضافه نشده"
            : reachable == r.Switches.Length
                ? "همه جواب می\u200Cدهند"
                : PersianDisplay.Digits($"{r.Switches.Length - reachable} سوییچ جواب نمی\u200Cدهد");

        // A camera counts as placed when the report names its switch.
        var placed = r.Cameras.Count(c => c.Switch != null);
        PlacedCount = Count(placed);
        PlacedNote = PersianDisplay.Digits($"از {r.Cameras.Length} دوربین");

        // Cameras without a reading add 0 to the sum; the total shows a dash only when no camera
        // reports power at all.
        var watts = r.Cameras.Sum(c => c.PowerWatts ?? 0);
        PowerTotal = r.Cameras.Any(c => c.PowerWatts.HasValue) ? Num(watts) : "—";
        PowerNote = r.Cameras.Any(c => c.PowerWatts.HasValue) ? "برای هر دوربین جدا" : "سوییچ مصرف برق را اعلام نکرد";

        // Only an explicit false counts as down; a camera whose link state is unknown (null) is
        // not counted.
        var down = r.Cameras.Where(c => c.LinkUp == false).ToArray();
        DownCount = Count(down.Length);
        DownNote = down.Length switch
        {
            0 => "کابل همهٔ دوربین\u200Cها وصل است",
            1 => LicenseEntryRow.Translated(string.Format(Loc.T("«{0}» · پورت {1}"),
                Embed(down[0].Name), Count(down[0].PortNumber ?? 0))),
            _ => PersianDisplay.Digits($"{down.Length} دوربین"),
        };

        UpdateSwitchRows(r);
        UpdateDetail();
    }

    /// <summary>
    /// Matches rows to report entries by address; a row whose switch is missing from the report
    /// receives null.
    /// </summary>
    private void UpdateSwitchRows(TopologyReport r)
    {
        foreach (var row in Switches)
            row.Update(r.Switches.FirstOrDefault(x => x.Address == row.Address));
    }

    /// <summary>
    /// Clears every piece of detail state before matching SelectedKey, so a key that no longer
    /// matches anything in a fresh report hides the panel instead of leaving stale facts.
    /// </summary>
    private void UpdateDetail()
    {
        var r = Report;
        Facts.Clear();
        _camera = null;
        CameraSelected = SwitchSelected = false;
        if (r == null || SelectedKey == null)
        {
            HasSelection = false;
            return;
        }

        // Camera keys are "cam:" followed by the camera id in the "D" Guid format; switch keys are
        // "sw:" followed by the switch address.
        if (SelectedKey.StartsWith("cam:", StringComparison.Ordinal)
            && r.Cameras.FirstOrDefault(x => "cam:" + x.CameraId.ToString("D") == SelectedKey) is { } c)
        {
            _camera = c;
            CameraSelected = true;
            DetailTitle = LicenseEntryRow.Translated(c.Name);
            DetailKind = c.Kind;
            DetailSub = LicenseEntryRow.Translated(Loc.T(KindName(c.Kind)) +
                (c.Model is { Length: > 0 } model ? " · " + Bidi.Ltr(model) : ""));
            var sw = r.Switches.FirstOrDefault(s => s.Address == c.Switch);
            Facts.Add(new DetailFact("آدرس", Bidi.Ltr(c.Host), true));
            // Falls back to the raw switch address, or to a not-found text when the camera has no
            // switch.
            Facts.Add(new DetailFact("وصل به سوییچ", sw != null ? LicenseEntryRow.Translated(sw.Name) : c.Switch ?? "پیدا نشد", false));
            if (c.PortNumber is { } port)
                Facts.Add(new DetailFact("پورت", Count(port), false));
            Facts.Add(new DetailFact("سرعت کابل", c.LinkUp == false ? "کابل قطع است" : Speed(c.SpeedMbps), false));
            Facts.Add(new DetailFact("مصرف برق", c.PowerWatts is { } w
                ? w > 0 ? Num(w) + " " + Loc.T("وات") : "از سوییچ برق نمی\u200Cگیرد"
                : "—", false));
            // Explains a missing placement: either the camera's hardware address is unknown, or no
            // switch reports seeing it.
            if (c.Switch == null)
                Facts.Add(new DetailFact("چرا پیدا نشد", c.Mac == null
                    ? "دستگاه نشانی سخت\u200Cافزاری دوربین را نمی\u200Cداند"
                    : "هیچ\u200Cکدام از سوییچ\u200Cها این دوربین را نمی\u200Cبیند", false));
            PathText = PathOf(r, c.Switch, c.Name);
            // Clears the picker under the guard so that selecting a camera never triggers a save.
            _applyingKind = true;
            SelectedKind = null;
            _applyingKind = false;
            HasSelection = true;
            return;
        }

        if (SelectedKey.StartsWith("sw:", StringComparison.Ordinal)
            && r.Switches.FirstOrDefault(w => "sw:" + w.Address == SelectedKey) is { } s)
        {
            SwitchSelected = true;
            DetailTitle = LicenseEntryRow.Translated(s.Name);
            DetailSub = LicenseEntryRow.Translated((s.Model != null ? Bidi.Ltr(s.Model) + " · " : "") + Bidi.Ltr(s.Address));
            Facts.Add(new DetailFact("وضعیت", s.Reachable ? "جواب می\u200Cدهد" : s.Error ?? "جواب نمی\u200Cدهد", false));
            Facts.Add(new DetailFact("پورت\u200Cهای وصل", PersianDisplay.Digits($"{s.Ports.Count(p => p.Up)} از {s.Ports.Length}"), false));
            Facts.Add(new DetailFact("دوربین\u200Cها", Count(r.Cameras.Count(y => y.Switch == s.Address)), false));
            // Uses only the first link that touches this switch, naming whichever end is not this
            // switch.
            var up = r.Links.FirstOrDefault(l => l.From == s.Address || l.To == s.Address);
            Facts.Add(new DetailFact("اتصال به سوییچ دیگر", up != null
                ? LicenseEntryRow.Translated((up.From == s.Address
                    ? up.ToName ?? up.To
                    : r.Switches.FirstOrDefault(x => x.Address == up.From)?.Name ?? up.From) + " · " + Speed(up.SpeedMbps))
                : "—", false));
            if (s.PowerBudgetWatts is { } budget)
                Facts.Add(new DetailFact("مصرف برق", LicenseEntryRow.Translated(string.Format(Loc.T("{0} از {1} وات"),
                    Num(s.PowerUsedWatts ?? 0), Num(budget))), false));
            PathText = PathOf(r, s.Address, null);
            HasSelection = true;
            return;
        }

        HasSelection = false;
    }

    internal static string Embed(string name) => Loc.IsRtl ? name : Bidi.Ltr(name);

    /// <summary>مسیر از دوربین یا سوییچ، از راه پیوند سوییچ‌ها، تا سوییچی که خود دستگاه به آن وصل است.</summary>
    private string PathOf(TopologyReport r, string? start, string? cameraName)
    {
        var parts = new List<string>();
        if (cameraName != null) parts.Add(Embed(cameraName));
        var seen = new HashSet<string>();
        var at = start;
        while (at != null && seen.Add(at))
        {
            parts.Add(Embed(r.Switches.FirstOrDefault(s => s.Address == at)?.Name ?? at));
            if (at == r.DeviceSwitch) break;
            at = r.Links
                .Where(l => l.From == at || l.To == at)
                .Select(l => l.From == at ? l.To : l.From)
                .FirstOrDefault(o => !seen.Contains(o) && r.Switches.Any(s => s.Address == o));
        }
        parts.Add(Loc.T("پاتیکا"));
        // The arrow direction follows the reading direction of the UI.
        return LicenseEntryRow.Translated(string.Join(Loc.IsRtl ? " ← " : " → ", parts));
    }

    private async Task SetKindAsync(int channel, string kind)
    {
        try
        {
            // Uses no cancellation token, so the save and the follow-up fetch finish even if the
            // screen is deactivated; applying the fresh report updates the map and the detail
            // panel.
            await agent.SetCameraKindAsync(channel, kind, default);
            var r = await agent.GetTopologyAsync(default);
            if (r != null) Apply(r);
        }
        catch (AgentApiException ex) { Notice = ex.Message; }
        catch (Exception) { Notice = "ذخیره نشد؛ دوباره امتحان کنید."; }
    }

    // ----- تنظیم -----
    [ObservableProperty] private double _zoom = 1;
    [ObservableProperty] private bool _showFlow = true;
    [ObservableProperty] private bool _showPower = true;

    /// <summary>
    /// Steps by 0.15 within 0.5 to 2, rounding to two decimals so repeated steps do not drift: from
    /// 1, ten steps in reach 2.05 and are clamped to 2.
    /// </summary>
    [RelayCommand] private void ZoomIn() => Zoom = Math.Min(2, Math.Round(Zoom + 0.15, 2));
    [RelayCommand] private void ZoomOut() => Zoom = Math.Max(0.5, Math.Round(Zoom - 0.15, 2));
    [RelayCommand] private void ToggleFlow() => ShowFlow = !ShowFlow;
    [RelayCommand] private void TogglePower() => ShowPower = !ShowPower;
    /// <summary>
    /// Clearing the key hides the detail panel through OnSelectedKeyChanged.
    /// </summary>
    [RelayCommand] private void ClearSelection() => SelectedKey = null;

    // ----- سوییچ‌ها -----
    [RelayCommand]
    private async Task ScanAsync()
    {
        try
        {
            await agent.ScanTopologyAsync(default);
            // Marks a scan locally before any report confirms it, so the next poll uses the
            // 3-second interval.
            Scanning = true; ScannedText = "در حال بررسی سوییچ\u200Cها…"; Notice = "";
        }
        catch (AgentApiException ex) { Notice = ex.Message; }
        catch (Exception) { Notice = "انجام نشد؛ دوباره امتحان کنید."; }
        // خواندن از نو شروع می‌شود تا در حین بررسی هر ۳ ثانیه تکرار شود.
        if (_poll != null) SetActive(true);
    }

    [RelayCommand]
    private async Task AddSwitchAsync()
    {
        var address = NewAddress.Trim();
        var community = NewCommunity.Trim();
        // Both fields are trimmed before the check, so blank or space-only input saves nothing.
        if (address.Length == 0 || community.Length == 0)
        {
            Notice = "آدرس سوییچ و رمز خواندن آن را وارد کنید."; return;
        }
        try
        {
            // Digits in both fields are converted to ASCII first, so an address typed with Persian
            // digits is saved in ASCII form.
            await agent.SaveTopologySwitchAsync(new TopologySwitchSetting(AsciiDigits(address), AsciiDigits(community), false), default);
            NewAddress = ""; NewCommunity = ""; Notice = "";
            // The switch list is reloaded before scanning is marked, so the new row exists when
            // the next report arrives.
            await LoadSwitchesAsync(CancellationToken.None);
            Scanning = true; ScannedText = "در حال بررسی سوییچ\u200Cها…";
            if (_poll != null) SetActive(true);
        }
        catch (AgentApiException ex) { Notice = ex.Message; }
        catch (Exception) { Notice = "ذخیره نشد؛ دوباره امتحان کنید."; }
    }
    // رقم‌های فارسی و عربی به رقم لاتین برگردانده می‌شوند.
    private static string AsciiDigits(string value) => new(value.Select(c =>
        c is >= '\u06f0' and <= '\u06f9' ? (char)('0' + c - '\u06f0') :
        c is >= '\u0660' and <= '\u0669' ? (char)('0' + c - '\u0660') : c).ToArray());

    /// <summary>
    /// Reloads the list so the row disappears at once, then asks for a new scan; unlike
    /// AddSwitchAsync it does not restart polling, so the next report comes on the loop's current
    /// schedule.
    /// </summary>
    internal async Task RemoveSwitchAsync(string address)
    {
        try
        {
            await agent.RemoveTopologySwitchAsync(address, default);
            await LoadSwitchesAsync(CancellationToken.None);
            await agent.ScanTopologyAsync(default);
        }
        catch (AgentApiException ex) { Notice = ex.Message; }
        catch (Exception) { Notice = "انجام نشد؛ دوباره امتحان کنید."; }
    }
}
