namespace Gallenia.Device.Contracts;

/// <summary>Network storage — NFS, CIFS (SMB), or FTP.</summary>
/// <param name="FtpMode">FTP transfer mode: Passive (default, firewall-friendly) or Active.</param>
/// <param name="CapacityBytes">Total capacity to reserve, in bytes. Defaults to 2 TiB.</param>
/// <param name="PathMode">Connection pin: Auto, Primary, or Secondary.</param>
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

/// <summary>Result of a connectivity test: mounted reachable exports and FTP login.</summary>
public sealed class NetworkDiskTestResult
{
    /// <summary>
    /// Every property is get-only, so reading JSON binds through this constructor by parameter
    /// name. The adapter and activeRoute parameters may be left out.
    /// </summary>
    public NetworkDiskTestResult(bool ok, string kind, string summary,
        string? message, IReadOnlyList<NetworkDiskPath> paths, bool canCreate,
        bool canDelete, long freeBytes, long totalBytes,
        double? latencyMs, string? failoverPath, string? adapter = null, string? activeRoute = null)
    {
        Ok = ok;
        Kind = kind;
        Summary = summary;
        Message = message;
        Paths = paths;
        CanCreate = canCreate;
        CanDelete = canDelete;
        FreeBytes = freeBytes;
        TotalBytes = totalBytes;
        LatencyMs = latencyMs;
        FailoverPath = failoverPath;
        Adapter = adapter;
        ActiveRoute = activeRoute;
    }

    public bool Ok { get; }
    public string Kind { get; }
    public string Summary { get; }
    public string? Message { get; }
    public IReadOnlyList<NetworkDiskPath> Paths { get; }
    public bool CanCreate { get; }
    public bool CanDelete { get; }
    /// <summary>
    /// The raw FreeBytes and TotalBytes are public getters, so they appear in the JSON next to the
    /// *Wire values.
    /// </summary>
    public long FreeBytes { get; }
    public long TotalBytes { get; }
    /// <summary>
    /// A zero or negative total sends both wire values as null. Example: TotalBytes 0 with
    /// FreeBytes 512 sends both as null, and TotalBytes 1000 with FreeBytes 400 sends 1000 and 400.
    /// </summary>
    public long? TotalBytesWire => TotalBytes > 0 ? TotalBytes : null;
    /// <summary>
    /// This is gated on TotalBytes, not on FreeBytes, so a measured share with 0 free bytes still
    /// sends 0.
    /// </summary>
    public long? FreeBytesWire => TotalBytes > 0 ? FreeBytes : null;
    public double? LatencyMs { get; }
    public string? FailoverPath { get; }
    public string? Adapter { get; }
    public string? ActiveRoute { get; }
}

/// <summary>A configured network volume (NFS/CIFS/FTP), possibly multi-writer.</summary>
public sealed class NetworkDiskInfo
{
    public Guid Id { get; init; }
    public string Name { get; init; } = string.Empty;
    public string Kind { get; init; } = string.Empty; // Nfs | Cifs | Ftp
    public string Status { get; init; } = string.Empty;
    public string? StatusMessage { get; init; }
    /// <summary>health colour: ok | warn | busy | down | degraded | unknown</summary>
    public string HealthTone { get; init; } = "unknown";
    /// <summary>area in managed storage: cases | backups | cameras | media | system.</summary>
    public string Area { get; init; } = "media";
    public long CapacityBytes { get; init; }
    /// <summary>
    /// The quota fields are nullable each on its own, so either one may be absent.
    /// </summary>
    public long? QuotaBytes { get; init; }
    public long? QuotaAvailableBytes { get; init; }
    public double UsagePercent { get; init; }
    public int SessionCount { get; init; }
    /// <summary>
    /// SessionCount is read against SessionCapacity. For example, 3 of 8 leaves 5 sessions free.
    /// </summary>
    public int SessionCapacity { get; init; }
    public long BlockSize { get; init; }
    public string? Tuning { get; init; }
    public int? RecommendedSessions { get; init; }
    /// <summary>path conventions per area, e.g. "cases → {server}/cases".</summary>
    public IReadOnlyList<string> AreaMap { get; init; } = [];
    public DateTimeOffset CreatedAt { get; init; }
    public IReadOnlyList<NetworkDiskPath> Paths { get; init; } = [];
}
