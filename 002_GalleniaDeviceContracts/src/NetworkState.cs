/*
 * Immutable data records for Wi-Fi status, scan results, connect requests, adapter roles and
 * routes; every parameter has a default, so each record can be built with no arguments.
 */
namespace Gallenia.Device.Contracts;

public sealed record NetworkWifiStatus(
    string? State = "",
    string? Ssid = "",
    string? Bssid = "",
    int? SignalDbm = null,
    int? Quality = null,
    int? FrequencyMhz = null,
    string? ConfiguredSsid = "",
    bool Hidden = false,
    bool Blocked = false);

/// <summary>
/// Built without arguments, a network reads as -100 dBm signal, quality 0, open security and not
/// known.
/// </summary>
public sealed record NetworkWifiNetwork(
    string? Ssid = "",
    string? Bssid = "",
    int SignalDbm = -100,
    int Quality = 0,
    int FrequencyMhz = 0,
    string? Security = "open",
    bool Known = false);

/// <summary>
/// Networks defaults to null rather than an empty array, so readers must check for null.
/// </summary>
public sealed record NetworkWifiScanResponse(
    NetworkWifiNetwork[]? Networks = null);

public sealed record NetworkWifiConnectRequest(
    string? Ssid = "",
    string? Password = "",
    bool Hidden = false,
    string? Security = "auto");

public sealed record NetworkRolesRequest(
    string? Uplink = "",
    string? Camera = "");

public sealed record NetworkRoute(
    string? Destination = "",
    string? Gateway = "",
    int Metric = 100,
    string? Adapter = "");

public sealed record NetworkRoutesRequest(
    NetworkRoute[]? Routes = null);
