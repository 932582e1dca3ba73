/*
 * Defines the immutable JSON shapes that the device agent sends and receives for disks, network
 * settings, cameras, cloud sync, exports, analytics, alarms, motion detection, users and system
 * status. It also registers them with a source-generated System.Text.Json context, AgentJson, that
 * writes camel-case names, so DiskIds travels as "diskIds" and C2paIncidentAt as "c2paIncidentAt".
 * Each positional record's constructor parameters become its properties. Parameters with declared
 * defaults let callers, and payloads read through the constructor, leave trailing fields out.
 * Records nest inside one another, so registering an outer type also covers the types reachable
 * through its properties. A few records expose a shared static instance for their empty or default
 * case; being static, it is never written to JSON.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// The first seven parameters are required. Every later one has a default: sizes, counters,
/// temperature and hours start at 0, and HealthPercent starts at 100. So a disk built from only its
/// identity and role fields reports full health rather than zero.
/// </summary>
public sealed record DiskInfo(
    Guid Id,
    string Path,
    string Name,
    string Role,
    string RoleMethod,
    string State,
    string FileSystem = "",
    string? Model = null,
    string? SerialNumber = null,
    string? BusType = null,
    long SizeBytes = 0,
    long BlockSizeBytes = 0,
    int HealthPercent = 100,
    long AvailableBytes = 0,
    long AllocatedBytes = 0,
    long RetentionDays = 0,
    int TemperatureCelsius = 0,
    long PowerOnHours = 0,
    long DataWrittenBytes = 0,
    long DataReadBytes = 0,
    string? ErrorMessage = null);

/// <summary>
/// DiskIds is a nullable list. An omitted or null "diskIds" yields null, while "diskIds": [] yields
/// an empty list, so readers must handle both. Role and Password default to null, and AllowRepair
/// defaults to false.
/// </summary>
public sealed record PrepareDisksRequest(
    List<Guid>? DiskIds,
    string? Role = null,
    string? Password = null,
    bool AllowRepair = false);

public sealed record DiskIdentity(
    Guid Id,
    string? Model,
    string? SerialNumber);

public sealed record DiskJobStatus(
    string Job,
    string State,
    string Message);

/// <summary>
/// Username and Password are optional trailing parameters, so a share that needs no credentials is
/// described with Kind, Endpoint and Path alone.
/// </summary>
public sealed record NetworkDiskRequest(
    string Kind,
    string Endpoint,
    string Path,
    string? Username = null,
    string? Password = null);

/// <summary>
/// Repeats the request's Kind, Endpoint and Path next to the measured byte counts and a message, so
/// one result can be matched to the request that produced it.
/// </summary>
public sealed record NetworkDiskTestResult(
    string Kind,
    string Endpoint,
    string Path,
    long AvailableBytes,
    long TotalBytes,
    string Message);

/// <summary>
/// AvailableBytes and TotalBytes default to 0 and Message to an empty string, so an entry can be
/// built with only its identity and State.
/// </summary>
public sealed record NetworkDiskInfo(
    Guid Id,
    string Kind,
    string Endpoint,
    string Path,
    string State,
    long AvailableBytes = 0,
    long TotalBytes = 0,
    string Message = "");

public sealed record NetworkInterfaceInfo(
    string Name,
    string Description,
    string Mac,
    string Type,
    string Status,
    long SpeedBits,
    bool DhcpEnabled,
    bool Connected,
    bool LinkLocal,
    string IpAddress,
    string PrefixOrSubnet,
    string Gateway,
    IReadOnlyList<string> DnsServers);

/// <summary>
/// Each probe has its own flag, so a result can show, for example, ping and TCP succeeding while
/// RTSP fails. Message carries the text that goes with those flags.
/// </summary>
public sealed record CameraTestResult(
    string Ip,
    bool PingSucceeded,
    bool TcpSucceeded,
    bool HttpSucceeded,
    bool RtspSucceeded,
    string Message);

/// <summary>
/// CameraScanRequest and ScanPreviewRequest have identical members, but they are distinct record
/// types. Record equality compares the runtime type, so a value of one never equals a value of the
/// other, and each has its own registration below.
/// </summary>
public sealed record CameraScanRequest(string? Subnet = null, IReadOnlyList<int>? Ports = null);
public sealed record ScanPreviewRequest(string? Subnet = null, IReadOnlyList<int>? Ports = null);

public sealed record SupportLogsResponse(string Directory);

/// <summary>
/// GpuDriver, Vulkan and NvidiaModeset are nullable strings, while the other text fields are not,
/// so only those three can be sent as JSON null.
/// </summary>
public sealed record GraphicsReport(
    string DesktopEnvironment, string SessionType, string DisplayServer,
    string GpuVendor, string? GpuDriver, string RendererEnv,
    bool WebKitSandboxDisabled, bool DmaBufRendererDisabled, string? Vulkan,
    string? NvidiaModeset, IReadOnlyList<string> Advice);

/// <summary>
/// Carries raw progress counts only. A scan at Scanned 64 of Total 254 is sent as those two
/// numbers; no percentage is computed in this record.
/// </summary>
public sealed record CameraScanStatus(bool Running, string Phase, int Scanned, int Total, int Found, string Message);

/// <summary>
/// Expired and ExpiresAt are separate fields, so the flag is sent as given and is not derived from
/// the timestamp in this record.
/// </summary>
public sealed record LicenseSummary(string Plan, bool CloudEnabled, bool SharedLiveUnlock,
    int MaxCameras, int CustomFields, string CloudArchiveRange, int CloudStorageGb,
    int ExportStorageGb, bool Expired, long ExpiresAt, string ClientName);

/// <summary>
/// DiscoverableId is the only optional field and defaults to null.
/// </summary>
public sealed record SystemInfo(string DeviceId, string OperatingSystem, string BoardModel,
    string OsVendor, string SerialNumber, string? DiscoverableId = null);

public sealed record SystemTimeStatus(string Timezone, string? TimeSource, bool NtpPeerSeen, long Now);

/// <summary>
/// AvailableVersion is nullable, while Available is a separate flag. The two arrive independently,
/// and the record does not tie them together.
/// </summary>
public sealed record SystemUpdateStatus(
    string Id,
    string Title,
    string Channel,
    string CurrentVersion,
    string? AvailableVersion,
    bool Required,
    bool Available,
    bool ApplyOnReboot,
    string Description,
    string? LicenseStatus = null,
    string? UpdateExpiresAt = null);

public sealed record SystemTimeRequest(string Timezone);

/// <summary>
/// Only Email is required. AutoChecks is a nullable bool, so a payload that omits it arrives as
/// null and can be told apart from an explicit false.
/// </summary>
public sealed record CompleteSetupRequest(
    string Email,
    string? Sender = null,
    string? ApiKey = null,
    bool? AutoChecks = null,
    string? PairingCode = null);
public sealed record LoginRequest(string Username, string Password);
public sealed record PowerRequest(string Action);
/// <summary>
/// Confirmed is the only required value. Acknowledgements and Confirmation default to null when
/// absent.
/// </summary>
public sealed record FactoryResetRequest(
    bool Confirmed,
    IReadOnlyList<string>? Acknowledgements = null,
    string? Confirmation = null);

/// <summary>
/// ExpiresAt is a plain long next to the token string; the record applies no unit or conversion to
/// it.
/// </summary>
public sealed record LoginResponse(string Token, long ExpiresAt);
public sealed record LogoutResponse(bool LoggedOut);
public sealed record CreateUserRequest(string Username, string Password, UserFeatures Features);
/// <summary>
/// Password comes last and defaults to null, so an update can carry name and features without a
/// password.
/// </summary>
public sealed record UpdateUserRequest(string Username, UserFeatures Features, string? Password = null);
/// <summary>
/// CurrentPassword is nullable while NewPassword is not, so a change request may come without the
/// current password.
/// </summary>
public sealed record ChangePasswordRequest(string? CurrentPassword, string NewPassword);
/// <summary>
/// The challenge text and its numeric ShortCode are sent together. RecoveryResetRequest below
/// carries both values back alongside the Answer.
/// </summary>
public sealed record RecoveryChallengeResponse(string Challenge, int ShortCode);
/// <summary>
/// NewPassword is optional and defaults to null, unlike the three challenge fields before it.
/// </summary>
public sealed record RecoveryResetRequest(
    string Challenge,
    int ShortCode,
    string Answer,
    string? NewPassword = null);

public sealed record OnlineRecoveryRequest(string Username, string ChallengeId, string Proof);
public sealed record OnlineRecoveryCloudRequest(string Url, string Username, string Password);
public sealed record OnlineRecoveryCloudResponse(string Proof);
public sealed record OnlineRecoveryResponse(string Username);

/// <summary>
/// Serializes as a single "message" property. It is registered on its own so it can be a whole
/// response body.
/// </summary>
public sealed record ApiMessage(string Message);

/// <summary>
/// The record has HasPassword but no password member, so a serialized camera never includes a
/// password value. IsOnline is a nullable bool, so an unknown status (null) is distinct from false.
/// Latitude and Longitude use decimal, so coordinates keep their exact decimal digits instead of
/// binary floating-point rounding.
/// </summary>
public sealed record CameraInfo(
    Guid Id,
    string Name,
    string Ip,
    int Port,
    string? Username,
    bool AnalogPriority = false,
    string? Manufacturer = null,
    string? Model = null,
    bool HasPassword = false,
    string? Channel = null,
    int ThroughputScore = 50,
    string? Profile = null,
    string? SourceUrl = null,
    string? SnapshotUrl = null,
    int HistoryDays = 365,
    string? AlarmInputs = null,
    string? TriggerEndpoint = null,
    int PtzBehavior = 0,
    bool CloudEnabled = false,
    long ExternalSizeBytes = 0,
    long ExternalRecordBytes = 0,
    long ExternalSnapshotBytes = 0,
    string? Group = null,
    bool? IsOnline = null,
    decimal? Latitude = null,
    decimal? Longitude = null);

/// <summary>
/// Port and HistoryDays are nullable here, while CameraInfo declares them as int with HistoryDays
/// defaulting to 365. A request can therefore leave them unset. ThroughputScore defaults to 50, the
/// same as CameraInfo.
/// </summary>
public sealed record AddCameraRequest(
    string Ip,
    string? Name,
    int? Port,
    string? Username,
    string? Password,
    bool AnalogPriority = false,
    string? Channel = null,
    int ThroughputScore = 50,
    string? Profile = null,
    string? SourceUrl = null,
    string? SnapshotUrl = null,
    int? HistoryDays = null);

/// <summary>
/// NVR discovery returns channels as full CameraInfo records. NvrImportRequest then names the
/// wanted ones by string ChannelIds.
/// </summary>
public sealed record NvrDiscoverRequest(string Ip, int? Port, string? Username, string? Password);
public sealed record NvrDiscoverResponse(IReadOnlyList<CameraInfo> Channels);
/// <summary>
/// Unlike the discover request, AnalogPriority and Replace have no defaults here, so every
/// constructor call must pass them.
/// </summary>
public sealed record NvrImportRequest(
    string Ip,
    int? Port,
    string? Username,
    string? Password,
    IReadOnlyList<string> ChannelIds,
    bool AnalogPriority,
    bool Replace);

/// <summary>
/// Every field is nullable. After deserialization, a property sent as JSON null and a property left
/// out both arrive as null, so this shape cannot carry a difference between the two.
/// </summary>
public sealed record UpdateCameraRequest(
    string? Name,
    string? Username,
    string? Password,
    bool? AnalogPriority,
    string? Channel = null,
    int? ThroughputScore = null,
    string? Profile = null,
    string? SourceUrl = null,
    string? SnapshotUrl = null,
    int? HistoryDays = null,
    string? AlarmInputs = null,
    string? TriggerEndpoint = null,
    int? PtzBehavior = null,
    string? Group = null,
    decimal? Latitude = null,
    decimal? Longitude = null);

/// <summary>
/// Both Action and Value are plain strings. Nothing in the record restricts which actions or values
/// are allowed.
/// </summary>
public sealed record BulkCameraRequest(string Action, string Value);
public sealed record CameraIpRequest(string NewIp);

/// <summary>
/// The first six fields are required. The nested lists, the incident page and the ledger default to
/// null, so a summary can be sent without them. RecordingPolicyRequested is a nullable bool.
/// </summary>
public sealed record StorageSummary(
    long TotalBytes,
    long UsedBytes,
    int UsagePercent,
    bool Trusted,
    bool NeedsInitialization,
    string? Message,
    long AvailableBytes = 0,
    long BackupBytes = 0,
    long RetainedDays = 0,
    long EstimatedDays = 0,
    IReadOnlyList<CameraStorageStatus>? CameraStatuses = null,
    IReadOnlyList<RecordingDisk>? RecordingDisks = null,
    StorageIncidentPage? Incidents = null,
    StorageLedger? Ledger = null,
    bool? RecordingPolicyRequested = null);

public sealed record RecordingPolicy(
    bool NvrPriority,
    bool CloudOnly);

/// <summary>
/// Start and End are DateTime values, and System.Text.Json writes them in ISO 8601 form, adding a
/// "Z" or an offset only when the value's Kind is Utc or Local. Hour, Filename, Host and DiskId are
/// optional and may be null.
/// </summary>
public sealed record PlaybackSegment(
    string Label,
    DateTime Start,
    DateTime End,
    string Source,
    DateTime? Hour,
    string? Filename,
    string? Host,
    Guid? DiskId);

/// <summary>
/// All six values are required. Mode is a free string, and the Mbps and retention values are plain
/// ints.
/// </summary>
public sealed record CloudConnectionSettings(
    bool Enabled,
    bool CloudOnly,
    string Mode,
    int MbpsPerCamera,
    int DiskMbps,
    int RetentionDays);

/// <summary>
/// ForecastMonthlyBytes and PeakLiveStreamBytesPerSecond are longs, while the measured speeds are
/// doubles in Mbps. Warnings defaults to null rather than an empty list.
/// </summary>
public sealed record CloudSpeedRecommendation(
    string Status,
    double DownloadMbps,
    double UploadMbps,
    long ForecastMonthlyBytes,
    long PeakLiveStreamBytesPerSecond,
    string Message,
    IReadOnlyList<string>? Warnings = null);

public sealed record CloudRecordingSegment(
    Guid Id,
    DateTime StartedAt,
    DateTime EndedAt,
    long SizeBytes,
    string Status,
    string Filename,
    int Attempts,
    string? Error);

/// <summary>
/// The per-status counts are always present. Blocked defaults to 0, and the three segment-id lists
/// default to null, so a status can carry counts without ids.
/// </summary>
public sealed record CloudQueueStatus(
    long SpoolBytes,
    int Pending,
    int Uploading,
    int Uploaded,
    int Failed,
    int Blocked = 0,
    IReadOnlyList<Guid>? PendingSegments = null,
    IReadOnlyList<Guid>? BlockedSegments = null,
    IReadOnlyList<Guid>? FailedSegments = null);

public sealed record CloudSpoolEntry(
    Guid Id,
    string QueuedAt,
    string Status,
    int Attempts,
    string? Error);

/// <summary>
/// Recordings is an array. Record equality compares arrays by reference, so two statuses with equal
/// segments in different array instances are not equal.
/// </summary>
public sealed record CloudStatus(
    bool Enabled,
    bool PairingActive,
    bool Connected,
    string PairingCode,
    DateTime? LastContactAt,
    string? LastError,
    CloudQueueStatus Queue,
    CloudConnectionSettings Connection,
    CloudSpeedRecommendation? Speed = null,
    CloudRecordingSegment[]? Recordings = null);

/// <summary>
/// Severity is an int and Timestamp a string; the record does not convert or validate either.
/// </summary>
public sealed record CloudNotice(
    long Id,
    string Timestamp,
    int Severity,
    string Title,
    string Body,
    string TargetUrl);

/// <summary>
/// Only the first six values are required. The usage totals and counts default to 0, DeviceId and
/// CameraUsage default to null, and PricingUrl has a non-empty default string that is sent whenever
/// the caller does not supply one.
/// </summary>
public sealed record CloudOwner(
    string? DisplayName,
    string? Email,
    string? Plan,
    bool PlanActive,
    int CameraLimit,
    long StorageLimitBytes,
    long BackupStorageLimitBytes = 0,
    int PairingCell = 0,
    string? DeviceId = null,
    int CameraCount = 0,
    long CloudBytes = 0,
    long BackupBytes = 0,
    IReadOnlyList<CloudCameraUsage>? CameraUsage = null,
    string PricingUrl = "https://pricing.example/precios");

public sealed record CloudAccountLoginRequest(string Email, string Password);

/// <summary>
/// Price and Storage are strings while Cameras is an int, so only the camera count can be used in
/// arithmetic without parsing.
/// </summary>
public sealed record CloudPlan(
    string Id,
    string Name,
    string Cadence,
    string Price,
    string Storage,
    int Cameras,
    bool Renewal,
    bool PaymentEnabled);

/// <summary>
/// Cloud and backup usage are kept as separate byte counts, each with its own retention in days.
/// </summary>
public sealed record CloudCameraUsage(
    Guid Id,
    string Name,
    bool Enabled,
    long CloudBytes,
    long BackupBytes,
    string? BrandModel,
    int CloudRetentionDays,
    int BackupRetentionDays);

public sealed record ExportRequest(string? Path);
public sealed record UsbEvent(string Kind, string Device, string Message, string Timestamp);
/// <summary>
/// BytesCopied and TotalBytes are sent as raw counts, for example 250 of 1000 bytes. No ratio is
/// computed here. CreatedAt is a string rather than a DateTime, so its format is whatever the
/// producer writes.
/// </summary>
public sealed record ExportJob(
    Guid Id,
    string State,
    long BytesCopied,
    long TotalBytes,
    string Destination,
    string CreatedAt,
    string? Message,
    string Format);
/// <summary>
/// Each destination embeds its own list of export jobs, so one response carries both disk space and
/// job progress.
/// </summary>
public sealed record ExportDestination(
    string Name,
    string Path,
    string DiskStatus,
    long AvailableBytes,
    long TotalBytes,
    IReadOnlyList<ExportJob> Jobs);
/// <summary>
/// Mounted and MountPath are separate fields. MountPath is nullable and is not derived from the
/// flag.
/// </summary>
public sealed record UsbPartition(
    string DevicePath,
    string Name,
    string Label,
    string FileSystem,
    string VendorModel,
    long SizeBytes,
    bool Removable,
    bool Mounted,
    string? MountPath);

/// <summary>
/// Trailing AutoPairingEnabled defaults to true and PairingUrl to an empty string.
/// </summary>
public sealed record MelbeliaSettings(
    bool Enabled,
    string Mode,
    string BotClientId,
    string BotClientSecret,
    bool Subscribed,
    bool GuildInstalled,
    bool DmCapable,
    string? FirstContact,
    long NoticeCouplingNonce,
    bool AutoPairingEnabled = true,
    string PairingUrl = "")
{
    /// <summary>
    /// A shared starting value: enabled, mode "notify", blank bot credentials, every subscription
    /// and capability flag false, no first contact, nonce 0, and auto pairing on. Because records
    /// are immutable, variations are made with a with-expression, which returns a new instance and
    /// leaves this one unchanged.
    /// </summary>
    public static readonly MelbeliaSettings Default = new(true, "notify", "", "",
        false, false, false, null, 0, true, "");
}

/// <summary>
/// OldestHour is a nullable string, so a camera with no stored segments can report null next to its
/// rate and segment count.
/// </summary>
public sealed record CameraRecordingStats(
    Guid Id,
    string Name,
    long RateBytesPerSec,
    int Segments,
    string? OldestHour);

public sealed record CameraDeviceInfo(
    string? DeviceType,
    string? Brand,
    string? Model,
    string? Firmware,
    string? Serial)
{
    /// <summary>
    /// Shared all-null instance for a camera whose type, brand, model, firmware and serial are not
    /// known.
    /// </summary>
    public static readonly CameraDeviceInfo Empty = new(null, null, null, null, null);
}

public sealed record CatalogBrand(
    string Name,
    string? ImageUrl,
    int ModelCount);

public sealed record CatalogModel(
    string Name,
    string? ImageUrl);

/// <summary>
/// Rotation is a plain int; the record does not restrict its range.
/// </summary>
public sealed record CameraOrientation(
    int Rotation,
    bool Mirror,
    bool Flip);

/// <summary>
/// Width, Height, Fps and Kbps are ints, and Codec and Tag are free strings.
/// </summary>
public sealed record CameraStreamInfo(
    string Id,
    string Name,
    string Tag,
    int Width,
    int Height,
    int Fps,
    int Kbps,
    string Codec);
public sealed record CameraStreamsResponse(IReadOnlyList<CameraStreamInfo> Streams);
/// <summary>
/// The request names streams by their string Id values, the same Id carried in CameraStreamInfo.
/// </summary>
public sealed record CameraStreamsRequest(IReadOnlyList<string> Ids);

/// <summary>
/// The pan and tilt limits are floats next to the capability flags. The record does not check that
/// each minimum is below its maximum.
/// </summary>
public sealed record CameraPtzInfo(
    bool Supported,
    bool Controllable,
    bool AbsoluteMove,
    bool Home,
    bool IrCut,
    bool ContinuousMove,
    bool RelativeMove,
    float PanMin,
    float PanMax,
    float TiltMin,
    float TiltMax);
/// <summary>
/// Speed defaults to 50 when a move gives only Pan and Tilt.
/// </summary>
public sealed record CameraPtzMove(float Pan, float Tilt, int Speed = 50);
public sealed record CameraPtzPreset(string Token, string Name, bool Stage);
/// <summary>
/// Token and Stage are optional. Stage is a nullable bool, so an omitted value arrives as null
/// rather than false.
/// </summary>
public sealed record CameraPtzPresetRequest(string Name, string? Token = null, bool? Stage = null);
public sealed record CameraAudioInfo(bool TwoWay);

/// <summary>
/// Carries capability flags, retention settings and catalog and live counts together.
/// DisplayReduced is sent alongside DisplayLimit; it is not computed from it here.
/// </summary>
public sealed record AnalyticsStatus(
    string Model,
    bool Available,
    bool LiveCompatible,
    bool PtzCompatible,
    bool LadSupported,
    bool FaceRecognition,
    bool LicensePlateRecognition,
    bool PreciseClassification,
    int MinimumReferenceFaces,
    string LadMethod,
    bool RetentionSupported,
    int RetentionDays,
    int CatalogCount,
    long CatalogBytes,
    int LiveCount,
    int DisplayLimit,
    bool DisplayReduced,
    string? Message);

/// <summary>
/// Confidence is a float here, whereas AnalyticsEventDetail carries Confidence as a string.
/// </summary>
public sealed record AnalyticsFrameEvidence(
    string? PlateNumber,
    float Confidence);

/// <summary>
/// The event has both a string Timestamp and a DateTime TimestampUtc. SortKey below chooses between
/// them.
/// </summary>
public sealed record AnalyticsEventDetail(
    Guid Id,
    Guid CameraId,
    Guid? SourceCameraId,
    string Kind,
    string SubjectKey,
    string SubjectName,
    string Confidence,
    string Timestamp,
    DateTime TimestampUtc,
    string? VehiclePlate,
    bool SnapshotAvailable,
    Guid? PersonId,
    string? SnapshotPath,
    string? Thumbnail,
    int DurationSeconds,
    string UniqueKey,
    string MetadataPath)
{
    /// <summary>
    /// If TimestampUtc still holds default(DateTime), that is midnight of year 1 (the value left
    /// when it was never set), the raw Timestamp string is returned. Otherwise the value is
    /// formatted with the round-trip "O" pattern, whose fixed-width digits make string order match
    /// time order for values of the same Kind. Because it is a public getter, System.Text.Json also
    /// writes it as "sortKey". It is read-only, so it is skipped when reading.
    /// </summary>
    public string SortKey => TimestampUtc == default ? Timestamp : TimestampUtc.ToString("O");
}

/// <summary>
/// Paging is described by TotalSegments, Returned and PageSize together with NextCursor. The record
/// holds these as given and computes none of them.
/// </summary>
public sealed record AnalyticsEventPlayback(
    string Status,
    string Reason,
    Guid EventId,
    Guid CameraId,
    DateTime EventStartUtc,
    DateTime EventEndUtc,
    DateTime QueryStartUtc,
    DateTime QueryEndUtc,
    int TotalSegments,
    int Returned,
    int PageSize,
    string? NextCursor,
    IReadOnlyList<PlaybackSegment> Segments);

public sealed record AnalyticsFaceSample(
    string SnapshotPath,
    string SceneSnapshotPath,
    string Thumbnail,
    string Quality);

/// <summary>
/// ReferenceFaces is a count kept next to the Samples list; the record does not require the two to
/// agree.
/// </summary>
public sealed record AnalyticsPerson(
    Guid Id,
    string Name,
    int ReferenceFaces,
    string LastSeen,
    IReadOnlyList<AnalyticsFaceSample> Samples,
    string Quality);

public sealed record AnalyticsPersonRequest(string Name);

public sealed record AnalyticsEnrollRequest(Guid PersonId, string Token);
/// <summary>
/// Date, First and Last are strings, while Detections and DurationMinutes are ints.
/// </summary>
public sealed record AttendanceRow(
    Guid PersonId,
    string Name,
    string Date,
    string First,
    string Last,
    int Detections,
    int DurationMinutes);
public sealed record AnalyticsChannelsRequest(IReadOnlyList<Guid> CameraIds);
public sealed record CloudPairingResponse(string Code);

/// <summary>
/// CameraIds is optional and defaults to null, which is different from an empty list.
/// </summary>
public sealed record AlertSettings(
    bool Enabled,
    string WhatsAppPhone,
    string TelegramBotToken,
    string TelegramChatId,
    string TelegramSecret,
    IReadOnlyList<Guid>? CameraIds = null);

public sealed record AlarmSettings(
    bool Enabled,
    int ExitDelaySeconds,
    int SirenSeconds,
    bool WhatsAppPreSiren,
    bool WebhookEnabled)
{
    /// <summary>
    /// Shared default: disabled, 30-second exit delay, 120-second siren, WhatsApp pre-siren on,
    /// webhook off.
    /// </summary>
    public static readonly AlarmSettings Default = new(
        false, 30, 120, true, false);
}

public sealed record AlarmArmState(
    bool Enabled,
    bool Armed,
    bool Arming,
    bool Triggered,
    int PausedUntil,
    int SecondsRemaining,
    string LastEvent)
{
    /// <summary>
    /// Shared idle state: every flag false, both counters 0, and an empty LastEvent.
    /// </summary>
    public static readonly AlarmArmState Empty = new(
        false, false, false, false, 0, 0, "");
}

public sealed record AlarmLiveFeed(
    Guid CameraId,
    string Streams,
    IReadOnlyList<string> StreamNames,
    IReadOnlyList<string> StreamLimitReached)
{
    /// <summary>
    /// Shared empty feed using Guid.Empty and empty collection expressions for both stream-name
    /// lists.
    /// </summary>
    public static readonly AlarmLiveFeed Empty = new(
        Guid.Empty, "", [], []);
}

/// <summary>
/// PauseMinutes defaults to 0 when a request gives only the Action.
/// </summary>
public sealed record AlarmArmRequest(string Action, int PauseMinutes = 0);

/// <summary>
/// MotionCameras is the only nullable list. ObjectStreamNames, LadStreamNames and Warnings are
/// declared non-nullable.
/// </summary>
public sealed record AlarmDetectionPlan(
    bool Enabled,
    bool MotionEnabled,
    bool ObjectEnabled,
    bool LadEnabled,
    string Classes,
    Guid MotionCameraId,
    IReadOnlyList<MotionCamera>? MotionCameras,
    Guid ObjectCameraId,
    string ObjectStreams,
    IReadOnlyList<string> ObjectStreamNames,
    bool ObjectTwoStreamRejected,
    Guid LadCameraId,
    string LadStreams,
    IReadOnlyList<string> LadStreamNames,
    bool LadTwoStreamRejected,
    IReadOnlyList<string> Warnings);
/// <summary>
/// The same four tuning values also appear on each MotionCamera, so per-camera status can report
/// the thresholds and timings it runs with.
/// </summary>
public sealed record MotionSettings(
    int TriggerThreshold,
    int ClearThreshold,
    int HoldMilliseconds,
    int StartupCalibrationMilliseconds);

public sealed record NativeMotionStatus(
    string State,
    string Reason,
    IReadOnlyList<MotionCamera> Cameras,
    IReadOnlyList<MotionEvent> RecentEvents)
{
    /// <summary>
    /// Shared status with State "unavailable", a fixed reason string, and no cameras or events.
    /// </summary>
    public static readonly NativeMotionStatus Unavailable = new(
        "unavailable", "native_reader_unavailable", [], []);
}

public sealed record MotionCamera(
    Guid CameraId,
    string State,
    string Reason,
    string Streams,
    IReadOnlyList<string> StreamNames,
    Guid? SourceCameraId,
    int TriggerThreshold,
    int ClearThreshold,
    int HoldMilliseconds,
    int StartupCalibrationMilliseconds,
    int DecodeWidth,
    int DecodeHeight,
    int AverageBrightness,
    int AreaPercent,
    int LargestAreaPercent,
    int RegionCount,
    bool Active);

/// <summary>
/// Timestamp is always a string, while TimestampUtc is a nullable DateTime that may be absent.
/// </summary>
public sealed record MotionEvent(
    int Id,
    Guid CameraId,
    int RegionCount,
    int AreaPercent,
    int LargestAreaPercent,
    int Score,
    string Timestamp,
    DateTime? TimestampUtc);

/// <summary>
/// Uses MelbeliaBotSubscriber, not MelbeliaSubscriber. The two have identical members, but record
/// equality includes the runtime type, so values of the two never compare equal.
/// </summary>
public sealed record MelbeliaBot(int Count, MelbeliaBotSubscriber[] Subscribers);

/// <summary>
/// Cameras is a nullable string array, so a subscriber can have no camera list at all, which is
/// distinct from an empty one.
/// </summary>
public sealed record MelbeliaSubscriber(
    string Role,
    string? DisplayName,
    string? Phone,
    bool Verified,
    string Channel,
    bool Unlocking,
    int RemainingSeconds,
    string[]? Cameras);

public sealed record NetworkAdapterSettings(
    string Mode,
    string IpAddress,
    string PrefixOrSubnet,
    string Gateway,
    IReadOnlyList<string> DnsServers);

/// <summary>
/// Has the same members as NetworkInterfaceInfo plus a trailing Mode string. The two are separate
/// record types, so their values never compare equal.
/// </summary>
public sealed record NetworkAdapterDetails(
    string Name,
    string Description,
    string Mac,
    string Type,
    string Status,
    long SpeedBits,
    bool DhcpEnabled,
    bool Connected,
    bool LinkLocal,
    string IpAddress,
    string PrefixOrSubnet,
    string Gateway,
    IReadOnlyList<string> DnsServers,
    string Mode);

public sealed record NetworkHostnameRequest(string Hostname);
public sealed record NetworkConfirmRequest(string Password);
/// <summary>
/// Hosts, base domains and captive-portal ports are lists, while the TLS paths and fingerprint are
/// single strings.
/// </summary>
public sealed record NetworkExposureSettings(
    bool PorMeAllowDomains,
    IReadOnlyList<string> HttpAllowedHosts,
    IReadOnlyList<string> TlsBaseDomains,
    string TlsFullchainPath,
    string TlsPrivkeyPath,
    string TlsFingerprintSha256,
    bool TlsRequired,
    bool DevTls,
    string HotspotPassword,
    IReadOnlyList<int> CaptivePortalPorts);

public sealed record NetworkPendingChange(
    bool Pending,
    int RemainingSeconds,
    string Previous,
    string Current,
    string CurrentHostname);

/// <summary>
/// ActiveConnectionCount is the only defaulted value and is 0 when omitted.
/// </summary>
public sealed record DiscoveryStatus(
    bool Advertising,
    bool HostActive,
    string? DeviceId,
    string? AdvertiseHost,
    string? AdvertiseInterface,
    bool ProxyConfigured,
    IReadOnlyList<string> ProxyCheckpoints,
    DiscoveryHealth Health,
    long ActiveConnectionCount = 0);

/// <summary>
/// Upnp is optional and nests UpnpStatus, which in turn nests its own list of port mappings.
/// </summary>
public sealed record DiscoveryHealth(
    string State,
    string Message,
    IReadOnlyList<string> Ports,
    UpnpStatus? Upnp = null);

public sealed record UpnpMappingStatus(
    string ProxyPort,
    string FrigatePort,
    bool Active,
    string? Error = null);

public sealed record UpnpStatus(
    string Phase,
    string Message,
    string? ExternalAddress = null,
    IReadOnlyList<UpnpMappingStatus>? Mappings = null);

/// <summary>
/// PendingChange is a NetworkChange, whose network, role and Wi-Fi parts are each optional, so a
/// pending change may involve any subset of them.
/// </summary>
public sealed record NetworkSettingsResponse(
    string Hostname,
    IReadOnlyList<NetworkInterfaceInfo> Interfaces,
    DiscoveryStatus Discovery,
    NetworkChange? PendingChange,
    bool RolesPending,
    bool WifiPending,
    bool DhcpServerEnabled,
    string DhcpServerMessage,
    bool UpnpEnabled,
    bool FirstUseReady,
    NetworkExposureSettings Exposure);

/// <summary>
/// The SSID is held in the SsidBase64 string. The record neither encodes nor decodes it.
/// </summary>
public sealed record NetworkWifiStatus(
    bool AdapterPresent,
    bool RadioEnabled,
    bool NetworkManagerRunning,
    string AdapterName,
    bool Connected,
    bool Connecting,
    string SsidBase64,
    string Security,
    string IpAddress,
    string Gateway,
    string LastMessage);

public sealed record NetworkWifiNetwork(
    string SsidBase64,
    string Security,
    int Signal,
    bool InUse);
public sealed record NetworkWifiScanResponse(NetworkWifiNetwork[] Networks);

/// <summary>
/// Every field is optional, so a request can carry only Enabled, only credentials, or both.
/// </summary>
public sealed record NetworkWifiConnectRequest(
    string? SsidBase64 = null,
    string? Password = null,
    bool? Enabled = null);

public sealed record NetworkRolesRequest(string LanInterface, string UpstreamInterface);
public sealed record NetworkRoute(string Prefix, string Interface);
public sealed record NetworkRoutesRequest(NetworkRoute[] Routes);
/// <summary>
/// Dns1 and Dns2 are nullable, while the address, prefix and gateway fields are required strings.
/// </summary>
public sealed record NetworkPlan(
    string Interface,
    bool DhcpEnabled,
    string IpAddress,
    string PrefixOrSubnet,
    string Gateway,
    string? Dns1,
    string? Dns2,
    string Hostname);

public sealed record NetworkWifiProfile(
    string? SsidBase64,
    string? Password,
    bool Enabled);

/// <summary>
/// All three parts default to null. A change built with no arguments carries nothing.
/// </summary>
public sealed record NetworkChange(
    NetworkPlan? Network = null,
    NetworkRolesRequest? Roles = null,
    NetworkWifiProfile? Wifi = null);

/// <summary>
/// Also registered as a dictionary keyed by camera Guid. System.Text.Json writes those Guid keys as
/// JSON property-name strings.
/// </summary>
public sealed record CameraStorageAssignment(
    Guid CameraId,
    int HistoryDays);

/// <summary>
/// MaximumUsagePercent and InodePercent are plain ints with no range check in the record.
/// </summary>
public sealed record RecordingDisk(
    Guid Id,
    string Name,
    string MountPath,
    string Role,
    string Quality,
    int MaximumUsagePercent,
    long AvailableBytes,
    long TotalBytes,
    string State,
    bool Suspect,
    string LastWriteAt,
    int InodePercent);

public sealed record StorageIncident(
    long Id,
    string Timestamp,
    Guid DiskId,
    string Kind,
    string Operation,
    string ErrorName,
    string Detail)
{
    /// <summary>
    /// A shared zero-length array for the case where there are no incidents.
    /// </summary>
    public static readonly StorageIncident[] None = [];
}

/// <summary>
/// NextBeforeId is nullable and travels next to the page's items; the record does not compute it.
/// </summary>
public sealed record StorageIncidentPage(
    IReadOnlyList<StorageIncident> Items,
    long? NextBeforeId);

public sealed record CameraStorageStatus(
    Guid CameraId,
    string Name,
    long RetainedBytes,
    long OldestSeconds,
    long NewestSeconds,
    string State);

public sealed record LostStorageRange(
    Guid CameraId,
    string CameraName,
    string StartedAt,
    string EndedAt,
    string DetectedAt,
    string Reason);

public sealed record StorageLedger(
    bool Trusted,
    IReadOnlyList<LostStorageRange> Ranges)
{
    /// <summary>
    /// Shared ledger that is trusted and lists no lost ranges.
    /// </summary>
    public static readonly StorageLedger Empty = new(true, []);
}

public sealed record CameraOrderRequest(
    IReadOnlyList<CameraPosition> Standard,
    IReadOnlyList<CameraPosition> Analog);

/// <summary>
/// AllowRemoteHttp is a nullable bool that defaults to null, so an omitted value stays distinct
/// from false.
/// </summary>
public sealed record StartupSettings(
    bool Enabled,
    LanguageSetting Language,
    bool? AllowRemoteHttp = null);

public sealed record LanguageSetting(string Code);

/// <summary>
/// Desired and effective ports are kept as separate DevicePorts pairs for each service.
/// RestartRequired is sent as its own flag and is not derived from them here.
/// </summary>
public sealed record PortSettings(
    int AgentHttps,
    DevicePorts DesiredFrigate,
    DevicePorts DesiredGo2rtc,
    DevicePorts EffectiveFrigate,
    DevicePorts EffectiveGo2rtc,
    bool FrigateRunning,
    bool Go2rtcRunning,
    bool RestartRequired);

/// <summary>
/// Http is always present, while the other ports are nullable and may be sent as null.
/// </summary>
public sealed record DevicePorts(
    int Http,
    int? Rtsp,
    int? Rtmp,
    int? Webrtc,
    int? MqttTcp,
    int? MqttWebSocket);

public sealed record PortChange(string Service, string Field, int Port);
/// <summary>
/// Change defaults to null, so a plain port listing carries no change entry.
/// </summary>
public sealed record PortsResponse(PortSettings Ports, PortChange? Change = null);

public sealed record CameraGroup(string Name, int Count);
public sealed record CameraGroupRequest(
    IReadOnlyList<Guid> CameraIds,
    string Group);

public sealed record CameraGroupAssignment(
    Guid CameraId,
    string Group,
    bool AllowOverlap);

public sealed record GpuInfo(
    string? Model,
    bool Igpu,
    string Driver,
    string Architecture,
    IReadOnlyList<string> VideoDevices,
    IReadOnlyList<string>? Apis = null)
{
    /// <summary>
    /// Shared fallback with no model, no integrated GPU, an empty driver, architecture "unknown"
    /// and no video devices. Apis is left at its null default rather than an empty list.
    /// </summary>
    public static readonly GpuInfo Unknown = new(
        null,
        false,
        "",
        "unknown",
        []);
}

public sealed record UiRenderReport(
    double Fps,
    double FrameP95Ms,
    double LongFramesPerMinute
);

/// <summary>
/// Load averages use decimal, and memory and swap figures are byte counts held as longs.
/// </summary>
public sealed record DeviceResources(
    decimal Load1,
    decimal Load5,
    decimal Load15,
    long MemoryUsedBytes,
    long MemoryTotalBytes,
    long MemoryAvailableBytes,
    long SwapUsedBytes,
    long SwapTotalBytes,
    long UptimeSeconds,
    int ProcessCount);

/// <summary>
/// CpuIowait is the only defaulted field, so a sample that leaves it out deserializes with 0.
/// </summary>
public sealed record SystemUsageSample(
    string Ts,
    long CpuBusy,
    long CpuTotal,
    long NetRx,
    long NetTx,
    long DiskRead,
    long DiskWrite,
    long CpuIowait = 0);

public sealed record DeviceInfoSnapshot(
    string OperatingSystem,
    string PackageVersion,
    string Kernel,
    string OsImageVersion,
    string Architecture,
    string Uptime,
    string Hostname,
    string FrigateVersion,
    string Go2rtcVersion,
    string MediamtxVersion);

/// <summary>
/// Cameras is an array, which record equality compares by reference. Two views with the same ids in
/// different arrays are not equal.
/// </summary>
public sealed record SavedLiveView(Guid Id, string Name, Guid[] Cameras);

/// <summary>
/// Count and the Pairings array are separate values; the record does not require Count to equal the
/// array length.
/// </summary>
public sealed record ConnectedPhonesResponse(int Count, PhonePairing[] Pairings);

/// <summary>
/// The two C2pa fields come last and default to null. Recent is a nullable list of PhoneLog
/// entries.
/// </summary>
public sealed record PhonePairing(
    string Fp,
    string Name,
    long FirstSeen,
    long LastSeen,
    long Connected,
    string Status,
    string BaseUrl,
    string ServerIdentity,
    string Source,
    string PairingState,
    IReadOnlyList<PhoneLog>? Recent,
    string? C2paIncidentAt = null,
    string? C2paIncidentMessage = null);

public sealed record PhoneLog(string TsMs, string Detail);

// Each attribute makes the source generator emit serialization metadata for that type and for
// every type reachable through its properties. The options line sets camel-case property names. A
// new type sent or read as a whole body, including bare values such as the nullable bool and the
// DateOnly array, needs its own entry. Without one, the generated context has no type-info member
// for it.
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
[JsonSerializable(typeof(bool?))]
[JsonSerializable(typeof(PortSettings))]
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
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
public sealed partial class AgentJson : JsonSerializerContext;
