/*
 * Declares immutable records and two enums that carry data in and out as JSON, plus AgentJson, a
 * source-generated System.Text.Json context that holds the serialization metadata for them. The
 * records only hold data. The language gives them value equality, ToString and with-expressions.
 * All JSON conversion runs through AgentJson, which writes member names in camelCase. Positional
 * records are read through their constructors, so a parameter default applies when its JSON
 * property is absent, and a parameter without a default gets null, zero or false.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Members take the implicit values 0 through 3 in declaration order, so inserting or reordering
/// members changes the numeric value of every member after the change.
/// </summary>
public enum DiskIdentity
{
    SerialNumber,
    ModelAndSerial,
    SlotPath,
    CurrentSession
}

/// <summary>
/// Running is 0, the default of an unassigned field of this type, so a zero-initialized value reads
/// as Running rather than as a finished state.
/// </summary>
public enum DiskJobStatus
{
    Running,
    Completed,
    Failed
}

/// <summary>
/// Export, Username and Password are nullable and may be left out of the body. SizeGb has no
/// default, so a body that omits it yields 0.
/// </summary>
public sealed record NetworkDiskRequest(
    NetworkDiskProtocol Protocol,
    string Host,
    string? Export,
    string? Username,
    string? Password,
    int SizeGb
);

/// <summary>
/// Recommendations is typed as an interface. System.Text.Json fills it with a List&lt;string&gt;
/// when reading, and a JSON null leaves it null despite the non-nullable annotation.
/// </summary>
public sealed record NetworkDiskTestResult(
    string BackingPath,
    string MountPath,
    int CapacityGb,
    DateTimeOffset ValidatedAt,
    IReadOnlyList<string> Recommendations
);

/// <summary>
/// Record equality compares every member, including Password and CreatedAt, so two entries with the
/// same Id but different CreatedAt values are not equal.
/// </summary>
public sealed record NetworkDiskInfo(
    Guid Id,
    NetworkDiskProtocol Protocol,
    string Host,
    string? Export,
    string? Username,
    string? Password,
    int SizeGb,
    string BackingPath,
    string MountPath,
    DateTimeOffset CreatedAt
);

public sealed record CameraTestResult(
    Guid Id,
    bool Reachable,
    bool Credentials,
    string Message,
    string Recommendation,
    string? Channel
);

/// <summary>
/// Every member is nullable, so an empty JSON object deserializes to a request with all four
/// members null.
/// </summary>
public sealed record CameraScanRequest(
    string? Ip,
    string? Username,
    string? Password,
    string? NetworkCidr
);

/// <summary>
/// Has the same three members as NvrDiscoverRequest but is a distinct type. Record equality checks
/// the runtime type, so instances of the two never compare equal even when their values match.
/// </summary>
public sealed record ScanPreviewRequest(string? Ip, string? Username, string? Password);

public sealed record SupportLogsResponse(
    IReadOnlyList<string> Logs,
    string? ActivationError,
    string? ActivationErrorReference
);

/// <summary>
/// NavigationMs is a long, so the JSON number must be whole; a fractional value such as 12.5 makes
/// deserialization throw.
/// </summary>
public sealed record UiRenderReport(
    string Branch,
    string? Commit,
    string Language,
    int ViewportWidth,
    int ViewportHeight,
    bool ReducedMotion,
    bool OfflineBridge,
    long NavigationMs,
    bool Rendered,
    string Signature
);

/// <summary>
/// Uptime is a TimeSpan and is written as a string in its constant format rather than as a number
/// of seconds; one day and two hours becomes "1.02:00:00". Memory and storage sizes are longs,
/// while Cpu and StorageUsage are ints.
/// </summary>
public sealed record DeviceResources(
    DateTimeOffset Time,
    string Hostname,
    string Os,
    string Kernel,
    TimeSpan Uptime,
    int Cpu,
    long MemoryTotal,
    long MemoryUsed,
    long StorageTotal,
    long StorageUsed,
    int StorageUsage,
    string Address
);

/// <summary>
/// Cpu and Memory are ints, while the two GPU figures are doubles, so a GPU reading such as 12.5
/// keeps its fraction and the CPU and memory readings cannot.
/// </summary>
public sealed record SystemUsageSample(
    DateTimeOffset At,
    int Cpu,
    int Memory,
    double GpuUtilization,
    double GpuMemoryUtilization
);

/// <summary>
/// Resources is nullable. The options on AgentJson do not skip nulls, so a missing value is written
/// as "resources": null rather than being dropped.
/// </summary>
public sealed record DeviceInfoSnapshot(SystemInfo System, DeviceResources? Resources);

public sealed record LicenseSummary(
    string Receiver,
    string Product,
    DateTimeOffset IssuedAt,
    bool Trial,
    int DeviceLimit,
    IReadOnlyList<string> Entitlements
);

/// <summary>
/// OpenApiInfo is not listed on AgentJson. It gets its metadata only because this record refers to
/// it, while LicenseSummary and GraphicsReport are also listed directly.
/// </summary>
public sealed record SystemInfo(
    string Name,
    string Version,
    string Channel,
    string CloudUrl,
    string RelayUrl,
    string WebUrl,
    string WebsiteUrl,
    string ActivationUrl,
    string Language,
    string Hostname,
    string PrimaryAddress,
    LicenseSummary? License,
    IReadOnlyList<string> Logs,
    string? ActivationError,
    string? ActivationErrorReference,
    OpenApiInfo OpenApi,
    GraphicsReport Graphics
);

/// <summary>
/// Date and Clock carry no offset, and Timezone is the only zone information here, so turning them
/// into an instant needs that zone string.
/// </summary>
public sealed record SystemTimeStatus(
    bool Synchronized,
    bool Network,
    bool Rtc,
    string Timezone,
    DateOnly Date,
    TimeOnly Clock
);

/// <summary>
/// Timezone is nullable, so a request can set the date and clock without naming a zone.
/// </summary>
public sealed record SystemTimeRequest(DateOnly Date, TimeOnly Clock, string? Timezone);

/// <summary>
/// AutoUpdates, WebPassword and PortalAccounts take false and empty strings when the body leaves
/// them out. Name, Role, Header and Password have no defaults and become null if omitted.
/// </summary>
public sealed record CompleteSetupRequest(
    string Name,
    string Role,
    string Header,
    string Password,
    bool AutoUpdates = false,
    string WebPassword = "",
    string PortalAccounts = ""
);

/// <summary>
/// Under the options declared on AgentJson, names are matched case-sensitively, so the body has to
/// use username and password in lower case.
/// </summary>
public sealed record LoginRequest(string Username, string Password);

public sealed record PowerRequest(string Action);

public sealed record FactoryResetRequest(string Confirmation);

/// <summary>
/// ExpiresAt is written in ISO 8601 form with its offset. Features nests a UserFeatures object
/// under the features key.
/// </summary>
public sealed record LoginResponse(
    string Token,
    DateTimeOffset ExpiresAt,
    string Name,
    string Role,
    UserFeatures Features
);

public sealed record LogoutResponse(int Sessions);

/// <summary>
/// Holds five independent flags. None has a default, so any flag missing from the JSON reads as
/// false.
/// </summary>
public sealed record UserFeatures(bool Cameras, bool Settings, bool Storage, bool Users, bool Audit);

/// <summary>
/// Features is nullable and is null when the body omits it. Phone falls back to an empty string.
/// </summary>
public sealed record CreateUserRequest(
    string Username,
    string Password,
    string Name,
    string Role,
    UserFeatures? Features,
    string Phone = ""
);

/// <summary>
/// Password is nullable here, unlike in CreateUserRequest, so an update body may leave it out.
/// Enabled has no default and reads as false when missing.
/// </summary>
public sealed record UpdateUserRequest(
    string Username,
    string? Password,
    string Name,
    string Role,
    bool Enabled,
    UserFeatures? Features,
    string Phone = ""
);

public sealed record ChangePasswordRequest(string CurrentPassword, string Password);

public sealed record RecoveryChallengeResponse(string Challenge, DateTimeOffset ExpiresAt);

public sealed record RecoveryResetRequest(
    string Username,
    string OneTimeToken,
    string Challenge,
    string Password
);

public sealed record OnlineRecoveryRequest(string Email, string Username, string Challenge);

/// <summary>
/// Carries the same three values as OnlineRecoveryRequest plus CloudUrl, in a different positional
/// order. JSON reading matches by name, so the order matters only to C# code calling the
/// constructor.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(
    string CloudUrl,
    string Username,
    string Email,
    string Challenge
);

public sealed record OnlineRecoveryCloudResponse(
    string Status,
    string Username,
    string Challenge
);

/// <summary>
/// OneTimeToken and ExpiresAt are nullable and are written as JSON null when unset.
/// </summary>
public sealed record OnlineRecoveryResponse(
    string Status,
    string? OneTimeToken,
    DateTimeOffset? ExpiresAt
);

public sealed record ApiMessage(string Message);

/// <summary>
/// HttpPort and RtspPort are nullable, so an absent port stays null instead of becoming 0.
/// SubRtspUrl and NetworkId default to null when omitted.
/// </summary>
public sealed record AddCameraRequest(
    string? Name,
    string Brand,
    string Model,
    string Ip,
    int? HttpPort,
    int? RtspPort,
    string Username,
    string Password,
    string? SubRtspUrl = null,
    Guid? NetworkId = null
);

public sealed record NvrDiscoverRequest(string? Ip, string? Username, string? Password);

public sealed record NvrDiscoverResponse(CameraInfo Nvr, IReadOnlyList<CameraInfo> Channels);

/// <summary>
/// Channels must be a JSON array of whole numbers. An empty array deserializes to an empty list,
/// not to null.
/// </summary>
public sealed record NvrImportRequest(
    IReadOnlyList<int> Channels,
    string? Ip,
    string Username,
    string Password
);

/// <summary>
/// Enabled and Recording are plain bools and read as false when left out. Most other members are
/// nullable, so only those can tell an omitted value from a false or empty one. Ai also has a null
/// default for C# callers.
/// </summary>
public sealed record UpdateCameraRequest(
    string? Name,
    string? Brand,
    string? Model,
    string? Ip,
    int? HttpPort,
    int? RtspPort,
    bool Enabled,
    string? Username,
    string? Password,
    bool Recording,
    string? SubRtspUrl,
    string? Healthcare,
    string? DisplayTransform,
    bool? Localize,
    bool? Ai = null
);

public sealed record BulkCameraRequest(IReadOnlyList<Guid> Ids);

public sealed record CameraIpRequest(string Ip);

/// <summary>
/// Byte counts are longs, so sizes above int.MaxValue (2,147,483,647 bytes) fit. RetentionDays is
/// an int.
/// </summary>
public sealed record StorageSummary(
    long TotalBytes,
    long FreeBytes,
    long AppTotalBytes,
    long AppUsedBytes,
    int RetentionDays,
    long SnapshotBytes
);

/// <summary>
/// CloudMirror is the only member with a default and reads as false when omitted.
/// </summary>
public sealed record RecordingPolicy(
    RecordingPolicyMode Mode,
    int RetentionDays,
    long SizeLimitBytes,
    bool CloudMirror = false
);

public sealed record PlaybackSegment(
    DateTimeOffset Start,
    DateTimeOffset End,
    long Bytes,
    bool Motion
);

/// <summary>
/// DeviceName becomes an empty string when the body does not send it.
/// </summary>
public sealed record CloudConnectionSettings(
    string Url,
    bool VideoEnabled,
    string DeviceName = ""
);

/// <summary>
/// MeasuredUploadMbps is a nullable decimal. A value such as 12.34 keeps its digits exactly, and an
/// unmeasured value is written as null.
/// </summary>
public sealed record CloudSpeedRecommendation(
    string Level,
    decimal? MeasuredUploadMbps,
    string Message
);

public sealed record CloudRecordingSegment(
    Guid CameraId,
    DateTimeOffset Start,
    DateTimeOffset End,
    long Bytes,
    string Location,
    string State,
    string? Motion,
    DateTimeOffset? UploadedAt
);

public sealed record CloudQueueStatus(
    int Pending,
    int Dropped,
    long SpoolBytes,
    DateTimeOffset? OldestPending,
    DateTimeOffset? LastSentAt
);

/// <summary>
/// UploadedPaths is a single string, not a list, while UploadAttempts counts tries as an int.
/// LastError is the only nullable member.
/// </summary>
public sealed record CloudSpoolEntry(
    Guid CameraId,
    DateOnly Day,
    DateTimeOffset Start,
    DateTimeOffset End,
    long Bytes,
    string FileName,
    string UploadedPaths,
    string UploadStatus,
    int UploadAttempts,
    string? LastError
);

/// <summary>
/// The last seven members have defaults. A body that lacks them deserializes as not-paired, with no
/// pending action, no reconnect time, zero reconnect attempts and no backend owner. The first
/// twelve members have no defaults. Notices is an array, so record equality compares it by
/// reference.
/// </summary>
public sealed record CloudStatus(
    string State,
    DateTimeOffset? LastBeatAt,
    DateTimeOffset? LastCommandAt,
    string? Error,
    bool VideoEnabled,
    CloudConnectionSettings Connection,
    string Version,
    string Durability,
    string? VerifiedDevice,
    CloudNotice[] Notices,
    decimal? UploadMbps,
    CloudQueueStatus Queue,
    DateTimeOffset? LastPublicIpChangeAt = null,
    string? LastPublicIpChangeMessage = null,
    string LifecycleState = "not-paired",
    string PendingAction = "none",
    DateTimeOffset? NextReconnectAt = null,
    int ReconnectAttempts = 0,
    bool HasBackendOwner = false
);

public sealed record CloudOwner(
    Guid UserId,
    string Username,
    string Name,
    string Role,
    string Email,
    DateTimeOffset VerifiedAt
);

public sealed record CloudAccountLoginRequest(string Identifier, string Password);

public sealed record CloudNotice(
    Guid Id,
    string Title,
    string Message,
    string Priority,
    bool Acknowledgeable
);

/// <summary>
/// MaxClipMinutes is the only nullable member. Quotas and used sizes are longs, while file and
/// camera counts are ints.
/// </summary>
public sealed record CloudPlan(
    string Name,
    long QuotaBytes,
    long UsedBytes,
    int MaxFiles,
    int UsedFiles,
    int RetentionDays,
    int? MaxClipMinutes,
    bool CloudRecording,
    int RecordingCameras,
    int RecordingRetentionDays,
    long RecordingQuotaBytes,
    long RecordingUsedBytes,
    CloudCameraUsage[] Cameras
);

/// <summary>
/// Destination and Reel are nullable. The watermark members have no defaults, so an omitted
/// WatermarkLogoSize reads as 0 and an omitted WatermarkLogoPosition as null.
/// </summary>
public sealed record ExportRequest(
    Guid CameraId,
    string? Destination,
    DateTimeOffset Start,
    DateTimeOffset End,
    string Quality,
    bool Subtitles,
    string? Reel,
    bool Watermark,
    bool WatermarkCamera,
    bool WatermarkLogo,
    string WatermarkLogoPosition,
    int WatermarkLogoSize
);

public sealed record UsbEvent(ExportDestination Device, string State, DateTimeOffset At);

/// <summary>
/// Percent is a decimal, so a value such as 42.5 round-trips exactly. CameraId, File and Error may
/// be null.
/// </summary>
public sealed record ExportJob(
    Guid Id,
    Guid? CameraId,
    ExportDestination Destination,
    string Format,
    string Quality,
    string Status,
    decimal Percent,
    long Bytes,
    string? File,
    string? Error,
    DateTimeOffset RequestedAt
);

public sealed record ExportDestination(Guid Id, string Path, string Kind, string Label);

public sealed record UsbPartition(string Path, string Label, bool Removable, long Bytes, long Free);

public sealed record MelbeliaSettings(
    bool Pairing,
    bool Approved,
    string BotUrl,
    string AppUrl,
    int TimeoutSeconds,
    int? PendingUpdateId
);

/// <summary>
/// Frame rates are decimals and bitrates are longs. The four resource percentages are nullable ints
/// and are written as JSON null when unset.
/// </summary>
public sealed record CameraRecordingStats(
    Guid CameraId,
    decimal ServingFps,
    long ServingBitrate,
    decimal RecordingFps,
    long RecordingBitrate,
    int? CpuPercent,
    int? MemoryPercent,
    int? GpuPercent,
    int? GpuMemoryPercent
);

public sealed record CameraDeviceInfo(
    string? Manufacturer,
    string? Model,
    string? Firmware,
    string? Serial,
    string? Hardware
);

public sealed record CatalogBrand(string Id, string Name);

public sealed record CatalogModel(string Id, string BrandId, string Name);

/// <summary>
/// Width and Height are longs. Rotation is nullable and is written as null when absent.
/// </summary>
public sealed record CameraOrientation(long Width, long Height, string? Rotation);

/// <summary>
/// Unlike the positional records, this one is read through its parameterless constructor and init
/// setters. Each property missing from the JSON therefore keeps its initializer value instead of
/// becoming null.
/// </summary>
public sealed record CameraStreamInfo
{
    /// <summary>
    /// A const is static, and System.Text.Json does not serialize static members, so Version never
    /// appears in the JSON. Code reads it as CameraStreamInfo.Version.
    /// </summary>
    public const int Version = 2;
    public string Profile { get; init; } = "";
    public string Label { get; init; } = "";
    /// <summary>
    /// Runs for each new instance that does not set Transport, giving the lowercased text of
    /// CameraTransport.Rtsp.
    /// </summary>
    public string Transport { get; init; } = CameraTransport.Rtsp.ToString().ToLowerInvariant();
    public string CodecName { get; init; } = "";
    public string CodecLabel { get; init; } = "";
}

public sealed record CameraStreamsResponse(
    CameraStreamInfo[] Streams,
    CameraOrientation? Orientation
);

/// <summary>
/// Detect is nullable, so a body may send true, false, or nothing, and nothing arrives as null.
/// </summary>
public sealed record CameraStreamsRequest(bool? Detect);

public sealed record CameraPtzInfo(
    bool Supported,
    bool Continuous,
    string PanRange,
    string TiltRange,
    string ZoomRange,
    string FocusRange,
    int MinSpeed,
    int MaxSpeed
);

public sealed record CameraPtzMove(PtzDirection Direction, int Speed);

public sealed record CameraPtzPreset(string Token, string Name);

/// <summary>
/// With camelCase naming, Cameraid is written and read as cameraid. This JSON name differs from the
/// cameraId produced by the CameraId members elsewhere in this file.
/// </summary>
public sealed record CameraPtzPresetRequest(Guid Cameraid, string Name);

public sealed record CameraAudioInfo(bool HasAudio, string Codec, int Channels, int SampleRate);

/// <summary>
/// Dropped is a long counter, and the three rates are decimals. Evidence and PresetsStale may be
/// null. Capabilities is read back as a List&lt;string&gt;.
/// </summary>
public sealed record AnalyticsStatus(
    bool Enabled,
    bool Healthcare,
    string? Watermark,
    bool Provisioned,
    string? Error,
    decimal ProcessFps,
    decimal DecodeFps,
    decimal QueueSeconds,
    long Dropped,
    IReadOnlyList<string> Capabilities,
    AnalyticsFrameEvidence? Evidence,
    string Input,
    string Backpressure,
    int Workers,
    bool Ptz,
    DateTimeOffset? PresetsStale,
    bool PresetsSuppressed
);

public sealed record AnalyticsFrameEvidence(DateTimeOffset Captured, System.DateOnly Day);

/// <summary>
/// Nests a full AnalyticsEvent. Faces and Logos are interface-typed lists that System.Text.Json
/// fills with List instances when reading.
/// </summary>
public sealed record AnalyticsEventDetail(
    AnalyticsEvent Event,
    AnalyticsEventPlayback? Playback,
    IReadOnlyList<AnalyticsFaceSample> Faces,
    IReadOnlyList<string> Logos
);

public sealed record AnalyticsEventPlayback(System.Guid CameraId, string Access);

/// <summary>
/// Age is a byte, so the JSON value must be a whole number from 0 to 255; 300, for example, makes
/// deserialization throw.
/// </summary>
public sealed record AnalyticsFaceSample(long Id, string? Gender, byte Age, bool Disguised);

/// <summary>
/// Photo is a byte array, which System.Text.Json writes as a Base64 string and reads back from one;
/// a null photo stays null.
/// </summary>
public sealed record AnalyticsPerson(
    long Id,
    string Name,
    string? Group,
    byte[]? Photo,
    string? Source,
    long? TemplateId
);

public sealed record AnalyticsPersonRequest(string Name, string? Group, byte[]? Photo);

public sealed record AnalyticsEnrollRequest(long Tracker, string Name, string? Group);

/// <summary>
/// Arrived and Departed are nullable, so a row can name a person and day with either time missing.
/// </summary>
public sealed record AttendanceRow(AnalyticsPerson Person, System.DateTimeOffset? Arrived, System.DateTimeOffset? Departed, System.DateOnly Day);

/// <summary>
/// Ids is nullable. A body of {} or one with "ids": null yields null rather than an empty list,
/// while [] yields an empty list.
/// </summary>
public sealed record AnalyticsChannelsRequest(IReadOnlyList<Guid>? Ids);

/// <summary>
/// Members missing from the JSON keep their initializers: Kind becomes an empty string and Count
/// becomes 1. Every other member takes its type's default.
/// </summary>
public sealed record AnalyticsEvent
{
    public long Id { get; init; }
    public System.DateTimeOffset Timestamp { get; init; }
    public string Kind { get; init; } = "";
    public long? TrackerId { get; init; }
    public int? PersonId { get; init; }
    public string? PersonName { get; init; }
    public decimal? Confidence { get; init; }
    public int? Seconds { get; init; }
    /// <summary>
    /// An explicit "count": 0 in the JSON still overrides this, so the value 1 applies only when
    /// count is absent.
    /// </summary>
    public int Count { get; init; } = 1;
    public bool Reviewed { get; init; }
    public string? Zone { get; init; }
    public string? GroupName { get; init; }
}

public sealed record CloudPairingResponse(
    string Id,
    string Token,
    string ConnectionCode,
    string PairingUrl,
    string Status
);

/// <summary>
/// Schedule is the only member with a default (an empty string). The trigger flags read as false
/// and thresholds such as MinCrowd and MinDwell read as 0 when omitted.
/// </summary>
public sealed record AlertSettings(
    bool Enabled,
    string EmailTo,
    string EmailFrom,
    string EmailHost,
    int EmailPort,
    string WebhookUrl,
    bool OnUnknown,
    bool OnRecognized,
    bool OnGroup,
    bool OnDistress,
    int MinCrowd,
    bool OnVisitor,
    int MinDwell,
    bool OnSafety,
    bool OnDoor,
    bool OnAbandoned,
    string Channels,
    string Schedule = ""
);

public sealed record AlertHistory(
    long Id,
    System.DateTimeOffset Timestamp,
    Guid CameraId,
    string Kind,
    string Description,
    string Status,
    string? Error
);

public sealed record AlarmSettings(
    string Inputs,
    string Outputs,
    string Schedule,
    bool Armed
);

/// <summary>
/// Reason and NextChange are nullable and are written as null when unset.
/// </summary>
public sealed record AlarmArmState(
    bool Armed,
    bool Automatic,
    string? Reason,
    DateTimeOffset? NextChange
);

public sealed record AlarmLiveFeed(
    string Transport,
    string Url,
    DateTimeOffset ExpiresAt
);

/// <summary>
/// Arm is nullable, so true, false, and an absent or null value reach the reader as three distinct
/// inputs.
/// </summary>
public sealed record AlarmArmRequest(bool? Arm);

public sealed record AlarmDetectionPlan(bool Armed, Guid[] Monitored);

/// <summary>
/// NoiseReduction and Sensitivity are doubles, while DurationSeconds is a whole number of seconds.
/// </summary>
public sealed record MotionSettings(double NoiseReduction, double Sensitivity, int DurationSeconds);

public sealed record NativeMotionStatus(int WorkerCount, string Transport, string? Detail);

public sealed record MotionCamera(
    Guid CameraId,
    DateTimeOffset EventDate,
    bool Recording,
    double NoiseReduction,
    double Sensitivity,
    int ThresholdPercentage,
    bool Person,
    bool Vehicle
);

public sealed record MotionEvent(
    Guid CameraId,
    string EventType,
    DateTimeOffset EventStart,
    DateTimeOffset EventEnd,
    decimal MotionPercentage,
    bool Active,
    MotionInterval[] Intervals
);

/// <summary>
/// End and ImagePath may be null. MotionPercentage is a decimal, unlike the double settings in
/// MotionSettings.
/// </summary>
public sealed record MotionInterval(
    long Id,
    DateTimeOffset Start,
    DateTimeOffset? End,
    decimal MotionPercentage,
    string? ImagePath
);

public sealed record MelbeliaBot(long Id, string? Username, bool CanJoinGroups);

public sealed record MelbeliaSubscriber(long Id, string? Username, string? FirstName);

public sealed record NetworkAdapterSettings(Guid Id, bool Dhcp, string Ip, string Netmask, string Dns1, string Dns2);

/// <summary>
/// Bandwidth is a long, and WifiSsid is the only nullable member, so every other field has to be
/// present in the JSON to be non-default.
/// </summary>
public sealed record NetworkAdapterDetails(
    Guid Id,
    string Name,
    bool KnownAdapter,
    string Kind,
    bool Dhcp,
    string Ip,
    string Netmask,
    string Dns1,
    string Dns2,
    string Gateway,
    string Mac,
    long Bandwidth,
    string? WifiSsid);

public sealed record NetworkHostnameRequest(string Hostname);

public sealed record NetworkConfirmRequest(bool Confirm);

public sealed record NetworkExposureSettings(bool Upnp, bool Tunnel);

public sealed record NetworkPendingChange(bool Applied, int RollbackSeconds);

/// <summary>
/// Errors is typed as IReadOnlyCollection, which System.Text.Json fills with a
/// List&lt;DiscoveryHealth&gt; when reading.
/// </summary>
public sealed record DiscoveryStatus(
    bool Apple,
    bool Network,
    bool Windows,
    bool Health,
    IReadOnlyCollection<DiscoveryHealth> Errors);

public sealed record DiscoveryHealth(string Service, DateTimeOffset Time, string Error);

public sealed record UpnpMappingStatus(int ExternalPort, int Port, string Protocol,
    DateTimeOffset LastVerified, string Description);

/// <summary>
/// Mappings is an array, so record equality compares it by reference. Two statuses holding equal
/// mappings in separate arrays are not equal.
/// </summary>
public sealed record UpnpStatus(bool Enabled, bool Available, bool WanIp,
    string State, string Message, string? ExternalIp, string? Gateway,
    string? Diagnostic, UpnpMappingStatus[] Mappings);

public sealed record NetworkSettingsResponse(Guid Id,
    bool Dhcp,
    string Ip,
    string Netmask,
    string Dns1,
    string Dns2,
    NetworkExposureSettings Exposure,
    DiscoveryStatus Discovery,
    UpnpStatus Upnp);

/// <summary>
/// Login, Ssid, Signal, Frequency and Message are nullable, while the four flags read as false when
/// absent.
/// </summary>
public sealed record NetworkWifiStatus(
    string? Login, bool Adapter, bool Radio,
    bool Powered, bool Blocked, string? Ssid,
    int? Signal, string? Frequency, string? Message);

public sealed record NetworkWifiNetwork(
    string Ssid, int Signal, string Security,
    string? Frequency, bool Connected);

public sealed record NetworkWifiScanResponse(NetworkWifiStatus Status, NetworkWifiNetwork[] Networks);

public sealed record NetworkWifiConnectRequest(string Ssid, string? Password);
public sealed record NetworkRolesRequest(Guid Management, Guid Download);
public sealed record NetworkRoute(Guid Adapter, string Subnet, int Metric);
public sealed record NetworkRoutesRequest(NetworkRoute[] Routes);
/// <summary>
/// Holds two arrays, so two plans with matching routes and profiles stored in different array
/// instances are not equal under record equality.
/// </summary>
public sealed record NetworkPlan(
    Guid Management, Guid Download,
    NetworkRoute[] Routes,
    NetworkWifiProfile[] WifiProfiles
);
public sealed record NetworkWifiProfile(Guid Adapter, string Ssid, string? Password);
/// <summary>
/// RestartMelbelia is false unless the body sets it.
/// </summary>
public sealed record NetworkChange(
    NetworkRoute[] Routes,
    Guid[] WifiRemovals,
    NetworkWifiProfile[] WifiJoins,
    bool RestartMelbelia = false
);

public sealed record CameraStorageAssignment(Guid CameraId, Guid DiskId);

/// <summary>
/// Sizes are longs, while Slot and AssignedCameras are ints. Id and LogicalId are separate Guids in
/// the JSON.
/// </summary>
public sealed record RecordingDisk(
    Guid Id, Guid LogicalId, string Alias, string Path, int Slot,
    string LinkState, string MediaType, long TotalBytes, long AppUsedBytes,
    long AppReservedBytes, int AssignedCameras, bool Writable);

public sealed record StorageIncident(
    Guid Id, Guid DiskId, string Kind, string EffectOnCameras,
    DateTimeOffset OccurredAt, Guid? CameraId, string Summary);

/// <summary>
/// Total is a long, so it can exceed the int range used by Page and PerPage.
/// </summary>
public sealed record StorageIncidentPage(
    long Total, int Page, int PerPage, StorageIncident[] Items);

public sealed record CameraStorageStatus(
    Guid CameraId, string StorageMode, Guid? DiskId,
    string? DiskAlias, string? Message);

public sealed record LostStorageRange(
    Guid CameraId, DateTimeOffset Start, DateTimeOffset End, string Reason);

/// <summary>
/// Groups four arrays. An empty array and a null array are written differently, as [] and null.
/// </summary>
public sealed record StorageLedger(
    RecordingDisk[] Disks, StorageIncident[] Recent,
    CameraStorageStatus[] Cameras, LostStorageRange[] Lost);

/// <summary>
/// Recording and Mobile default to null, so a body that omits them can be told apart from one that
/// sets them to false.
/// </summary>
public sealed record CameraOrderRequest(Guid[] Ids, bool? Recording = null, bool? Mobile = null);

/// <summary>
/// Language nests a LanguageSetting, so the JSON holds a language object with its own language key
/// inside. VideoAcceleration defaults to null when omitted.
/// </summary>
public sealed record StartupSettings(
    string Version,
    LanguageSetting Language,
    bool ReduceMotion,
    bool? VideoAcceleration = null);
public sealed record LanguageSetting(string Language);

public sealed record PortSettings(
    int Http,
    int Rtsp,
    int Cloud,
    int Api,
    string Cors);

/// <summary>
/// Repeats the five PortSettings members and adds Tunnel and AutoApplyUpnp. The two records are
/// separate types and never compare equal to each other.
/// </summary>
public sealed record DevicePorts(
    int Http,
    int Rtsp,
    int Cloud,
    int Api,
    string Cors,
    int Tunnel,
    bool AutoApplyUpnp);

/// <summary>
/// RestartMelbelia is false unless the body sets it. ApplyUpnp has no default, so an omitted value
/// reads as false.
/// </summary>
public sealed record PortChange(
    bool ApplyUpnp,
    bool RestartMelbelia = false);

public sealed record PortsResponse(DevicePorts Ports, PortChange Change);

/// <summary>
/// Cameras is an array of strings, not of Guids. Sort is an int that the record carries without
/// checking it.
/// </summary>
public sealed record CameraGroup(
    Guid Id,
    string Name,
    string[] Cameras,
    string Layout,
    int Sort);

public sealed record CameraGroupRequest(
    string Name,
    string[] Cameras,
    string Layout,
    int Sort);

public sealed record CameraGroupAssignment(
    Guid Id,
    string Name,
    string Layout,
    int CameraCount);

/// <summary>
/// Borders is nullable, so a view can leave the border setting unset, unlike the other members.
/// </summary>
public sealed record SavedLiveView(
    Guid Id,
    string Name,
    string[] Cameras,
    string Layout,
    bool? Borders,
    int Sort);

public sealed record PhonePairing(string PairingId, string Code, DateTimeOffset ExpiresAt);

public sealed record ConnectedPhonesResponse(int Allowance, Guid[] Cameras);

public sealed record PhoneLog(
    string Id,
    string Phone,
    string Username,
    string Action,
    string Status,
    string Detail,
    DateTimeOffset At);

// Each attribute asks the source generator for metadata of one root type, exposed as a property of
// AgentJson.Default. List<T> and T[] are separate registrations, which is why both shapes appear
// for UserInfo and CameraInfo, and bool? lets a bare nullable boolean be read. Types reached only
// through members of listed types still get metadata. The closing options attribute renames
// properties to camelCase but not dictionary keys, so the Guid keys of the assignment map are
// written as Guid strings unchanged.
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
