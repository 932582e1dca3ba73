namespace Gallenia.Device.Contracts;

/// <summary>
/// Request to register a network disk as a data disk in a Gallenia pool.
/// <see cref="CapacityBytes"/> is the announced capacity of the disk.
/// </summary>
public sealed record NetworkDiskRequest(
    string Address,
    string? Username = null,
    string? Password = null,
    string? Domain = null,
    string? Name = null,
    string? Kind = null,
    int? Port = null,
    string? FtpMode = null,
    long? CapacityBytes = null,
    string? VolumeId = null,
    string? PathMode = null,
    string? PrimaryAdapter = null,
    string? FailoverAdapter = null,
    int? MaxLatencyMs = null,
    bool? Failback = null);
