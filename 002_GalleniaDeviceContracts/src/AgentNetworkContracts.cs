/*
 * Records for network adapters, hostname, exposure, pending changes, discovery health, UPnP
 * mappings, Wi-Fi and routes. A full settings response bundles adapters, exposure, discovery, UPnP
 * and any pending change. Several types carry arrays as init-only properties, which stay null
 * unless set.
 */
using System.Net.NetworkInformation;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record NetworkAdapterSettings(
    string AdapterId,
    string Name,
    bool Online,
    bool Dhcp,
    string IpAddress,
    string Subnet,
    string Gateway);

/// <summary>
/// Extends the adapter settings fields with DNS servers, a MAC list and sent and received byte
/// counts.
/// </summary>
public sealed record NetworkAdapterDetails(
    string AdapterId,
    string Name,
    bool Online,
    bool Dhcp,
    string IpAddress,
    string Subnet,
    string Gateway,
    string PreferredDns,
    string AlternateDns,
    IReadOnlyList<string> Mac,
    long Sent,
    long Received);

public sealed record NetworkHostnameRequest(string Hostname);
public sealed record NetworkConfirmRequest(bool Confirm);

public sealed record NetworkExposureSettings(bool Cloud, int DayCap);

/// <summary>
/// A change to be applied at ApplyAtUtc, identified by Token and carrying a Secret; External
/// defaults to false.
/// </summary>
public sealed record NetworkPendingChange(
    string Token,
    string Kind,
    string Summary,
    DateTimeOffset ApplyAtUtc,
    string Secret,
    bool External = false);

public sealed record DiscoveryStatus(
    string Interface,
    string Ip,
    string Hostname,
    string MdnsState,
    bool Responder,
    bool CloudDiscoverability,
    DiscoveryHealth Health);

/// <summary>
/// The reachability flags are nullable, so null is distinct from false.
/// </summary>
public sealed record DiscoveryHealth(string Status, bool? LanReachable, bool? CloudReachable, string LastError, string LastChecked);

public sealed record UpnpMappingStatus(int Port, string Status, string Error);
/// <summary>
/// Results holds per-port mapping outcomes and is init-only.
/// </summary>
public sealed record UpnpStatus(
    string Status, string ExternalIp, string Uuid,
    bool HlsFlv, bool Other, string LastError, string LastChecked)
{
    public UpnpMappingStatus[] Results { get; init; }
}

/// <summary>
/// Pending can be null when no change is waiting.
/// </summary>
public sealed record NetworkSettingsResponse(
    IReadOnlyList<NetworkAdapterDetails> Adapters,
    NetworkExposureSettings Exposure,
    DiscoveryStatus Discovery,
    UpnpStatus Upnp,
    NetworkPendingChange Pending);

public sealed record NetworkWifiStatus(
    bool Available, string Ssid, int SignalPercent, string Authentication, string Interface);

/// <summary>
/// Status is positional; Results is init-only and stays null unless set.
/// </summary>
public sealed record NetworkWifiScanResponse(string Status)
{
    public NetworkWifiNetwork[] Results { get; init; }
}

public sealed record NetworkWifiConnectRequest(string Ssid, string Password);
public sealed record NetworkRolesRequest(string Lan, string Liman, string Wan);

public sealed record NetworkRoute(string Name, string Destination, string Gateway, string Interface, int Metric, bool Persistent);
public sealed record NetworkRoutesRequest(IReadOnlyList<NetworkRoute> Routes);

/// <summary>
/// Changes is init-only; Profile carries the Wi-Fi security type.
/// </summary>
public sealed record NetworkPlan(string Status, string Detail, NetworkWifiProfile Profile)
{
    public NetworkChange[] Changes { get; init; }
}
