/*
 * Network settings contracts: adapter details and saved IPv4 settings, Wi-Fi scan and connect
 * requests, route and plan selection, discovery and UPnP health, and pending changes.
 * NetworkSettingsResponse gathers adapters, Wi-Fi, routes, plans, discovery, UPnP and the pending
 * change into one reply. Request records here mostly use nullable fields, so whoever receives them
 * has to handle missing values.
 */
namespace Gallenia.Device.Contracts;

/// <summary>Per-adapter approval and explicit IPv4 method saved for later activation.</summary>
public sealed record NetworkAdapterSettings(Guid Id, string Method, string Address, string SubnetMask, string Gateway, string DnsList);
/// <summary>
/// SignalStrengthPercent and WirelessLinkSpeedMbps default to null, so callers can leave them out
/// when no wireless reading exists.
/// </summary>
public sealed record NetworkAdapterDetails(Guid Id, string Name, string Label, string MacAddress, string State, bool IsDefaultRoute, string Ipv4Method, string Ipv4Address, string Ipv4Netmask, string Ipv4Gateway, string DnsServers, long ReceivedBytes, long SentBytes, string PendingChange, bool RestartRecommended, byte? SignalStrengthPercent = null, int? WirelessLinkSpeedMbps = null);
public sealed record NetworkHostnameRequest(string? Hostname);
/// <summary>
/// Confirmed is nullable, so an absent value stays distinct from an explicit false.
/// </summary>
public sealed record NetworkConfirmRequest(bool? Confirmed);
/// <summary>
/// PublicPort is optional, while PublicHost is a required string.
/// </summary>
public sealed record NetworkExposureSettings(string Mode, bool UpnpRequested, string PublicHost, int? PublicPort);
public sealed record NetworkPendingChange(string Change, string Stage, string Applied, string Message);
/// <summary>
/// UPnP data appears twice in a settings reply: here in Upnp and Mappings, and again in the
/// top-level Upnp field. Each is a separate field.
/// </summary>
public sealed record DiscoveryStatus(DiscoveryHealth Health, DiscoveryHealth ZeroConfig, UpnpMappingStatus[] Mappings, UpnpStatus Upnp);
public sealed record DiscoveryHealth(bool Installed, bool Running, bool Published, string Message);
public sealed record UpnpMappingStatus(Guid Id, Guid CameraId, string CameraName, string Protocol, int LocalPort, int ExternalPort, bool Mapped, string Message);
public sealed record UpnpStatus(bool Available, string ExternalIp, UpnpMappingStatus[] Mappings, string Message);
public sealed record NetworkSettingsResponse(NetworkAdapterDetails[] Adapters, NetworkWifiStatus Wifi, NetworkRoute[] Routes, NetworkPlan[] Plans, DiscoveryStatus Discovery, UpnpStatus Upnp, string? Policy, NetworkPendingChange Pending);
/// <summary>
/// DetailsStatus is optional and defaults to an empty string.
/// </summary>
public sealed record NetworkWifiStatus(bool Supported, bool Enabled, string Mode, string DetailsStatus = "");
public sealed record NetworkWifiNetwork(string Ssid, string SecurityType, byte SignalStrengthPercent, bool Secured);
public sealed record NetworkWifiScanResponse(NetworkWifiNetwork[] Networks, string Status, string Message, bool PendingSavedChanges);
/// <summary>
/// Both fields are nullable, so a request may arrive without an SSID or password.
/// </summary>
public sealed record NetworkWifiConnectRequest(string? Ssid, string? Password);
/// <summary>
/// Each role id is nullable, so one request can set some roles and leave the others null.
/// </summary>
public sealed record NetworkRolesRequest(Guid? WanAdapterId, Guid? LanAdapterId, Guid? WifiAdapterId);
/// <summary>
/// Implements ISelectable; whatever that interface declares must be met by these positional
/// properties.
/// </summary>
public sealed record NetworkRoute(Guid Id, string Name, string Kind, bool IsDhcp, bool IsSelected, bool IsCloud, string Status) : ISelectable;
/// <summary>
/// Takes full NetworkRoute records, the same shape the settings response returns in Routes.
/// </summary>
public sealed record NetworkRoutesRequest(NetworkRoute[] Routes);
/// <summary>
/// AdapterId is nullable while AdapterName is required; IsSelected and Status default to false and
/// empty.
/// </summary>
public sealed record NetworkPlan(Guid Id, string Name, string Mode, string Address, string Ssid, string Security, string Password, bool AutoConnect, Guid? AdapterId, string AdapterName, bool IsSelected = false, string Status = "");
public sealed record NetworkWifiProfile(string Id, string Ssid, bool AutomaticallyConnect, string SecurityType);
/// <summary>
/// EffectiveAt is text, not a timestamp.
/// </summary>
public sealed record NetworkChange(bool Accepted, string EffectiveAt, string Detail);
