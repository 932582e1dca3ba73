/*
 * Network configuration payloads: routes, Wi-Fi scan and connect, adapter role assignment, a full
 * network plan and a list of pending changes. NetworkRoutesRequest and NetworkWifiScanResponse
 * wrap arrays of the smaller records, and NetworkPlan holds an array of AlternateNetworkPlan.
 */
namespace Gallenia.Device.Contracts;

public sealed record NetworkRoute(
    string Destination,
    string Gateway,
    string Interface);

public sealed record NetworkWifiNetwork(
    string Ssid,
    int SignalPercent,
    string Security,
    bool InUse);

public sealed record NetworkWifiScanResponse(
    NetworkWifiNetwork[] Networks);

public sealed record NetworkWifiConnectRequest(
    string Ssid,
    string? Password);

/// <summary>
/// ClientAdapter and CameraAdapter are required, while InternetAdapter is nullable, so a role
/// assignment can name no separate internet adapter.
/// </summary>
public sealed record NetworkRolesRequest(
    string ClientAdapter,
    string CameraAdapter,
    string? InternetAdapter);

public sealed record NetworkRoutesRequest(
    NetworkRoute[] Routes);

public sealed record NetworkPlan(
    string ClientAdapter,
    string CameraAdapter,
    string? InternetAdapter,
    string CameraNetwork,
    string DeviceAddress,
    string CameraGateway,
    string AssistantNetwork,
    string AssistantGateway,
    string AssistantClientAddress,
    bool AssistantUsedForClients,
    AlternateNetworkPlan[] AlternateNetworks,
    int CameraDetectGraceSeconds);

/// <summary>
/// Password is nullable and UsePreviousPassword is a separate flag, so a profile can signal keeping
/// the existing password without resending it.
/// </summary>
public sealed record NetworkWifiProfile(
    bool Enabled,
    string CurrentSsid,
    string NewSsid,
    string? Password,
    bool UsePreviousPassword);

/// <summary>
/// Current and new values are both strings whatever the setting's type, and Applied records whether
/// this change has taken effect.
/// </summary>
public sealed record NetworkChange(
    string Key,
    string Label,
    string CurrentValue,
    string NewValue,
    bool Applied);
