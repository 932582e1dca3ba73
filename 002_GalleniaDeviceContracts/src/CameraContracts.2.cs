namespace Gallenia.Device.Contracts;

/// <summary>One video-management camera channel as seen by the public API.</summary>
public sealed class CameraInfo
{
    public required Guid Id { get; init; }
    public required string HostAddress { get; init; }
    /// <summary>
    /// When omitted, HttpScheme reads "http", Model reads "MELBELIA_N41" and Enabled reads true.
    /// </summary>
    public string HttpScheme { get; init; } = "http";
    public string? HttpBaseUrl { get; init; }
    public required string MainPath { get; init; }
    public string? SubPath { get; init; }
    public string Username { get; init; } = string.Empty;
    public string Password { get; init; } = string.Empty;
    public string Model { get; init; } = "MELBELIA_N41";
    public bool Enabled { get; init; } = true;
    /// <summary>Persisted operator order. Null until the operator first reorders; then row number.</summary>
    public int? SortOrder { get; init; }
}

/// <summary>Guided mDNS/Melbelia registration request; the device selects IPv4/IPv6 from the address.</summary>
public sealed class AddCameraRequest
{
    public required string HostAddress { get; init; }
    public string HttpScheme { get; init; } = "http";
    public string? HttpBaseUrl { get; init; }
    public string? SubPath { get; init; }
    public string Username { get; init; } = string.Empty;
    public string Password { get; init; } = string.Empty;
    public string Model { get; init; } = "MELBELIA_N41";
    /// <summary>
    /// Defaults to false when omitted.
    /// </summary>
    public bool Force { get; init; }
}

/// <summary>One-time DVRIP handshake used by read-only NVR discovery.</summary>
public sealed class NvrDiscoverRequest
{
    public required string HostAddress { get; init; }
    public string Username { get; init; } = string.Empty;
    public string Password { get; init; } = string.Empty;
}

public sealed class NvrDiscoverResponse
{
    public required string Brand { get; init; }
    public string Model { get; init; } = string.Empty;
    public string SerialNumber { get; init; } = string.Empty;
    public int ChannelCount { get; init; }
    public IReadOnlyList<NvrChannel> Channels { get; init; } = [];
}

/// <summary>Review the selected channels first, then import them deliberately.</summary>
public sealed class NvrImportRequest
{
    public required string HostAddress { get; init; }
    public string Username { get; init; } = string.Empty;
    public string Password { get; init; } = string.Empty;
    public string HttpScheme { get; init; } = "http";
    public string? HttpBaseUrl { get; init; }
    /// <summary>
    /// Required, so an import always names its channels explicitly.
    /// </summary>
    public required IReadOnlyList<NvrChannel> Channels { get; init; }
}

/// <summary>Partial update for a configured camera channel.</summary>
public sealed class UpdateCameraRequest
{
    /// <summary>
    /// Every member is nullable, so an omitted field arrives as null and can be told apart from a
    /// field that was sent.
    /// </summary>
    public string? HostAddress { get; init; }
    public string? HttpScheme { get; init; }
    public string? HttpBaseUrl { get; init; }
    public string? Username { get; init; }
    public string? Password { get; init; }
    public string? Model { get; init; }
    public bool? Enabled { get; init; }
    /// <summary>
    /// Carries the same persisted operator order as CameraInfo.SortOrder.
    /// </summary>
    public int? SortOrder { get; init; }
}

public sealed class BulkCameraRequest
{
    public required IReadOnlyList<Guid> CameraIds { get; init; }
}

public sealed class CameraIpRequest
{
    public required string HostAddress { get; init; }
    public string? SubPath { get; init; }
    public string? Username { get; init; }
    public string? Password { get; init; }
    /// <summary>
    /// Force is nullable here. On AddCameraRequest it is a plain bool that defaults to false.
    /// </summary>
    public bool? Force { get; init; }
}

/// <summary>Unified database, assignment, disk and volatile latest-frame state.</summary>
public sealed class StorageSummary
{
    public RecordingPolicy Policy { get; init; } = new();
    public IReadOnlyList<CameraStorageStatus> Cameras { get; init; } = [];
    public IReadOnlyList<RecordingDisk> Disks { get; init; } = [];
    public IReadOnlyList<StorageIncident> Incidents { get; init; } = [];
    public StorageIncidentPage? IncidentPage { get; init; }
    /// <summary>
    /// Guid keys are written as JSON property-name strings. The default is an empty map, so the
    /// property is non-null unless JSON sets it to null.
    /// </summary>
    public IReadOnlyDictionary<Guid, CameraStorageAssignment> Assignments { get; init; } =
        new Dictionary<Guid, CameraStorageAssignment>();
}

