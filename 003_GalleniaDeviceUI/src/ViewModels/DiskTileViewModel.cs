using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

// One disk's card: a tile joins a disk's recording volume, network share, "being added"
// entry or system disk into one unit for the UI.
public sealed partial class DiskTileViewModel : ObservableObject
{
    public string Key { get; }
    public DiskCardViewModel? Volume { get; private set; }
    public NetworkDiskRowViewModel? Net { get; private set; }
    public NewDiskViewModel? New { get; private set; }
    public DiskInfo? SystemDisk { get; private set; }
    public DiskHealthViewModel? HealthView { get; private set; }

    // The expander's state lives on the tile, not in the view: the tile — and so the
    // open part — stays put when its entry is re-sorted into a new slot.
    [ObservableProperty] private bool _expanded;

    public DiskTileViewModel(string key, DiskCardViewModel? volume, NetworkDiskRowViewModel? net,
        NewDiskViewModel? @new, DiskInfo? system)
    {
        Key = key;
        SetSources(volume, net, @new, system);
    }

    /// <summary>
    /// A joined fingerprint always holds its "|" separators and so is never empty, so the first
    /// Refresh always raises.
    /// </summary>
    private string _shown = "";
    /// <summary>
    /// Starts apart from the empty key that a network or diskless tile gets, so the first Refresh
    /// always decides HealthView.
    /// </summary>
    private string _healthKey = "\0";

    // Points the tile at the latest sources for its disk and raises once, from its own
    // subscription to their property changes, so only *shown* values cause a refresh.
    internal void SetSources(DiskCardViewModel? volume, NetworkDiskRowViewModel? net,
        NewDiskViewModel? @new, DiskInfo? system)
    {
        // Only Net and New are followed. A change inside Volume or SystemDisk reaches the tile
        // only through another SetSources call. The reference checks keep a source that is passed
        // again from being subscribed twice.
        if (!ReferenceEquals(net, Net))
        {
            if (Net != null) Net.PropertyChanged -= OnSourceChanged;
            if (net != null) net.PropertyChanged += OnSourceChanged;
        }
        if (!ReferenceEquals(@new, New))
        {
            if (New != null) New.PropertyChanged -= OnSourceChanged;
            if (@new != null) @new.PropertyChanged += OnSourceChanged;
        }
        // The properties are assigned only after the handlers move, because the unsubscribe steps
        // above read the old Net and New.
        Volume = volume;
        Net = net;
        New = @new;
        SystemDisk = system;
        Refresh();
    }

    // Called when the tile leaves the UI: stops following its sources.
    internal void Detach()
    {
        // The sources are left in place. A later SetSources with these same instances sees equal
        // references and does not subscribe again.
        if (Net != null) Net.PropertyChanged -= OnSourceChanged;
        if (New != null) New.PropertyChanged -= OnSourceChanged;
    }

    private void OnSourceChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        => Refresh();

    private void Refresh()
    {
        var disk = Disk;
        // A network tile or a tile with no disk gets the empty key, so its HealthView goes to null
        // once and stays null.
        var healthKey = !IsNetwork && disk != null ? DiskHealthViewModel.Fingerprint(disk) : "";
        if (healthKey != _healthKey)
        {
            _healthKey = healthKey;
            // A new DiskHealthViewModel is built only when the disk's health fingerprint changes.
            // Between changes the same instance keeps serving the badge and the details.
            HealthView = !IsNetwork && disk?.Health != null
                ? new DiskHealthViewModel(disk.Health)
                : null;
        }
        // UsagePercent enters the fingerprint at one decimal. A move from 42.31 to 42.34 reads
        // "42.3" both times and raises nothing.
        var shown = Fingerprint();
        if (shown == _shown) return; // nothing the user sees changed
        _shown = shown;
        // One "everything changed" notification: the display is a small graph of
        // derived values, so naming them all is more code and no less coupling.
        OnPropertyChanged(string.Empty);
    }

