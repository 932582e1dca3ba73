namespace Gallenia.Device.Contracts;

/// <summary>
/// Router/firewall mapping health.
/// </summary>
public sealed record UpnpMappingStatus(
    int Port = 443,
    string Protocol = "TCP",
    bool Ok = false,
    string Message = "",
    DateTimeOffset? ExpiresAt = null);

/// <summary>
/// Overall router port-mapping health. Mappings defaults to null, not an empty array, so readers
/// must treat null as no mappings. A default instance reads as enabled with no gateway found.
/// </summary>
public sealed record UpnpStatus(
    bool Enabled = true,
    bool GatewayFound = false,
    string ExternalIp = "",
    UpnpMappingStatus[]? Mappings = null,
    string Message = "",
    string Gateway = "");

/// <summary>
/// A complete network adapter/routing plan.
/// </summary>
public sealed record NetworkPlan(
    Dictionary<string, NetworkAdapterSettings>? Adapters = null,
    string Uplink = "",
    string Camera = "",
    NetworkRoute[]? Routes = null,
    Dictionary<string, NetworkWifiProfile>? Wifi = null);

/// <summary>
/// Wi-Fi profile saved with a plan.
/// </summary>
public sealed record NetworkWifiProfile(string Ssid = "", bool Hidden = false, string Security = "auto");

/// <summary>
/// Network change request.
/// </summary>
public sealed record NetworkChange(
    string Kind = "",
    string Adapter = "",
    NetworkAdapterSettings? Settings = null,
    string? Hostname = null,
    NetworkRolesRequest? Roles = null,
    NetworkRoute[]? Routes = null,
    NetworkWifiConnectRequest? Wifi = null);
