/*
 * Immutable records hold a topology scan: a report lists switches, cameras and links and where
 * this device attaches, and each switch nests its ports.
 */
namespace Gallenia.Device.Contracts;
/// <summary>
/// Only DeviceAddresses has a default value, null, so it is the only argument that can be left out
/// when constructing a report.
/// </summary>
public sealed record TopologyReport(
    DateTimeOffset At,
    DateTimeOffset? ScannedAt,
    bool Scanning,
    TopologySwitch[] Switches,
    TopologyCamera[] Cameras,
    TopologyLink[] Links,
    string? DeviceSwitch,
    string? DevicePort,
    int? DevicePortNumber,
    string[]? DeviceAddresses = null);

public sealed record TopologySwitch(
    string Address,
    string Name,
    string? Model,
    bool Reachable,
    string? Error,
    int PortCount,
    double? PowerBudgetWatts,
    double? PowerUsedWatts,
    TopologyPort[] Ports);

public sealed record TopologyPort(
    int Index,
    string? Name,
    int Number,
    int SpeedMbps,
    bool Up,
    double? PowerWatts,
    int Devices,
    bool Uplink,
    string? Neighbor);
