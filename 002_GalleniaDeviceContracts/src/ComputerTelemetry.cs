/*
 * Immutable record shapes for network telemetry: one for each network interface, and one for each
 * network disk with its state, timings, capacity, paths and failover settings.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// SpeedMbps is nullable, so an unknown speed can be left null rather than zero.
/// </summary>
public sealed record NetworkInterfaceInfo(
    string Name,
    string MacAddress,
    bool LinkUp,
    int? SpeedMbps,
    IReadOnlyList<string> Ipv4Addresses,
    string Gateway,
    bool Dhcp
);

/// <summary>
/// Callers that omit the trailing parameters get their defaults, such as Kind "smb", PathMode
/// "auto", MaxLatencyMs 100, Failback true and OnFailover false.
/// </summary>
public sealed record NetworkDiskInfo(
    string VolumeId,
    string Name,
    string Address,
    string Username,
    string Domain,
    string State,
    string Error,
    string Adapter,
    string Role,
    string SourceAddress,
    bool Direct,
    double? ConnectMs,
    double? PingMs,
    long TotalBytes,
    long FreeBytes,
    DateTimeOffset? ConnectedAt,
    IReadOnlyList<NetworkDiskPath> Paths,
    string Kind = "smb",
    string? FtpMode = null,
    long PendingBytes = 0,
    string PathMode = "auto",
    string? PrimaryAdapter = null,
    string? FailoverAdapter = null,
    int MaxLatencyMs = 100,
    bool Failback = true,
    bool OnFailover = false,
    string? FailoverReason = null
);
