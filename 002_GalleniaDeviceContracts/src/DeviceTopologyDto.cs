using System;

namespace Gallenia.Device.Contracts;

/// <summary>
/// A managed switch as the store holds it — its address, its SNMP community, and whether it has a
/// stored community.
/// </summary>
public sealed record TopologySwitchSetting(string Address, string? Community = null, bool HasCommunity = false);

/// <summary>One switch port, as presented in the topology view.</summary>
public sealed record TopologyLink(
    string From, string FromPort, string To, string ToPort, int SpeedMbps, string ToName);

/// <summary>One camera in the topology view, located on a switch port.</summary>
public sealed record TopologyCamera(
    int Channel, Guid CameraId, string Name, string Host, string? Mac, string? Model,
    string Kind, string? Switch, string? Port, int? PortNumber, int? SpeedMbps, bool? LinkUp,
    double? PowerWatts);
