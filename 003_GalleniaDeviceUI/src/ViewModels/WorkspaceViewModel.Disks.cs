/*
 * Builds the disk tiles at the top of the recording page and runs the network-disk dialog. Reading
 * DiskTiles for the first time subscribes to Volumes, NewDisks and NetworkDisks. A burst of
 * changes in those lists then posts one SyncDiskTiles to the UI thread, which reorders the keyed
 * tiles in place and recomputes the storage totals. The dialog is filled by OpenNetworkDisk or
 * OpenEditNetworkDisk, turned into a request by BuildNetworkDiskRequest and sent through Agent to
 * test, add or update. NetworkDiskBusy blocks submitting and closing while a request runs, and
 * every add, update, reconnect or remove ends with a storage-inventory refresh whose failure is
 * swallowed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// فهرستِ کارت‌های بالای صفحهٔ ضبط: از فضاهای ضبط، هاردهای شبکه، هاردهای سیستم و هاردهای تازه ساخته می‌شود و
    /// با هر تغییرِ فهرست‌های سرچشمه دوباره هماهنگ می‌شود.
    /// </summary>
    public ObservableCollection<DiskTileViewModel> DiskTiles
    {
        get
        {
            // _diskTiles is null only on the first read, so the three handlers are attached once.
            // The sync runs at once so that the first caller gets filled tiles rather than an
            // empty list.
            if (_diskTiles is null)
            {
                _diskTiles = [];
                Volumes.CollectionChanged += QueueDiskTiles;
                NewDisks.CollectionChanged += QueueDiskTiles;
                NetworkDisks.CollectionChanged += QueueDiskTiles;
                SyncDiskTiles();
            }
            return _diskTiles;
        }
    }

    // چند تغییرِ پیاپی در فهرست‌های سرچشمه در یک نوبتِ رابط جمع می‌شوند
    private void QueueDiskTiles(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // While a sync is pending, further change events are dropped. The flag is cleared before
        // syncing, so a change raised during the sync queues a fresh pass instead of being lost.
        if (_diskTilesQueued)
            return;
        _diskTilesQueued = true;
        Dispatcher.UIThread.Post(() =>
        {
            _diskTilesQueued = false;
            SyncDiskTiles();
        });
    }

    private void SyncDiskTiles()
    {
        // Nothing to do until DiskTiles has been read once.
        var tiles = _diskTiles;
        if (tiles is null)
            return;
        // The desired tiles, in display order: plain volumes, then network disks, then unused
        // system disks, then new disks. Each tile is identified by a prefixed key, and the
        // existing tiles are matched against these keys.
        var wanted = new List<(string Key, DiskCardViewModel? Volume, NetworkDiskRowViewModel? Network,
                               NewDiskViewModel? New, DiskInfo? System)>();
        // A volume backed by a network disk is skipped here and emitted in the next loop with the
        // same "vol:" key, paired with its network row. For example, with volumes A and B and a
        // network disk on B, A comes from this loop and B from the next.
        foreach (var card in Volumes.Where(v => !NetworkDisks.Any(n => n.Info.VolumeId == v.Volume.VolumeId)))
            wanted.Add(("vol:" + card.Volume.VolumeId, card, null, null, null));
        foreach (var net in NetworkDisks)
            wanted.Add(("vol:" + net.Info.VolumeId,
                Volumes.FirstOrDefault(v => v.Volume.VolumeId == net.Info.VolumeId), net, null, null));
        // A null inventory counts as empty. License dongles are hidden, and so is any system disk
        // whose Path equals a volume's RawDiskPath, because that volume already has a tile.
        foreach (var disk in (_storageInventory ?? []).Where(d => d.IsSystemDisk && !d.IsLicenseDongle
            && !Volumes.Any(v => v.RawDiskPath == d.Path)))
            wanted.Add(("sys:" + disk.Path, null, null, null, disk));
        // Path and serial together form the key, so two new disks on the same path with different
        // serials get separate tiles.
        foreach (var n in NewDisks)
            wanted.Add(("new:" + n.Info.Path + "|" + n.Info.Serial, null, null, n, null));
        // Tiles whose keys are gone are detached and then removed. The ToArray snapshot is needed
        // because removing from the collection while enumerating it would throw.
        foreach (var tile in tiles.Where(t => wanted.All(w => w.Key != t.Key)).ToArray())
        {
            tile.Detach();
            tiles.Remove(tile);
        }
        // Places each wanted key at index i, searching only from i onward because earlier slots
        // are already settled. For example, tiles [b,a] and wanted [a,b]: at i=0, a is found at 1
        // and moved to 0; at i=1, b is already in place and only gets its sources refreshed.
        for (var i = 0; i < wanted.Count; i++)
        {
            var w = wanted[i];
            var at = -1;
            for (var k = i; k < tiles.Count; k++)
                if (tiles[k].Key == w.Key)
                {
                    at = k;
                    break;
                }
            if (at < 0)
                tiles.Insert(i, new DiskTileViewModel(w.Key, w.Volume, w.Network, w.New, w.System));
            else
            {
                if (at != i)
                    tiles.Move(at, i);
                tiles[i].SetSources(w.Volume, w.Network, w.New, w.System);
            }
        }
        // Totals count recording volumes only. System and new disks add tiles but no bytes.
        var totalBytes = Volumes.Sum(v => v.Volume.Total);
        var usedBytes = Volumes.Sum(v => v.Volume.Used);
        var freeBytes = Volumes.Sum(v => v.Volume.Free);
        StorageFreeText = Volumes.Count == 0 ? "—" : PersianDisplay.Size(freeBytes);
        // A zero total yields 0 percent and empty text instead of dividing by zero. For example,
        // 300 used of 1200 gives 25, shown as 25٪ in Persian digits.
        StorageUsagePercent = totalBytes <= 0 ? 0 : Math.Clamp(usedBytes * 100.0 / totalBytes, 0, 100);
        StorageUsageText = totalBytes <= 0 ? "" : PersianDisplay.Digits($"{StorageUsagePercent:0}٪");
        // The arc is 3.6 degrees per percent, capped just below a full turn: 25 percent gives 90,
        // and 100 percent gives 359.9 rather than 360.
        StorageUsageSweep = Math.Min(359.9, StorageUsagePercent * 3.6);
        DiskTileCount = PersianDisplay.Digits($"{tiles.Count} هارد");
        HasDiskTiles = tiles.Count > 0;
        NoRecordingVolume = Volumes.Count == 0;
    }

    // هاردهای شبکه: پوشهٔ اشتراکی SMB یا سرور FTP که دستگاه روی آن ضبط می‌کند.
    public ObservableCollection<NetworkDiskRowViewModel> NetworkDisks { get; } = [];
    public ObservableCollection<NetworkDiskPathRow> NetworkDiskPaths { get; } = [];
    /// <summary>
    /// Network disks are managed only by an admin, and not in container mode.
    /// </summary>
    public bool CanManageNetworkDisks => _shell.IsAdmin && !_shell.IsContainer;
    public bool HasNetworkDiskPaths => NetworkDiskPaths.Count > 0;
    public ObservableCollection<NetworkDiskAdapterOption> NetworkDiskAdapters { get; } = [];
    public ObservableCollection<NetworkDiskAdapterOption> NetworkDiskFailoverOptions { get; } = [];
    /// <summary>
    /// Mirror of NetworkDiskManualPath for a radio-button pair. Setting true clears manual mode,
    /// while setting false changes nothing.
    /// </summary>
    public bool NetworkDiskAutoPath { get => !NetworkDiskManualPath; set { if (value) NetworkDiskManualPath = false; } }
    /// <summary>
    /// Persian and Arabic-Indic digits are mapped to ASCII before parsing, with no sign or
    /// separators allowed. For example, "۱۰۰" gives 100. Empty, non-numeric or out-of-range input
    /// (outside 2 to 5000) gives null, which makes NetworkDiskPathValid false in manual mode.
    /// </summary>
    private int? NetworkDiskMaxLatencyMs
        => int.TryParse(new string(NetworkDiskMaxLatency.Trim().Select(c => c is >= '۰' and <= '۹' ? (char)('0' + (c - '۰')) :
            c is >= '٠' and <= '٩' ? (char)('0' + (c - '٠')) : c).ToArray()),
            System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var v)
           && v is >= 2 and <= 5000 ? v : null;
    // در حالتِ دستی: کارتِ اصلی با نام، وقفهٔ معتبر و کارتِ پشتیبانِ متفاوت لازم است
    private bool NetworkDiskPathValid => !NetworkDiskManualPath
        || (NetworkDiskPrimary?.Name is { Length: > 0 } p && NetworkDiskMaxLatencyMs is not null
            && NetworkDiskFailover?.Name != p);

    // Test and add need an address, a valid path choice and no request already running.
    public bool CanSubmitNetworkDisk => CanManageNetworkDisks && !NetworkDiskBusy && !NetworkDiskAdded
        && !string.IsNullOrWhiteSpace(NetworkDiskAddress) && NetworkDiskPathValid;

    /// <summary>
    /// A non-null edit id switches the dialog, its titles and the request from adding a disk to
    /// updating an existing one.
    /// </summary>
    public bool NetworkDiskEditing => NetworkDiskEditId is not null;
    // در ویرایش گذر بین SMB و FTP بسته است
    public bool CanChooseNetworkDiskKind => !NetworkDiskEditing;
    public string NetworkDiskTitle => NetworkDiskEditing ? "ویرایش هارد شبکه" : "افزودن هارد شبکه";
    public string NetworkDiskConfirmText => NetworkDiskEditing ? "ذخیره تغییرات" : "افزودن به فضای ضبط";
    public string NetworkDiskPasswordHint => NetworkDiskEditing ? "بدون تغییر" : "";
    public string NetworkDiskDoneText => NetworkDiskEditing
        ? "تغییرات ذخیره شد و هارد با تنظیمات تازه وصل است."
        : "هارد شبکه به فضای ضبط اضافه شد. دوربینی که محل ذخیرهٔ مشخصی ندارد ممکن است از همین حالا روی آن ضبط کند؛ برای تعیین دقیق، محل ذخیره را در تنظیمات هر دوربین انتخاب کنید.";
    /// <summary>
    /// Same radio-pair pattern as NetworkDiskAutoPath: only setting true has an effect.
    /// </summary>
    public bool NetworkDiskIsSmb { get => !NetworkDiskIsFtp; set { if (value) NetworkDiskIsFtp = false; } }
    public bool NetworkDiskActive { get => !NetworkDiskPassive; set { if (value) NetworkDiskPassive = false; } }
    public string NetworkDiskAddressLabel => NetworkDiskIsFtp ? "نشانی سرور FTP" : "نشانی پوشهٔ اشتراکی";
    // LRM در آغاز تا نشانی در متنِ راست‌به‌چپ درست نمایش داده شود
    public string NetworkDiskAddressHint => NetworkDiskIsFtp
        ? "\u200Eftp://192.168.1.10/recordings" : "\u200E\\\\192.168.1.10\\share\\folder";
    public string NetworkDiskIntro => NetworkDiskIsFtp
        ? "نشانی سرور و پوشه، حسابی که اجازهٔ خواندن و نوشتن دارد و فضایی را که دستگاه می\u200Cتواند پر کند وارد کنید"
        : "نشانی پوشهٔ اشتراکی و حسابی را که اجازهٔ خواندن و نوشتن دارد وارد کنید";
    // FTP از حجم هارد خبر نمی‌دهد
    private long? NetworkDiskCapacityBytes => long.TryParse(new string(NetworkDiskCapacityGb.Trim().Select(c =>
        c is >= '۰' and <= '۹' ? (char)('0' + (c - '۰')) :
        c is >= '٠' and <= '٩' ? (char)('0' + (c - '٠')) : c).ToArray()),
        System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var gb)
        && gb is > 0 and < 1000000 ? gb << 30 : null;
    /// <summary>
    /// Empty input gives null, so no port is sent. Text that is not plain digits, or that overflows
    /// an int, gives -1 rather than null, so the bad value still goes into the request.
    /// </summary>
    private int? NetworkDiskPortNumber
    {
        get
        {
            var port = new string(NetworkDiskPort.Trim().Select(c => c is >= '۰' and <= '۹' ? (char)('0' + (c - '۰')) :
                c is >= '٠' and <= '٩' ? (char)('0' + (c - '٠')) : c).ToArray());
            return port.Length == 0 ? null :
                (int.TryParse(port, System.Globalization.NumberStyles.None,
                    System.Globalization.CultureInfo.InvariantCulture, out var p) ? p : -1);
        }
    }
    // فرمِ ورودی تا افزوده‌شدن نمایش داده می‌شود؛ سپس جایش را پیغامِ پایان می‌گیرد
    public bool NetworkDiskFormVisible => !NetworkDiskAdded;
    public bool CanCloseNetworkDisk => !NetworkDiskBusy;
    public string NetworkDiskDismissText => NetworkDiskAdded ? "بستن" : "انصراف";
    /// <summary>
    /// Raises change notices for the computed members that depend on busy and added state, and
    /// re-evaluates CanExecute on all three commands. Without it, the buttons keep their stale
    /// enabled state after those inputs change.
    /// </summary>
    private void NotifyNetworkDisk()
    {
        OnPropertyChanged(nameof(CanSubmitNetworkDisk));
        OnPropertyChanged(nameof(CanCloseNetworkDisk));
        OnPropertyChanged(nameof(NetworkDiskFormVisible));
        OnPropertyChanged(nameof(NetworkDiskDismissText));
        TestNetworkDiskCommand.NotifyCanExecuteChanged();
        AddNetworkDiskCommand.NotifyCanExecuteChanged();
        CloseNetworkDiskCommand.NotifyCanExecuteChanged();
    }
    private void ClearNetworkDiskResult()
    {
        // Skipped while a request runs, so a pending test or add is not stripped of its error or
        // result.
        if (NetworkDiskBusy)
            return;
        NetworkDiskError = null;
        NetworkDiskResult = null;
        NetworkDiskWarning = null;
        NetworkDiskPaths.Clear();
        OnPropertyChanged(nameof(HasNetworkDiskPaths));
        NotifyNetworkDisk();
    }
    [RelayCommand]
    private void OpenNetworkDisk()
    {
        // Resets the dialog to defaults: SMB, passive FTP mode, automatic path, failback on, and a
        // 100 ms latency shown in Persian digits.
        if (!CanManageNetworkDisks || NetworkDiskBusy)
            return;
        NetworkDiskEditId = null;
        NetworkDiskName = NetworkDiskAddress = NetworkDiskUsername = NetworkDiskPassword = NetworkDiskPort = NetworkDiskCapacityGb = "";
        NetworkDiskAdded = false;
        NetworkDiskIsFtp = false;
        NetworkDiskPassive = true;
        NetworkDiskManualPath = false;
        NetworkDiskFailback = true;
        NetworkDiskMaxLatency = PersianDisplay.Digits("100");
        ClearNetworkDiskResult();
        NetworkDiskOpen = true;
        // Adapters load without being awaited, and there is no preselected primary or failover
        // adapter.
        _ = LoadNetworkDiskAdaptersAsync(null, null);
    }
    internal void OpenEditNetworkDisk(NetworkDiskRowViewModel row)
    {
        if (!CanManageNetworkDisks || NetworkDiskBusy)
            return;
        var info = row.Info;
        NetworkDiskEditId = info.VolumeId;
        NetworkDiskIsFtp = info.Kind == "ftp";
        // The stored SMB address uses forward slashes and is shown as a UNC path. For example,
        // "host/share/dir" becomes "\\host\share\dir".
        NetworkDiskAddress = NetworkDiskIsFtp ? info.Address : "\\\\" + info.Address.TrimStart('/').Replace('/', '\\');
        NetworkDiskUsername = info.Domain is { Length: > 0 } ? info.Domain + "\\" + info.Username : info.Username;
        // The password and port are left blank rather than filled from the stored disk.
        NetworkDiskPassword = NetworkDiskPort = "";
        NetworkDiskName = info.Name;
        // Any FTP mode other than "active" is shown as passive.
        NetworkDiskPassive = info.FtpMode != "active";
        // The right shift by 30 undoes the left shift by 30 in NetworkDiskCapacityBytes, rounding
        // down. For example, 53,687,091,200 bytes gives 50.
        NetworkDiskCapacityGb = NetworkDiskIsFtp && info.TotalBytes > 0 ? PersianDisplay.Digits((info.TotalBytes >> 30).ToString(System.Globalization.CultureInfo.InvariantCulture)) : "";
        NetworkDiskManualPath = info.PathMode == "manual";
        NetworkDiskFailback = info.Failback;
        NetworkDiskMaxLatency = PersianDisplay.Digits(info.MaxLatencyMs.ToString(System.Globalization.CultureInfo.InvariantCulture));
        NetworkDiskAdded = false;
        ClearNetworkDiskResult();
        NetworkDiskOpen = true;
        _ = LoadNetworkDiskAdaptersAsync(info.PrimaryAdapter, info.FailoverAdapter);
    }
    [RelayCommand(CanExecute = nameof(CanCloseNetworkDisk))]
    private void CloseNetworkDisk()
    {
        // The typed password is cleared on close, so it does not stay in the view model.
        NetworkDiskOpen = false;
        NetworkDiskPassword = "";
    }
    private NetworkDiskRequest BuildNetworkDiskRequest()
    {
        // SMB requests carry no port, FTP mode or capacity. A blank name is sent as null.
        var request = NetworkDiskIsFtp
            ? new NetworkDiskRequest(NetworkDiskAddress.Trim(), NetworkDiskUsername.Trim(), NetworkDiskPassword,
                null, string.IsNullOrWhiteSpace(NetworkDiskName) ? null : NetworkDiskName.Trim(), "ftp",
                NetworkDiskPortNumber, NetworkDiskPassive ? "passive" : "active",
                NetworkDiskCapacityBytes, NetworkDiskEditId)
            : new NetworkDiskRequest(NetworkDiskAddress.Trim(), NetworkDiskUsername.Trim(), NetworkDiskPassword,
                null, string.IsNullOrWhiteSpace(NetworkDiskName) ? null : NetworkDiskName.Trim(), "smb", null, null,
                null, NetworkDiskEditId);
        // حالتِ مسیر همیشه فرستاده می‌شود
        if (!NetworkDiskManualPath)
            return request with { PathMode = "auto" };
        // Manual mode adds both adapters, the latency and failback. CanSubmitNetworkDisk has
        // already ensured that the latency parsed.
        var m = request with { PathMode = "manual", PrimaryAdapter = NetworkDiskPrimary?.Name,
            FailoverAdapter = NetworkDiskFailover?.Name, MaxLatencyMs = NetworkDiskMaxLatencyMs };
        return m with { Failback = NetworkDiskFailback };
    }
    [RelayCommand(CanExecute = nameof(CanSubmitNetworkDisk))]
    private async Task TestNetworkDiskAsync()
    {
        // Rechecked because the command can be invoked without going through CanExecute.
        if (!CanSubmitNetworkDisk)
            return;
        NetworkDiskError = null;
        NetworkDiskResult = null;
        NetworkDiskWarning = null;
        NetworkDiskBusyText = "در حال بررسی مسیر شبکه، ورود و خواندن و نوشتن…";
        NetworkDiskBusy = true;
        try
        {
            // An agent error shows its own message, and a TaskCanceledException is reported as a
            // late reply. Both catches must come before the general Exception catch to be reached.
            var result = await Agent.TestNetworkDiskAsync(BuildNetworkDiskRequest());
            ShowNetworkDiskTest(result);
        }
        catch (AgentApiException ex)
        {
            NetworkDiskError = ex.Message;
        }
        catch (TaskCanceledException)
        {
            NetworkDiskError = "پاسخ دستگاه دیر رسید؛ دوباره تلاش کنید.";
        }
        catch (Exception)
        {
            NetworkDiskError = "تست اتصال انجام نشد؛ ارتباط با دستگاه را بررسی کنید.";
        }
        finally
        {
            NetworkDiskBusy = false;
        }
    }
    private void ShowNetworkDiskTest(NetworkDiskTestResult result)
    {
        // Per-path rows are rebuilt on every test, including failed ones, so failing paths stay
        // visible alongside the error.
        NetworkDiskPaths.Clear();
        foreach (var p in result.Paths)
            NetworkDiskPaths.Add(new NetworkDiskPathRow(p));
        OnPropertyChanged(nameof(HasNetworkDiskPaths));
        NetworkDiskError = result.Ok
            ? null
            : result.Error ?? "اتصال به پوشهٔ اشتراکی انجام نشد.";
        // A warning is shown only for a successful test.
        NetworkDiskWarning = result.Ok ? result.Warning : null;
        if (!result.Ok)
        {
            NetworkDiskResult = null;
            return;
        }
        // همان متنِ حجم که روی کارتِ فهرست دیده می‌شود
        var lines = new List<string> { "ورود، خواندن و نوشتن تأیید شد", NetworkDiskRowViewModel.CapacityText(result.TotalBytes, result.FreeBytes) };
        if (NetworkDiskIsFtp)
            lines.Add(NetworkDiskPassive
                ? "اتصال داده در حالت پسیو کار می\u200Cکند"
                : "اتصال داده در حالت اکتیو کار می\u200Cکند");
        if (result.WriteMbps is { } mbps)
            lines.Add("سرعت نوشتن " + PersianDisplay.Digits($"{mbps:0.#}") + " مگابیت بر ثانیه");
        // این پوشه پیش‌تر ضبط‌های همین دستگاه را داشته است؛ در ویرایش گفته نمی‌شود
        if (result.Owner == "this" && !NetworkDiskEditing)
            lines.Add("ضبط\u200Cهای قبلی همین دستگاه در این پوشه هست و دوباره در دسترس می\u200Cشود");
        NetworkDiskResult = string.Join("\n", lines);
    }
    [RelayCommand(CanExecute = nameof(CanSubmitNetworkDisk))]
    private async Task AddNetworkDiskAsync()
    {
        if (!CanSubmitNetworkDisk)
            return;
        NetworkDiskError = null;
        NetworkDiskBusyText = NetworkDiskEditing ? "در حال بررسی و اتصال با تنظیمات تازه…" : "در حال اتصال و آماده\u200Cسازی پوشه برای ضبط…";
        NetworkDiskBusy = true;
        try
        {
            // An edit updates the matching row in place from the returned info. An add does not
            // touch NetworkDisks here.
            if (NetworkDiskEditId is { } id)
            {
                var updated = await Agent.UpdateNetworkDiskAsync(id, BuildNetworkDiskRequest());
                NetworkDisks.FirstOrDefault(r => r.Info.VolumeId == id)?.Update(updated);
            }
            else
                await Agent.AddNetworkDiskAsync(BuildNetworkDiskRequest());
            NetworkDiskPassword = "";
            // Marking the disk as added hides the form, shows the done text and disables
            // submitting.
            NetworkDiskAdded = true;
        }
        catch (AgentApiException ex)
        {
            NetworkDiskError = ex.Message;
        }
        catch (TaskCanceledException)
        {
            NetworkDiskError = "پاسخ دستگاه دیر رسید؛ فهرست هاردهای شبکه را بررسی کنید.";
        }
        catch (Exception)
        {
            NetworkDiskError = NetworkDiskEditing
                ? "ذخیرهٔ تغییرات انجام نشد؛ ارتباط با دستگاه را بررسی کنید."
                : "افزودن هارد شبکه انجام نشد؛ ارتباط با دستگاه را بررسی کنید.";
        }
        finally
        {
            NetworkDiskBusy = false;
        }
        // Runs whether or not the add or update succeeded. Refresh errors are swallowed, so the
        // dialog keeps the outcome it already shows.
        try
        {
            await RefreshStorageInventoryAsync(true);
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Non-admins get an empty list. On an HTTP, agent or JSON error the current rows are left
    /// unchanged. Cancellation is not caught and propagates to the caller.
    /// </summary>
    private async Task RefreshNetworkDisksAsync(CancellationToken ct)
    {
        if (!CanManageNetworkDisks)
        {
            NetworkDisks.Clear();
            return;
        }
        IReadOnlyList<NetworkDiskInfo> disks;
        try
        {
            disks = await Agent.GetNetworkDisksAsync(ct);
        }
        catch (Exception ex) when (ex is HttpRequestException or AgentApiException or System.Text.Json.JsonException)
        {
            return;
        }
        // The token is checked after the await so that a cancelled refresh does not apply data it
        // fetched.
        ct.ThrowIfCancellationRequested();
        // Rows are matched by VolumeId and updated rather than replaced, so existing rows keep
        // their busy, error and confirmation state.
        foreach (var row in NetworkDisks.ToArray())
            if (disks.All(d => d.VolumeId != row.Info.VolumeId))
                NetworkDisks.Remove(row);
        foreach (var disk in disks)
        {
            var row = NetworkDisks.FirstOrDefault(r => r.Info.VolumeId == disk.VolumeId);
            if (row is null)
                NetworkDisks.Add(new NetworkDiskRowViewModel(this, disk));
            else
                row.Update(disk);
        }
    }
    // اتصال دوباره با تنظیمات ذخیره‌شده؛ نتیجه در همان کارت می‌ماند
    internal async Task ReconnectNetworkDiskAsync(NetworkDiskRowViewModel row)
    {
        // row.Busy blocks a second action on the same row until the first one finishes.
        if (!CanManageNetworkDisks || row.Busy)
            return;
        row.Busy = true;
        row.ActionError = null;
        try
        {
            row.Update(await Agent.ReconnectNetworkDiskAsync(row.Info.VolumeId));
        }
        catch (AgentApiException ex)
        {
            row.ActionError = ex.Message;
        }
        catch (Exception)
        {
            row.ActionError = "اتصال دوباره انجام نشد؛ ارتباط با دستگاه را بررسی کنید.";
        }
        finally
        {
            row.Busy = false;
        }
        try
        {
            await RefreshStorageInventoryAsync(true);
        }
        catch (Exception)
        {
        }
    }
    internal async Task RemoveNetworkDiskAsync(NetworkDiskRowViewModel row)
    {
        if (!CanManageNetworkDisks || row.Busy)
            return;
        row.Busy = true;
        row.ActionError = null;
        try
        {
            await Agent.RemoveNetworkDiskAsync(row.Info.VolumeId);
            // The row is removed only after the agent confirms the removal.
            NetworkDisks.Remove(row);
        }
        catch (AgentApiException ex)
        {
            row.ActionError = ex.Message;
        }
        catch (Exception)
        {
            row.ActionError = "حذف هارد شبکه انجام نشد؛ ارتباط با دستگاه را بررسی کنید.";
        }
        finally
        {
            row.Busy = false;
            // The remove confirmation is reset on both success and failure.
            row.ConfirmingRemove = false;
        }
        try
        {
            await RefreshStorageInventoryAsync(true);
        }
        catch (Exception)
        {
        }
    }

    public StorageCalculatorViewModel StorageCalculator { get; }
}
