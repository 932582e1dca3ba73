/*
 * Defines the JSON request and response shapes used by the device API, plus one System.Text.Json
 * source-generated context that serializes them without runtime reflection. Each record is an
 * immutable positional type whose constructor parameters are also its JSON properties, written in
 * camelCase by the context options. A type passed as a top-level body must be listed on the
 * context in the exact shape used, element, array or list; serializing an unlisted root type
 * through the context fails. Types reached only through properties of listed types get metadata
 * from the generator without being listed. When a body is deserialized, defaults on constructor
 * parameters fill in any property the client omits.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

// The source generator fills in this partial class and exposes one JsonTypeInfo property per
// listed type on AgentJson.Default, for example AgentJson.Default.DiskJobStatus. The camelCase
// policy renames properties only, not dictionary keys, so keys in maps such as
// LicenseSummary.Limits are written exactly as stored. Some types are listed more than once, as an
// element and as an array or list (CameraInfo, PlaybackSegment, AnalyticsEvent), because List<T>
// and T[] are separate root types with separate metadata. Nullable bool and DateOnly arrays are
// listed so bare scalar or date-array bodies can use the same context.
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
[JsonSerializable(typeof(System.DateOnly[]))]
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
public sealed partial class AgentJson : JsonSerializerContext
{
}

/// <summary>
/// Both flags default to true, so an empty body {} deserializes with FormatAsRaw true and
/// UseRecommendedFileSystem true. A client has to send false explicitly to turn either one off.
/// </summary>
public sealed record PrepareDisksRequest(bool FormatAsRaw = true, bool UseRecommendedFileSystem = true);

/// <summary>
/// IsSystem and IsBoot are nullable and serialize as JSON null when no value is set, while
/// SecuritySensitive is always a plain true or false. Keep that difference when filling this
/// record.
/// </summary>
public sealed record DiskIdentity(
    int DiskNumber,
    string UniqueId,
    long SizeBytes,
    string BusType,
    string FriendlyName,
    string SerialNumber,
    bool? IsSystem,
    bool? IsBoot,
    bool SecuritySensitive);

/// <summary>
/// Percent is a plain int and nothing in this record clamps it to any range, so limiting it is up
/// to whoever builds the value.
/// </summary>
public sealed record DiskJobStatus(
    string JobId,
    string Status,
    int Percent,
    string Message);

/// <summary>
/// Only Name, Protocol and Host are non-nullable. The other five fields may be missing or null in
/// the JSON and then arrive as null, so code that reads them must check for null.
/// </summary>
public sealed record NetworkDiskRequest(
    string Name,
    string Protocol,
    string Host,
    string? ExportPath,
    string? ShareName,
    string? Username,
    string? Password,
    string? Domain);

/// <summary>
/// ExportedShares serializes as a JSON array, and an empty list is written as [].
/// </summary>
public sealed record NetworkDiskTestResult(
    bool Reachable,
    string Protocol,
    string Target,
    string Message,
    IReadOnlyList<string> ExportedShares);

/// <summary>
/// Metrics is a nested DriveMetrics object and is null when not set. Its metadata is generated
/// through this property, so DriveMetrics does not need its own entry on the context.
/// </summary>
public sealed record NetworkDiskInfo(
    Guid Id,
    bool Enabled,
    string Name,
    string Status,
    string Message,
    string Protocol,
    string Location,
    DriveMetrics? Metrics);

/// <summary>
/// Only Success and Message are required. The six optional fields default to null, so new
/// CameraTestResult(false, "text") is valid and serializes those six as null.
/// </summary>
public sealed record CameraTestResult(
    bool Success,
    string Message,
    string? VideoCodec = null,
    string? Resolution = null,
    string? FrameRate = null,
    string? ModelName = null,
    string? SerialNumber = null,
    string? MacAddress = null);

/// <summary>
/// Every option defaults to off and SingleIpTarget to null, so {} deserializes with all three flags
/// false and no single target.
/// </summary>
public sealed record CameraScanRequest(
    bool IncludeApipa = false,
    bool IncludeLoopback = false,
    bool UseFastMode = false,
    string? SingleIpTarget = null);

/// <summary>
/// Channels is written as a JSON number array, for example [1, 2, 3].
/// </summary>
public sealed record ScanPreviewRequest(
    string Username,
    string Password,
    IReadOnlyList<int> Channels);

public sealed record SupportLogsResponse(string Directory, string Log);

/// <summary>
/// Browser is an optional nested UiRenderReport that defaults to null, so callers may leave it out.
/// </summary>
public sealed record GraphicsReport(string Vendor, string Renderer, bool Virtualized, UiRenderReport? Browser = null);

/// <summary>
/// The counters are independent ints, and the record does not tie ScannedHosts to TotalHosts or
/// CompletedRanges to TotalRanges. A progress ratio built from them must guard against a zero
/// total: 50 scanned of 200 gives 25%, but a TotalHosts of 0 would divide by zero.
/// </summary>
public sealed record CameraScanStatus(
    bool IsRunning,
    bool IsPaused,
    string? ActiveRangeName,
    string? CurrentStep,
    int TotalRanges,
    int CompletedRanges,
    int ScannedHosts,
    int TotalHosts,
    int FoundCameras,
    DateTimeOffset StartedAt,
    DateTimeOffset? CompletedAt,
    string? Error);

/// <summary>
/// Limits keeps raw JsonElement values, so each limit can hold any JSON value, number, string or
/// object, without a fixed schema. Its keys are written as stored, not camelCased. LicenseBlob is
/// the only field the shorter overload leaves out.
/// </summary>
public sealed record LicenseSummary(
    string SkuCode,
    LicenseState State,
    DateTimeOffset? ExpiresAt,
    DateTimeOffset? GraceEndsAt,
    int MaxChannels,
    DateTimeOffset LocalClock,
    bool NeedsCertificateRenewal,
    IReadOnlyDictionary<string, JsonElement> Limits,
    IReadOnlyDictionary<string, bool> Features,
    string? LicenseBlob)
{
    /// <summary>
    /// This overload is for callers that have no license blob. It forwards every argument to the
    /// primary constructor and passes null for LicenseBlob, which then serializes as licenseBlob:
    /// null.
    /// </summary>
    public LicenseSummary(
        string SkuCode,
        LicenseState State,
        DateTimeOffset? ExpiresAt,
        DateTimeOffset? GraceEndsAt,
        int MaxChannels,
        DateTimeOffset LocalClock,
        bool NeedsCertificateRenewal,
        IReadOnlyDictionary<string, JsonElement> Limits,
        IReadOnlyDictionary<string, bool> Features)
        : this(SkuCode, State, ExpiresAt, GraceEndsAt, MaxChannels, LocalClock,
            NeedsCertificateRenewal, Limits, Features, null)
    {
    }
}

public sealed record SystemInfo(string Hostname, Version AgentVersion, string Os, string TimeZone, string Usage, string? ApplianceModel = null);

/// <summary>
/// Utc and Local are nullable and may be serialized as null, so readers must not assume a time is
/// present.
/// </summary>
public sealed record SystemTimeStatus(
    DateTimeOffset? Utc,
    DateTimeOffset? Local,
    string TimeZone,
    bool NtpSynchronized,
    string? NtpService);

/// <summary>
/// Every field is optional, so {} deserializes with no time, no zone, Nts false and ResetToDefaults
/// false. How these fields combine is decided by the code that receives the request.
/// </summary>
public sealed record SystemTimeRequest(
    DateTimeOffset? Time = null,
    string? TimeZone = null,
    bool Nts = false,
    bool ResetToDefaults = false);

/// <summary>
/// Logs is nullable, and null is different from an empty list: null serializes as null, an empty
/// list as [].
/// </summary>
public sealed record SystemUpdateStatus(
    string Status,
    string CurrentState,
    string? PreviousState,
    string? Message,
    IReadOnlyList<string>? Logs);

public sealed record SystemUsageSample(
    DateTimeOffset SampledAt,
    double Cpu,
    double Ram,
    double Total);

/// <summary>
/// Restart defaults to false, so an empty body {} deserializes with Restart false.
/// </summary>
public sealed record PowerRequest(bool Restart = false);

/// <summary>
/// By default System.Text.Json does not reject a missing constructor argument. An absent
/// confirmation therefore arrives as null even though the type is non-nullable, so the handler has
/// to check for it.
/// </summary>
public sealed record FactoryResetRequest(string Confirmation);

public sealed record LogoutResponse(bool Authenticated);

/// <summary>
/// CameraIds holds strings here, while CreateUserRequest and UpdateUserRequest take Guid lists.
/// Both look the same in JSON, as string arrays, because Guids serialize as strings.
/// </summary>
public sealed record UserInfo(
    Guid Id,
    string Username,
    string DisplayName,
    string Role,
    bool IsActive,
    bool PasswordIdentityHasEmail,
    IReadOnlyList<string> CameraIds,
    UserFeatures Features);

/// <summary>
/// CameraIds and Features are nullable, so a null value and an omitted field both deserialize to
/// null, which is different from an empty list [].
/// </summary>
public sealed record CreateUserRequest(
    string Username,
    string DisplayName,
    string Password,
    string Role,
    IReadOnlyList<Guid>? CameraIds,
    UserFeatures? Features);

/// <summary>
/// ClearEmail defaults to false when omitted. DisplayName, Role and IsActive have no defaults, so a
/// partial body that leaves them out gets null, null and false.
/// </summary>
public sealed record UpdateUserRequest(
    string DisplayName,
    string Role,
    bool IsActive,
    IReadOnlyList<Guid>? CameraIds,
    UserFeatures? Features,
    bool ClearEmail = false);

public sealed record ChangePasswordRequest(string CurrentPassword, string NewPassword);

public sealed record RecoveryResetRequest(string Username, string Answer, string NewPassword);

public sealed record OnlineRecoveryRequest(string AccountIdentifier);

public sealed record OnlineRecoveryCloudRequest(string IdentityToken);

/// <summary>
/// IdentityToken defaults to null, so failure responses can be built from Success and Message
/// alone.
/// </summary>
public sealed record OnlineRecoveryCloudResponse(bool Success, string Message, string? IdentityToken = null);

/// <summary>
/// PendingId has no default value, so every constructor call must pass it explicitly, even when it
/// is null.
/// </summary>
public sealed record OnlineRecoveryResponse(bool Success, string Message, Guid? PendingId);

public sealed record ApiMessage(string Message);

/// <summary>
/// This primary constructor is for code that knows the camera address. Ip serializes like every
/// other property.
/// </summary>
public sealed record CameraInfo(
    Guid Id,
    bool Enabled,
    string Name,
    string Status,
    string Message,
    string Ip,
    string? ModelName,
    string? SerialNumber,
    string? MacAddress,
    string? FirmwareVersion,
    Guid? PrimaryDiskId,
    string RecordingStatus,
    string? LiveWebSocketUrl,
    int? LiveJpegPort)
{
    /// <summary>
    /// JsonConstructor picks this overload as the one System.Text.Json binds when deserializing,
    /// choosing between the two public constructors. It has no Ip parameter and passes an empty
    /// string to the primary constructor, so any CameraInfo built through this overload starts with
    /// Ip "".
    /// </summary>
    [JsonConstructor]
    public CameraInfo(
        Guid Id,
        bool Enabled,
        string Name,
        string Status,
        string Message,
        string? ModelName,
        string? SerialNumber,
        string? MacAddress,
        string? FirmwareVersion,
        Guid? PrimaryDiskId,
        string RecordingStatus,
        string? LiveWebSocketUrl,
        int? LiveJpegPort)
        : this(Id, Enabled, Name, Status, Message, "", ModelName, SerialNumber,
            MacAddress, FirmwareVersion, PrimaryDiskId, RecordingStatus, LiveWebSocketUrl,
            LiveJpegPort)
    {
    }
}

/// <summary>
/// The trailing fields take their defaults when omitted: both disk ids null, SearchStrategy "auto"
/// and Channel null. Port has no default, so a body without a port deserializes it as 0.
/// </summary>
public sealed record AddCameraRequest(
    string Name,
    string Ip,
    int Port,
    string Username,
    string Password,
    Guid? PrimaryDiskId = null,
    Guid? BackupDiskId = null,
    string SearchStrategy = "auto",
    int? Channel = null);

/// <summary>
/// Port is nullable here, unlike in AddCameraRequest, so an omitted port stays null instead of
/// becoming 0.
/// </summary>
public sealed record NvrDiscoverRequest(
    string Ip,
    int? Port,
    string Username,
    string Password);

/// <summary>
/// Channels holds NvrChannelInfo entries, whose metadata the generator produces through this
/// property.
/// </summary>
public sealed record NvrDiscoverResponse(
    bool IsNvr,
    string Summary,
    IReadOnlyList<NvrChannelInfo> Channels);

/// <summary>
/// NameTemplate defaults to the composite format string "{0} CH{1}", which has two placeholders.
/// Channels is required and has no default.
/// </summary>
public sealed record NvrImportRequest(
    string Ip,
    int? Port,
    string Username,
    string Password,
    IReadOnlyList<int> Channels,
    string NameTemplate = "{0} CH{1}",
    Guid? PrimaryDiskId = null,
    Guid? BackupDiskId = null,
    string SearchStrategy = "auto");

/// <summary>
/// Ip and Port are non-nullable, while Name, Enabled, Username and Password may be null. A body
/// that omits Port deserializes it as 0, not null.
/// </summary>
public sealed record UpdateCameraRequest(
    string? Name,
    bool? Enabled,
    string Ip,
    int Port,
    string? Username,
    string? Password,
    Guid? PrimaryDiskId = null,
    Guid? BackupDiskId = null,
    string SearchStrategy = "auto",
    int? Channel = null);

/// <summary>
/// Ids and GroupIds are both nullable, and GroupIds defaults to null. Action is a free-form string
/// that this record does not check.
/// </summary>
public sealed record BulkCameraRequest(
    IReadOnlyList<Guid>? Ids,
    string Action,
    IReadOnlyList<Guid>? GroupIds = null);

public sealed record CameraIpRequest(
    string Ip,
    int? Port,
    string Username,
    string Password);

/// <summary>
/// TotalBytes and FreeBytes are long so byte counts above int's range of about 2.1 billion fit. A
/// used fraction such as (TotalBytes - FreeBytes) / TotalBytes needs TotalBytes above zero.
/// </summary>
public sealed record StorageSummary(
    int Cameras,
    int Recording,
    int Failed,
    int Connecting,
    long TotalBytes,
    long FreeBytes,
    string HealthStatus);

/// <summary>
/// Both thresholds are plain ints, and the record enforces no range or ordering between them.
/// </summary>
public sealed record RecordingPolicy(
    int OverwriteThresholdPercent,
    int EmergencyThresholdPercent);

/// <summary>
/// The timestamps are DateTimeOffset values, written as ISO 8601 strings that include the offset.
/// SizeBytes is long so large segment files fit.
/// </summary>
public sealed record PlaybackSegment(
    string Path,
    DateTimeOffset StartUtc,
    DateTimeOffset EndUtc,
    DateTimeOffset EventUtc,
    string Source,
    int SegmentSeconds,
    long SizeBytes,
    int Width,
    int Height,
    string StorageStatus);

/// <summary>
/// MaxBytesPerSecond is an int, while the rates in CloudSpeedRecommendation are long. Copying a
/// recommended rate into this field needs a check against int.MaxValue.
/// </summary>
public sealed record CloudConnectionSettings(
    bool Uploads,
    bool Downloads,
    int MaxBytesPerSecond,
    string EnrollmentStatus,
    DateTimeOffset? LastNetworkAt,
    DateTimeOffset? LastResultAt,
    string? LastError);

public sealed record CloudSpeedRecommendation(
    long UploadBytesPerSecond,
    long DownloadBytesPerSecond,
    int ReserveBytesPerSecond,
    DateTimeOffset TestedAt);

/// <summary>
/// The four state counters are independent ints, and PendingBytes is long. LastSentAt and LastError
/// are null when no value is set.
/// </summary>
public sealed record CloudQueueStatus(
    int Pending,
    int Sending,
    int Sent,
    int Failed,
    long PendingBytes,
    DateTimeOffset? LastSentAt,
    string? LastError);

/// <summary>
/// MetadataJson holds JSON as a string, so when this record is serialized it is written as an
/// escaped string value, not as a nested object.
/// </summary>
public sealed record CloudSpoolEntry(
    Guid EntryId,
    Guid CameraId,
    string EventKind,
    string SourcePath,
    string MetadataJson,
    DateTimeOffset EventUtc);

public sealed record CloudStatus(
    string MachineId,
    string CloudUrl,
    string EnrollmentStatus,
    string LicenseState,
    string Status,
    string? Message);

public sealed record CloudNotice(
    string Slug,
    string Message,
    string Level,
    string? Action);

public sealed record CloudOwner(
    Guid AccountId,
    string Email,
    string PlanCode,
    string Status,
    int CameraLimit,
    string InstallationOwnershipMode,
    string? CustomerName,
    string? CustomerEmail);

public sealed record CloudAccountLoginRequest(
    Guid AccountId,
    string Email,
    string PairingToken,
    int TokenVersion,
    string LocalSessionId);

/// <summary>
/// UsageByCamera is a nested list of CloudCameraUsage, which is also registered on its own as an
/// array.
/// </summary>
public sealed record CloudPlan(
    string Code,
    string Name,
    int MaxCameras,
    bool NetworkDownloads,
    int RetentionGraceDays,
    int PriceCents,
    IReadOnlyList<CloudCameraUsage> UsageByCamera);

public sealed record CloudCameraUsage(UpQualityTier Tier, int Cameras);

/// <summary>
/// CameraId, Label and DestinationId are optional and default to null. StartUtc and EndUtc are
/// required, and the record does not check their order.
/// </summary>
public sealed record ExportRequest(
    DateTimeOffset StartUtc,
    DateTimeOffset EndUtc,
    Guid? CameraId = null,
    string? Label = null,
    Guid? DestinationId = null);

/// <summary>
/// Partition is nullable, so an event can be sent without partition details.
/// </summary>
public sealed record UsbEvent(string Action, UsbPartition? Partition);

/// <summary>
/// Reason, Path and Checksum are nullable and serialize as null when unset. BytesWritten is long.
/// </summary>
public sealed record ExportJob(
    Guid Id,
    string State,
    string? Reason,
    string? Path,
    long BytesWritten,
    int SegmentCount,
    string? Checksum,
    DateTimeOffset StartUtc,
    DateTimeOffset EndUtc,
    Guid? DestinationId,
    bool FilterApplied);

/// <summary>
/// ExportDestination repeats UsbPartition's storage fields, adds an Id and an Available flag, and
/// has no Serial.
/// </summary>
public sealed record ExportDestination(
    Guid Id,
    string StableKey,
    string? Label,
    string? BusType,
    string? FileSystem,
    long FreeBytes,
    long TotalBytes,
    bool IsRunningDriveLetter,
    bool Available);

public sealed record UsbPartition(
    string StableKey,
    string? Label,
    string? Serial,
    string? BusType,
    string? FileSystem,
    long FreeBytes,
    long TotalBytes,
    bool IsRunningDriveLetter);

/// <summary>
/// Username and Password are nullable, so a device entry may carry no credentials.
/// </summary>
public sealed record CameraDeviceInfo(
    Guid Id,
    string Ip,
    int Port,
    string? Username,
    string? Password);

public sealed record CatalogBrand(int Id, string Name, bool IsGeneric);

public sealed record CatalogModel(
    Guid Id,
    string Name,
    int BrandId,
    string Brand,
    string ProtocolGroup,
    bool RecordSupport);

/// <summary>
/// Omitted fields default to Flip false and Rotate 0. Rotate is an unconstrained int.
/// </summary>
public sealed record CameraOrientation(bool Flip = false, int Rotate = 0);

public sealed record CameraStreamInfo(
    int Index,
    int Id,
    string VideoCodec,
    int Width,
    int Height,
    double Fps,
    int FpsDen);

/// <summary>
/// Streams is required, while Note defaults to null when omitted.
/// </summary>
public sealed record CameraStreamsResponse(
    Guid CameraId,
    bool Ready,
    string? Error,
    IReadOnlyList<CameraStreamInfo> Streams,
    string? Note = null);

/// <summary>
/// SearchStrategy defaults to null here, unlike the "auto" default in the camera add and update
/// requests.
/// </summary>
public sealed record CameraStreamsRequest(string? SearchStrategy = null);

public sealed record CameraPtzInfo(bool Supported, bool Ready, string? Reason = null);

/// <summary>
/// Every axis is nullable and defaults to null, so a client sends only what it needs. For example,
/// {"pan":0.5} leaves Tilt, Zoom and Timeout null.
/// </summary>
public sealed record CameraPtzMove(
    double? Pan = null,
    double? Tilt = null,
    double? Zoom = null,
    double? Timeout = null);

public sealed record CameraPtzPreset(string Name, int Position);

/// <summary>
/// Position is required. Name defaults to null and IncludeSnapshot to false.
/// </summary>
public sealed record CameraPtzPresetRequest(
    int Position,
    string? Name = null,
    bool IncludeSnapshot = false);

/// <summary>
/// Streams defaults to null, which is different from an empty list.
/// </summary>
public sealed record CameraAudioInfo(
    bool HasAudio,
    IReadOnlyList<CameraStreamInfo>? Streams = null);

/// <summary>
/// None of these fields has a default, so a body missing any of them deserializes it as 0, false or
/// null. The GPU memory figures are long.
/// </summary>
public sealed record AnalyticsStatus(
    int HotChannels,
    int WarmChannels,
    int ColdChannels,
    IReadOnlyList<int> HotChannelList,
    bool InArmedScheduleWindow,
    bool DiscoveryLockout,
    bool VmsReachable,
    DateTimeOffset? LastVmsProbeAt,
    int EventsQueued,
    int ProbeReElectionsTotal,
    DateTimeOffset SchedulerCycleAt,
    double GpuUtilizationPercent,
    long GpuMemoryAllocatedMb,
    long GpuMemoryTotalMb,
    string GpuName,
    string Vendor,
    double InferenceLatencyMs,
    string GpuPowerState,
    bool InferenceSessionActive);

/// <summary>
/// Label is a list of nullable strings, so individual entries may be null. Confidence and Label
/// default to null when omitted, while Box is required.
/// </summary>
public sealed record AnalyticsFrameEvidence(
    string? SnapUrl,
    string? RefUrl,
    string? DiffUrl,
    double Width,
    double Height,
    string Mode,
    IReadOnlyList<double> Box,
    IReadOnlyList<double>? Confidence = null,
    IReadOnlyList<string?>? Label = null);

/// <summary>
/// Meta keeps raw JsonElement values under keys that are written as stored, not camelCased.
/// </summary>
public sealed record AnalyticsEventDetail(
    Guid EventId,
    int Channel,
    string Kind,
    Guid? PersonId,
    string? PersonName,
    DateTimeOffset CreatedUtc,
    IReadOnlyDictionary<string, JsonElement>? Meta,
    AnalyticsFrameEvidence Frame,
    AnalyticsEventPlayback Playback);

/// <summary>
/// Segments reuses PlaybackSegment, so playback around an event has the same shape as ordinary
/// playback lists.
/// </summary>
public sealed record AnalyticsEventPlayback(
    bool Available,
    DateTimeOffset CenterUtc,
    DateTimeOffset StartUtc,
    DateTimeOffset EndUtc,
    IReadOnlyList<PlaybackSegment> Segments);

public sealed record AnalyticsFaceSample(
    Guid Id,
    int Channel,
    DateTimeOffset CreatedUtc,
    string ImageUrl);

/// <summary>
/// Samples defaults to null, so a person can be returned without face samples.
/// </summary>
public sealed record AnalyticsPerson(
    Guid Id,
    string DisplayName,
    bool Known,
    DateTimeOffset EnrolledUtc,
    bool HasEmbedding,
    IReadOnlyList<AnalyticsFaceSample>? Samples = null);

/// <summary>
/// AnalyticsPersonRequest and AnalyticsEnrollRequest have the same shape but are separate types,
/// each registered with its own type info.
/// </summary>
public sealed record AnalyticsPersonRequest(string DisplayName);

public sealed record AnalyticsEnrollRequest(string DisplayName);

public sealed record AttendanceRow(
    Guid Id,
    string Username,
    int Channel,
    string Kind,
    Guid? PersonId,
    string? PersonName,
    bool Known,
    DateTimeOffset CreatedUtc);

public sealed record AnalyticsChannelsRequest(IReadOnlyList<int> Channels);

public sealed record AnalyticsEvent(
    Guid Id,
    Guid CameraId,
    string Kind,
    double Confidence,
    Guid? PersonId,
    string? PersonName,
    bool Known,
    DateTimeOffset CreatedUtc);

public sealed record CloudPairingResponse(
    Guid MachineId,
    string CloudUrl,
    string QrPayload,
    DateTimeOffset ExpiresAt,
    string Status);

/// <summary>
/// An empty body {} turns on seven flags: VmsOnline, VmsOffline, StorageCritical, StorageFull,
/// CameraFailed, ServiceStatus and VmsUpdate. The other five flags are off and CameraIds is null.
/// </summary>
public sealed record AlertSettings(
    bool VmsOnline = true,
    bool VmsOffline = true,
    bool StorageCritical = true,
    bool StorageFull = true,
    bool DiskReplaced = false,
    bool CloudStatus = false,
    bool FtpBackup = false,
    bool CameraFailed = true,
    bool NetworkStatus = false,
    bool ScheduledBackup = false,
    bool ServiceStatus = true,
    bool VmsUpdate = true,
    IReadOnlyList<Guid>? CameraIds = null);

/// <summary>
/// Omitted fields take Severity "info", Kind "vms", Acknowledged false, CanAcknowledge and
/// CanManage true, and EventId Guid.Empty.
/// </summary>
public sealed record AlertHistory(
    DateTimeOffset When,
    string Message,
    string Severity = "info",
    string Kind = "vms",
    bool Acknowledged = false,
    string? AcknowledgedBy = null,
    string? SuppressedReason = null,
    Guid? CameraId = null,
    Guid EventId = default,
    bool CanAcknowledge = true,
    bool CanManage = true);

/// <summary>
/// Omitted fields give Enabled false, Hold true, Level 2, both schedule flags true, DetectVehicles
/// true and every other detection flag false. SensitivityByChannel has int keys, which JSON writes
/// as property-name strings, for example {"3": 5}.
/// </summary>
public sealed record AlarmSettings(
    bool Enabled = false,
    bool Hold = true,
    int Level = 2,
    bool HonorHomeSchedule = true,
    bool HonorCarSchedule = true,
    bool DetectFaces = false,
    bool DetectUnfamiliarFaces = false,
    bool DetectPersons = false,
    bool DetectVehicles = true,
    bool DetectBirds = false,
    bool DetectCats = false,
    bool DetectDogs = false,
    bool DetectHorses = false,
    bool DetectSheep = false,
    bool DetectCows = false,
    bool DetectElephants = false,
    bool DetectBears = false,
    bool DetectZebras = false,
    bool DetectGiraffes = false,
    bool DetectPackage = false,
    IReadOnlyList<Guid>? CameraIds = null,
    IReadOnlyDictionary<string, AlarmDetectionPlan>? ModePlans = null,
    IReadOnlyDictionary<int, int>? SensitivityByChannel = null,
    string? ArmedMode = null,
    string? ArmedScope = null,
    bool DetectMaskless = false);

public sealed record AlarmArmState(bool Enabled, IReadOnlyList<Guid> CameraIds);

public sealed record AlarmLiveFeed(bool Websocket, int Port, string Mime);

/// <summary>
/// Only Enabled is required. CameraIds, Mode and Channel default to null.
/// </summary>
public sealed record AlarmArmRequest(bool Enabled, IReadOnlyList<Guid>? CameraIds = null, string? Mode = null, int? Channel = null);

/// <summary>
/// This record mirrors AlarmSettings' detection flags, but only DetectMaskless has a default. A
/// body that omits a field gets false for a flag and 0 for Level, not AlarmSettings' 2.
/// </summary>
public sealed record AlarmDetectionPlan(
    int Level,
    bool DetectFaces,
    bool DetectUnfamiliarFaces,
    bool DetectPersons,
    bool DetectVehicles,
    bool DetectBirds,
    bool DetectCats,
    bool DetectDogs,
    bool DetectHorses,
    bool DetectSheep,
    bool DetectCows,
    bool DetectElephants,
    bool DetectBears,
    bool DetectZebras,
    bool DetectGiraffes,
    bool DetectPackage,
    bool DetectMaskless = false);

public sealed record MotionSettings(MotionCamera[] Cameras);

public sealed record NativeMotionStatus(int Channel, string Message);

/// <summary>
/// Omitted fields default to Enabled false, Sensitivity 6, Sensibility 5 and Timecode true.
/// Sensitivity and Sensibility are two separate ints with different defaults.
/// </summary>
public sealed record MotionCamera(
    int Channel,
    string Name,
    bool Enabled = false,
    int Sensitivity = 6,
    int Sensibility = 5,
    bool Timecode = true);

/// <summary>
/// MotionEvent has all of AnalyticsEvent's fields plus Channel and a raw Meta dictionary.
/// </summary>
public sealed record MotionEvent(
    Guid Id,
    Guid CameraId,
    int Channel,
    string Kind,
    double Confidence,
    Guid? PersonId,
    string? PersonName,
    bool Known,
    DateTimeOffset CreatedUtc,
    IReadOnlyDictionary<string, JsonElement>? Meta);

public sealed record MotionInterval(DateTimeOffset StartUtc, DateTimeOffset EndUtc);

/// <summary>
/// Both values are nullable, so a bot entry can exist with no address or token set.
/// </summary>
public sealed record MelbeliaBot(string? Address, string? ApiToken);

/// <summary>
/// TelegramUserId is long and Events is a list of ulong, and both serialize as JSON numbers.
/// </summary>
public sealed record MelbeliaSubscriber(
    Guid Id,
    long TelegramUserId,
    bool Enabled,
    string Role,
    IReadOnlyList<Guid>? All,
    bool Alarm,
    bool Audio,
    bool Analytics,
    IReadOnlyList<ulong>? Events,
    DateTimeOffset Created,
    DateTimeOffset Updated);

/// <summary>
/// The four trailing fields default to null. Prefix is required and becomes 0 if omitted.
/// </summary>
public sealed record NetworkAdapterSettings(
    string Adapter,
    string Mode,
    string? Address,
    int Prefix,
    string? Gateway,
    IReadOnlyList<string>? Dns,
    string? InterfaceName = null,
    string? IpMode = null,
    string? PppoeUsername = null,
    string? PppoePassword = null);

/// <summary>
/// Omitted trailing fields default to Name "", Ipv4 "DHCP", Ipv6 "Auto" and Wifi null. Addresses
/// and Dns are arrays here, while NetworkAdapterSettings uses a list for Dns.
/// </summary>
public sealed record NetworkAdapterDetails(
    string Adapter,
    string Mac,
    bool LinkUp,
    int? SpeedMegabitsPerSecond,
    string Mode,
    string? Address,
    string[]? Addresses,
    string? Gateway,
    string[]? Dns,
    bool CanShare,
    NetworkAdapterSettings? TargetSettings,
    string Name = "",
    string Ipv4 = "DHCP",
    string Ipv6 = "Auto",
    NetworkWifiStatus? Wifi = null);

public sealed record NetworkHostnameRequest(string Hostname);

public sealed record NetworkConfirmRequest(bool Confirmed);

/// <summary>
/// Ports is nullable. UpnpEnabled defaults to false and WanBindAddress to null.
/// </summary>
public sealed record NetworkExposureSettings(
    bool LocalHttps,
    IReadOnlyList<int>? Ports,
    bool UpnpEnabled = false,
    string? WanBindAddress = null);

public sealed record NetworkPendingChange(
    DateTimeOffset StartedUtc,
    DateTimeOffset DeadlineUtc,
    string RestoreUrl);

/// <summary>
/// CameraConnectionState defaults to "unknown" and CameraConnectionDetails to null when omitted.
/// </summary>
public sealed record DiscoveryStatus(
    bool AnnounceEnabled,
    DateTimeOffset? DiscoveryWindowEndsAt,
    int AnnouncingAdapterCount,
    DateTimeOffset? IuWindowEndsAt,
    int NeedsIuChannelCount,
    IReadOnlyList<DiscoveryHealth> Discovery,
    string CameraConnectionState = "unknown",
    IReadOnlyList<string>? CameraConnectionDetails = null);

/// <summary>
/// Omitted fields leave all three timestamps null, ExternalServicePorts true and AllowCustomPorts
/// false.
/// </summary>
public sealed record UpnpMappingStatus(
    string Adapter,
    string State,
    string? ExternalAddress,
    IReadOnlyList<int> MappedPorts,
    IReadOnlyList<int> SkippedPorts,
    string? Message,
    DateTimeOffset? LastAttemptUtc = null,
    DateTimeOffset? LastSuccessUtc = null,
    DateTimeOffset? LastFailureUtc = null,
    bool ExternalServicePorts = true,
    bool AllowCustomPorts = false);

/// <summary>
/// MapOnChangeEnabled, AppliesToThisDevice and AnyAdapterMapsPorts default to true, and
/// DevicePublishedPorts defaults to null.
/// </summary>
public sealed record UpnpStatus(
    IReadOnlyList<UpnpMappingStatus> Adapters,
    bool RouterCandidateDetected,
    IReadOnlyList<string> RouterCandidateIps,
    bool MapOnChangeEnabled = true,
    bool AppliesToThisDevice = true,
    IReadOnlyList<int>? DevicePublishedPorts = null,
    bool AnyAdapterMapsPorts = true);

public sealed record NetworkWifiStatus(
    bool Available,
    bool Enabled,
    bool Connected,
    string Connection,
    string Ssid,
    string Bssid,
    int Signal,
    int Channel,
    int RxRate,
    int TxRate,
    string Security,
    string Device,
    string Path,
    string Message);

/// <summary>
/// Only Bssid is optional and defaults to null.
/// </summary>
public sealed record NetworkWifiNetwork(
    string Ssid,
    int Signal,
    int Channel,
    string Security,
    bool Known,
    bool Active,
    bool Secured,
    string? Bssid = null);

public sealed record NetworkWifiScanResponse(bool Refreshed, IReadOnlyList<NetworkWifiNetwork> Networks);

public sealed record NetworkWifiConnectRequest(
    string Ssid,
    string? SecurityType,
    string? PreSharedKey,
    string? Username,
    string? Password,
    bool Hidden);

public sealed record NetworkRolesRequest(string ActiveRole, string StandbyRole);

/// <summary>
/// The converter attribute applies to Kind alone, so Kind is written as its enum member name
/// instead of a number. Role has no such attribute on this record.
/// </summary>
public sealed record NetworkRoute(
    NetworkIdentityRole Role,
    [property: JsonConverter(typeof(JsonStringEnumConverter))] NetworkPathType Kind,
    string NicId,
    string? SsidHex,
    string? BssidColon,
    int WifiPriority,
    bool Enabled,
    bool AutoConnect);

public sealed record NetworkRoutesRequest(IReadOnlyList<NetworkRoute> Routes);

/// <summary>
/// Revision is a uint, and Changes lists each NetworkChange in the plan.
/// </summary>
public sealed record NetworkPlan(
    uint Revision,
    bool RequiresConfirmation,
    bool ServerRestarted,
    Guid? OperationId,
    Guid? ActorAccountId,
    IReadOnlyList<NetworkChange> Changes);

/// <summary>
/// Omitted fields give SsidHex "", PrimaryBssidColon "", Priority 0, Enabled and AutoConnect true,
/// and AdditionalBssidsColon null. NetworkRoute allows a null SsidHex, while here it defaults to
/// "".
/// </summary>
public sealed record NetworkWifiProfile(
    NetworkIdentityRole Role,
    string NicId,
    string SsidHex = "",
    string PrimaryBssidColon = "",
    int Priority = 0,
    bool Enabled = true,
    bool AutoConnect = true,
    IReadOnlyList<string>? AdditionalBssidsColon = null);

/// <summary>
/// Before and After are strings whatever the field's own type. Nic, SummaryKey and SummaryValues
/// default to null.
/// </summary>
public sealed record NetworkChange(
    string Category,
    string Field,
    string Before,
    string After,
    NetworkRestartScope RestartScope,
    string? Nic = null,
    string? SummaryKey = null,
    IReadOnlyList<string>? SummaryValues = null);

/// <summary>
/// Both disk ids are nullable. The context also registers a Guid-keyed dictionary of these, written
/// as a JSON object whose keys are Guid strings.
/// </summary>
public sealed record CameraStorageAssignment(Guid? PrimaryDiskId, Guid? BackupDiskId);

/// <summary>
/// DriveTemperature and DriveRpm default to 0 and FormFactor to "". Capacity, Used and BytesPerDay
/// are long.
/// </summary>
public sealed record RecordingDisk(
    Guid Id,
    string Name,
    string Kind,
    int Priority,
    bool Enabled,
    string Status,
    string Message,
    long Capacity,
    long Used,
    long BytesPerDay,
    string? Location,
    int DriveTemperature = 0,
    string FormFactor = "",
    int DriveRpm = 0);

/// <summary>
/// AcknowledgedAt is required but nullable. The six trailing strings default to null when omitted.
/// </summary>
public sealed record StorageIncident(
    Guid Id,
    DateTimeOffset DetectedUtc,
    Guid? DiskId,
    string DiskName,
    Guid? CameraId,
    string CameraName,
    string Severity,
    string Reason,
    string Message,
    string Action,
    bool Acknowledged,
    DateTimeOffset? AcknowledgedAt,
    string? AcknowledgedBy = null,
    string? AffectedFrom = null,
    string? AffectedUntil = null,
    string? Note = null,
    string? LostFrom = null,
    string? LostUntil = null);

/// <summary>
/// Total is separate from Items.Length, so a page can hold 20 items while reporting a Total of 137.
/// </summary>
public sealed record StorageIncidentPage(StorageIncident[] Items, int Total);

public sealed record CameraStorageStatus(
    Guid Id,
    string Name,
    bool Enabled,
    Guid? PrimaryDiskId,
    string PrimaryDisk,
    Guid? BackupDiskId,
    string BackupDisk);

public sealed record LostStorageRange(
    Guid CameraId,
    string CameraName,
    Guid DiskId,
    string DiskName,
    DateTimeOffset FromUtc,
    DateTimeOffset UntilUtc,
    string Reason);

/// <summary>
/// The ledger groups the summary with disks, incidents, camera assignments and lost ranges, all as
/// arrays.
/// </summary>
public sealed record StorageLedger(
    StorageSummary Summary,
    RecordingDisk[] Disks,
    StorageIncident[] Incidents,
    CameraStorageStatus[] Cameras,
    LostStorageRange[] LostRanges);

public sealed record CameraOrderRequest(IReadOnlyList<Guid> Ids);

public sealed record StartupSettings(
    string? LogoImageId,
    string? BackgroundImageId);

public sealed record LanguageSetting(string Code);

/// <summary>
/// Https is the only nullable flag. The seven HLS and WebRTC fields have defaults: Hls true,
/// HlsHttp 5021, HlsTls false, HlsHttps 5022, Webrtc true, WebrtcTls 5010 and WebrtcUdp 5004. Any
/// earlier field that is omitted becomes 0, false or null.
/// </summary>
public sealed record PortSettings(
    int Http,
    bool? Https,
    int Rtsp,
    int RtspTls,
    int Rtmp,
    int RtmpTls,
    bool Onvif,
    int OnvifHttp,
    int OnvifHttps,
    bool Ws,
    int WsHttp,
    int WsHttps,
    bool Api,
    int ApiHttp,
    bool Hls = true,
    int HlsHttp = 5021,
    bool HlsTls = false,
    int HlsHttps = 5022,
    bool Webrtc = true,
    int WebrtcTls = 5010,
    int WebrtcUdp = 5004);

public sealed record DevicePorts(
    int Port2,
    int Port3,
    int Discovery);

/// <summary>
/// Before and After are plain ints, and the record does not check them.
/// </summary>
public sealed record PortChange(string Name, int Before, int After);

/// <summary>
/// Device is nullable, so a response can carry Settings alone.
/// </summary>
public sealed record PortsResponse(
    PortSettings Settings,
    DevicePorts? Device);

public sealed record CameraGroup(Guid Id, string Name);

public sealed record CameraGroupRequest(string Name);

public sealed record CameraGroupAssignment(IReadOnlyList<Guid> GroupIds);

/// <summary>
/// The trailing hardware readings default to null, which is different from a reading of 0.
/// </summary>
public sealed record GpuInfo(
    string Renderer,
    string Vendor,
    bool Virtualized,
    string? Cards,
    string Opengl,
    string? Glxinfo,
    UiRenderReport? Browser,
    int? Temperature = null,
    double? GpuLoad = null,
    int? GpuMemoryUsedMb = null,
    int? GpuMemoryTotalMb = null);

public sealed record UiRenderReport(
    string Vendor,
    string Renderer,
    bool Hardware,
    bool Virtualized,
    DateTimeOffset MeasuredAt);

public sealed record DeviceResources(
    double CpuPercent,
    double RamPercent,
    double DiskPercent,
    DateTimeOffset MeasuredAt);

/// <summary>
/// The snapshot nests SystemInfo, the adapter list, current resources and usage samples into one
/// body.
/// </summary>
public sealed record DeviceInfoSnapshot(
    SystemInfo System,
    IReadOnlyList<NetworkAdapterDetails> Adapters,
    DeviceResources Resources,
    IReadOnlyList<SystemUsageSample> Usage);

public sealed record SavedLiveView(Guid Id, string Name, IReadOnlyList<Guid> CameraIds, string Layout);

/// <summary>
/// MaxConnections is stored separately from Phones.Count, and the record does not compare the two.
/// </summary>
public sealed record ConnectedPhonesResponse(IReadOnlyList<PhonePairing> Phones, int MaxConnections);

/// <summary>
/// PhonePairing repeats UserInfo's fields, with Name in place of DisplayName, and adds CreatedBy,
/// CreatedUtc and HasToken.
/// </summary>
public sealed record PhonePairing(
    Guid Id,
    string Name,
    string Username,
    string Role,
    bool IsActive,
    bool PasswordIdentityHasEmail,
    IReadOnlyList<string> CameraIds,
    UserFeatures Features,
    string CreatedBy,
    DateTimeOffset CreatedUtc,
    bool HasToken);

/// <summary>
/// Detail is nullable, and the other fields are required.
/// </summary>
public sealed record PhoneLog(
    DateTimeOffset When,
    string Severity,
    string Category,
    string Message,
    string? Detail);
