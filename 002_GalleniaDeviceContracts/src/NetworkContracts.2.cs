namespace Gallenia.Device.Contracts;

/// <summary>The physical IPv4 addressing choice for every eligible adapter. Auto lets
/// DHCP/link-local own the physical IP; Static stores the exact host/mask/router the
/// agent applies only after someone confirms the visitor's local return URL.</summary>
public sealed record NetworkAdapterSettings(string Method, string? IpAddress, string? SubnetMask, string? DefaultGateway);

/// <summary>A physical, switch-facing NIC with the OS IPv4 facts and MelbeliaBrain's
/// intended values. <paramref name="Unsupported"/> is false on Linux; other platforms
/// are shown read-only as explicit capability, never coerced to look configured.</summary>
public sealed record NetworkAdapterDetails(
    string Id,
    string Name,
    string MacAddress,
    bool Connected,
    bool Unsupported,
    string CurrentMethod,
    string? CurrentIpAddress,
    string? CurrentSubnetMask,
    string? CurrentDefaultGateway,
    string DesiredMethod,
    string? DesiredIpAddress,
    string? DesiredSubnetMask,
    string? DesiredDefaultGateway)
{
    /// <summary>
    /// This copies only the Desired values and never the Current OS facts. Saving the result
    /// therefore keeps the intended configuration, not whatever the adapter happens to report now.
    /// </summary>
    public static NetworkAdapterSettings SettingsFrom(NetworkAdapterDetails row) => new(
        row.DesiredMethod, row.DesiredIpAddress, row.DesiredSubnetMask, row.DesiredDefaultGateway);
}
public sealed record NetworkHostnameRequest(string Hostname);
public sealed record NetworkConfirmRequest(string Candidate);

public sealed record NetworkExposureSettings(
    bool DiscoveryEnabled,
    int DiscoveryInterval,
    bool UpnpEnabled,
    int UpnpLeaseSeconds,
    int UpnpRefreshSeconds);

/// <summary>
/// The original and candidate return URLs are both kept, so either address stays known while the
/// change is pending. ExpiresAt and TimeoutSeconds express that countdown.
/// </summary>
public sealed record NetworkPendingChange(
    string PendingToken,
    Uri OriginalReturnUrl,
    Uri CandidateReturnUrl,
    DateTimeOffset ExpiresAt,
    int TimeoutSeconds,
    bool RollbackOnly);

public sealed record DiscoveryStatus(
    bool Active,
    string Message,
    DiscoveryHealth[] Adapters,
    Uri? ServiceUrl);

/// <summary>
/// Error is reported per adapter, so one failing adapter does not hide the state of the others in
/// DiscoveryStatus.
/// </summary>
public sealed record DiscoveryHealth(
    string AdapterId,
    bool Active,
    Uri? AnnouncementUrl,
    string? Error);

/// <summary>
/// Built from only the first five values, this reads as not installable and not supported on this
/// platform, with no owner and no conflict.
/// </summary>
public sealed record UpnpStatus(
    bool Discovered,
    string Message,
    string? RouterModel,
    Uri? ConnectionService,
    UpnpMappingStatus[] Ports,
    bool InstallEnabled = false,
    string Availability = "Not supported on this platform yet",
    string? Owner = null,
    bool Conflict = false);

/// <summary>
/// NextRefreshAt defaults to null when omitted.
/// </summary>
public sealed record UpnpMappingStatus(
    string Role,
    int Port,
    string Protocol,
    string State,
    int LeaseSeconds,
    DateTimeOffset? NextRefreshAt = null);

/// <summary>Exact management facts the page needs on load: durable settings and the
/// still-live rollback token, if the app was closed or reloaded mid-countdown.</summary>
public sealed record NetworkSettingsResponse(NetworkExposureSettings Settings, NetworkPendingChange? Pending, NetworkAdapterDetails[] Adapters);

/// <summary>Command-level Wi-Fi facts. DHCP/profile are requested settings; the
///   command applies them only after the agent sees the matching OS radio state.</summary>
public sealed record NetworkWifiStatus(
    string? Interface,
    string? Connection,
    bool Desired,
    bool Radio,
    bool? Connectivity,
    bool Connected,
    string? Ssid,
    string? Security,
    string? Method,
    string? Address,
    string? Gateway,
    string? Message);

public sealed record NetworkWifiNetwork(
    string Ssid,
    int SignalPercent,
    string Security,
    string? Message);

public sealed record NetworkWifiScanResponse(NetworkWifiNetwork[] Networks, string? Error);
public sealed record NetworkWifiConnectRequest(string Ssid, string? Password);

/// <summary>Each questionnaire role/path is a physical 0-16384 slider value plus its own ping and
/// speed test; the OS route metric preserves this exact
/// order so sockets and probes agree instead of relying on a route lookup.</summary>
public sealed record NetworkRolesRequest(int[] Internet, int[] Local, int[] Reserve);
public sealed record NetworkRoute(string Label, string Connection, int Metric, int SignalPercent, string Client);
/// <summary>
/// This uses the same Internet/Local/Reserve split as NetworkRolesRequest, with named routes in
/// place of slider values.
/// </summary>
public sealed record NetworkRoutesRequest(NetworkRoute[] Internet, NetworkRoute[] Local, NetworkRoute[] Reserve);

/// <summary>The exact OS-firewall change requested by the drag, shown before any rule is mutated:
///   the <c>Add</c> lists would gain access and <c>Remove</c> would be revoked.</summary>
public sealed record NetworkPlan(
    int FromPercent,
    int ToPercent,
    string[] AddPublicTcp,
    string[] AddPublicUdp,
    string[] Add443,
    string[] Remove443,
    string[] RemovePublicTcp,
    string[] RemovePublicUdp);

/// <summary>The agent remembers its previous Wi-Fi connection so returning from provisioning
/// can route cloud/settings traffic over wired Ethernet instead of silently reconnecting.</summary>
public sealed record NetworkWifiProfile(string? FormerConnection);

/// <summary>Classifies a return-route change: <c>Ethernet</c> (normal), <c>Wifi</c> (an explicit
/// trusted recovery route) and <c>Wifi-fallback</c> (automatic; timed and also confirmable).</summary>
public sealed record NetworkChange(string? Method);