    // Exactly the values the tile binds — a DataTemplate compiles its {Binding}s, so
    // this list is written out by hand and must move with the XAML.
    private string Fingerprint() => string.Join("|",
        Title, Subtitle, Kind, TotalText, UsedText, FreeText, UsagePercent.ToString("0.0", CultureInfo.InvariantCulture),
        StateText, StateOk, StateWarn, StateBad, IsRecording, IsSystem, ChannelsChip, ChannelsText, RetentionText,
        OldestText, NewestText, _healthKey, SmartOnlyText,
        Net?.Info.Adapter, Net?.Info.Role, Net?.Info.Direct, PathLatency, Net?.Info.FtpMode, Net?.Info.PathMode,
        Net?.Info.PrimaryAdapter, Net?.Info.FailoverAdapter, Net?.Info.Username, Net?.Info.Domain,
        OnFailover, FailoverText, PendingText, LowSpace, Error, Net?.Busy, Net?.ConfirmingRemove, Net?.CanManage,
        New?.ContentSummary, New?.ContentDetails, New?.CanPrepare);

    /// <summary>
    /// This generates ToggleDetailsCommand for the card's header to bind.
    /// </summary>
    [RelayCommand]
    private void ToggleDetails() => Expanded = !Expanded;

    // ---- identity ----------------------------------------------------------------

    // The first whose `is null` is false has found its disk: a mounted volume brings
    // the informations the raw device does not know, and so on down the chain.
    public DiskInfo? Disk => Volume?.Disk ?? New?.Info ?? SystemDisk;
    /// <summary>
    /// A disk counts as network if it has a share row or if the device reports an smb or ftp
    /// transport.
    /// </summary>
    public bool IsNetwork => Net is not null || Disk?.Transport is "smb" or "ftp";
    public bool IsNew => New is not null;

    // ---- the drawing: one kind, one shape: network is a globe, a disk a drive ---

    public bool IsRecording => Volume is not null || Net is not null;
    public bool IsSystem => Disk?.IsSystemDisk ?? false;
    /// <summary>
    /// The order matters. USB is tested before NVMe, so an NVMe drive in a USB enclosure shows as
    /// usb. Only Rotational equal to false gives ssd, and anything else falls to hdd.
    /// </summary>
    public string Kind => IsNetwork
        ? ((Net is { } net ? net.IsFtp : Disk?.Transport == "ftp") ? "ftp" : "smb")
        : (Disk is null ? "disk"
            : Disk is { IsUsb: true } or { Transport: "usb" } ? "usb"
            : Disk.Transport == "nvme" ? "nvme"
            : Disk.Transport == "container" ? "disk"
            : (Disk is { Rotational: false } ? "ssd" : "hdd"));

    /// <summary>
    /// "disk" maps to the empty label, so HasKindText is false and no kind chip is drawn.
    /// </summary>
    public string KindText => Kind switch
    {
        "ftp" => "FTP", // protocol names stay Latin, the set and the disks too
        "smb" => "SMB",
        "usb" => "USB",
        "nvme" => "NVMe",
        "hdd" => "HDD",
        "ssd" => "SSD",
        _ => "",
    };
    public bool HasKindText => KindText.Length > 0;
    /// <summary>
    /// A "disk" still draws the drive shape, the same one as hdd.
    /// </summary>
    public bool IconHdd => Kind is "hdd" or "disk";
    public bool IconSsd => Kind is "ssd" or "nvme";
    public bool IconUsb => Kind == "usb";
    public bool IconNetwork => IsNetwork;

    public string Title =>
        Net?.Name ?? Volume?.Model ?? New?.Model ?? Bidi.Ltr(SystemDisk?.Model ?? SystemDisk?.Path ?? "");
    public string Subtitle =>
        Net?.Address ?? Volume?.Path ?? New?.Path ?? Bidi.Ltr(SystemDisk?.Path ?? "");

    // ---- capacity: a volume knows its filesystem, a share does too, else the device ----

    private (long Total, long Used, long Free)? Space => Volume is not null
        ? (Volume.Volume.Total, Volume.Volume.Used, Volume.Volume.Free)
        : Net is { Connected: true, Info.TotalBytes: > 0 } n
            ? (n.Info.TotalBytes, System.Math.Max(0L, n.Info.TotalBytes - n.Info.FreeBytes), n.Info.FreeBytes)
            : null;

