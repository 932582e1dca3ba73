/*
 * Declares immutable positional records that carry requests, responses and status snapshots, and
 * registers them, along with many record types declared elsewhere in the namespace, with a
 * System.Text.Json source-generated context. The records hold no logic or shared state, and each
 * is serialized property by property through AgentJson, which writes every property name in
 * camelCase. A type only gets generated metadata if it is listed on AgentJson or can be reached
 * through the properties of a listed type. A new contract should therefore be added to that list
 * before it is serialized through the context.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Under the context's camelCase policy, Ok and TimeMs appear in JSON as "ok" and "timeMs", so a
/// 250 ms success becomes {"ok":true,"timeMs":250,"message":...}.
/// </summary>
public sealed record CameraTestResult(bool Ok, int TimeMs, string Message);

/// <summary>
/// Record equality compares Subjects and Regions by array reference, not by contents, so two
/// cameras built from separate but identical arrays are not equal. MotionMask is not listed on
/// AgentJson itself and gets its metadata because Regions makes it reachable.
/// </summary>
public sealed record AlarmDetectionCamera(
    Guid CameraId,
    bool Motion,
    string[] Subjects,
    MotionMask[] Regions);

/// <summary>
/// Only the plan is registered on the context, and AlarmDetectionCamera is serialized as part of
/// its Cameras array.
/// </summary>
public sealed record AlarmDetectionPlan(AlarmDetectionCamera[] Cameras);

/// <summary>
/// TimeoutMs is a plain int with no range check in the record, so any limit has to be applied by
/// the code that reads the request.
/// </summary>
public sealed record CameraScanRequest(int TimeoutMs);

public sealed record ScanPreviewRequest(string Ip);

public sealed record SupportLogsResponse(string Text, bool Truncated, string Path);

/// <summary>
/// AllocatedMemoryMb is the only nullable field. Because the context sets no ignore condition, a
/// null value is written as "allocatedMemoryMb":null rather than left out.
/// </summary>
public sealed record GraphicsReport(
    bool Available,
    string AdapterName,
    int DedicatedVramMb,
    int DetectedMemoryMb,
    int? AllocatedMemoryMb,
    string Driver,
    string Error);

/// <summary>
/// LastScanUtc may be null and is then written as JSON null. DiscoveredCamera gets its metadata
/// through Cameras rather than from its own entry on the context.
/// </summary>
public sealed record CameraScanStatus(bool Running, DateTimeOffset? LastScanUtc, DiscoveredCamera[] Cameras);

/// <summary>
/// Also nested in SystemInfo.License, so the same shape is serialized both on its own and inside
/// SystemInfo.
/// </summary>
public sealed record LicenseSummary(string Status, int ChannelLimit, int ActiveChannels, DateTimeOffset? ExpiresAt);

/// <summary>
/// Takes twenty-five positional values, so inserting a field in the middle shifts the argument
/// order for every caller that builds it positionally. Byte counts and event counters use long so
/// totals above the int range of about 2 GiB still fit. The percentages are int? and are written as
/// null when unset.
/// </summary>
public sealed record SystemInfo(
    string Hostname,
    string Version,
    string OsVersion,
    string Architecture,
    string Model,
    long UptimeSeconds,
    long TotalMemoryBytes,
    long AvailableMemoryBytes,
    int? CpuUsagePercent,
    int ChannelCount,
    int ActiveChannels,
    int OnlineChannels,
    int DiskCount,
    int NetworkInterfaceCount,
    long TotalRecordingSpaceBytes,
    long AvailableRecordingSpaceBytes,
    int? DiskUsagePercent,
    string[] RecordingDiskNames,
    long EventsSent,
    long EventsFailed,
    string UpdateStatus,
    string UpdateError,
    DateTimeOffset? LastUpdateCheckAt,
    DateTimeOffset? LastUpdateSuccessAt,
    LicenseSummary License);

/// <summary>
/// System.Text.Json writes DateTimeOffset values as ISO 8601 strings that keep their offset.
/// UpdatedAt is always present, while LastSyncAt may be null.
/// </summary>
public sealed record SystemTimeStatus(
    string TimeZoneId,
    bool NtpEnabled,
    bool NtpSynchronized,
    DateTimeOffset? LastSyncAt,
    int PollIntervalMinutes,
    DateTimeOffset UpdatedAt);

/// <summary>
/// The release fields and Error are nullable, so any of them can be written as JSON null while the
/// other status fields are still filled.
/// </summary>
public sealed record SystemUpdateStatus(
    string ChannelName,
    string ChannelUrl,
    string CurrentVersion,
    string Status,
    string? ReleaseVersion,
    long? ReleaseSize,
    DateTimeOffset? LastCheckAt,
    DateTimeOffset? LastSuccessAt,
    string? Error);

/// <summary>
/// DateCode and Minutes are int?, so a request body can leave them out. A missing or null property
/// binds to null.
/// </summary>
public sealed record SystemTimeRequest(string TimeZoneId, bool NtpEnabled, int PollIntervalMinutes, int? DateCode, int? Minutes);

public sealed record CompleteSetupRequest(string AdminPassword, string LicenseKey);

/// <summary>
/// The parameter order is Password and then Username. Positional callers must follow this order,
/// while JSON binding goes by property name.
/// </summary>
public sealed record LoginRequest(string Password, string Username);

public sealed record PowerRequest(string Action);

public sealed record FactoryResetRequest(string Confirm, bool PreserveNetwork, bool PreserveCameras);

public sealed record LoginResponse(bool Ok, string Error);

public sealed record LogoutResponse(bool Ok);

/// <summary>
/// Features is serialized as a nested UserFeatures object, and UserFeatures is also registered on
/// the context by itself.
/// </summary>
public sealed record UserInfo(string Username, bool IsAdmin, UserFeatures Features, DateTimeOffset CreatedAt);

/// <summary>
/// Holds six independent flags, each written as a camelCase boolean, so PhoneBlock becomes
/// "phoneBlock".
/// </summary>
public sealed record UserFeatures(
    bool LiveView,
    bool Playback,
    bool PhoneBlock,
    bool Export,
    bool Settings,
    bool System);

/// <summary>
/// Admin defaults to false, so code that builds a regular user can leave it out.
/// </summary>
public sealed record CreateUserRequest(string Username, string Password, UserFeatures Features, bool Admin = false);

/// <summary>
/// Both fields are nullable, so an update can carry only features, only a password, or both.
/// Password defaults to null when the record is constructed in code.
/// </summary>
public sealed record UpdateUserRequest(UserFeatures? Features, string? Password = null);

public sealed record ChangePasswordRequest(string CurrentPassword, string NewPassword, string SecurityAnswer);

public sealed record RecoveryChallengeResponse(string Question);

public sealed record RecoveryResetRequest(string Question, string NewPassword);

public sealed record OnlineRecoveryRequest(string AssistanceCode, string NewPassword);

/// <summary>
/// Holds eight string fields bound by camelCase name, with CloudPublicKey read from
/// "cloudPublicKey". This record does not check or parse their contents.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(
    string Code,
    string Fingerprint,
    string Username,
    string DeviceSignature,
    string CloudPublicKey,
    string NewPassword,
    string ChallengeId,
    string TargetProof);

/// <summary>
/// Wraps an OnlineRecoveryResponse. DeviceProof defaults to null and is then written as
/// "deviceProof":null.
/// </summary>
public sealed record OnlineRecoveryCloudResponse(OnlineRecoveryResponse Recovery, string? DeviceProof = null);

public sealed record OnlineRecoveryResponse(string Status, int TimeoutSeconds, string Error);

/// <summary>
/// Error has a default value, so an ApiMessage can be created without arguments.
/// </summary>
public sealed record ApiMessage(string Error = "");

// Lists the root types the generator emits serialization metadata for. Closed collections such as
// List<UserInfo> and UserInfo[] each need their own entry, and bool? is listed so that a bare
// nullable boolean can be read or written. CamelCase naming is the only option set, so defaults
// such as writing nulls apply to everything else. Callers pass AgentJson.Default or one of its
// generated type-info properties to JsonSerializer, and a type that is neither listed nor
// reachable from a listed type has no metadata here.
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
[JsonSourceGenerationOptions(
    PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
public sealed partial class AgentJson : JsonSerializerContext;
