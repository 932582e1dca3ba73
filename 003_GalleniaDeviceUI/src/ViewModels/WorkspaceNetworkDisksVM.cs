/*
 * Turns network-disk contract data into display rows for the workspace: adapter choices for a
 * failover picker, per-path diagnostic rows, and one view model per configured disk.
 * NetworkDiskRowViewModel wraps a NetworkDiskInfo snapshot and derives every displayed value from
 * it, and Update swaps that snapshot. Reconnect, edit and remove are handed to the owning
 * WorkspaceViewModel. The row keeps only local UI state: Busy, a two-step remove confirmation, and
 * an action error that takes precedence over the disk's own error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed record NetworkDiskAdapterOption(string Name, string Label)
{
    public static readonly NetworkDiskAdapterOption None = new("", "بدون کارت جایگزین");

    public static NetworkDiskAdapterOption From(NetworkAdapterDetails a)
    {
        var address = a.Addresses?.FirstOrDefault()?.Split('/')[0];
        var parts = new List<string> { Bidi.Ltr(a.Name), Loc.T(NetworkDiskPathRow.RoleText(a.Role, a.Kind)) };
        if (!string.IsNullOrEmpty(address)) parts.Add(Bidi.Ltr(address));
        // Disconnected adapters stay selectable but are marked in their label.
        if (!a.LinkUp) parts.Add(Loc.T("قطع"));
        return new(a.Name, string.Join(" · ", parts));
    }
}

public sealed class NetworkDiskPathRow(NetworkDiskPath path)
{
    public string Adapter => Bidi.Ltr(path.Adapter);
    public string Source => Bidi.Ltr(path.SourceAddress);
    /// <summary>
    /// Role wins over kind. Kind is only consulted when the role is neither camera nor uplink, so a
    /// wireless camera adapter reads as the camera network.
    /// </summary>
    public static string RoleText(string role, string kind) => role switch
    {
        "camera" => "شبکهٔ دوربین‌ها",
        "uplink" => "شبکهٔ اینترنت",
        _ when kind == "wireless" => "کارت بی‌سیم",
        _ => "کارت کابلی",
    };
    public string Role => RoleText(path.Role, path.Kind);
    public bool Selected => path.Selected;
    public bool Reachable => path.Reachable;
    public bool Unreachable => !path.Reachable;
    /// <summary>
    /// An unreachable path shows its own error when it has one, otherwise a generic message.
    /// </summary>
    public string Route => path.Reachable ? (path.Direct ? "مستقیم، بدون روتر" : "از طریق روتر") : path.Error ?? "در دسترس نیست";
    /// <summary>
    /// Rounds to at most two decimals (12.345 gives "12.35", 3.0 gives "3") and converts the
    /// digits. The text is wrapped left-to-right so the unit stays after the number.
    /// </summary>
    public static string Milliseconds(double value) => Bidi.Ltr($"{PersianDisplay.Digits(value.ToString("0.##"))} ms");
    public string Ping => path.PingMs is { } value ? Milliseconds(value) : "—";
    public string Connect => path.ConnectMs is { } value ? Milliseconds(value) : "—";
}

public sealed partial class NetworkDiskRowViewModel : ObservableObject
{
    private WorkspaceViewModel owner;

    public NetworkDiskRowViewModel(WorkspaceViewModel owner, NetworkDiskInfo info)
    {
        this.owner = owner;
        Info = info;
    }

    public NetworkDiskInfo Info { get; private set; }
    public string Name => Info.Name;
    public string Address => Bidi.Ltr(Info.Address);
    public string Account => Bidi.Ltr(Info.Username.Length == 0 ? (IsFtp ? "anonymous" : "guest") : Info.Domain is { Length: > 0 } domain ? $"{domain}\\{Info.Username}" : Info.Username);
    public bool IsFtp => Info.Kind == "ftp";
    public string KindText => IsFtp ? "FTP" : "SMB";
    public string ModeText => Info.FtpMode == "active" ? "اکتیو" : "پسیو";
    public bool HasPending => IsFtp && Info.PendingBytes > 0;
    public string PendingText => "در انتظار ارسال به سرور: " + PersianDisplay.Size(Info.PendingBytes);
    public bool Connected => Info.State == "connected";
    /// <summary>
    /// "connecting" counts as neither Connected nor Failed. Any unrecognised state is not Failed,
    /// yet still shows the disconnected text.
    /// </summary>
    public bool Failed => Info.State is "disconnected" or "error";
    public string State => Info.State switch
    {
        "connected" => "متصل",
        "connecting" => "در حال اتصال",
        "error" => "نیازمند بررسی",
        _ => "اتصال قطع است",
    };
    public bool HasPath => Connected && !string.IsNullOrEmpty(Info.Adapter);
    public string PathAdapter => Bidi.Ltr(Info.Adapter ?? "");
    /// <summary>
    /// RoleText with an empty kind would fall through to the wired-card text, so roles other than
    /// camera and uplink are blanked here instead.
    /// </summary>
    public string PathRole => Info.Role is "camera" or "uplink" ? NetworkDiskPathRow.RoleText(Info.Role, "") : "";
    public bool HasPathRole => PathRole.Length > 0;
    public string PathRoute => Info.Direct ? "مستقیم، بدون روتر" : "از طریق روتر";
    /// <summary>
    /// Prefers ping over connect time. An empty result when both are missing hides the field
    /// through HasPathLatency.
    /// </summary>
    public string PathLatency => (Info.PingMs ?? Info.ConnectMs) is { } value ? NetworkDiskPathRow.Milliseconds(value) : "";
    public bool HasPathLatency => PathLatency.Length > 0;
    public bool ManualRoute => Info.PathMode == "manual";
    public string RouteText => Info.FailoverAdapter is { Length: > 0 } failoverAdapter
        ? $"کارت اصلی {Bidi.Ltr(Info.PrimaryAdapter ?? "")}، جایگزین {Bidi.Ltr(failoverAdapter)}"
        : $"کارت اصلی {Bidi.Ltr(Info.PrimaryAdapter ?? "")}";
    public bool OnFailover => Connected && Info.OnFailover;
    public string FailoverText => Info.FailoverReason is { Length: > 0 } reason
        ? Loc.T("روی کارت جایگزین") + "\n" + Loc.T(reason)
        : Loc.T("روی کارت جایگزین");
    public static string CapacityText(long total, long free) => $"ظرفیت {PersianDisplay.Size(total)}، آزاد {PersianDisplay.Size(free)}";
    public string Capacity => Connected && Info.TotalBytes > 0 ? CapacityText(Info.TotalBytes, Info.FreeBytes) : "";
    public bool HasCapacity => Capacity.Length > 0;
    // FTP downloads are kept on the server, which the appliance does not
    // manage, so the low-space warning only describes SMB target folders.
    public bool LowSpace => Connected && !IsFtp && Info.TotalBytes > 0 && Info.FreeBytes < Info.TotalBytes / 10;
    public string LowSpaceText => "فضای آزاد دیسک سرور کمتر از ده درصد است؛ دستگاه برای باز کردن جا، ضبط‌های خودش روی این پوشه را خیلی زود پاک می‌کند.";
    /// <summary>
    /// A failed action's error wins. The disk's own error is hidden while it is connected.
    /// </summary>
    public string? Error => ActionError ?? (Connected ? null : Info.Error);
    public bool HasError => !string.IsNullOrEmpty(Error);
    public bool CanManage => owner.CanManageNetworkDisks;
    /// <summary>
    /// Every action flag requires the owner's permission and is blocked while busy or
    /// mid-confirmation. Reconnect is only offered when the disk is not connected.
    /// </summary>
    public bool CanReconnect => CanManage && !Connected && !Busy && !ConfirmingRemove;
    public bool CanAskRemove => CanManage && !Busy && !ConfirmingRemove;
    public bool CanEdit => CanManage && !Busy && !ConfirmingRemove;

    public void Update(NetworkDiskInfo disk)
    {
        Info = disk;
        // An empty name signals that all properties changed, because nearly all of them derive
        // from Info.
        OnPropertyChanged(string.Empty);
    }

    [RelayCommand] private Task ReconnectAsync() => owner.ReconnectNetworkDiskAsync(this);
    [RelayCommand] private void Edit() => owner.OpenEditNetworkDisk(this);
    [RelayCommand]
    private void AskRemove()
    {
        // Clears an earlier action error so the confirmation starts without a stale message.
        ActionError = null;
        ConfirmingRemove = true;
    }
    [RelayCommand] private void CancelRemove() => ConfirmingRemove = false;
    [RelayCommand] private Task RemoveAsync() => owner.RemoveNetworkDiskAsync(this);

    [ObservableProperty] private bool _busy;
    [ObservableProperty] private bool _confirmingRemove;
    [ObservableProperty] private string? _actionError;

    /// <summary>
    /// Busy and ConfirmingRemove feed the Can* flags, so all bindings are refreshed.
    /// </summary>
    partial void OnBusyChanged(bool value) => OnPropertyChanged(string.Empty);
    partial void OnConfirmingRemoveChanged(bool value) => OnPropertyChanged(string.Empty);
    partial void OnActionErrorChanged(string? value)
    {
        OnPropertyChanged(nameof(Error));
        OnPropertyChanged(nameof(HasError));
    }
}