    public bool HasUsage => Space is not null;
    public bool NoUsage => !HasUsage;
    /// <summary>
    /// The product is computed in double, so large byte counts cannot overflow long. For example,
    /// 250 GB used of 1000 GB gives 25.0, and the sweep is 90°. A total of zero gives 0.
    /// </summary>
    public double UsagePercent => Space is var (total, used, _) && total > 0
        ? System.Math.Clamp(used * 100.0 / total, 0.0, 100.0) : 0;
    // Sweep stops just short of a full circle: an arc that closes on itself draws nothing.
    public double UsageSweep => System.Math.Min(359.9, UsagePercent * 3.6);
    public string UsagePercentText => PersianDisplay.Digits($"{UsagePercent:0}٪");
    /// <summary>
    /// The fallback order is filesystem space, then the size of the entry being added, then the raw
    /// size of the system disk, and otherwise a dash.
    /// </summary>
    public string TotalText => Space is { } s ? PersianDisplay.Size(s.Total) : (New is { } n ? n.Size : (SystemDisk is { } d ? PersianDisplay.Size(d.SizeBytes) : "—"));
    public string UsedText => Space is { } s ? PersianDisplay.Size(s.Used) : "—";
    public string FreeText => Space is { } s ? PersianDisplay.Size(s.Free) : "—";
    public string CapacityNote => New is { } n ? n.ContentSummary
        : SystemDisk is not null ? "سیستم\u200Cعامل دستگاه"
        : Net is { Connected: false } ? "ظرفیت پس از اتصال نمایش داده می\u200Cشود"
        : "";

    // ---- state: the state is the line the user's eye needs — a yellow dot in a
    // corner was what it was, and was not seen ----

    public string StateText => Net is { } n
        ? (n.OnFailover ? "روی کارت جایگزین" : n.State)
        : (New != null ? "آمادهٔ افزودن" : "متصل");
    /// <summary>
    /// A tile with neither a share nor an entry being added is a mounted volume or system disk, and
    /// it reads as OK.
    /// </summary>
    public bool StateOk => Net is { } n ? n.Connected && !n.OnFailover : New is null;
    public bool StateWarn => Net is { } n && (n.OnFailover || n.Info.State == "connecting");
    public bool StateBad => Net?.Failed ?? false;
    /// <summary>
    /// Idle covers whatever is neither OK, warning nor bad. One example is a share that is
    /// disconnected without having failed.
    /// </summary>
    public bool StateIdle => !StateOk && !StateWarn && !StateBad;

    // ---- channels ----

    private IReadOnlyList<int> Channels => Volume?.Volume.RecordingChannels ?? [];
    public bool HasChannels => Channels.Count > 0;
    public string ChannelsChip => PersianDisplay.Digits($"{Channels.Count} کانال");
    public string ChannelsText => Volume?.Channels ?? "";
    public string RetentionText => Volume?.Retention ?? "";
    public string OldestText => Volume?.Oldest ?? "";
    public string NewestText => Volume?.Newest ?? "";
    public bool HasVolumeDetails => Volume is not null;

    // ---- health: SMART read where the device exposes it. The result is a fact, so
    // it is said plainly — "سالم" reads the same on every disk, a dot's colour did not ----

    // The kept assessment of a disk SMART cannot read from the rolling Health window
    // (hot-removed externals, or one configured while its old data is in the window).
    public bool HasHealthScore => HealthView?.HasScore ?? false;
    public string HealthBadgeText => HealthView?.PercentText ?? "";
    // The card's badge and the app's data listing must say the same degrees: the
    // listing's "دمای سختافزار" is the disk read sweep's latest recording, so the
    // card prefers the kept assessment's copy, else the raw disk's live one.
    public string HealthTemperature =>
        (IsNetwork ? null : HealthView?.Info?.TemperatureC ?? (int?)Disk?.TemperatureC) is int temperature
            ? PersianDisplay.Digits($"{temperature}°")
            : "";
    public bool HasHealthTemperature => HealthTemperature.Length > 0;
    public bool HealthGood => HealthView?.Good ?? false;
    /// <summary>
    /// A SMART FAILED verdict only warns when a kept assessment exists without a score.
    /// </summary>
    public bool HealthWarn => HealthView?.Warning == true || (HealthView is { HasScore: false } && SmartFailed);
    /// <summary>
    /// A SMART FAILED verdict counts as bad only when there is no kept assessment at all.
    /// </summary>
    public bool HealthBad => HealthView?.Bad == true || (HealthView is null && SmartFailed);
    public bool HealthDropped => HealthView?.HasDrop ?? false;
    /// <summary>
    /// Network tiles never take a SMART verdict, even if one is present on the disk.
    /// </summary>
    private bool SmartFailed => Disk is { SmartHealth: "FAILED" } && !IsNetwork;
    // Without a kept assessment, the disk's own SMART verdict is said plainly; any
    // other reading says nothing.
    public string SmartOnlyText => !IsNetwork && !HasHealthScore
        ? Disk?.SmartHealth switch
        {
            "PASSED" => "سالم",
            "FAILED" => "نیازمند بررسی",
            _ => "",
        }
        : "";
    public bool HasSmartOnly => SmartOnlyText.Length > 0;
    /// <summary>
    /// This is not gated on HasSmartOnly. The view must pair it with that flag.
    /// </summary>
    public bool SmartOnlyGood => Disk?.SmartHealth == "PASSED";
    public bool HasHealthBadge => HasHealthScore || HasSmartOnly;
    /// <summary>
    /// Without a kept assessment, the tooltip is the translated SMART sentence, which may be empty.
    /// </summary>
    public string HealthTip => HealthView is { } health
        ? string.Join("\n", new[]
        {
            // "Level – score", one line: the key named the statistic and the badge
            // beside it already is the score — two numbers for one thing.
            Loc.T("سلامت SMART") + ": " + health.PercentText + " – " + Loc.T(health.LevelText),
            health.HasScore ? health.Details : null,
            health.HasMessage ? health.Message : null,
            health.HasIssues ? health.Issues : null,
            health.HasDrop ? health.DropTitle : null,
            health.HasDrop ? health.DropCauses : null,
        }.Where(s => !string.IsNullOrWhiteSpace(s)))
        : Loc.T(SmartOnlyText);

