/*
 * Defines the request and response records that the device agent's API exchanges as JSON, plus
 * AgentJson, a System.Text.Json source-generated context that holds their serialization metadata.
 * The records carry no logic. One side builds them through primary constructors or object
 * initializers and writes them through AgentJson, and the other side reads them back through the
 * same context. The context's options apply the camelCase naming policy, so a property such as
 * RoundTripMs appears in JSON as "roundTripMs". A type works with AgentJson only if a
 * JsonSerializable attribute lists it or a listed type reaches it through its properties, so a new
 * payload type must be registered there.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Body that finishes first-time setup in one request. In JSON its keys are timeZone, language,
/// cloud and networkExposure. NetworkExposure defaults to null, so a payload without it is valid
/// and any code reading it has to handle null.
/// </summary>
public sealed record CompleteSetupRequest(
    string TimeZone,
    LanguageSetting Language,
    CloudConnectionSettings Cloud,
    NetworkExposureSettings? NetworkExposure = null);

/// <summary>
/// DateOnly has no time or offset, and System.Text.Json writes it as a yyyy-MM-dd string.
/// </summary>
public sealed record LanguageSetting(string Locale, DateOnly UpdatedAt);
/// <summary>
/// Only RemoteUrl, RelayUrl and SupportId have declared defaults, so they are the ones a caller can
/// leave out when constructing this in code. The same record is registered on its own on AgentJson,
/// not only as part of CompleteSetupRequest.
/// </summary>
public sealed record CloudConnectionSettings(bool Enabled, string Mode, string ApiUrl, string? RemoteUrl = null, string? RelayUrl = null, string? SupportId = null);
/// <summary>
/// None of the seven parameters has a default, so code that constructs it must pass every one.
/// Publish, Cloud and CloudBandwidthLimit are non-nullable strings, and the four network fields are
/// nullable. The same shape appears in setup and as NetworkSettingsResponse.Exposure.
/// </summary>
public sealed record NetworkExposureSettings(string Publish, string? DesignatedCameraSubnet, string? Lan, string? Wifi, string? Wan, string Cloud, string CloudBandwidthLimit);
/// <summary>
/// Uses init properties with "" initializers instead of a primary constructor. The serializer
/// creates the object and then sets only the properties present in the JSON, so a missing email or
/// password stays "" rather than null.
/// </summary>
public sealed record CloudAccountLoginRequest { public string RelayUrl { get; init; } = ""; public string Email { get; init; } = ""; public string Password { get; init; } = ""; }
/// <summary>
/// On deserialization, System.Text.Json fills the read-only collection interface with a concrete
/// list. An empty JSON array gives an empty collection, not null.
/// </summary>
public sealed record PrepareDisksRequest(IReadOnlyCollection<string> VolumeIds);
/// <summary>
/// Two records share this line. CloudPlan has a nullable expiry, so a plan without one serializes
/// expiresAtUtc as null. CloudCameraUsage totals bytes and chunks for one camera between FirstUtc
/// and LastUtc, and AgentJson registers only its array form.
/// </summary>
public sealed record CloudPlan(string Plan, long StorageBytes, string Status, DateTimeOffset? ExpiresAtUtc); public sealed record CloudCameraUsage(Guid CameraId, string CameraName, string FolderName, long Bytes, long Chunks, DateTimeOffset FirstUtc, DateTimeOffset LastUtc);

/// <summary>
/// Keeps raw CapacityBytes and UsedBytes next to the preformatted SizeLabel and SpeedLabel. Readers
/// get display text ready to show and can still do arithmetic on the numbers. All parameters from
/// Model onward have defaults, and IntrusionReason stays null unless set. AgentJson registers it as
/// List&lt;DiskInfo&gt;.
/// </summary>
public sealed record DiskInfo(
    string Id,
    string Name,
    string Role,
    long CapacityBytes,
    long UsedBytes,
    string State,
    string SizeLabel,
    string SpeedLabel,
    string Model = "",
    string SerialNumber = "",
    string FileSystem = "",
    bool IsReadOnly = false,
    string? IntrusionReason = null);

/// <summary>
/// Built only from init properties. Every non-nullable string starts as "" when it is not supplied,
/// so serialized output always has these keys with string values.
/// </summary>
public sealed record DiskIdentity
{
    public string VolumeId { get; init; } = "";
    public string Name { get; init; } = "";
    public string Model { get; init; } = "";
    public string Serial { get; init; } = "";
    /// <summary>
    /// GuidPartitionId and VolumeSerial are nullable, unlike the other ids, so "not known" is kept
    /// separate from an empty value.
    /// </summary>
    public string? GuidPartitionId { get; init; }
    public string? VolumeSerial { get; init; }
    /// <summary>
    /// FirstSeenUtc and LastSeenUtc have no initializer, so an instance that never sets them
    /// serializes default(DateTimeOffset), not null.
    /// </summary>
    public DateTimeOffset FirstSeenUtc { get; init; }
    public DateTimeOffset LastSeenUtc { get; init; }
}

/// <summary>
/// StartedAtUtc and FinishedAtUtc are nullable, so a job that has not started or not finished can
/// report null for either. LogLines is an ordered list of text lines.
/// </summary>
public sealed record DiskJobStatus(
    string State,
    DateTimeOffset? StartedAtUtc,
    DateTimeOffset? FinishedAtUtc,
    IReadOnlyList<string> LogLines);

/// <summary>
/// Port is a plain int, and this record does no range check.
/// </summary>
public sealed record NetworkDiskRequest(string Host, int Port);

/// <summary>
/// Raw measurements only. Unlike NetworkDiskInfo, it carries no display labels.
/// </summary>
public sealed record NetworkDiskTestResult(bool Ok, long RoundTripMs, long LargeFileMs, double MegabytesPerSecond);

/// <summary>
/// RoundTripMs is ulong here but long in NetworkDiskTestResult, so copying one into the other needs
/// a cast. An unchecked cast of -1L to ulong gives 18446744073709551615. Numeric fields come paired
/// with ready-made label strings.
/// </summary>
public sealed record NetworkDiskInfo(
    string Id,
    string Host,
    string Name,
    long CapacityBytes,
    long FreeBytes,
    string SizeLabel,
    string StateLabel,
    ulong RoundTripMs,
    double MegabytesPerSecond,
    string RoundTripLabel,
    string SpeedLabel);

/// <summary>
/// AgentJson registers it only as List&lt;NetworkInterfaceInfo&gt;.
/// </summary>
public sealed record NetworkInterfaceInfo(string Name, string Address);

public sealed record CameraTestResult(bool Success, string DeviceName, string Model, string Firmware);
/// <summary>
/// Every field is positional without a default, so code constructing it must set all four options
/// explicitly.
/// </summary>
public sealed record CameraScanRequest(bool DiscoverOnly, int PlayableDurationMs, bool KeepContinuousProbe, int MaxCameras);
/// <summary>
/// ChannelIndex is uint. A negative number in JSON cannot convert, and System.Text.Json throws
/// JsonException instead of producing a value.
/// </summary>
public sealed record ScanPreviewRequest(Guid CameraId, string Password, string Host, int Port, string Username, uint ChannelIndex);
/// <summary>
/// The full log travels as one string in LogText, next to the file name it is meant to be saved
/// under.
/// </summary>
public sealed record SupportLogsResponse(string Filename, string LogText);
/// <summary>
/// ProblemCode is a string, so any set of codes is not enforced by this type.
/// </summary>
public sealed record GraphicsReport(bool Available, string Vendor, string Renderer, string Version, string ProblemCode);

/// <summary>
/// Scan progress is reported as total and done pairs for ranges and ports, and the record has no
/// percentage field. For example, RangesTotal 4 with RangesDone 1 means one quarter of the ranges
/// are finished, but the reader computes that. Record equality compares the Results array by
/// reference, so two snapshots with equal results still compare unequal. Parameters from Mode
/// onward default to "result", "fast" and zeros.
/// </summary>
public sealed record CameraScanStatus(
    string State,
    string Message,
    int RangesTotal,
    int RangesDone,
    int DevicesFound,
    int PortsTotal,
    int PortsDone,
    int PortsWithService,
    string CurrentRange,
    string CurrentAddress,
    DateTimeOffset? StartedAtUtc,
    DateTimeOffset? FinishedAtUtc,
    CameraScanResult[] Results,
    string Mode = "result",
    string Speed = "fast",
    int ElapsedSeconds = 0,
    int SecondsRemaining = 0,
    int PlayableStreamsFound = 0,
    int ActiveWorkers = 0,
    int CurrentStep = 0,
    int StepsTotal = 0);

/// <summary>
/// Edition, camera limit and expiry travel together. ExpiresAtUtc is nullable, so a license without
/// expiry serializes it as null.
/// </summary>
public sealed record LicenseSummary(string Edition, int MaxCameras, bool HasPaidSoftware, DateTimeOffset? ExpiresAtUtc, string TosUrl)
{
    /// <summary>
    /// Kept outside the primary constructor, so it is set with an object initializer or a
    /// with-expression and stays null otherwise.
    /// </summary>
    public DateTimeOffset? OnlineSystemStartedAtUtc { get; init; }
}

/// <summary>
/// Core device identity comes through the constructor. OnlineSinceUtc is nullable, so a device with
/// no recorded online time can send null.
/// </summary>
public sealed record SystemInfo(
    string DeviceId,
    string SerialNumber,
    string Model,
    string ServerMacAddress,
    string ServerIpAddress,
    string SystemVersion,
    DateTimeOffset? OnlineSinceUtc)
{
    /// <summary>
    /// The five build metadata properties default to "". An instance built from the constructor
    /// alone still writes them as empty strings, because System.Text.Json writes every public
    /// property by default.
    /// </summary>
    public string RuntimeDistribution { get; init; } = "";
    public string BuildChannel { get; init; } = "";
    public string BuildIdentifier { get; init; } = "";
    public string GitCommit { get; init; } = "";
    public string HardwarePlatform { get; init; } = "";
}

/// <summary>
/// Every parameter except PriorLocalTime is positional without a default, so constructing it means
/// supplying the full clock, SNTP, hardware-clock and snapshot picture at once. The three SNTP
/// timestamps are nullable.
/// </summary>
public sealed record SystemTimeStatus(
    DateTimeOffset Utc,
    DateTimeOffset LocalTime,
    string TimeZone,
    string SyncSource,
    bool SntpEnabled,
    string SntpState,
    string SntpUpdateMode,
    string SntpStatus,
    string SntpHelp,
    bool PersistsAcrossReboot,
    string LastUpdateMessage,
    DateTimeOffset? LastSntpContactUtc,
    string SntpServer,
    DateTimeOffset? LastSntpUpdateUtc,
    string LastSntpUpdateBy,
    string HardwareClockStatus,
    string SnapshotMode,
    string SnapshotInterval,
    string GpsCoordinate,
    DateTimeOffset? PriorLocalTime = null);

/// <summary>
/// LocalTime is the only required value. The time zone and the hardware-sync choice are optional
/// init properties.
/// </summary>
public sealed record SystemTimeRequest(DateTimeOffset LocalTime)
{
    public string? IanaTimeZone { get; init; }
    /// <summary>
    /// A nullable bool lets a request leave the flag out (null), which is distinct from sending
    /// false.
    /// </summary>
    public bool? SyncHardware { get; init; }
}
/// <summary>
/// LatestBaseline is nullable, unlike FactoryBaseline. The trailing labels default to "" and
/// CheckedAtUtc defaults to null, so a minimal status needs only the first five values.
/// </summary>
public sealed record SystemUpdateStatus(
    string BundleMode,
    string FactoryBaseline,
    string? LatestBaseline,
    bool FirmwareUpdateAvailable,
    string Message,
    string AvailableLabel = "",
    string EffectLabel = "",
    string Level = "",
    DateTimeOffset? CheckedAtUtc = null);
public sealed record PowerRequest(bool Restart);
/// <summary>
/// Both fields are free strings, and nothing in this type limits Level to a fixed set or checks
/// Confirmation.
/// </summary>
public sealed record FactoryResetRequest(string Level, string Confirmation);
/// <summary>
/// Password is nullable, so a login body may carry a username with no password at all.
/// </summary>
public sealed record LoginRequest(string Username, string? Password);
/// <summary>
/// ActivationCode defaults to null and may be left out of the JSON.
/// </summary>
public sealed record RecoveryResetRequest(string NewPassword, string? ActivationCode = null);
public sealed record OnlineRecoveryRequest(string OpaqueIdentity);
public sealed record OnlineRecoveryCloudRequest(string SupportCode);
public sealed record OnlineRecoveryCloudResponse(bool Linked, string SupportCode = "", string Error = "");
/// <summary>
/// PriorChallenge is nullable but PriorExpiresAtUtc is not, so a response always carries a prior
/// expiry timestamp even when there is no prior challenge.
/// </summary>
public sealed record OnlineRecoveryResponse(string OpaqueIdentity, string PublicContact, string CurrentChallenge, DateTimeOffset CurrentUntilUtc, string? PriorChallenge, DateTimeOffset PriorExpiresAtUtc, string PolicyUrl);

/// <summary>
/// AccessExpiresAtUtc travels as a DateTimeOffset with its offset, next to the token and session id
/// it applies to.
/// </summary>
public sealed record LoginResponse(string Token, bool MustChangePassword, string SessionId, DateTimeOffset AccessExpiresAtUtc);
public sealed record LogoutResponse(bool LoggedOut);
/// <summary>
/// BrandSlug and ModelSlug are nullable, so a camera can be added without catalog data.
/// RelayConnectionId defaults to null, and ChannelIndex defaults to 0 for single-channel devices.
/// </summary>
public sealed record AddCameraRequest(
    string? BrandSlug,
    string? ModelSlug,
    string Host,
    int Port,
    int WebPort,
    string Username,
    string Password,
    string Transport,
    Guid? RelayConnectionId = null,
    uint ChannelIndex = 0);

/// <summary>
/// Port is int?, so a request may leave out the port and send null or no key.
/// </summary>
public sealed record NvrDiscoverRequest(string Host, int? Port, string Username, string Password);

/// <summary>
/// Reuses CameraInfo for each channel found, so a discovered channel has the same shape as a
/// configured camera.
/// </summary>
public sealed record NvrDiscoverResponse(bool Supported, string Manufacturer, int ChannelTotal, IReadOnlyList<CameraInfo> Channels);

/// <summary>
/// ChannelIndexes uses uint, the same type as CameraInfo.ChannelIndex, so indexes from a discovery
/// response can be sent back without conversion.
/// </summary>
public sealed record NvrImportRequest(string Host, int? Port, string Username, string Password, IReadOnlyList<uint> ChannelIndexes);

/// <summary>
/// Every field is positional and non-nullable. An update body therefore carries the whole editable
/// set, including Password and Enabled, rather than only the changed values.
/// </summary>
public sealed record UpdateCameraRequest(
    string Name,
    string Host,
    int Port,
    int WebPort,
    string Username,
    string Password,
    string Transport,
    bool Enabled);

/// <summary>
/// Action is a free string applied to every listed id. Password defaults to null and is only needed
/// by actions that use it.
/// </summary>
public sealed record BulkCameraRequest(IReadOnlyList<Guid> CameraIds, string Action, string? Password = null);

public sealed record CameraIpRequest(string Ip, string MacAddress, string? Protocol = null, string? FriendlyName = null);

/// <summary>
/// Aggregates capacity, disks, incidents, policy, lost ranges and per-camera status into one
/// response. Assignments is keyed by camera Guid. Only PropertyNamingPolicy is set, not a
/// dictionary key policy, so those keys appear in JSON as Guid strings without camel-casing.
/// </summary>
public sealed record StorageSummary(
    long RecordingCapacityBytes,
    long RecordingUsedBytes,
    IReadOnlyList<RecordingDisk> Disks,
    IReadOnlyList<StorageIncident> RecentIncidents,
    int Cameras,
    RecordingPolicy Policy,
    IReadOnlyList<LostStorageRange> LostRanges,
    CameraStorageStatus[] CameraStatuses,
    IReadOnlyList<StorageIncident> MissingDiskIncidents,
    IReadOnlyDictionary<Guid, CameraStorageAssignment> Assignments);
/// <summary>
/// VolumeIds is nullable, so an assignment can name no volumes at all.
/// </summary>
public sealed record CameraStorageAssignment(Guid CameraId, string Mode, string[]? VolumeIds)
{
    /// <summary>
    /// Starts as "global" when not set, both in code and when the JSON leaves the key out.
    /// </summary>
    public string Scope { get; init; } = "global";
    /// <summary>
    /// No initializer, so an unset start writes default(DateTimeOffset).
    /// </summary>
    public DateTimeOffset EffectiveStartUtc { get; init; }
}
/// <summary>
/// Only the first four values are required. The remaining flags default to false, StableName to
/// null and Status to "healthy".
/// </summary>
public sealed record RecordingDisk(string Id, string Name, long CapacityBytes, bool IsSwap, bool GuaranteeEligible = false, string? StableName = null, bool WearEligible = false, bool SwapAutomatic = false, string Status = "healthy")
{
    /// <summary>
    /// Nullable, so an unknown usage (null) stays distinct from an empty disk (0).
    /// </summary>
    public long? UsedBytes { get; init; }
    /// <summary>
    /// The [] collection expression makes the default an empty list, so readers can enumerate it
    /// without a null check.
    /// </summary>
    public IReadOnlyList<string> StatusReasons { get; init; } = [];
}
/// <summary>
/// Most location data is optional: CameraId, VolumeId and the Start and End range default to null,
/// and TimeUtc itself is nullable.
/// </summary>
public sealed record StorageIncident(DateTimeOffset? TimeUtc, string Type, string Title, string Detail, string Chip, Guid? CameraId = null, string? VolumeId = null, DateTimeOffset? StartUtc = null, DateTimeOffset? EndUtc = null)
{
    public string? Cause { get; init; }
    /// <summary>
    /// Bytes is a non-nullable long, so an incident with no byte count writes 0.
    /// </summary>
    public long Bytes { get; init; }
}

/// <summary>
/// Defaults describe page 1 of 1 with 25 items per page. The record does not derive TotalPages, so
/// the producer must set it; 60 reports at 25 per page need TotalPages 3.
/// </summary>
public sealed record StorageIncidentPage(IReadOnlyList<StorageIncident> Incidents, int TotalReports, int DiskOnline, int DiskOffline, long StorageBytes, int PageNumber = 1, int PageSize = 25, int TotalPages = 1);
/// <summary>
/// Each lost range names the volume by both VolumeId and DiskName, along with a Reason string.
/// </summary>
public sealed record LostStorageRange(Guid CameraId, DateTimeOffset Start, DateTimeOffset End, string VolumeId, string DiskName, string Reason);
/// <summary>
/// Days holds one StorageHistoryDay per entry. AccruingDays and the two coverage strings summarize
/// one camera.
/// </summary>
public sealed record CameraStorageStatus(Guid CameraId, int AccruingDays, string FutureCoverage, string FutureCoverageState, StorageHistoryDay[] Days);
/// <summary>
/// One row per camera and calendar day. Day is DateOnly and serializes without time or offset. The
/// three second counts are independent longs with no sum enforced here.
/// </summary>
public sealed record StorageLedger(Guid CameraId, DateOnly Day, long RetainedSeconds, long CoveredSeconds, long LostSeconds, bool Current);
/// <summary>
/// Only Requested is required. AgingAfterDays defaults to 7, DefaultCameraCapacity to "unlimited",
/// and WearAware to true.
/// </summary>
public sealed record RecordingPolicy(string Requested, int AgingAfterDays = 7, string DefaultCameraCapacity = "unlimited", bool WearAware = true);

/// <summary>
/// SettingMode defaults to "Role" and CustomFeatures to null, so a user described only by role
/// serializes customFeatures as null.
/// </summary>
public sealed record UserInfo(Guid Id, string Username, string Role, bool SessionActive, bool MustChangePassword, DateTimeOffset CreatedAtUtc, DateTimeOffset? LastLoginAtUtc, string SettingMode = "Role", UserFeatures? CustomFeatures = null);
public sealed record CreateUserRequest(string Username, string Password, string? Role, UserFeatures? Features = null);
/// <summary>
/// Every field is nullable, so null stands for "leave unchanged" in the shape, and the receiver
/// decides what it does.
/// </summary>
public sealed record UpdateUserRequest(string? Password, string? Role, string? SettingMode, UserFeatures? Features = null);
/// <summary>
/// A flat permission set. Feature toggles are bools, and per-item allow lists are
/// List&lt;string&gt;. AllowedStoragePolicies and AllowedCleanupPlans default to null, which is
/// distinct from an empty list. Record equality compares these lists by reference, not by contents.
/// </summary>
public sealed record UserFeatures(
    bool Menu,
    bool Dashboard,
    bool Playback,
    bool Quad,
    bool Cameras,
    List<string> AllowedCameras,
    bool AddCameras,
    bool EditCameras,
    bool RemoveCameras,
    bool RebootCameras,
    List<string> AllowedCameraCommands,
    bool Storage,
    bool Alarms,
    bool Notifications,
    bool Backup,
    bool Events,
    bool FaceDetection,
    bool Watermark,
    bool Settings,
    bool Network,
    List<string> AllowedSettingCategories,
    bool Users,
    bool SystemSettings,
    bool CloudAccess,
    bool EditGlobalSettings,
    List<string>? AllowedStoragePolicies = null,
    List<string>? AllowedCleanupPlans = null)
{
    /// <summary>
    /// RemoteConnectionInfo and ViewLogs sit outside the constructor and are false unless set with
    /// an initializer or a with-expression.
    /// </summary>
    public bool RemoteConnectionInfo { get; init; }
    public bool ViewLogs { get; init; }
}
public sealed record ChangePasswordRequest(string CurrentPassword, string NewPassword);
/// <summary>
/// Returns the challenge text together with ConsolePath.
/// </summary>
public sealed record RecoveryChallengeResponse(string Challenge, string ConsolePath);

/// <summary>
/// Generic reply with a message and any warnings. Warnings is a collection, so a reply without
/// warnings still carries an empty list if the producer supplies one.
/// </summary>
public sealed record ApiMessage(string Message, IReadOnlyCollection<string> Warnings)
{
    /// <summary>
    /// Set only by replies that create or point at a folder. Otherwise it is null.
    /// </summary>
    public Guid? FolderId { get; init; }
}

/// <summary>
/// The main camera shape, used for configured cameras and NVR channels alike. Only the first twelve
/// values are required, and the rest default to "", 0, null or "network" for SourceKind.
/// ParentCameraId and ChannelIndex link a channel to the device it came from. IpAddress, Streams
/// and GroupIds are reference types, so record equality compares them by reference.
/// </summary>
public sealed record CameraInfo(
    Guid Id,
    string Name,
    string Host,
    int Port,
    int WebPort,
    string[] IpAddress,
    string Username,
    string Transport,
    string Status,
    bool Enabled,
    ulong RoundTripMs,
    string StatusMessage,
    string Brand = "",
    string Model = "",
    string ModelSlug = "",
    int RecommendedMainWidth = 0,
    int RecommendedMainHeight = 0,
    int RecommendedSubWidth = 0,
    int RecommendedSubHeight = 0,
    string DevicePassword = "",
    Guid? RelayConnectionId = null,
    string RelayClientId = "",
    int RecordMainStreamWidth = 0,
    int RecordMainStreamHeight = 0,
    string DriverKey = "",
    string SourceKey = "",
    string SourceKind = "network",
    Guid? ParentCameraId = null,
    uint ChannelIndex = 0,
    string DeviceIp = "",
    string MacAddress = "",
    string DisplayName = "",
    IReadOnlyList<CameraStreamInfo>? Streams = null,
    int SchedulePreset = 0,
    int ScheduleMask = 0x00ffffff,
    string MetricLabel = "",
    double MetricMegabytesPerSecond = 0.0,
    double RecordingGiBPerDay = 0.0,
    Guid[]? GroupIds = null);
/// <summary>
/// Manufacturer, HardwareVersion and MacAddress default to "", so a device that reports only the
/// first four values still produces a full object.
/// </summary>
public sealed record CameraDeviceInfo(string DeviceName, string Model, string FirmwareVersion, string SerialNumber, string Manufacturer = "", string HardwareVersion = "", string MacAddress = "");
public sealed record CatalogBrand(string Slug, string Name, int Priority, string DiscoveryHints, string Notes, DateTimeOffset CreatedAtUtc);
/// <summary>
/// Embeds a CameraOrientation and carries catalog stream sizes as separate main and sub width and
/// height ints. Capabilities such as Ptz, Speaker and Audio2Way are plain bools.
/// </summary>
public sealed record CatalogModel(string Slug, string BrandSlug, string Name, string Driver, string TestTransports, int TestPort, string TestPath, CameraOrientation Orientation, string Notes, int MainWidth, int MainHeight, int SubWidth, int SubHeight, string NominalFps, string Video, string Audio, string Codecs, string MaxResolution, bool Ptz, bool Speaker, bool Audio2Way, DateTimeOffset CreatedAtUtc);
/// <summary>
/// MetricWidth and MetricHeight default to 0, separate from Width and Height.
/// </summary>
public sealed record CameraOrientation(string Label, int Degrees, bool Mirror, bool Flip, int Width, int Height, int MetricWidth = 0, int MetricHeight = 0);
/// <summary>
/// Only Kind through Playable are required. Frame rate and bitrate are strings, and orientation
/// data defaults to 0 degrees with no mirror or flip.
/// </summary>
public sealed record CameraStreamInfo(
    string Kind,
    string Transport,
    int Width,
    int Height,
    string Codec,
    bool Playable,
    string Label = "",
    string FrameRate = "",
    string Bitrate = "",
    int SourceWidth = 0,
    int SourceHeight = 0,
    int OrientationDegrees = 0,
    bool MirroredHorizontally = false,
    bool FlippedVertically = false);

/// <summary>
/// Besides the streams, optionally echoes back the brand, model, driver and source keys, each
/// defaulting to "".
/// </summary>
public sealed record CameraStreamsResponse(
    IReadOnlyList<CameraStreamInfo> Streams,
    string BrandSlug = "",
    string ModelSlug = "",
    string DriverKey = "",
    string SourceKey = "");

/// <summary>
/// CameraId and Password are nullable, so streams can be probed for a camera that has no id yet, or
/// without resending a stored password.
/// </summary>
public sealed record CameraStreamsRequest(
    Guid? CameraId,
    string? Password,
    string Host,
    int Port,
    int WebPort,
    string Username,
    string Transport,
    string? BrandSlug = null,
    string? ModelSlug = null,
    int RecommendedMainWidth = 0,
    int RecommendedMainHeight = 0,
    int RecommendedSubWidth = 0,
    int RecommendedSubHeight = 0,
    Guid? RelayConnectionId = null,
    uint ChannelIndex = 0,
    string? RelayClientId = null,
    string? ChannelName = null);

/// <summary>
/// Each capability is a separate bool. Nature and Protocol are free strings.
/// </summary>
public sealed record CameraPtzInfo(
    bool Supported,
    string Nature,
    bool PanTilt,
    bool Zoom,
    bool Focus,
    bool Presets,
    string Protocol);

/// <summary>
/// Direction and Speed are strings, and DurationMs is an int with no range enforced here.
/// </summary>
public sealed record CameraPtzMove(string Direction, string Speed, int DurationMs);
public sealed record CameraPtzPreset(int Id, string Name, bool Active);
/// <summary>
/// Carries only a preset Id, matching CameraPtzPreset.Id.
/// </summary>
public sealed record CameraPtzPresetRequest(int Id);

/// <summary>
/// Splits audio into four independent availability flags plus a State string.
/// </summary>
public sealed record CameraAudioInfo(
    bool TransportAvailable,
    bool DeviceSupported,
    bool AudioStreamAvailable,
    bool BackchannelAvailable,
    string State);

/// <summary>
/// LatestChunkUtc is nullable for a camera with no chunk yet. LatestChunkAgeMinutes is a separate
/// int, not derived here, and CachedAtUtc marks when these figures were captured.
/// </summary>
public sealed record CameraRecordingStats(
    Guid CameraId,
    string CameraName,
    string CameraIp,
    int AccruingDays,
    string FutureCoverage,
    DateTimeOffset? LatestChunkUtc,
    DateTimeOffset CachedAtUtc,
    string FutureCoverageState,
    int LatestChunkAgeMinutes);

public sealed record AnalyticsStatus(bool Running, string Engine, int CamerasMonitored, string LastError);
public sealed record AnalyticsFrameEvidence(int Index, DateTimeOffset TimeUtc, string Path);
/// <summary>
/// Extends AnalyticsEvent's fields with an Evidence string and an ordered list of frame evidence
/// entries.
/// </summary>
public sealed record AnalyticsEventDetail(Guid Id, Guid CameraId, string Kind, double Confidence, DateTimeOffset StartUtc, DateTimeOffset EndUtc, string Status, string Evidence, IReadOnlyList<AnalyticsFrameEvidence> EvidenceFrames);
/// <summary>
/// Flattens event, camera name and IP, and a RecordingUrl into one object, so a client can list
/// events without a second camera lookup.
/// </summary>
public sealed record AnalyticsEventPlayback(Guid Id, Guid CameraId, string CameraName, string CameraIp, string Kind, double Confidence, DateTimeOffset StartUtc, DateTimeOffset EndUtc, string Status, string Evidence, string RecordingUrl);
public sealed record AnalyticsFaceSample(Guid Id, Guid PersonId, string Path, string Mode, double Confidence, DateTimeOffset PrimaryUtc, DateTimeOffset LastSeenUtc, long Bytes);
/// <summary>
/// SampleCount is a separate int next to the Samples list, and nothing here keeps the two in step.
/// </summary>
public sealed record AnalyticsPerson(Guid Id, string DisplayName, int SampleCount, bool Enabled, DateTimeOffset CreatedUtc, IReadOnlyList<AnalyticsFaceSample> Samples);
public sealed record AnalyticsPersonRequest(string DisplayName, bool Enabled);
/// <summary>
/// FaceSampleIds is nullable, so an enrollment can rely on FacePhotos alone.
/// </summary>
public sealed record AnalyticsEnrollRequest(Guid CameraId, string CaptureMode, string CaptureUrl, IReadOnlyList<string> FacePhotos, IReadOnlyList<Guid>? FaceSampleIds);
public sealed record AttendanceRow(Guid Id, Guid PersonId, string PersonName, Guid CameraId, string CameraName, string CameraIp, string Kind, double Confidence, DateTimeOffset StartUtc, DateTimeOffset EndUtc, string Evidence);
public sealed record AnalyticsChannelsRequest(IReadOnlyList<Guid> CameraIds);

/// <summary>
/// The short event form. AgentJson registers both an array and a List of it.
/// </summary>
public sealed record AnalyticsEvent(Guid Id, Guid CameraId, string Kind, double Confidence, DateTimeOffset StartUtc, DateTimeOffset EndUtc, string Status);

/// <summary>
/// The expiry is a plain long, not a DateTimeOffset, so it appears in JSON as a number.
/// </summary>
public sealed record CloudPairingResponse(string Code, long ExpiresAtUnix);

/// <summary>
/// The first seven values are positional, and the later detection toggles are init properties that
/// default to false.
/// </summary>
public sealed record AlertSettings(
    Guid Id,
    bool Enabled,
    bool MotionDetection,
    bool HumanDetection,
    bool FaceDetection,
    bool DeviceOffline,
    string FaceNames)
{
    public bool Loitering { get; init; }
    public bool ObjectLeftBehind { get; init; }
    public bool ObjectRemoved { get; init; }
    public bool DoubleTakePrevention { get; init; }
    public bool FaceNotRecognized { get; init; }
}

/// <summary>
/// ResolvedAtUtc is nullable, so an open alert serializes it as null.
/// </summary>
public sealed record AlertHistory(Guid Id, string Kind, string Severity, DateTimeOffset CreatedAtUtc, DateTimeOffset? ResolvedAtUtc, string Title, string Detail);

/// <summary>
/// A large positional record where every constructor value is required. It includes separate
/// Sensitivity, SensitivityPercent, BuiltInSensitivity and LowLightSensitivity ints plus a
/// CameraChannelIds array. The trailing init properties add behaviour toggles with their own
/// defaults.
/// </summary>
public sealed record AlarmSettings(Guid Id, bool Enabled, string Mode, string PanicMode, bool SirenOnMotion, bool PushOnMotion, int SensitivityPercent, string WatchStart, string WatchEnd, bool PanicAudible, bool PanicSilent, bool PanicCallEnabled, string PanicCallType, string PanicCallTarget, int Sensitivity, int MinObjectFramePercent, bool BuiltInSensitivityEnabled, int BuiltInSensitivity, int LowLightSensitivity, bool IgnoreMotion, bool IgnoreHuman, bool IgnoreVehicle, bool IgnoreAnimal, bool IgnoreEnvironmentChange, bool IgnoreShadow, bool IgnoreLamp, bool IgnoreReflection, bool IgnoreRain, bool IgnoreSnow, bool IgnoreFog, bool IgnoreLight, bool RestrictDetectionArea, bool BorderOnly, bool PresenceOnly, bool DetectAnimals, bool Lighting, bool Audio, Guid[] CameraChannelIds, string AudioMode, string CloudMode, string IpMode)
{
    public bool IgnoreOutsideArea { get; init; }
    public bool Loitering { get; init; }
    /// <summary>
    /// LoiteringSeconds and LeftBehindSeconds both start at 10 when not given, even while their
    /// toggles stay false.
    /// </summary>
    public int LoiteringSeconds { get; init; } = 10;
    public bool ObjectLeftBehind { get; init; }
    public int LeftBehindSeconds { get; init; } = 10;
    public bool ObjectRemoved { get; init; }
}

/// <summary>
/// SecondsRemaining and Phase report where an arm or disarm sits. EffectiveUtc is non-nullable.
/// </summary>
public sealed record AlarmArmState(bool Armed, string Phase, int SecondsRemaining, bool LiveFeedAvailable, string LiveFeedAudioStatus, DateTimeOffset EffectiveUtc);
public sealed record AlarmLiveFeed(Guid CameraId, string CameraName, string LocalProtocol, string CloudProtocol, string AudioStatus, bool NativeLifecycle);

/// <summary>
/// DelaySeconds is int?, so leaving it out differs from sending 0. PasswordChangeId and NewPassword
/// are both nullable and travel together.
/// </summary>
public sealed record AlarmArmRequest(bool Armed, Guid? PasswordChangeId, string? NewPassword, bool AnnounceActuation, int? DelaySeconds, bool Confirm);
public sealed record AlarmDetectionPlan(bool Supported, bool Ready, string Status);
/// <summary>
/// NotificationChannelId is a non-nullable Guid, so an unset channel writes Guid.Empty.
/// </summary>
public sealed record MotionSettings(
    bool Enabled,
    int SensitivityPercent,
    int PostRecordSeconds,
    Guid NotificationChannelId,
    string WatermarkText,
    bool WatermarkRecorded);

public sealed record NativeMotionStatus(string State, string Message);
public sealed record MotionCamera(Guid CameraId, string CameraName, int Sensitivity, int MinObjectSize, bool HumanOnly);
/// <summary>
/// MinLevel is an int, and the time range is given by StartUtc and EndUtc.
/// </summary>
public sealed record MotionEvent(Guid Id, Guid CameraId, string CameraName, DateTimeOffset StartUtc, DateTimeOffset EndUtc, int MinLevel);

/// <summary>
/// ChatId is a long.
/// </summary>
public sealed record MelbeliaSettings(
    bool Enabled,
    long ChatId);

public sealed record MelbeliaBot(
    string BotName,
    string BotLinkUrl);

/// <summary>
/// TelegramUserId is a long, with creation and last-seen timestamps.
/// </summary>
public sealed record MelbeliaSubscriber(
    long TelegramUserId,
    string Username,
    DateTimeOffset CreatedAtUtc,
    DateTimeOffset LastSeenUtc);

/// <summary>
/// DnsMode is an int while AddressMode is a string.
/// </summary>
public sealed record NetworkAdapterSettings(
    string Name,
    string AddressMode,
    int DnsMode,
    bool ExposeDesignatedCameraSubnet);

/// <summary>
/// Detail defaults to "", so adapters without extra detail still write an empty string.
/// </summary>
public sealed record NetworkAdapterDetails(
    string Name,
    string Role,
    string Transport,
    string State,
    string Address,
    string Detail = "");

/// <summary>
/// All three hostnames are optional and default to null, so a request may change any subset.
/// </summary>
public sealed record NetworkHostnameRequest(string? Lan = null, string? Wifi = null, string? Wan = null);

/// <summary>
/// Only Kind is required. Candidate defaults to null and RetryDhcp to false.
/// </summary>
public sealed record NetworkConfirmRequest(
    string Kind,
    string? Candidate = null,
    bool RetryDhcp = false);

/// <summary>
/// A change waiting for confirmation, identified by Id and valid until ExpiresAtUtc.
/// </summary>
public sealed record NetworkPendingChange(
    Guid Id,
    string Kind,
    string Candidate,
    DateTimeOffset ExpiresAtUtc);

public sealed record DiscoveryStatus(DiscoveryHealth Health, UpnpStatus Upnp);
public sealed record DiscoveryHealth(bool Advertising, bool Announced, bool UdpRepliesSent, string Host, int Port);
public sealed record UpnpMappingStatus(string Service, int ExternalPort, string Protocol, int InternalPort, string InternalClient, bool Enabled, string Description, int LeaseDuration);
/// <summary>
/// Mappings is an array of UpnpMappingStatus. LastRefreshUtc is nullable for a gateway never
/// refreshed.
/// </summary>
public sealed record UpnpStatus(bool Enabled, bool GatewayFound, string State, string GatewayAddress, DateTimeOffset? LastRefreshUtc, string LastError, UpnpMappingStatus[] Mappings);
/// <summary>
/// Combines live adapters, configured adapters, Wi-Fi, routes, plan and profiles into one response.
/// PendingChange is null when nothing is awaiting confirmation, and the hardware clock fields,
/// Exposure and Discovery are optional with null or false defaults.
/// </summary>
public sealed record NetworkSettingsResponse(
    DateTimeOffset EffectiveAtUtc,
    string HostName,
    string LocalDnsName,
    NetworkAdapterDetails[] Adapters,
    NetworkAdapterSettings[] ConfiguredAdapters,
    NetworkWifiStatus Wifi,
    NetworkRoute[] Routes,
    NetworkPlan Plan,
    NetworkWifiProfile[] Profiles,
    NetworkPendingChange? PendingChange,
    bool HardwareClockAvailable = false,
    DateTimeOffset? HardwareClockUtc = null,
    DateTimeOffset? HardwareClockWrittenUtc = null,
    NetworkExposureSettings? Exposure = null,
    DiscoveryStatus? Discovery = null);
public sealed record NetworkWifiStatus(string Adapter, bool Present, string RadioState, string ActiveSsid, int SignalPercent, int Generation, bool IntentionalDisconnect);
public sealed record NetworkWifiNetwork(string Ssid, int SignalPercent, string Security, bool Saved, bool Active, bool PasswordRequired);
public sealed record NetworkWifiScanResponse(NetworkWifiNetwork[] Networks);
/// <summary>
/// Hidden is bool?, so a client may leave it unspecified instead of sending false.
/// </summary>
public sealed record NetworkWifiConnectRequest(string Ssid, bool? Hidden, string Security, string Password, bool Permanent);
public sealed record NetworkRolesRequest(string Lan, string Wifi, bool Wan);
/// <summary>
/// One route per role. Netmask, gateway and both DNS servers are strings, and Canary and PrimaryDns
/// are bools.
/// </summary>
public sealed record NetworkRoute(string Role, string Mode, string Interface, string Address, string Netmask, string Gateway, string Dns1, string Dns2, bool Canary, bool PrimaryDns);
/// <summary>
/// Carries exactly one NetworkRoute each for LAN, Wi-Fi and WAN, plus a Canary flag for the whole
/// request.
/// </summary>
public sealed record NetworkRoutesRequest(bool Canary, NetworkRoute Lan, NetworkRoute Wifi, NetworkRoute Wan);
public sealed record NetworkPlan(string Lan, string Wifi, string Wan, string Reason);
public sealed record NetworkWifiProfile(Guid Id, string Ssid, string Security, bool Hidden, bool AutomaticJoin, bool LocalOnly, int Priority);
public sealed record NetworkChange(string Category, string Before, string After, string Explanation);

public sealed record CameraOrderRequest(IReadOnlyList<Guid> CameraIds);
public sealed record CameraGroup(Guid Id, string Name);
public sealed record CameraGroupRequest(string Name);
/// <summary>
/// GroupId is nullable, and AddToGroup defaults to false when left out.
/// </summary>
public sealed record CameraGroupAssignment(IReadOnlyList<Guid> CameraIds, Guid? GroupId, bool AddToGroup = false);

/// <summary>
/// AutoSwitchInterval is a string rather than a number, so its format is set by whoever reads it.
/// </summary>
public sealed record StartupSettings(
    string LaunchMode,
    int MonitorNumber,
    string LayoutMode,
    string AutoSwitchInterval);

public sealed record PortSettings(
    int CameraScanPort);

public sealed record DevicePorts(int WebPort, int DvrPort, int RtspPort, int RelayPort);
public sealed record PortChange(int FromPort, int ToPort, int Attempts, DateTimeOffset? ApplyAfterUtc);
/// <summary>
/// Configured and Active use the same DevicePorts shape, so they can be compared field by field.
/// Pending is null when no port change is scheduled.
/// </summary>
public sealed record PortsResponse(DevicePorts Configured, DevicePorts Active, UpnpMappingStatus[] NatMappings, PortChange? Pending);

public sealed record GpuInfo(
    string Vendor,
    string Renderer,
    string Version);

public sealed record UiRenderReport(
    GpuInfo Gpu,
    DateTimeOffset ObservedUtc,
    bool RootRendered);

/// <summary>
/// The percent fields travel as their own values rather than being computed from the byte pairs
/// here. ConcurrencyPercent is a double, while the other percentages are ints.
/// </summary>
public sealed record DeviceResources(
    int CpuPercent,
    long MemoryUsedBytes,
    long MemoryTotalBytes,
    int MemoryPercent,
    long DecodeUsedBytes,
    long DecodeTotalBytes,
    long ConcurrencyUsedStreams,
    double ConcurrencyPercent);

/// <summary>
/// Pairs used and total bytes for RAM, GPU memory, recording storage and swap. StoragePercent and
/// GuaranteeDeficitBytes arrive already computed by the producer.
/// </summary>
public sealed record SystemUsageSample(
    int CpuPercent,
    long RamUsedBytes,
    long RamTotalBytes,
    int RamPercent,
    long GpuMemoryUsedBytes,
    long GpuMemoryTotalBytes,
    int GpuMemoryPercent,
    bool HardwareGpuAvailable,
    long RecordingCapacityBytes,
    long RecordingUsedBytes,
    int StoragePercent,
    long GuaranteeDeficitBytes,
    long SwapCapacityBytes,
    long SwapUsedBytes);
/// <summary>
/// Bundles system, adapters, storage, GPU, UI report, update, license and setup status into one
/// response, each as its full record.
/// </summary>
public sealed record DeviceInfoSnapshot(
    SystemInfo System,
    NetworkAdapterDetails[] Adapters,
    StorageSummary Storage,
    GpuInfo Gpu,
    UiRenderReport UiReport,
    SystemUpdateStatus Update,
    LicenseSummary License,
    SetupStatus Setup);

/// <summary>
/// Position is an int that gives the view's place among saved views.
/// </summary>
public sealed record SavedLiveView(
    Guid Id,
    string Name,
    IReadOnlyList<Guid> CameraIds,
    int Position);

/// <summary>
/// Connected and Revoked counts are carried separately from Items, not derived from it here.
/// </summary>
public sealed record ConnectedPhonesResponse(
    IReadOnlyList<PhonePairing> Items,
    int Connected,
    int Revoked);

/// <summary>
/// RevokedUtc is null for a pairing that is still active. FailedAttempts and EventCount are plain
/// counters.
/// </summary>
public sealed record PhonePairing(
    Guid Id,
    string Name,
    string Owner,
    string DeviceId,
    string ClientVersion,
    DateTimeOffset CreatedUtc,
    DateTimeOffset LastUsedUtc,
    int FailedAttempts,
    DateTimeOffset? RevokedUtc,
    int EventCount);

/// <summary>
/// Each log entry names both PairingId and PhoneName, with the response code and byte size of the
/// operation.
/// </summary>
public sealed record PhoneLog(
    Guid Id,
    Guid PairingId,
    string PhoneName,
    string Operation,
    bool Success,
    int ResponseCode,
    DateTimeOffset CreatedUtc,
    long ResponseBytes);

/// <summary>
/// Every payload exchanged by the device management and NVR control API.
/// </summary>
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
public sealed partial class AgentJson : JsonSerializerContext;
