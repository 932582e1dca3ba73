/*
 * Declares the data contracts the device code exchanges as JSON: requests, responses, settings and
 * status snapshots for system info, users, cameras, storage, cloud, export, analytics, alarms,
 * motion and networking. These classes hold no logic. Each is a mutable bag of auto-properties,
 * and its initializers supply the value a member keeps when a JSON payload leaves it out.
 * Serialization goes through the source-generated AgentJson context at the end. Its camelCase
 * policy names every member unless a JsonPropertyName attribute overrides it. A type must be
 * listed on that context, or be reachable from a listed type, to get generated metadata.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Identity and runtime state of the device in one object. String members default to empty and the
/// two DateTimeOffset-free flags default to false. Resources, Usage and Clock are nullable nested
/// objects, so they stay null whenever a payload omits them, and readers must null-check before
/// drilling into them.
/// </summary>
public sealed class SystemInfo
{
	public string DeviceName { get; set; } = "";
	/// <summary>
	/// Model is the only identity string with a non-empty default, so an instance built or
	/// deserialized without it still reports "Sparkle" rather than an empty string.
	/// </summary>
	public string Model { get; set; } = "Sparkle";
	public string Serial { get; set; } = "";
	public string Firmware { get; set; } = "";
	public string Platform { get; set; } = "";
	/// <summary>
	/// Timestamp is not nullable, so when JSON omits it the value stays default(DateTimeOffset),
	/// which equals DateTimeOffset.MinValue at zero offset, not null; a missing value and that
	/// minimum cannot be told apart.
	/// </summary>
	public DateTimeOffset Timestamp { get; set; }
	public string LogoUrl { get; set; } = "";
	public string CurrentUser { get; set; } = "";
	public int DuplicatePasswordKey { get; set; }
	public bool NativeHost { get; set; }
	public bool SoftwareOnlyInstall { get; set; }
	public bool NativeMosaicRuntime { get; set; }
	public DeviceResources? Resources { get; set; }
	public SystemUsageSample? Usage { get; set; }
	public SystemTimeStatus? Clock { get; set; }
}

/// <summary>
/// Clock state reported inside SystemInfo.Clock. Timestamp, zone name, source and the Synchronized
/// flag are stored as given; nothing here checks that TimeZone names a real zone.
/// </summary>
public sealed class SystemTimeStatus
{
	public DateTimeOffset Timestamp { get; set; }
	public string TimeZone { get; set; } = "";
	public string Source { get; set; } = "";
	public bool Synchronized { get; set; }
}

/// <summary>
/// Status of an update or recovery operation. Before and After are both DeviceInfoSnapshot, so
/// planned and resulting storage settings can be compared member by member, and either may be null.
/// PlannedRetentionDays is a nullable int while PlannedFullVideoGb is a plain int. Only the former
/// can signal "no value" apart from zero.
/// </summary>
public sealed class SystemUpdateStatus
{
	/// <summary>
	/// The name defaults to a fixed label, so a status object created without one still has
	/// readable text.
	/// </summary>
	public string Name { get; set; } = "USB OS recovery";
	public string Status { get; set; } = "";
	public string Message { get; set; } = "";
	public bool CanInstall { get; set; }
	/// <summary>
	/// Nullable, so it serializes as JSON null until a hash string is assigned, under AgentJson's
	/// declared options.
	/// </summary>
	public string? InstalledArtifactSha256 { get; set; }
	/// <summary>
	/// Starts as an empty array, never null after construction, so callers can enumerate it without
	/// a null check unless JSON explicitly sends null.
	/// </summary>
	public RecordingDisk[] RecoveryDisks { get; set; } = [];
	public DeviceInfoSnapshot? Before { get; set; }
	public DeviceInfoSnapshot? After { get; set; }
	public bool NeedsChange { get; set; }
	public int? PlannedRetentionDays { get; set; }
	public int PlannedFullVideoGb { get; set; }
	public bool Applied { get; set; }
}

/// <summary>
/// TimeZone and Timestamp are both nullable, so a request can carry either one, both or neither.
/// SyncRouter instead defaults to true. A body such as {"timeZone":"UTC"} therefore deserializes
/// with Timestamp null and SyncRouter true, not false.
/// </summary>
public sealed class SystemTimeRequest
{
	public string? TimeZone { get; set; }
	public DateTimeOffset? Timestamp { get; set; }
	public bool SyncRouter { get; set; } = true;
}

/// <summary>
/// Admin is created by its initializer, so after deserialization it is null only if the JSON
/// explicitly sends "admin": null. If the member is absent, an empty PasswordRequest remains.
/// NetworkDisks is a fresh empty List per instance, so instances never share one list.
/// </summary>
public sealed class CompleteSetupRequest
{
	public PasswordRequest Admin { get; set; } = new();
	public List<NetworkDiskRequest> NetworkDisks { get; set; } = [];
}

/// <summary>
/// Login body; both strings default to empty, so a missing member arrives as "" rather than null.
/// </summary>
public sealed class LoginRequest { public string Password { get; set; } = ""; public string ClientFingerprint { get; set; } = ""; }
public sealed class PowerRequest { public string Action { get; set; } = ""; }
public sealed class FactoryResetRequest { public string Mode { get; set; } = ""; }
/// <summary>
/// OnlineRecovery is nullable and is written as JSON null when unset, so clients can test for it
/// directly.
/// </summary>
public sealed class LoginResponse { public string Role { get; set; } = ""; public OnlineRecoveryResponse? OnlineRecovery { get; set; } }
public sealed class LogoutResponse { public bool Ok { get; set; } }

/// <summary>
/// User record returned to clients. CreatedAt and UpdatedAt are nullable, so a user with no
/// recorded times serializes those as null rather than the minimum date. Features is created per
/// instance and is not shared. CloudOperatorLoginToken is nullable and serializes as null when
/// unset.
/// </summary>
public sealed class UserInfo
{
	public string Id { get; set; } = "";
	public string Username { get; set; } = "";
	public string Role { get; set; } = "";
	public bool Enabled { get; set; }
	public UserFeatures Features { get; set; } = new();
	public DateTimeOffset? CreatedAt { get; set; }
	public DateTimeOffset? UpdatedAt { get; set; }
	public bool IsCloudCustomerProxy { get; set; }
	public string? CloudOperatorLoginToken { get; set; }
}

/// <summary>
/// Per-user feature switches. A new instance has all five flags false, so any payload that omits a
/// flag, or the whole object, deserializes to false for it.
/// </summary>
public sealed class UserFeatures
{
	public bool History { get; set; }
	public bool Live { get; set; }
	public bool ImageSave { get; set; }
	public bool Security { get; set; }
	public bool AutoPlayerDetect { get; set; }
}

/// <summary>
/// Create-user body with non-trivial defaults: Role "User" and Enabled true. For example,
/// {"username":"a","password":"b"} deserializes as Role "User", Enabled true, and a Features object
/// with all five flags false.
/// </summary>
public sealed class CreateUserRequest { public string Username { get; set; } = ""; public string Password { get; set; } = ""; public string Role { get; set; } = "User"; public bool Enabled { get; set; } = true; public UserFeatures Features { get; set; } = new(); }
/// <summary>
/// Partial update body. Username, Password, Role and Enabled are nullable, so a member left out of
/// the JSON stays null and is distinguishable from a supplied value. Features is not nullable and
/// starts as a new all-false object, so an update without features carries the same value as one
/// that sends every flag false.
/// </summary>
public sealed class UpdateUserRequest { public string? Username { get; set; } public string? Password { get; set; } public string? Role { get; set; } public bool? Enabled { get; set; } public UserFeatures Features { get; set; } = new(); }
/// <summary>
/// Current and new password travel together with the username. Each defaults to empty, so an
/// omitted member arrives as "" rather than null.
/// </summary>
public sealed class ChangePasswordRequest { public string Username { get; set; } = ""; public string CurrentPassword { get; set; } = ""; public string NewPassword { get; set; } = ""; }

/// <summary>
/// Challenge data returned for a recovery request; all four members are plain strings defaulting to
/// empty.
/// </summary>
public sealed class RecoveryChallengeResponse { public string SecurityKey { get; set; } = ""; public string DeviceSerial { get; set; } = ""; public string Kind { get; set; } = ""; public string Message { get; set; } = ""; }
public sealed class RecoveryResetRequest { public string Code { get; set; } = ""; public string NewPassword { get; set; } = ""; }
/// <summary>
/// Email and password pair sent by the client for online recovery. OnlineRecoveryCloudRequest
/// repeats the same pair and adds OperatorToken.
/// </summary>
public sealed class OnlineRecoveryRequest { public string Email { get; set; } = ""; public string Password { get; set; } = ""; }
public sealed class OnlineRecoveryCloudRequest { public string Email { get; set; } = ""; public string Password { get; set; } = ""; public string OperatorToken { get; set; } = ""; }
/// <summary>
/// Url and Token returned from the cloud side. OnlineRecoveryResponse carries only an Href, which
/// is nested in LoginResponse.OnlineRecovery.
/// </summary>
public sealed class OnlineRecoveryCloudResponse { public string Url { get; set; } = ""; public string Token { get; set; } = ""; }
public sealed class OnlineRecoveryResponse { public string Href { get; set; } = ""; }

/// <summary>
/// Generic reply. Ok defaults to false, so a message built without setting it reads as not
/// successful.
/// </summary>
public sealed class ApiMessage { public string Message { get; set; } = ""; public bool Ok { get; set; } }

/// <summary>
/// Camera record returned to clients. The connection members repeat AddCameraRequest with identical
/// defaults: channel 1 and ports 80, 30001, 37777 and 554. The rest describe runtime state and
/// capabilities. Every list member starts as an empty collection rather than null.
/// </summary>
public sealed class CameraInfo
{
	public Guid Id { get; set; }
	public string Name { get; set; } = "";
	public bool Enabled { get; set; }
	public string? Host { get; set; }
	public int Channel { get; set; } = 1;
	/// <summary>
	/// JsonPropertyName overrides the camelCase policy, so this member is written and read as
	/// "port", not "httpPort". AddCameraRequest and UpdateCameraRequest carry the same override.
	/// NvrDiscoverRequest, NvrImportRequest and CatalogModel do not, so there it is "httpPort".
	/// </summary>
	[JsonPropertyName("port")] public int HttpPort { get; set; } = 80;
	public int ControlPort { get; set; } = 30001;
	public int MediaPort { get; set; } = 37777;
	public int RtspPort { get; set; } = 554;
	/// <summary>
	/// JsonIgnoreCondition.Never keeps Username and Password in the output even if options with a
	/// default ignore condition are applied. Under AgentJson's declared options they are written in
	/// every case, including as empty strings.
	/// </summary>
	[JsonIgnore(Condition = JsonIgnoreCondition.Never)] public string Username { get; set; } = "";
	[JsonIgnore(Condition = JsonIgnoreCondition.Never)] public string Password { get; set; } = "";
	public bool DahuaLoginMd5 { get; set; }
	public bool DahuaSecurityLogin { get; set; }
	public bool Connected { get; set; }
	/// <summary>
	/// Defaults to true, so a camera record created or deserialized without this member is treated
	/// as recording-enabled.
	/// </summary>
	public bool RecordingEnabled { get; set; } = true;
	/// <summary>
	/// RequestedStream and RequestedTransport hold the requested choice. StreamType and Transport
	/// below are separate members with their own defaults ("sub", "udp"), so the requested and
	/// reported values can differ. The transport is an int in one pair and a string in the other.
	/// </summary>
	public string RequestedStream { get; set; } = "auto";
	public int RequestedTransport { get; set; }
	public bool PrimaryAvailable { get; set; }
	public bool SubAvailable { get; set; }
	public bool AnalyticsAvailable { get; set; }
	public string StreamType { get; set; } = "sub";
	public string Transport { get; set; } = "udp";
	public string Health { get; set; } = "";
	public string LastError { get; set; } = "";
	/// <summary>
	/// Fps and Bitrate default to zero, so a camera with no measurements reports 0 rather than
	/// null.
	/// </summary>
	public double Fps { get; set; }
	public long Bitrate { get; set; }
	/// <summary>
	/// Non-nullable, so a camera with no segment yet reports DateTimeOffset.MinValue here;
	/// CameraRecordingStats uses the same type for the same member.
	/// </summary>
	public DateTimeOffset LastSegmentAt { get; set; }
	public string LastVideoPath { get; set; } = "";
	public List<MotionInterval> MotionIntervals { get; set; } = [];
	public CameraOrientation Orientation { get; set; } = new();
	public string BrandId { get; set; } = "generic";
	public string ModelId { get; set; } = "default";
	public string ModelLabel { get; set; } = "Custom camera";
	/// <summary>
	/// Declared as IReadOnlyList. System.Text.Json materializes such members as List&lt;T&gt; when
	/// reading, and the shared empty default is only replaced, never mutated, by deserialization.
	/// </summary>
	public IReadOnlyList<CameraStreamInfo> Streams { get; set; } = [];
	public bool PtzSupported { get; set; }
	public bool PtzActive { get; set; }
	public string PtzCapabilities { get; set; } = "";
	public IReadOnlyList<CameraPtzPreset> PtzPresets { get; set; } = [];
	public IReadOnlyList<CameraAudioInfo> AudioInputs { get; set; } = [];
	public IReadOnlyList<CameraAudioInfo> AudioOutputs { get; set; } = [];
}

/// <summary>
/// Mirror flag plus a rotation stored as a plain int. No range or multiple of 90 is enforced here,
/// so any integer round-trips unchanged.
/// </summary>
public sealed class CameraOrientation
{
	public bool Mirror { get; set; }
	public int RotationDegrees { get; set; }
}

/// <summary>
/// Single-field body carrying a new host string, empty by default.
/// </summary>
public sealed class CameraIpRequest { public string Host { get; set; } = ""; }

/// <summary>
/// Add-camera body with the same defaults as CameraInfo. For example, {"name":"Gate","host":"cam1"}
/// deserializes with Enabled true, Channel 1, HttpPort 80, ControlPort 30001, MediaPort 37777,
/// RtspPort 554, RecordingEnabled true, RequestedStream "auto" and RequestedTransport 0.
/// </summary>
public sealed class AddCameraRequest
{
	public string Name { get; set; } = "";
	public bool Enabled { get; set; } = true;
	public string? Host { get; set; }
	public int Channel { get; set; } = 1;
	/// <summary>
	/// Same "port" wire name as CameraInfo, so an object read as CameraInfo and re-sent as an add
	/// request keeps its HTTP port.
	/// </summary>
	[JsonPropertyName("port")] public int HttpPort { get; set; } = 80;
	public int ControlPort { get; set; } = 30001;
	public int MediaPort { get; set; } = 37777;
	public int RtspPort { get; set; } = 554;
	public string Username { get; set; } = "";
	public string Password { get; set; } = "";
	public bool DahuaLoginMd5 { get; set; }
	public bool DahuaSecurityLogin { get; set; }
	public bool RecordingEnabled { get; set; } = true;
	public string RequestedStream { get; set; } = "auto";
	public int RequestedTransport { get; set; }
	public CameraOrientation Orientation { get; set; } = new();
	public string BrandId { get; set; } = "generic";
	public string ModelId { get; set; } = "default";
	public string ModelLabel { get; set; } = "Custom camera";
	public IReadOnlyList<CameraStreamInfo> Streams { get; set; } = [];
	public bool PtzSupported { get; set; }
	public bool PtzActive { get; set; }
	public string PtzCapabilities { get; set; } = "";
	public IReadOnlyList<CameraPtzPreset> PtzPresets { get; set; } = [];
	public IReadOnlyList<CameraAudioInfo> AudioInputs { get; set; } = [];
	public IReadOnlyList<CameraAudioInfo> AudioOutputs { get; set; } = [];
}

/// <summary>
/// Connection details for querying a multi-channel recorder. HttpPort here has no JsonPropertyName
/// attribute, so it is named "httpPort" in JSON.
/// </summary>
public sealed class NvrDiscoverRequest { public string Host { get; set; } = ""; public int HttpPort { get; set; } = 80; public int MediaPort { get; set; } = 37777; public string Username { get; set; } = ""; public string Password { get; set; } = ""; }
/// <summary>
/// Discovery result. Each channel entry reuses CameraInfo, so channel entries have the full camera
/// shape, including the "port" name and all CameraInfo defaults for members the discovery does not
/// fill.
/// </summary>
public sealed class NvrDiscoverResponse
{
	public string Host { get; set; } = "";
	public string DeviceName { get; set; } = "";
	public string Type { get; set; } = "";
	public string Version { get; set; } = "";
	/// <summary>
	/// Plain int defaulting to 0, so a response that never sets it reports zero channels in this
	/// member, whatever Channels holds.
	/// </summary>
	public int Version2Channels { get; set; }
	public bool DahuaLoginMd5 { get; set; }
	public bool DahuaSecurityLogin { get; set; }
	public IReadOnlyList<CameraInfo> Channels { get; set; } = [];
}
/// <summary>
/// Credentials is a complete NvrDiscoverRequest with its own HttpPort and MediaPort. The import
/// request repeats HttpPort and MediaPort at top level with the same defaults, so the two pairs are
/// independent values. Channels is an int array defaulting to empty.
/// </summary>
public sealed class NvrImportRequest { public NvrDiscoverRequest Credentials { get; set; } = new(); public int[] Channels { get; set; } = []; public int HttpPort { get; set; } = 80; public int MediaPort { get; set; } = 37777; public int RtspPort { get; set; } = 554; public string RequestedStream { get; set; } = "auto"; public int RequestedTransport { get; set; } = 0; }

/// <summary>
/// Partial camera update. Every member is nullable, so an omitted member stays null and differs
/// from an explicit 0, false or empty string. Orientation is nullable here, unlike in
/// AddCameraRequest. Brand, model, stream, PTZ and audio members have no counterpart in this
/// request.
/// </summary>
public sealed class UpdateCameraRequest
{
	public string? Name { get; set; }
	public bool? Enabled { get; set; }
	public string? Host { get; set; }
	public int? Channel { get; set; }
	[JsonPropertyName("port")] public int? HttpPort { get; set; }
	public int? ControlPort { get; set; }
	public int? MediaPort { get; set; }
	public int? RtspPort { get; set; }
	public string? Username { get; set; }
	public string? Password { get; set; }
	public bool? DahuaLoginMd5 { get; set; }
	public bool? DahuaSecurityLogin { get; set; }
	public bool? RecordingEnabled { get; set; }
	public string? RequestedStream { get; set; }
	public int? RequestedTransport { get; set; }
	public CameraOrientation? Orientation { get; set; }
}

/// <summary>
/// List of camera ids for an operation on many cameras; an empty list is the default.
/// </summary>
public sealed class BulkCameraRequest { public IReadOnlyList<Guid> CameraIds { get; set; } = []; }
/// <summary>
/// Storage totals. TotalBytes, UsedBytes and AvailableBytes are stored side by side, and nothing
/// here keeps them consistent. Oldest and Newest are nullable, so storage with no recordings can
/// report null for both.
/// </summary>
public sealed class StorageSummary
{
	public long TotalBytes { get; set; }
	public long UsedBytes { get; set; }
	public long AvailableBytes { get; set; }
	public string Path { get; set; } = "";
	public bool StorageLocked { get; set; }
	public bool ApplianceAssigned { get; set; }
	public int AssignedCameraCount { get; set; }
	public long AppBytes { get; set; }
	public long OtherBytes { get; set; }
	/// <summary>
	/// Nested policy created per instance, so Recording is non-null unless the JSON explicitly
	/// sends null.
	/// </summary>
	public RecordingPolicy Recording { get; set; } = new();
	public DateTimeOffset? Oldest { get; set; }
	public DateTimeOffset? Newest { get; set; }
}

/// <summary>
/// Recording and retention settings. Mode, Calculation and RetentionMode default to "auto", "ready"
/// and "auto". ManualRetentionBytes is a byte count while the other sizes are the long members
/// suffixed Gb; this class converts none of them. Error is nullable, so a policy with no error
/// serializes it as null.
/// </summary>
public sealed class RecordingPolicy
{
	public string Mode { get; set; } = "auto";
	public string Calculation { get; set; } = "ready";
	public string RetentionMode { get; set; } = "auto";
	public long ManualRetentionBytes { get; set; }
	public bool SparkleNeedsMoreSpaceElsewhere { get; set; }
	public bool LegacyExportReserveSuppressed { get; set; }
	public long RecommendedGb { get; set; }
	public long CurrentGb { get; set; }
	public long ProtectedExportGb { get; set; }
	public long PerfectPlaybackEstimateGb { get; set; }
	public long MinimumGb { get; set; }
	public long MaximumGb { get; set; }
	public bool Estimated { get; set; }
	public string? Error { get; set; }
}

/// <summary>
/// Positional record, so two segments with the same six values compare equal. System.Text.Json
/// reads records through the primary constructor. Source and NetworkDisk are optional parameters,
/// so a JSON segment without them reads as "local" and false.
/// </summary>
public sealed record PlaybackSegment(string File, DateTimeOffset Start, DateTimeOffset End, long Bytes, string Source = "local", bool NetworkDisk = false);

/// <summary>
/// Cloud connection settings as stored and exchanged. DeviceKey carries JsonIgnoreCondition.Never,
/// so it is serialized even if a default ignore condition is applied through options. PublicPort
/// defaults to 6054, the same value as CloudStatus.DevicePublicPort. RecordingSpeedMbps defaults to
/// 5, the same as CloudSpeedRecommendation.
/// </summary>
public sealed class CloudConnectionSettings
{
	public bool Enabled { get; set; }
	public string Role { get; set; } = "receiver";
	public string AccountType { get; set; } = "provider";
	public string AccountLabel { get; set; } = "";
	public bool AutoConfigureRelated { get; set; }
	public string ProviderUrl { get; set; } = "http://127.0.0.1:3100";
	public string RelayUrl { get; set; } = "ws://127.0.0.1:3100/agent/ws";
	public string AccountEmail { get; set; } = "";
	public string AccountPassword { get; set; } = "";
	[JsonIgnore(Condition = JsonIgnoreCondition.Never)] public string DeviceKey { get; set; } = "";
	public string SharedRecorderUrl { get; set; } = "";
	public string? PublicHost { get; set; }
	public int PublicPort { get; set; } = 6054;
	public bool Watchdog { get; set; } = true;
	public int RecordingSpeedMbps { get; set; } = 5;
	public string Connection { get; set; } = "standard";
	/// <summary>
	/// Defaults to a one-element array; a JSON array replaces it whole rather than adding to it.
	/// </summary>
	public string[] Connections { get; set; } = ["xhttp"];
	public int MaximumRateMbps { get; set; }
	public bool RecordingPreset { get; set; } = true;
}

/// <summary>
/// Recommended cloud speed settings. Connection and Connections take their defaults from
/// CloudDataModes constants, so they follow those constants if they change. The literal defaults in
/// CloudConnectionSettings do not. Warnings starts empty.
/// </summary>
public sealed class CloudSpeedRecommendation
{
	public int RecordingSpeedMbps { get; set; } = 5;
	public string Connection { get; set; } = CloudDataModes.Standard;
	public string[] Connections { get; set; } = [CloudDataModes.XHttp];
	public int MaximumRateMbps { get; set; }
	public string[] Warnings { get; set; } = [];
}

/// <summary>
/// One recorded span with a byte size and a camera count; End is not checked against Start here.
/// </summary>
public sealed class CloudRecordingSegment
{
	public DateTimeOffset Start { get; set; }
	public DateTimeOffset End { get; set; }
	public long Bytes { get; set; }
	public int Cameras { get; set; }
}

/// <summary>
/// Cloud upload queue snapshot. Counts are ints and sizes are longs. PendingItems and FailedItems
/// start as empty arrays. Capacity has its own default and is a separate value from
/// CloudStatus.LimitBytes.
/// </summary>
public sealed class CloudQueueStatus
{
	public int Pending { get; set; }
	public int Sent { get; set; }
	public int Failed { get; set; }
	public long PendingBytes { get; set; }
	public long SentBytes { get; set; }
	public long SpoolFullBytes { get; set; }
	/// <summary>
	/// The L suffix makes the product a long: 20 × 1024 × 1024 × 1024 = 21,474,836,480 bytes. That
	/// exceeds int.MaxValue (2,147,483,647), so the same constant expression in int arithmetic
	/// would not compile.
	/// </summary>
	public long Capacity { get; set; } = 20L * 1024 * 1024 * 1024;
	public double Progress { get; set; }
	public DateTimeOffset? LastSuccess { get; set; }
	public string LastError { get; set; } = "";
	public CloudSpoolEntry[] PendingItems { get; set; } = [];
	public CloudSpoolEntry[] FailedItems { get; set; } = [];
	public DateTimeOffset? FirstPendingStart { get; set; }
}

/// <summary>
/// One queued upload item. Attempts, LastError and Uploaded are stored as given; this class does
/// not count retries itself.
/// </summary>
public sealed class CloudSpoolEntry
{
	public string Camera { get; set; } = "";
	public string File { get; set; } = "";
	public DateTimeOffset Start { get; set; }
	public DateTimeOffset End { get; set; }
	public long Bytes { get; set; }
	public bool Uploaded { get; set; }
	public int Attempts { get; set; }
	public string LastError { get; set; } = "";
	public string FullPath { get; set; } = "";
	public bool IsFullStorage { get; set; }
}

/// <summary>
/// Cloud status for display. QueuedBytes, SentBytes and LimitBytes sit at top level next to the
/// nested Queue, which has its own byte totals and capacity. The two sets are independent fields.
/// LimitBytes uses the same 20 GiB long expression as CloudQueueStatus.Capacity.
/// </summary>
public sealed class CloudStatus
{
	public bool Enabled { get; set; }
	public bool Connected { get; set; }
	public string Role { get; set; } = "receiver";
	public string AccountType { get; set; } = "provider";
	public string Still { get; set; } = "";
	public long QueuedBytes { get; set; }
	public long SentBytes { get; set; }
	public long LimitBytes { get; set; } = 20L * 1024 * 1024 * 1024;
	public CloudNotice[] Notices { get; set; } = [];
	public DateTimeOffset? LastSuccess { get; set; }
	public string LastError { get; set; } = "";
	public bool Verified { get; set; }
	public string ProviderName { get; set; } = "";
	public string ProviderLive { get; set; } = "";
	public string ProviderPlayback { get; set; } = "";
	public bool UploadEnabled { get; set; }
	public bool DownloadEnabled { get; set; }
	public double Progress { get; set; }
	public DateTimeOffset? FirstPendingStart { get; set; }
	public string SpoolFullStill { get; set; } = "";
	public int SpoolFullCount { get; set; }
	public string DevicePublicHost { get; set; } = "";
	public int DevicePublicPort { get; set; } = 6054;
	public CloudQueueStatus Queue { get; set; } = new();
}
/// <summary>
/// User-facing notice with title, message, action and code strings, all empty by default.
/// </summary>
public sealed class CloudNotice
{
	public string Title { get; set; } = "";
	public string Message { get; set; } = "";
	public string Action { get; set; } = "";
	public string Code { get; set; } = "";
}

public sealed class CloudOwner { public string Email { get; set; } = ""; }
/// <summary>
/// Provider defaults to the shared CloudSettingsCodec.DefaultProviderUrl constant, so a login body
/// without a provider uses the same value the codec uses.
/// </summary>
public sealed class CloudAccountLoginRequest { public string Provider { get; set; } = CloudSettingsCodec.DefaultProviderUrl; public string Email { get; set; } = ""; public string Password { get; set; } = ""; }
/// <summary>
/// Plan description with non-zero defaults. A payload that omits all members reads as 5 customers,
/// 40 streams, 15 for each of the three prices, 30 trial days, trial available and no email code
/// required.
/// </summary>
public sealed class CloudPlan { public string Plan { get; set; } = "Control"; public int LimitCustomers { get; set; } = 5; public int LimitStreams { get; set; } = 40; public double MonthUsd { get; set; } = 15; public double YearUsd { get; set; } = 15; public double MonthlyAfterTrialUsd { get; set; } = 15; public int TrialDays { get; set; } = 30; public bool TrialAvailable { get; set; } = true; public bool EmailCodeRequired { get; set; } }
public sealed class CloudCameraUsage
{
	public string Id { get; set; } = "";
	public string Title { get; set; } = "";
	public string House { get; set; } = "";
	public bool Recording { get; set; }
	public string PlaybackState { get; set; } = "";
	public string PlaybackMessage { get; set; } = "";
	public string Phase { get; set; } = "";
	public string Bandwidth { get; set; } = "";
	public string Decision { get; set; } = "";
}

/// <summary>
/// Export body. Format defaults to "mkv" while ExportJob.Format defaults to "mp4", so the two
/// defaults differ. ForceAvc defaults to true in both.
/// </summary>
public sealed class ExportRequest { public string Source { get; set; } = ""; public string Format { get; set; } = "mkv"; public bool ForceAvc { get; set; } = true; }

/// <summary>
/// USB attach or export event. Type defaults to "attached". Job is nullable, so events with no
/// export job serialize it as null.
/// </summary>
public sealed class UsbEvent { public string Id { get; set; } = ""; public string Type { get; set; } = "attached"; public string Label { get; set; } = ""; public string Action { get; set; } = ""; public string Target { get; set; } = ""; public string UsbKind { get; set; } = ""; public string FileSystem { get; set; } = ""; public long Bytes { get; set; } public long Free { get; set; } public DateTimeOffset Timestamp { get; set; } public ExportJob? Job { get; set; } }
/// <summary>
/// Export job record. Status starts as "queued" and Progress as 0. Bytes, SourceBytes and Free are
/// independent longs with no derived relation here.
/// </summary>
public sealed class ExportJob
{
	public Guid Id { get; set; }
	public string Status { get; set; } = "queued";
	public double Progress { get; set; }
	public string Message { get; set; } = "";
	public string Source { get; set; } = "";
	public string Target { get; set; } = "";
	public string Format { get; set; } = "mp4";
	public string UsbKind { get; set; } = "";
	public bool ForceAvc { get; set; } = true;
	public long Bytes { get; set; }
	public long SourceBytes { get; set; }
	public long Free { get; set; }
	public DateTimeOffset CreatedAt { get; set; }
}
/// <summary>
/// Export source description defaulting to Source "local", the same default PlaybackSegment uses
/// for its Source.
/// </summary>
public sealed class ExportDestination { public string Source { get; set; } = "local"; public string Name { get; set; } = "This recorder"; public long UsedBytes { get; set; } public long AvailableBytes { get; set; } public long TotalBytes { get; set; } }
public sealed class UsbPartition { public string Id { get; set; } = ""; public string Label { get; set; } = ""; public string FileSystem { get; set; } = ""; public string ModelName { get; set; } = ""; public long Bytes { get; set; } public long Free { get; set; } }

/// <summary>
/// Bot settings with three listener port ints that default to 0. MelbeliaBot further down holds the
/// same bot members without these ports, so converting between the two drops or zero-fills them.
/// </summary>
public sealed class MelbeliaSettings
{
	public bool Enabled { get; set; }
	public string BotApiBase { get; set; } = "";
	public string BotToken { get; set; } = "";
	public string BotUsername { get; set; } = "";
	public string BotId { get; set; } = "";
	public bool PreferCloudCursor { get; set; } = true;
	public string ProviderLoopbackHost { get; set; } = "";
	public int ProviderLoopbackPort { get; set; }
	public int LiveListenerPort { get; set; }
	public int PlaybackListenerPort { get; set; }
	public int MediaListenerPort { get; set; }
}

/// <summary>
/// Per-camera recording statistics. The members repeat CameraInfo's status members, plus nullable
/// Oldest and Newest for cameras with no recordings.
/// </summary>
public sealed class CameraRecordingStats
{
	public Guid CameraId { get; set; }
	public string Name { get; set; } = "";
	public bool RecordingEnabled { get; set; }
	public string Health { get; set; } = "";
	public double Fps { get; set; }
	public long Bitrate { get; set; }
	public DateTimeOffset LastSegmentAt { get; set; }
	public DateTimeOffset? Oldest { get; set; }
	public DateTimeOffset? Newest { get; set; }
	public IReadOnlyList<MotionInterval> MotionIntervals { get; set; } = [];
}

/// <summary>
/// Device details read from a camera, along with brand and model catalog lists that default to
/// empty.
/// </summary>
public sealed class CameraDeviceInfo
{
	public string Vendor { get; set; } = "";
	public string Model { get; set; } = "";
	public string Serial { get; set; } = "";
	public string Firmware { get; set; } = "";
	public string DeviceType { get; set; } = "";
	public IReadOnlyList<CatalogBrand> Brands { get; set; } = [];
	public IReadOnlyList<CatalogModel> Models { get; set; } = [];
}

public sealed class CatalogBrand { public string Id { get; set; } = ""; public string Label { get; set; } = ""; }
/// <summary>
/// Catalog entry for a camera model. Its port defaults match CameraInfo. Channel is renamed to
/// "mainChannel" by JsonPropertyName and is not written as "channel". The string array members
/// start empty.
/// </summary>
public sealed class CatalogModel
{
	public string BrandId { get; set; } = "";
	public string ModelId { get; set; } = "";
	public string Label { get; set; } = "";
	public int HttpPort { get; set; } = 80;
	public int ControlPort { get; set; } = 30001;
	public int MediaPort { get; set; } = 37777;
	public int RtspPort { get; set; } = 554;
	[JsonPropertyName("mainChannel")] public int Channel { get; set; } = 1;
	public bool Xmeye { get; set; }
	public bool ProductionReady { get; set; }
	public string[] StreamTransports { get; set; } = [];
	public string[] Features { get; set; } = [];
	public string[] VerifiedFirmwareLines { get; set; } = [];
	public string[] UnsupportedFunctions { get; set; } = [];
}

/// <summary>
/// Description of one camera stream. Available defaults to true while Active defaults to false, so
/// a new entry reads as usable but not in use. Role defaults to "both". Width, Height, Fps and
/// Bitrate default to zero.
/// </summary>
public sealed class CameraStreamInfo
{
	public string Id { get; set; } = "";
	public string Label { get; set; } = "";
	public int Channel { get; set; } = 1;
	public string Role { get; set; } = "both";
	public int Width { get; set; }
	public int Height { get; set; }
	public double Fps { get; set; }
	public string VideoCodec { get; set; } = "";
	public string AudioCodec { get; set; } = "";
	public bool Active { get; set; }
	public bool Available { get; set; } = true;
	public string UnavailableReason { get; set; } = "";
	public string Transport { get; set; } = "";
	public bool Audio { get; set; }
	public long Bitrate { get; set; }
}

/// <summary>
/// Current stream choice for three uses. Each is a stream id string defaulting to "auto" plus an
/// int transport defaulting to 0. CameraStreamsRequest carries the same six members without the
/// Streams list.
/// </summary>
public sealed class CameraStreamsResponse
{
	public string RecordingStream { get; set; } = "auto";
	public int RecordingTransport { get; set; }
	public string LiveStream { get; set; } = "auto";
	public int LiveTransport { get; set; }
	public string AnalyticsStream { get; set; } = "auto";
	public int AnalyticsTransport { get; set; }
	public IReadOnlyList<CameraStreamInfo> Streams { get; set; } = [];
}
public sealed class CameraStreamsRequest { public string RecordingStream { get; set; } = "auto"; public int RecordingTransport { get; set; } public string LiveStream { get; set; } = "auto"; public int LiveTransport { get; set; } public string AnalyticsStream { get; set; } = "auto"; public int AnalyticsTransport { get; set; } }

/// <summary>
/// PTZ state. Supported and Active are separate flags, and Presets defaults to an empty list.
/// </summary>
public sealed class CameraPtzInfo
{
	public bool Supported { get; set; }
	public bool Active { get; set; }
	public string Mode { get; set; } = "";
	public IReadOnlyList<CameraPtzPreset> Presets { get; set; } = [];
	public string LastError { get; set; } = "";
}
/// <summary>
/// PTZ move command. Command defaults to "stop" and Speed to 4. Channel defaults to 0, unlike the
/// channel members elsewhere in this file, which default to 1.
/// </summary>
public sealed class CameraPtzMove { public string Command { get; set; } = "stop"; public int Speed { get; set; } = 4; public int Channel { get; set; } = 0; public Guid CameraId { get; set; } }
/// <summary>
/// Preset index and name; Index defaults to 0.
/// </summary>
public sealed class CameraPtzPreset { public int Index { get; set; } public string Name { get; set; } = ""; }

public sealed class CameraAudioInfo
{
	public string Id { get; set; } = "";
	public string Label { get; set; } = "";
	public bool Enabled { get; set; }
}

/// <summary>
/// Analytics readiness flags, a people count and optional last event and frame. LastEvent and
/// LastFrame are nullable and serialize as null until set.
/// </summary>
public sealed class AnalyticsStatus
{
	public bool Enabled { get; set; }
	public bool FaceReady { get; set; }
	public bool YoloReady { get; set; }
	public bool DahuaDetectionReady { get; set; }
	public bool Armed { get; set; }
	public bool ArmControlReady { get; set; }
	public string Message { get; set; } = "";
	public int PeopleCount { get; set; }
	public DateTimeOffset? LastEvent { get; set; }
	public AnalyticsFrameEvidence? LastFrame { get; set; }
}

/// <summary>
/// A captured frame. The image travels as a base64 string inside the JSON, with Mime defaulting to
/// "image/jpeg".
/// </summary>
public sealed class AnalyticsFrameEvidence
{
	public Guid CameraId { get; set; }
	public string Kind { get; set; } = "";
	public string ImageBase64 { get; set; } = "";
	public string Mime { get; set; } = "image/jpeg";
	public DateTimeOffset Timestamp { get; set; }
}

/// <summary>
/// Event detail with inline image data. AnalyticsEvent below has the same identifying members but
/// an optional ImagePath in place of the base64 image and no Playback. Playback is created per
/// instance, so it is not null by default.
/// </summary>
public sealed class AnalyticsEventDetail { public Guid CameraId { get; set; } public long Epoch { get; set; } public DateTimeOffset Timestamp { get; set; } public string Kind { get; set; } = ""; public string? Person { get; set; } public double Score { get; set; } public string ImageBase64 { get; set; } = ""; public string Mime { get; set; } = "image/jpeg"; public AnalyticsEventPlayback Playback { get; set; } = new(); }
/// <summary>
/// Where an event can be replayed. Start is a DateTimeOffset and OffsetSeconds a double, stored
/// separately. StartsAt is an independent string, and Reason can explain an unavailable playback.
/// </summary>
public sealed class AnalyticsEventPlayback
{
	public bool Available { get; set; }
	public string Source { get; set; } = "";
	public string File { get; set; } = "";
	public DateTimeOffset Start { get; set; }
	public double OffsetSeconds { get; set; }
	public bool NetworkDisk { get; set; }
	public string StartsAt { get; set; } = "";
	public string Reason { get; set; } = "";
}

/// <summary>
/// Enrolled person with face samples and attendance day strings; both arrays default to empty.
/// </summary>
public sealed class AnalyticsPerson { public long Id { get; set; } public string Name { get; set; } = ""; public int Samples { get; set; } public DateTimeOffset CreatedAt { get; set; } public AnalyticsFaceSample[] FaceSamples { get; set; } = []; public string[] AttendanceDays { get; set; } = []; }
public sealed class AnalyticsFaceSample { public long Id { get; set; } public string ImageBase64 { get; set; } = ""; }
public sealed class AnalyticsPersonRequest { public string Name { get; set; } = ""; }
public sealed class AnalyticsEnrollRequest { public string Name { get; set; } = ""; public Guid? CameraId { get; set; } }
/// <summary>
/// Attendance summary row. DailySummary is a string dictionary. AgentJson's PropertyNamingPolicy
/// applies to property names only, not dictionary keys, so its keys are written exactly as stored.
/// FirstSeen and LastSeen are nullable strings, separate from the nullable FirstTime and LastTime
/// values.
/// </summary>
public sealed class AttendanceRow { public long UserId { get; set; } public string Name { get; set; } = ""; public string? FirstSeen { get; set; } public string? LastSeen { get; set; } public DateTimeOffset? FirstTime { get; set; } public DateTimeOffset? LastTime { get; set; } public double LastScore { get; set; } public int Samples { get; set; } public double HoursBetweenSeen { get; set; } public Dictionary<string, string> DailySummary { get; set; } = new(); }
/// <summary>
/// Analytics provider selection as ints plus a face detection flag; every member defaults to zero
/// or false.
/// </summary>
public sealed class AnalyticsChannelsRequest { public bool FaceDetection { get; set; } public int FaceProvider { get; set; } public int FaceDetectProvider { get; set; } public int DetectionProvider { get; set; } }

/// <summary>
/// Detected event. Person and ImagePath are nullable, so events without a recognized person or
/// stored image serialize them as null.
/// </summary>
public sealed class AnalyticsEvent
{
	public Guid CameraId { get; set; }
	public long Epoch { get; set; }
	public DateTimeOffset Timestamp { get; set; }
	public string Kind { get; set; } = "";
	public string? Person { get; set; }
	public double Score { get; set; }
	public string? ImagePath { get; set; }
}

/// <summary>
/// Pairing reply. Ok defaults to false and Role to empty.
/// </summary>
public sealed class CloudPairingResponse { public bool Ok { get; set; } public string Role { get; set; } = ""; public string Still { get; set; } = "Calaveri Find"; }

/// <summary>
/// Alert delivery settings. SmtpPort defaults to 587 and SmtpSecurity to "starttls".
/// SensitivityPreset, CooldownSeconds and SuppressionMinutes default to "medium", 45 and 3, the
/// same as AlarmSettings. The two classes keep separate copies, and nothing here keeps them in
/// sync.
/// </summary>
public sealed class AlertSettings
{
	public bool Enabled { get; set; }
	public bool PopupEnabled { get; set; } = true;
	public string SmtpHost { get; set; } = "";
	public int SmtpPort { get; set; } = 587;
	public string SmtpSecurity { get; set; } = "starttls";
	public string SmtpUsername { get; set; } = "";
	public string SmtpPassword { get; set; } = "";
	public string From { get; set; } = "";
	public string To { get; set; } = "";
	public string CustomerWebhook { get; set; } = "";
	public bool SmsEnabled { get; set; }
	public string SmsProvider { get; set; } = "twilio";
	public string OwnHttpEndpoint { get; set; } = "";
	public string OwnHttpBearerToken { get; set; } = "";
	public string TwilioAccountSid { get; set; } = "";
	public string TwilioAuthToken { get; set; } = "";
	public string TwilioFrom { get; set; } = "";
	/// <summary>
	/// Three separate recipient strings rather than a list, each empty by default.
	/// </summary>
	public string To1 { get; set; } = "";
	public string To2 { get; set; } = "";
	public string To3 { get; set; } = "";
	public int AlertSilenceMinutes { get; set; } = 3;
	public string SensitivityPreset { get; set; } = "medium";
	public int CooldownSeconds { get; set; } = 45;
	public int SuppressionMinutes { get; set; } = 3;
}
/// <summary>
/// One delivered alert, with the image as a base64 string.
/// </summary>
public sealed class AlertHistory { public DateTimeOffset Timestamp { get; set; } public string Kind { get; set; } = ""; public string Message { get; set; } = ""; public string ImageBase64 { get; set; } = ""; }

/// <summary>
/// Alarm settings. EnabledCameraIds defaults to an empty list, and Armed defaults to false.
/// </summary>
public sealed class AlarmSettings
{
	public bool Armed { get; set; }
	public string SensitivityPreset { get; set; } = "medium";
	public int CooldownSeconds { get; set; } = 45;
	public int SuppressionMinutes { get; set; } = 3;
	public string TwilioAccountSid { get; set; } = "";
	public string TwilioAuthToken { get; set; } = "";
	public string TwilioFrom { get; set; } = "";
	public string CustomerWebhookUrl { get; set; } = "";
	public IReadOnlyList<Guid> EnabledCameraIds { get; set; } = [];
}
/// <summary>
/// Arm state. ActiveSeconds and SecondsUntilDetection are longs stored as reported, not computed
/// from timestamps here.
/// </summary>
public sealed class AlarmArmState { public bool Armed { get; set; } public string Message { get; set; } = ""; public long ActiveSeconds { get; set; } public long SecondsUntilDetection { get; set; } public bool ArmControlReady { get; set; } }
/// <summary>
/// Combined live alarm snapshot. Status and ArmState are nullable, and Events and Alerts default to
/// empty lists.
/// </summary>
public sealed class AlarmLiveFeed
{
	public Guid CameraId { get; set; }
	public long Epoch { get; set; }
	public DateTimeOffset Timestamp { get; set; }
	public bool ReferenceLoaded { get; set; }
	public AnalyticsStatus? Status { get; set; }
	public AlarmArmState? ArmState { get; set; }
	public IReadOnlyList<AnalyticsEvent> Events { get; set; } = [];
	public IReadOnlyList<AlertHistory> Alerts { get; set; } = [];
}
public sealed class AlarmArmRequest { public bool Armed { get; set; } }
/// <summary>
/// Detection plan as strings and availability flags; every member defaults to empty or false.
/// </summary>
public sealed class AlarmDetectionPlan { public string SoftwareAi { get; set; } = ""; public string FaceSource { get; set; } = ""; public string PersonSource { get; set; } = ""; public string MotionSource { get; set; } = ""; public bool Requested { get; set; } public string RequestedMode { get; set; } = ""; public bool FaceAvailable { get; set; } public bool PersonAvailable { get; set; } public bool MotionAvailable { get; set; } }

/// <summary>
/// Motion settings. MinimumContinuousSeconds defaults to 1 and Mode to "just_watching".
/// EnabledCameraIds defaults to empty.
/// </summary>
public sealed class MotionSettings
{
	public int MinimumContinuousSeconds { get; set; } = 1;
	public string Mode { get; set; } = "just_watching";
	public IReadOnlyList<Guid> EnabledCameraIds { get; set; } = [];
	public bool WarmingNoShow { get; set; } = false;
}
/// <summary>
/// Motion status with per-camera entries. MotionCamera identifies its camera by a string CameraId,
/// not the Guid used by CameraInfo, so matching the two needs a string conversion.
/// </summary>
public sealed class NativeMotionStatus { public bool Available { get; set; } public bool Ready { get; set; } public bool Fullscreen { get; set; } public bool Armed { get; set; } public string State { get; set; } = ""; public string Message { get; set; } = ""; public MotionCamera[] Cameras { get; set; } = []; public int EventCount { get; set; } }
public sealed class MotionCamera { public string CameraId { get; set; } = ""; public string Title { get; set; } = ""; public bool Armed { get; set; } public string State { get; set; } = ""; public MotionEvent? LastEvent { get; set; } }
/// <summary>
/// Motion event. DurationSeconds is stored next to StartedAt and EndedAt and is not derived from
/// them here, so the three can disagree. CameraId is a nullable string. Clips starts empty.
/// </summary>
public sealed class MotionEvent { public string EventId { get; set; } = ""; public string? CameraId { get; set; } public DateTimeOffset StartedAt { get; set; } public DateTimeOffset EndedAt { get; set; } public double DurationSeconds { get; set; } public MotionInterval[] Clips { get; set; } = []; public bool Stable { get; set; } public bool Saved { get; set; } public bool PlaybackAvailable { get; set; } }
public sealed class MelbeliaBot { public bool Enabled { get; set; } public bool PreferCloudCursor { get; set; } public string BotApiBase { get; set; } = ""; public string BotToken { get; set; } = ""; public string BotUsername { get; set; } = ""; public string BotId { get; set; } = ""; public string ProviderLoopbackHost { get; set; } = ""; public int ProviderLoopbackPort { get; set; } }
public sealed class MelbeliaSubscriber { public string Id { get; set; } = ""; public string UserId { get; set; } = ""; public string UserHexId { get; set; } = ""; public string DisplayName { get; set; } = ""; public string SubscriberCode { get; set; } = ""; public string VerificationStatus { get; set; } = ""; public string RouterCenter { get; set; } = ""; public string RouterUnit { get; set; } = ""; public string CameraArea { get; set; } = ""; public string EntryMethod { get; set; } = ""; public string CurrentSessionId { get; set; } = ""; public bool TalkActive { get; set; } public string LastTalkStatus { get; set; } = ""; }
/// <summary>
/// Adapter settings. Dhcp defaults to true and the static address members default to empty.
/// RemoteAccess is created per instance. ActiveRole defaults to "dvr".
/// </summary>
public sealed class NetworkAdapterSettings { public bool Dhcp { get; set; } = true; public string IpAddress { get; set; } = ""; public string SubnetMask { get; set; } = ""; public string Gateway { get; set; } = ""; public string PrimaryDns { get; set; } = ""; public string AlternateDns { get; set; } = ""; public string NewHostname { get; set; } = ""; public string BroadcastAddress { get; set; } = ""; public string BucketAddress { get; set; } = ""; public bool EnableJumboFrame { get; set; } public string ActiveRole { get; set; } = "dvr"; public bool WorkerDesired { get; set; } public int WorkerNumber { get; set; } public NetworkExposureSettings RemoteAccess { get; set; } = new(); }
/// <summary>
/// Adapter details. Interface defaults to "eth0", Dhcp and Effective default to true. Settings
/// nests a full NetworkAdapterSettings. PendingChange is nullable and serializes as null when no
/// change is pending.
/// </summary>
public sealed class NetworkAdapterDetails { public string Interface { get; set; } = "eth0"; public string Name { get; set; } = ""; public string HardwareAddress { get; set; } = ""; public string IpAddress { get; set; } = ""; public string SubnetMask { get; set; } = ""; public string Gateway { get; set; } = ""; public string PrimaryDns { get; set; } = ""; public string AlternateDns { get; set; } = ""; public string BroadcastAddress { get; set; } = ""; public bool Dhcp { get; set; } = true; public string State { get; set; } = ""; public string LinkSpeed { get; set; } = ""; public long ReceiveBytes { get; set; } public long TransmitBytes { get; set; } public NetworkAdapterSettings Settings { get; set; } = new(); public bool Effective { get; set; } = true; public bool OnlineWorker { get; set; } public string WorkerAddress { get; set; } = ""; public NetworkPendingChange? PendingChange { get; set; } }
public sealed class NetworkHostnameRequest { public string Hostname { get; set; } = ""; }
public sealed class NetworkConfirmRequest { public string Interface { get; set; } = "eth0"; public string[] Roles { get; set; } = []; }
/// <summary>
/// Exposure settings. LanDiscovery and Upnp default to true and AutoPortForward to false. The five
/// port members have fixed non-zero defaults, so an empty object still yields usable port numbers.
/// </summary>
public sealed class NetworkExposureSettings { public bool LanDiscovery { get; set; } = true; public bool Upnp { get; set; } = true; public bool AutoPortForward { get; set; } public int LanDiscoveryPort { get; set; } = 34570; public int UpnpMediaPort { get; set; } = 37780; public int UpnpWebPort { get; set; } = 80; public int UpnpMediaFrontPort { get; set; } = 37777; public int UpnpWebFrontPort { get; set; } = 34567; }
/// <summary>
/// A pending network change records when it was requested and a separate RollbackAt time. Both are
/// plain DateTimeOffset values, so nothing here checks that RollbackAt comes after RequestedAt.
/// </summary>
public sealed class NetworkPendingChange { public DateTimeOffset RequestedAt { get; set; } public DateTimeOffset RollbackAt { get; set; } public string Operation { get; set; } = ""; }
public sealed class DiscoveryStatus { public bool Enabled { get; set; } public bool PortReady { get; set; } public string Interface { get; set; } = ""; public string Address { get; set; } = ""; public DateTimeOffset LastReuseLog { get; set; } public DateTimeOffset LastRestart { get; set; } public DiscoveryHealth? Health { get; set; } }
/// <summary>
/// Discovery counters as ints, plus details of the last rejected packet, all stored as reported.
/// </summary>
public sealed class DiscoveryHealth { public int PacketsHandled { get; set; } public int DroppedUnverified { get; set; } public int DroppedSequence { get; set; } public int DroppedKey { get; set; } public DateTimeOffset LastPacketAt { get; set; } public string LastRejectedDeviceId { get; set; } = ""; public string LastRejectedHostname { get; set; } = ""; public string LastRejectedMac { get; set; } = ""; public string LastRejectedReason { get; set; } = ""; public DateTimeOffset LastRejectedAt { get; set; } }
public sealed class UpnpMappingStatus { public string Role { get; set; } = ""; public int Port { get; set; } public int ExternalPort { get; set; } public bool Active { get; set; } public DateTimeOffset? Expires { get; set; } }
/// <summary>
/// UPnP state. ExternalPort at top level is a separate value from the per-mapping ExternalPort in
/// Mappings.
/// </summary>
public sealed class UpnpStatus { public bool Enabled { get; set; } public bool Discovered { get; set; } public bool MappingActive { get; set; } public bool MappingStarted { get; set; } public int ExternalPort { get; set; } public string LocalAddress { get; set; } = ""; public string ExternalAddress { get; set; } = ""; public UpnpMappingStatus[] Mappings { get; set; } = []; }
/// <summary>
/// Network settings reply. DualNicMode defaults to "router", the same default NetworkPlan uses.
/// Adapters starts as an empty array, and PendingChange is nullable.
/// </summary>
public sealed class NetworkSettingsResponse { public bool DeviceIdLocked { get; set; } public bool DiscoveryAvailable { get; set; } public bool ConfigurationManaged { get; set; } public string DualNicMode { get; set; } = "router"; public bool MirrorAll { get; set; } public bool Dvr { get; set; } public bool Server { get; set; } public bool Client { get; set; } public bool CameraLink { get; set; } public bool RouterWifiEnabled { get; set; } public NetworkAdapterDetails[] Adapters { get; set; } = []; public NetworkPendingChange? PendingChange { get; set; } }
/// <summary>
/// Wi-Fi state. Device and Interface have fixed default names. Networks here is a separate array
/// from NetworkWifiScanResponse.Networks, which also embeds a full status.
/// </summary>
public sealed class NetworkWifiStatus { public bool Enabled { get; set; } public bool Available { get; set; } public string Device { get; set; } = "wlan0"; public string Interface { get; set; } = "wlan-ni"; public string State { get; set; } = ""; public bool Connected { get; set; } public string Network { get; set; } = ""; public string Address { get; set; } = ""; public string Gateway { get; set; } = ""; public string Dns { get; set; } = ""; public string ErrorMessage { get; set; } = ""; public bool Busy { get; set; } public NetworkWifiNetwork[] Networks { get; set; } = []; }
public sealed class NetworkWifiNetwork { public string Ssid { get; set; } = ""; public int Signal { get; set; } public bool Secure { get; set; } public bool Connected { get; set; } }
public sealed class NetworkWifiScanResponse { public NetworkWifiStatus Status { get; set; } = new(); public NetworkWifiNetwork[] Networks { get; set; } = []; }
public sealed class NetworkWifiConnectRequest { public string Ssid { get; set; } = ""; public string Password { get; set; } = ""; public bool Hidden { get; set; } }
/// <summary>
/// Role change body. Every member is nullable, so an omitted role stays null and is distinguishable
/// from an explicit false. NetworkPlan holds the same roles as plain bools that default to false.
/// </summary>
public sealed class NetworkRolesRequest { public bool? Dvr { get; set; } public bool? Server { get; set; } public bool? Client { get; set; } public string? ClientServerAddress { get; set; } public bool? CameraLink { get; set; } }
public sealed class NetworkRoute { public string Address { get; set; } = ""; public string Gateway { get; set; } = ""; public string Interface { get; set; } = ""; public bool RequiresClientAdapter { get; set; } public bool RequiresServerAdapter { get; set; } }
public sealed class NetworkRoutesRequest { public NetworkRoute[] Routes { get; set; } = []; }
/// <summary>
/// Resulting network plan with changes and routes arrays that default to empty.
/// </summary>
public sealed class NetworkPlan { public bool Dvr { get; set; } public bool Server { get; set; } public bool Client { get; set; } public string ClientServerAddress { get; set; } = ""; public bool CameraLink { get; set; } public string DualNicMode { get; set; } = "router"; public NetworkChange[] Changes { get; set; } = []; public NetworkRoute[] Routes { get; set; } = []; }
public sealed class NetworkWifiProfile { public string Ssid { get; set; } = ""; public string Password { get; set; } = ""; public bool Hidden { get; set; } }
public sealed class NetworkChange { public string Role { get; set; } = ""; public string OldInterface { get; set; } = ""; public string NewInterface { get; set; } = ""; }

/// <summary>
/// Per-camera storage assignment using megabytes and hours. ReachableMb, CompleteHours and
/// PendingMb are longs, while LostHours is a double. CameraStorageStatus reports similar figures in
/// bytes and seconds.
/// </summary>
public sealed class CameraStorageAssignment
{
	public Guid CameraId { get; set; }
	public string CameraName { get; set; } = "";
	public string? DiskId { get; set; }
	public string DiskLabel { get; set; } = "";
	public long ReachableMb { get; set; }
	public long CompleteHours { get; set; }
	public DateTimeOffset? OldestStart { get; set; }
	public double LostHours { get; set; }
	public long PendingMb { get; set; }
}
/// <summary>
/// Recording disk description. Its identification members are nullable strings, so absent
/// identifiers serialize as null rather than empty. NeedsRepair defaults to false.
/// </summary>
public sealed class RecordingDisk { public string Id { get; set; } = ""; public string Label { get; set; } = ""; public string? DrivePath { get; set; } public string? UsbDiskId { get; set; } public string? UsbSerial { get; set; } public string? UsbDevicePath { get; set; } public string? UsbByPathRegion { get; set; } public string? NetworkMount { get; set; } public string? LocalFallbackMount { get; set; } public long TotalBytes { get; set; } public long UsedBytes { get; set; } public long ReachableBytes { get; set; } public DateTimeOffset? OldestAny { get; set; } public string State { get; set; } = ""; public string Message { get; set; } = ""; public bool NeedsRepair { get; set; } public string? ExpectedNetworkMount { get; set; } public string? ObservedNetworkMount { get; set; } public string? NetworkMountReason { get; set; } }
/// <summary>
/// Storage incident. EndAt and RecoveredAt are nullable for incidents that are still open. Active
/// is a separate flag, so it is not derived from EndAt here.
/// </summary>
public sealed class StorageIncident
{
	public long Id { get; set; }
	public string? DiskId { get; set; }
	public string DiskLabel { get; set; } = "";
	public DateTimeOffset StartAt { get; set; }
	public DateTimeOffset? EndAt { get; set; }
	public DateTimeOffset? RecoveredAt { get; set; }
	public string Reason { get; set; } = "";
	public bool Active { get; set; }
	public long AffectedMb { get; set; }
	public double LostHours { get; set; }
}
/// <summary>
/// One page of incidents. Total, Page, PageSize and TotalPages are stored as given; this class does
/// not derive TotalPages from Total and PageSize.
/// </summary>
public sealed class StorageIncidentPage { public StorageIncident[] Incidents { get; set; } = []; public int Total { get; set; } public int Page { get; set; } public int PageSize { get; set; } public int TotalPages { get; set; } }
/// <summary>
/// Storage status of one camera. Assigned and DiskId are separate, so an unassigned camera can
/// still carry a disk id. OnvifTime is nullable.
/// </summary>
public sealed class CameraStorageStatus
{
	public Guid CameraId { get; set; }
	public string CameraName { get; set; } = "";
	public bool Assigned { get; set; }
	public string? DiskId { get; set; }
	public string DiskLabel { get; set; } = "";
	public long CapacityBytes { get; set; }
	public long UsedBytes { get; set; }
	public long ReachableBytes { get; set; }
	public DateTimeOffset? OldestReachable { get; set; }
	public string State { get; set; } = "";
	public string Message { get; set; } = "";
	public bool NeedsMove { get; set; }
	public string? LastLostRange { get; set; }
	public long FileCount { get; set; }
	public long CompleteSeconds { get; set; }
	public long LostSeconds { get; set; }
	public long PendingBytes { get; set; }
	public OnvifTimeEstimateResult? OnvifTime { get; set; }
}
/// <summary>
/// A detected gap in stored recordings. RangeStart and RangeEnd are nullable, so either end of the
/// range can be unknown.
/// </summary>
public sealed class LostStorageRange
{
	public Guid CameraId { get; set; }
	public DateTimeOffset DetectedAt { get; set; }
	public DateTimeOffset? RangeStart { get; set; }
	public DateTimeOffset? RangeEnd { get; set; }
	public string? DiskId { get; set; }
	public string Reason { get; set; } = "";
	public string Confidence { get; set; } = "";
	public long EstimatedBytes { get; set; }
}
/// <summary>
/// Storage ledger. Assignments is keyed by Guid, which System.Text.Json writes as the GUID string
/// in JSON object keys. NetworkRecordingMode defaults to "best_effort" and LostRanges starts as a
/// new empty list.
/// </summary>
public sealed class StorageLedger { public Dictionary<Guid, CameraStorageAssignment> Assignments { get; set; } = new(); public string NetworkRecordingMode { get; set; } = "best_effort"; public bool RebalanceNeeded { get; set; } public List<LostStorageRange> LostRanges { get; set; } = []; }

/// <summary>
/// Camera ids in the desired order; list order is preserved through JSON.
/// </summary>
public sealed class CameraOrderRequest { public IReadOnlyList<Guid> CameraIds { get; set; } = []; }

/// <summary>
/// Both flags default to true, so an empty body reads as enabled with a true value.
/// </summary>
public sealed class StartupSettings
{
	public bool Enabled { get; set; } = true;
	public bool Value { get; set; } = true;
}

/// <summary>
/// Language code and name defaulting to "en" and "en-IN".
/// </summary>
public sealed class LanguageSetting
{
	public string Language { get; set; } = "en";
	public string Name { get; set; } = "en-IN";
}

/// <summary>
/// Requested ports. Each member is nullable, so a request can change one port and leave the others
/// null. DevicePorts holds the resolved values as plain ints.
/// </summary>
public sealed class PortSettings
{
	public int? Web { get; set; }
	public int? Alerts { get; set; }
	public int? Cloud { get; set; }
	public int? MelbeliaLive { get; set; }
	public int? MelbeliaPlayback { get; set; }
	public int? MelbeliaMedia { get; set; }
}

public sealed class DevicePorts
{
	public int Web { get; set; }
	public int StandardWeb { get; set; }
	public int Alerts { get; set; }
	public int Cloud { get; set; }
	public int MelbeliaLive { get; set; }
	public int MelbeliaPlayback { get; set; }
	public int MelbeliaMedia { get; set; }
}

public sealed class PortChange { public int Port { get; set; } public string Role { get; set; } = ""; public string OldProtocol { get; set; } = ""; public string NewProtocol { get; set; } = ""; }
/// <summary>
/// Port change reply. Effective is always created, while Configured is nullable. Changes starts as
/// an empty array.
/// </summary>
public sealed class PortsResponse { public DevicePorts Effective { get; set; } = new(); public DevicePorts? Configured { get; set; } public bool RestartRequired { get; set; } public PortChange[] Changes { get; set; } = []; }

/// <summary>
/// Named camera group with its member ids and last update time.
/// </summary>
public sealed class CameraGroup { public string Id { get; set; } = ""; public string Name { get; set; } = ""; public IReadOnlyList<Guid> CameraIds { get; set; } = []; public DateTimeOffset UpdatedAt { get; set; } }
/// <summary>
/// Group change body. Name and CameraIds are nullable so either can be left out, and
/// RequireCurrentGroup defaults to false.
/// </summary>
public sealed class CameraGroupRequest { public string? Name { get; set; } public IReadOnlyList<Guid>? CameraIds { get; set; } public bool RequireCurrentGroup { get; set; } }
/// <summary>
/// Replace defaults to true, so an assignment body that omits it reads as replacing rather than
/// adding.
/// </summary>
public sealed class CameraGroupAssignment { public string Name { get; set; } = ""; public bool Replace { get; set; } = true; }

/// <summary>
/// GPU details. VideoCodecs is a new empty List per instance, and Available defaults to false.
/// </summary>
public sealed class GpuInfo { public string Vendor { get; set; } = ""; public string Model { get; set; } = ""; public string Architecture { get; set; } = ""; public string Renderer { get; set; } = ""; public string VaDriver { get; set; } = ""; public List<string> VideoCodecs { get; set; } = []; public bool Available { get; set; } }
public sealed class UiRenderReport { public int Fps { get; set; } public int FrameMs { get; set; } public string Version { get; set; } = ""; public DateTimeOffset Timestamp { get; set; } }
/// <summary>
/// Resource usage as ints plus a health string, each defaulting to zero or empty.
/// </summary>
public sealed class DeviceResources { public int Cpu { get; set; } public int Gpu { get; set; } public int Memory { get; set; } public int Storage { get; set; } public int Network { get; set; } public string Health { get; set; } = ""; }
/// <summary>
/// Usage sample. Device is a nullable nested DeviceResources, separate from the sample's own Cpu,
/// Gpu and Memory ints.
/// </summary>
public sealed class SystemUsageSample { public DateTimeOffset Timestamp { get; set; } public int Cpu { get; set; } public int Gpu { get; set; } public int Memory { get; set; } public DeviceResources? Device { get; set; } }
/// <summary>
/// Storage and recording configuration snapshot, used as both Before and After in
/// SystemUpdateStatus. NeedsChange and NeedsApply are separate flags. OnvifTime is nullable.
/// </summary>
public sealed class DeviceInfoSnapshot
{
	public string RetentionMode { get; set; } = "";
	public long RetentionDays { get; set; }
	public long FullVideoGb { get; set; }
	public string RecordingMode { get; set; } = "";
	public string RecordingCalculation { get; set; } = "";
	public long RecommendedGb { get; set; }
	public long ProtectedExportReserveGb { get; set; }
	public long AdvisorFullFrameMbps { get; set; }
	public long AdvisorSubstreamMbps { get; set; }
	public string AdvisorBasis { get; set; } = "";
	public int AssignedDisks { get; set; }
	public int MissingDisks { get; set; }
	public bool NeedsChange { get; set; }
	public bool NeedsApply { get; set; }
	public bool HasDedicatedDisk { get; set; }
	public OnvifTimeEstimateResult? OnvifTime { get; set; }
}

/// <summary>
/// Saved live view layout. GridSize defaults to 2 and Pages starts as four null entries. Because
/// Pages holds nullable Guids, empty slots are written as JSON nulls.
/// </summary>
public sealed class SavedLiveView
{
	public Guid Id { get; set; }
	public string Name { get; set; } = "";
	public int GridSize { get; set; } = 2;
	public IReadOnlyList<Guid?> Pages { get; set; } = [null, null, null, null];
	public DateTimeOffset UpdatedAt { get; set; }
}

/// <summary>
/// Connected phones. Count is stored separately and is not derived from Phones.Length here.
/// </summary>
public sealed class ConnectedPhonesResponse { public PhonePairing[] Phones { get; set; } = []; public int Count { get; set; } public DateTimeOffset Timestamp { get; set; } }
/// <summary>
/// Pairing of one phone. Latest is nullable and serializes as null when no log exists.
/// </summary>
public sealed class PhonePairing { public string DeviceId { get; set; } = ""; public string BackupToken { get; set; } = ""; public string Platform { get; set; } = ""; public string DisplayName { get; set; } = ""; public string AccountEmail { get; set; } = ""; public PhoneLog? Latest { get; set; } }
/// <summary>
/// One log entry sent by a phone app, with all strings defaulting to empty.
/// </summary>
public sealed class PhoneLog { public string Id { get; set; } = ""; public string BackupToken { get; set; } = ""; public string App { get; set; } = ""; public string Level { get; set; } = ""; public string Event { get; set; } = ""; public string Message { get; set; } = ""; public string InstallationId { get; set; } = ""; public string Platform { get; set; } = ""; public string MachineName { get; set; } = ""; public string DeviceLabel { get; set; } = ""; public DateTimeOffset Timestamp { get; set; } }

// Source-generated serializer context. The camelCase policy names members that have no
// JsonPropertyName. No default ignore condition is set, so nulls are written out. Only the listed
// types, and types reachable from them, get generated metadata. Collections are listed in the
// exact shapes they are serialized in, such as List<CameraInfo> and CameraInfo[], so each shape
// has its own entry, and a new contract shape must be added here.
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(List<DiskInfo>))]
[JsonSerializable(typeof(PrepareDisksRequest))]
[JsonSerializable(typeof(DiskIdentity))]
[JsonSerializable(typeof(DiskJobStatus))]
[JsonSerializable(typeof(NetworkDiskRequest))]
[JsonSerializable(typeof(NetworkDiskTestResult))]
[JsonSerializable(typeof(NetworkDiskInfo))]
[JsonSerializable(typeof(List<NetworkDiskInfo>))]
[JsonSerializable(typeof(List<NetworkInterfaceInfo>))]
[JsonSerializable(typeof(CameraTestResult))]
[JsonSerializable(typeof(CameraScanRequest))]
[JsonSerializable(typeof(ScanPreviewRequest))]
[JsonSerializable(typeof(SupportLogsResponse))]
[JsonSerializable(typeof(GraphicsReport))]
[JsonSerializable(typeof(CameraScanStatus))]
[JsonSerializable(typeof(LicenseSummary))]
[JsonSerializable(typeof(SystemInfo))]
[JsonSerializable(typeof(SystemTimeStatus))]
[JsonSerializable(typeof(SystemUpdateStatus))]
[JsonSerializable(typeof(SystemTimeRequest))]
[JsonSerializable(typeof(CompleteSetupRequest))]
[JsonSerializable(typeof(LoginRequest))]
[JsonSerializable(typeof(PowerRequest))]
[JsonSerializable(typeof(FactoryResetRequest))]
[JsonSerializable(typeof(LoginResponse))]
[JsonSerializable(typeof(LogoutResponse))]
[JsonSerializable(typeof(List<UserInfo>))]
[JsonSerializable(typeof(UserInfo[]))]
[JsonSerializable(typeof(UserFeatures))]
[JsonSerializable(typeof(CreateUserRequest))]
[JsonSerializable(typeof(UpdateUserRequest))]
[JsonSerializable(typeof(ChangePasswordRequest))]
[JsonSerializable(typeof(RecoveryChallengeResponse))]
[JsonSerializable(typeof(RecoveryResetRequest))]
[JsonSerializable(typeof(OnlineRecoveryRequest))]
[JsonSerializable(typeof(OnlineRecoveryCloudRequest))]
[JsonSerializable(typeof(OnlineRecoveryCloudResponse))]
[JsonSerializable(typeof(OnlineRecoveryResponse))]
[JsonSerializable(typeof(ApiMessage))]
[JsonSerializable(typeof(List<CameraInfo>))]
[JsonSerializable(typeof(CameraInfo[]))]
[JsonSerializable(typeof(AddCameraRequest))]
[JsonSerializable(typeof(NvrDiscoverRequest))]
[JsonSerializable(typeof(NvrDiscoverResponse))]
[JsonSerializable(typeof(NvrImportRequest))]
[JsonSerializable(typeof(UpdateCameraRequest))]
[JsonSerializable(typeof(BulkCameraRequest))]
[JsonSerializable(typeof(CameraIpRequest))]
[JsonSerializable(typeof(StorageSummary))]
[JsonSerializable(typeof(RecordingPolicy))]
[JsonSerializable(typeof(DateOnly[]))]
[JsonSerializable(typeof(List<PlaybackSegment>))]
[JsonSerializable(typeof(PlaybackSegment[]))]
[JsonSerializable(typeof(CloudConnectionSettings))]
[JsonSerializable(typeof(CloudSpeedRecommendation))]
[JsonSerializable(typeof(CloudRecordingSegment[]))]
[JsonSerializable(typeof(CloudQueueStatus))]
[JsonSerializable(typeof(CloudSpoolEntry))]
[JsonSerializable(typeof(CloudStatus))]
[JsonSerializable(typeof(CloudNotice[]))]
[JsonSerializable(typeof(CloudOwner))]
[JsonSerializable(typeof(CloudAccountLoginRequest))]
[JsonSerializable(typeof(CloudPlan))]
[JsonSerializable(typeof(CloudCameraUsage[]))]
[JsonSerializable(typeof(ExportRequest))]
[JsonSerializable(typeof(UsbEvent[]))]
[JsonSerializable(typeof(ExportJob))]
[JsonSerializable(typeof(ExportDestination))]
[JsonSerializable(typeof(UsbPartition))]
[JsonSerializable(typeof(ExportJob[]))]
[JsonSerializable(typeof(UsbPartition[]))]
[JsonSerializable(typeof(MelbeliaSettings))]
[JsonSerializable(typeof(CameraRecordingStats[]))]
[JsonSerializable(typeof(CameraDeviceInfo))]
[JsonSerializable(typeof(CatalogBrand[]))]
[JsonSerializable(typeof(CatalogModel[]))]
[JsonSerializable(typeof(CameraOrientation))]
[JsonSerializable(typeof(CameraStreamInfo))]
[JsonSerializable(typeof(CameraStreamInfo[]))]
[JsonSerializable(typeof(CameraStreamsResponse))]
[JsonSerializable(typeof(CameraStreamsRequest))]
[JsonSerializable(typeof(CameraPtzInfo))]
[JsonSerializable(typeof(CameraPtzMove))]
[JsonSerializable(typeof(CameraPtzPreset))]
[JsonSerializable(typeof(List<CameraPtzPreset>))]
[JsonSerializable(typeof(CameraPtzPresetRequest))]
[JsonSerializable(typeof(CameraAudioInfo))]
[JsonSerializable(typeof(List<CameraRecordingStats>))]
[JsonSerializable(typeof(AnalyticsStatus))]
[JsonSerializable(typeof(AnalyticsFrameEvidence))]
[JsonSerializable(typeof(AnalyticsEventDetail))]
[JsonSerializable(typeof(AnalyticsEventPlayback))]
[JsonSerializable(typeof(AnalyticsFaceSample))]
[JsonSerializable(typeof(AnalyticsPerson))]
[JsonSerializable(typeof(AnalyticsPerson[]))]
[JsonSerializable(typeof(AnalyticsPersonRequest))]
[JsonSerializable(typeof(AnalyticsEnrollRequest))]
[JsonSerializable(typeof(AttendanceRow))]
[JsonSerializable(typeof(AttendanceRow[]))]
[JsonSerializable(typeof(AnalyticsChannelsRequest))]
[JsonSerializable(typeof(AnalyticsEvent[]))]
[JsonSerializable(typeof(List<AnalyticsEvent>))]
[JsonSerializable(typeof(CloudPairingResponse))]
[JsonSerializable(typeof(AlertSettings))]
[JsonSerializable(typeof(AlertHistory[]))]
[JsonSerializable(typeof(AlarmSettings))]
[JsonSerializable(typeof(AlarmArmState))]
[JsonSerializable(typeof(AlarmLiveFeed))]
[JsonSerializable(typeof(AlarmArmRequest))]
[JsonSerializable(typeof(AlarmDetectionPlan))]
[JsonSerializable(typeof(MotionSettings))]
[JsonSerializable(typeof(NativeMotionStatus))]
[JsonSerializable(typeof(MotionCamera))]
[JsonSerializable(typeof(MotionEvent))]
[JsonSerializable(typeof(MotionEvent[]))]
[JsonSerializable(typeof(MotionInterval[]))]
[JsonSerializable(typeof(MelbeliaBot))]
[JsonSerializable(typeof(MelbeliaSubscriber[]))]
[JsonSerializable(typeof(NetworkAdapterSettings))]
[JsonSerializable(typeof(NetworkAdapterDetails))]
[JsonSerializable(typeof(NetworkAdapterDetails[]))]
[JsonSerializable(typeof(NetworkHostnameRequest))]
[JsonSerializable(typeof(NetworkConfirmRequest))]
[JsonSerializable(typeof(NetworkExposureSettings))]
[JsonSerializable(typeof(NetworkPendingChange))]
[JsonSerializable(typeof(DiscoveryStatus))]
[JsonSerializable(typeof(DiscoveryHealth))]
[JsonSerializable(typeof(UpnpMappingStatus))]
[JsonSerializable(typeof(UpnpMappingStatus[]))]
[JsonSerializable(typeof(UpnpStatus))]
[JsonSerializable(typeof(NetworkSettingsResponse))]
[JsonSerializable(typeof(NetworkWifiStatus))]
[JsonSerializable(typeof(NetworkWifiNetwork[]))]
[JsonSerializable(typeof(NetworkWifiScanResponse))]
[JsonSerializable(typeof(NetworkWifiConnectRequest))]
[JsonSerializable(typeof(NetworkRolesRequest))]
[JsonSerializable(typeof(NetworkRoute[]))]
[JsonSerializable(typeof(NetworkRoutesRequest))]
[JsonSerializable(typeof(NetworkPlan))]
[JsonSerializable(typeof(NetworkWifiProfile))]
[JsonSerializable(typeof(NetworkChange))]
[JsonSerializable(typeof(CameraStorageAssignment))]
[JsonSerializable(typeof(Dictionary<Guid, CameraStorageAssignment>))]
[JsonSerializable(typeof(RecordingDisk[]))]
[JsonSerializable(typeof(StorageIncident[]))]
[JsonSerializable(typeof(StorageIncidentPage))]
[JsonSerializable(typeof(CameraStorageStatus))]
[JsonSerializable(typeof(LostStorageRange[]))]
[JsonSerializable(typeof(StorageLedger))]
[JsonSerializable(typeof(CameraOrderRequest))]
[JsonSerializable(typeof(StartupSettings))]
[JsonSerializable(typeof(LanguageSetting))]
[JsonSerializable(typeof(bool?))][JsonSerializable(typeof(PortSettings))]
[JsonSerializable(typeof(DevicePorts))]
[JsonSerializable(typeof(PortChange))]
[JsonSerializable(typeof(PortsResponse))]
[JsonSerializable(typeof(CameraGroup[]))]
[JsonSerializable(typeof(CameraGroupRequest))]
[JsonSerializable(typeof(CameraGroupAssignment))]
[JsonSerializable(typeof(GpuInfo))]
[JsonSerializable(typeof(UiRenderReport))]
[JsonSerializable(typeof(DeviceResources))]
[JsonSerializable(typeof(SystemUsageSample))]
[JsonSerializable(typeof(DeviceInfoSnapshot))]
[JsonSerializable(typeof(SavedLiveView))]
[JsonSerializable(typeof(SavedLiveView[]))]
[JsonSerializable(typeof(ConnectedPhonesResponse))]
[JsonSerializable(typeof(PhonePairing))]
[JsonSerializable(typeof(PhoneLog[]))]
public sealed partial class AgentJson : JsonSerializerContext;
