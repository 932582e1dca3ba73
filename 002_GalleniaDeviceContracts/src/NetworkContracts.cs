namespace Gallenia.Device.Contracts;

/// <summary>
/// Every member is a nullable string, ports and routes included, so no numeric validation happens
/// during deserialization.
/// </summary>
public record NetworkAdapterSettings(
    string? Tcp,
    string? Udp,
    string? Mac,
    string? Ip,
    string? Mask,
    string? Route1,    // address,mask,metric or empty for no route
    string? Route2,
    string? Route3);

public record NetworkAdapterDetails(
    string Name,
    string? Tcp,
    string? Udp,
    string? Mac,
    string? Ip,
    string? Mask,
    string Type,
    long IpBytes,
    string? Link,
    NetworkAdapterSettings? Settings,
    bool Enabled,
    // The host's gateway, only for the adapter that owns the default route - the UI fills an
    // empty route-#1 field with it instead of guessing by IP class (LAN/DHCP = private range)
    string? Gateway = null);

public record NetworkHostnameRequest(string Hostname);

public record NetworkConfirmRequest(long Value, bool Confirmed);

public record NetworkExposureSettings(
    bool NatmgmtLocal);

public record NetworkPendingChange(
    string Type,
    long Value,
    long ExpiryEpochMs);

// Continuous LAN discovery health: watched = how many interfaces the engine observes,
// includes Camera/NVR multicast scanning.
public record DiscoveryStatus(bool Running, int Watched);

/// <summary>
/// The per-interface dictionaries keep their own key casing, because camelCase renames only record
/// properties. The counters are long.
/// </summary>
public record DiscoveryHealth(
    // "enabled" | "none" | "failed" (no working listener).
    string Socket,
    long MsearchSent,
    long MsearchFailed,
    long DescriptionFetches,
    long DescriptionFailures,
    long DevicesSeen,
    long DevicesRejected,
    long RegistryEvictions,
    long HostsEvicted,
    long IpMismatch,
    long SocketErrors,
    long SocketRebinds,
    long ScanLifecycleErrors,
    long ScanTimeouts,
    long ProgramErrors,
    long RunSweeps,
    // {interface, matchedCameras} pairs, ordered.
    IReadOnlyList<IReadOnlyDictionary<string, string>> MatchedCamerasPerInterface);

public record UpnpMappingStatus(
    int Port,
    string Protocol,
    string TargetIp,
    bool Active,   // router responded — confirmed currently open
    bool Pending); // igdservice still working on it

public record UpnpStatus(
    bool Supported,   // any UPnP gateway found
    bool Enabled,     // flag on
    bool NatmgmtLocal,
    bool Configured,  // mode persisted for this machine
    UpnpMappingStatus[] Mappings);

/// <summary>
/// Pending is nullable, so null and an empty array are distinct values.
/// </summary>
public record NetworkSettingsResponse(
    NetworkAdapterDetails[] Adapters,
    string Hostname,
    NetworkExposureSettings Exposure,
    NetworkPendingChange[]? Pending,
    bool Renewing);

public record NetworkWifiStatus(
    bool Busy,
    string Result,
    string Adapter,
    bool HeadlessPath
);

/// <summary>
/// Secured is bool?, so it carries three values: true, false and null.
/// </summary>
public record NetworkWifiNetwork(
    string Ssid,
    int SignalQuality,
    bool? Secured,
    bool Connected
);

public record NetworkWifiScanResponse(
    bool Busy,
    NetworkWifiNetwork[] Networks
);

public record NetworkWifiConnectRequest(
    string Ssid,
    string Password
);

public record NetworkRolesRequest(
    string Control,
    string Camera,
    string Cloud
);

public record NetworkRoute(string Category, string Interface, string Reason);

/// <summary>
/// Routes is a required array; Category and Interface are plain strings with no enum checking.
/// </summary>
public record NetworkRoutesRequest(
    bool ControlPlanePinningEnabled,
    NetworkRoute[] Routes
);

public record NetworkPlan(
    string Control,
    string Camera,
    bool ControlFallback,
    bool CameraFallback
);

public record NetworkWifiProfile(
    string Adapter,
    string Ssid,
    string Password,
    bool Connect
);

public record NetworkChange(
    string Change,
    string Value
);
