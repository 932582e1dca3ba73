/*
 * Defines the request and response shapes for device system status, clock, firmware update,
 * first-time setup, login, power and reset calls, and registers them with every other listed
 * contract type in one source-generated JSON context. The records are immutable data carriers with
 * no validation of their own. Callers serialize and deserialize them through AgentJson, whose
 * compile-time metadata takes the place of runtime reflection for those types. Through that
 * context, a type reaches the wire, in camelCase, only if it or a type the generator walks down to
 * appears in the attribute list. A new contract therefore needs a JsonSerializable entry for each
 * top-level shape sent directly, including its array or list forms.
 */
using System.Text.Json.Serialization;
using Gallenia.Device.Cameras;
using Gallenia.Device.Cameras.Analytics;
using Gallenia.Device.Cameras.Catalog;
using Gallenia.Device.Cameras.Cloud;
using Gallenia.Device.Cameras.Ptz;
using Gallenia.Device.Cameras.Streams;
using Gallenia.Device.Cameras.Motion;
using Gallenia.Device.Messaging;
using Gallenia.Device.Cameras.Export;
using Gallenia.Device.Maintenance;
using Gallenia.Device.Network;
using Gallenia.Device.Users;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Snapshot of device identity and setup state. As a positional record, each parameter becomes a
/// read-only property and a constructor argument used on deserialization. Under the camelCase
/// policy below, DeviceSerial is read and written as "deviceSerial". The three flags are plain
/// booleans, so a missing key yields false rather than an error.
/// </summary>
public sealed record SystemInfo(
    string DeviceSerial,
    string Model,
    string FirmwareVersion,
    string Hostname,
    string TimeZone,
    bool SetupCompleted,
    bool UnattendedInstall,
    bool IsContainer);

/// <summary>
/// Pairs the device clock reading with a zone name. TimeZone is free text, and nothing here checks
/// that it names a known zone. Time is written as an ISO 8601 string that keeps its offset, so a
/// reader sees both the instant and the offset it was expressed in.
/// </summary>
public sealed record SystemTimeStatus(
    DateTimeOffset Time,
    string TimeZone);

/// <summary>
/// Firmware update progress. UpdateState and Message are free text, and ProgressPercent is an
/// unbounded int, so any range such as 0 to 100 is up to whoever fills it in. CheckedAt and
/// LastAttempt are non-nullable, so "not yet" cannot be sent as null, and an absent key
/// deserializes to DateTimeOffset.MinValue.
/// </summary>
public sealed record SystemUpdateStatus(
    string CurrentVersion,
    string UpdateState,
    string TargetVersion,
    DateTimeOffset CheckedAt,
    DateTimeOffset LastAttempt,
    string Message,
    int ProgressPercent);

/// <summary>
/// Carries only an instant with its offset and no zone name, unlike SystemTimeStatus.
/// </summary>
public sealed record SystemTimeRequest(DateTimeOffset Time);

/// <summary>
/// Setup payload. DeviceName is the only nullable member, so a client may omit it or send null.
/// Token and the admin credentials are annotated non-null, but the serializer does not enforce
/// those annotations by default, so a missing key still arrives as null.
/// </summary>
public sealed record CompleteSetupRequest(
    string Token,
    string? DeviceName,
    string AdminUsername,
    string AdminPassword);

/// <summary>
/// Credentials bound through the constructor from the "username" and "password" keys.
/// </summary>
public sealed record LoginRequest(string Username, string Password);

/// <summary>
/// The power action is free text. Which values are accepted is decided by the code handling the
/// request, not by this type.
/// </summary>
public sealed record PowerRequest(string Action);

/// <summary>
/// Uses the same free-text Action as PowerRequest, plus CurrentPassword, so a reset request carries
/// the current password next to the action.
/// </summary>
public sealed record FactoryResetRequest(string Action, string CurrentPassword);

/// <summary>
/// Login result. ExpiresAt defaults to null, so a response can be built from only a token and a
/// user. The context sets no ignore condition, so a null value is still written as "expiresAt":
/// null rather than dropped. UserInfo is serialized through its own generated metadata.
/// </summary>
public sealed record LoginResponse(string Token, UserInfo User, long? ExpiresAt = null);

/// <summary>
/// Single-flag logout result, written as {"ok":true} or {"ok":false}.
/// </summary>
public sealed record LogoutResponse(bool Ok);

// The generator emits metadata for each listed root type and for the property types it reaches
// from them, with member names converted to camelCase. List<T> and T[] are distinct roots, which
// is why several types appear in both forms; the context has no metadata for a shape that is
// neither listed nor reached. bool? is registered so that a bare nullable boolean can be a whole
// body. The Guid keys of the storage-assignment dictionary are written as JSON property-name
// strings. The class must stay partial so the generated members can be merged into it.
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
