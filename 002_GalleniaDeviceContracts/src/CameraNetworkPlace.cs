namespace Gallenia.Device.Contracts;

/// <summary>
/// Where a camera's drop lands on the managed-switch fabric:
/// which switch, which port, and — when it matters — how much PoE it draws and
/// what it negotiated, so clients can chart relationships, budget PoE per
/// switch, and catch a PoE+ camera negotiated down to plain PoE.
///
/// Absent when no managed-switch inventory is available (lab network,
/// unmanaged switch).
/// </summary>
public sealed record CameraNetworkPlace(
    string Switch,
    int? Port,
    double? Watts,
    int? SpeedMbps,
    string Kind);