public sealed class CameraStorageStatus
{
    public required Guid CameraId { get; init; }
    public string? Disk { get; init; }
    public string? DiskUuid { get; init; }
    /// <summary>
    /// Reads "Database" until a disk is resolved.
    /// </summary>
    public string ResolvedDisk { get; init; } = "Database";
    public string? FileServer { get; init; }
    public long? FreeBytes { get; init; }
    public long? CapacityBytes { get; init; }
    public bool LatestFrameAvailable { get; init; }
    public DateTimeOffset? LatestFrameAtUtc { get; init; }
    /// <summary>
    /// Null when nothing was lost. A range always carries both ends, because FromUtc and ToUtc are
    /// required.
    /// </summary>
    public LostStorageRange? Lost { get; init; }
}

public sealed class LostStorageRange
{
    public required DateTimeOffset FromUtc { get; init; }
    public required DateTimeOffset ToUtc { get; init; }
}

/// <summary>Replica copy retained for one minute after its authoritative copy is inaccessible.</summary>
public sealed class StorageLedger
{
    /// <summary>
    /// Both maps default to empty and map string keys to timestamps.
    /// </summary>
    public Guid CameraId { get; init; }
    public Dictionary<string, DateTimeOffset> Unreachable { get; init; } = [];
    public Dictionary<string, DateTimeOffset> Changes { get; init; } = [];
}

/// <summary>Complete ordering list, matching GET /api/cameras order.</summary>
public sealed class CameraOrderRequest
{
    /// <summary>
    /// The summary requires every camera id, in the same order as the camera listing.
    /// </summary>
    public required IReadOnlyList<Guid> CameraIds { get; init; }
}

/// <summary>Whole-device live autostart setting.</summary>
public sealed class StartupSettings
{
    public bool StartLiveOnLogin { get; init; }
}

/// <summary>
/// UI language selector. StartupMode is read-only: it reports whether this
/// device booted straight into live view (the front-desk case, set via the
/// only-show-live flag) or through the normal login flow — it isn't a
/// per-user/per-device preference and isn't writeable over the API.
/// </summary>
public sealed class LanguageSetting
{
    public string Language { get; init; } = "en";
    public string StartupMode { get; init; } = "LoggedIn";
    public bool? NetworkWatchdogEnabled { get; init; }
}

public sealed class PortSettings
{
    /// <summary>
    /// Configured and Active are both required, so a response always reports both port sets.
    /// </summary>
    public required DevicePorts Configured { get; init; }
    public required DevicePorts Active { get; init; }
    public bool RequiresRestart { get; init; }
    public MotionSettings Motion { get; init; } = new();
    public AnalyticsStatus Analytics { get; init; } = new() { OwnerCode = string.Empty };
}

/// <summary>Persisted live/motion transport ports approved by the application owner.</summary>
public sealed class DevicePorts
{
    /// <summary>
    /// Defaults are web 5050, live 5051, remote control 5052, HTTPS gateway 5443, remote HTTPS
    /// 50600 and remote data 50601. Motion takes MotionSettings.DefaultPort.
    /// </summary>
    public int Web { get; init; } = 5050;
    public int Live { get; init; } = 5051;
    public int RemoteControl { get; init; } = 5052;
    public int HttpsWebGateway { get; init; } = 5443;
    public int RemoteHttps { get; init; } = 50600;
    public int RemoteData { get; init; } = 50601;
    public int Motion { get; init; } = MotionSettings.DefaultPort;
}

/// <summary>State accepted by PATCH /api/settings/ports.</summary>
public sealed class PortChange
{
    /// <summary>
    /// Both parts are optional, and an omitted part arrives as null.
    /// </summary>
    public DevicePorts? Ports { get; init; }
    public AnalyticsChannelsRequest? Analytics { get; init; }
}

public sealed class PortsResponse
{
    public string Message { get; init; } = string.Empty;
}

/// <summary>One camera-group / NVR bucket. The default group has a null CreatedAt.</summary>
public sealed class CameraGroup
{
    public Guid Id { get; init; }
    public string Name { get; init; } = string.Empty;
    public DateTimeOffset? CreatedAt { get; init; }
}

/// <summary>Create or rename a named group; blank Name is rejected.</summary>
public sealed class CameraGroupRequest
{
    public string? Name { get; init; }
}

/// <summary>Moves one camera into a group and/or to a 1-based position, clamped.</summary>
public sealed class CameraGroupAssignment
{
    public Guid GroupId { get; init; }
    /// <summary>
    /// The position is 1-based. A value outside the group is clamped, per the summary.
    /// </summary>
    public int Position { get; init; }
}