    // The expanded section's own reading of the same readings the badge computed
    // — its wording is the level's, its lines the device's own readings.
    public bool HasHealthDetails => HealthView is not null;
    /// <summary>
    /// Without a score only the level word is shown, and it is empty when no assessment exists.
    /// </summary>
    public string HealthLevelLine => HealthView is { HasScore: true } health
        ? health.PercentText + " – " + Loc.T(health.LevelText)
        : Loc.T(HealthView?.LevelText ?? "");
    public string HealthDetailsText => HealthView is { } health
        ? string.Join("\n", new[] { health.HasScore ? health.Details : null,
            health.HasMessage ? health.Message : null, health.HasIssues ? health.Issues : null }
            .Where(s => !string.IsNullOrWhiteSpace(s)))
        : "";
    public bool HasHealthDetailsText => HealthDetailsText.Length > 0;
    public string HealthDropTitle => HealthView?.DropTitle ?? "";
    public string HealthDropCauses => HealthView?.DropCauses ?? "";

    // ---- network ----

    // Only the card's connection knows whether a password was accepted: the saved row
    // contains a password-shaped value in either case and never this fact.
    public string Account => Net?.Account ?? "";

    // How this disk is actually being reached, live: which adapter, what role it holds,
    // and what its route and latency are.
    public bool HasPath => Net?.HasPath ?? false;
    public string PathAdapter => Net?.PathAdapter ?? "";
    public string PathRole => Net?.PathRole ?? "";
    public bool HasPathRole => Net?.HasPathRole ?? false;
    public string PathRoute => Net?.PathRoute ?? "";
    public string PathLatency => Net?.PathLatency ?? "";
    public bool HasPathLatency => Net?.HasPathLatency ?? false;

    public bool IsFtp => Net?.IsFtp ?? false;
    public string ModeText => Net?.ModeText ?? "";
    public bool ManualRoute => Net?.ManualRoute ?? false;
    public string RouteText => Net?.RouteText ?? "";
    public bool OnFailover => Net?.OnFailover ?? false;
    public string FailoverText => Net?.FailoverText ?? "";
    public bool HasPending => Net?.HasPending ?? false;
    public string PendingText => Net?.PendingText ?? "";
    public bool LowSpace => Net?.LowSpace ?? false;
    public string LowSpaceText => Net?.LowSpaceText ?? "";
    public string? Error => Net?.Error;
    public bool HasError => Net?.HasError ?? false;
    public bool Busy => Net?.Busy ?? false;
    public bool ConfirmingRemove => Net?.ConfirmingRemove ?? false;
    public bool CanReconnect => Net?.CanReconnect ?? false;
    public bool CanEdit => Net?.CanEdit ?? false;
    public bool CanAskRemove => Net?.CanAskRemove ?? false;
    public bool HasNetDetails => Net is not null;

    // ---- being added ----

    public bool CanPrepare => New?.CanPrepare ?? false;
    public string ContentDetails => New?.ContentDetails ?? "";
    public bool HasContentDetails => New?.HasContentDetails ?? false;
    public string NewConnection => New?.Connection ?? "";
    public string NewSerial => New is { HasSerial: true } n ? n.Serial : "";
    public bool HasNewSerial => NewSerial.Length > 0;
}
