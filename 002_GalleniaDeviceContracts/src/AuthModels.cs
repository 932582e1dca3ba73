/*
 * Declares the login, user-management and account-recovery message shapes as immutable positional
 * records, then registers them with the other device contracts on one source-generated
 * System.Text.Json context. Serializing through AgentJson gives camelCase property names and uses
 * generated type metadata instead of runtime reflection. A record only round-trips through this
 * context when its own type, or the exact collection shape it travels in, appears in the attribute
 * list. None of these records holds logic, so changing a parameter name or type changes the JSON
 * directly.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Credentials for a login; under the camelCase policy the JSON properties are "username" and
/// "password".
/// </summary>
public sealed record LoginRequest(string Username, string Password);

/// <summary>
/// Login result. The three trailing parameters have defaults, so code can build a plain success
/// from Token and User alone. When the JSON omits them, System.Text.Json falls back to false, null
/// and false. AvailableRoles is nullable, so a reader must handle null as well as an empty list.
/// </summary>
public sealed record LoginResponse(
    string Token,
    UserInfo User,
    bool RecoveryRequired = false,
    IReadOnlyList<string>? AvailableRoles = null,
    bool PinMismatch = false);

/// <summary>
/// Single-flag reply, serialized as an object with one "loggedOut" property.
/// </summary>
public sealed record LogoutResponse(bool LoggedOut);

/// <summary>
/// Account as exposed to clients. Features is a nested record and serializes as a child object, and
/// PasswordResetRequired falls back to false when absent from the JSON.
/// </summary>
public sealed record UserInfo(
    Guid Id,
    string Username,
    string Role,
    bool Disabled,
    UserFeatures Features,
    bool PasswordResetRequired = false);

/// <summary>
/// Eight independent booleans, one per capability. Every argument has the same type, so swapping
/// two positional arguments when constructing this in code still compiles and silently grants the
/// wrong feature.
/// </summary>
public sealed record UserFeatures(
    bool SideMenu,
    bool Settings,
    bool StorageSettings,
    bool UsersAllowed,
    bool NetworkSettingsAllowed,
    bool ExportAllowed,
    bool Preferences,
    bool ViewManagement);

/// <summary>
/// Account-creation payload. SharedPins defaults to null and may be missing from the JSON, while
/// Features has no default and must be given whenever the record is built in code.
/// </summary>
public sealed record CreateUserRequest(
    string Username,
    string Password,
    UserFeatures Features,
    IReadOnlyList<string>? SharedPins = null);

/// <summary>
/// Update payload. Username, Password and Disabled are each nullable, so any of them can arrive as
/// null independently of the others. Features has no default and is supplied with every update
/// built in code.
/// </summary>
public sealed record UpdateUserRequest(
    string? Username,
    string? Password,
    bool? Disabled,
    UserFeatures Features,
    IReadOnlyList<string>? SharedPins = null);

/// <summary>
/// Both passwords are plain strings, named "currentPassword" and "newPassword" in the JSON.
/// </summary>
public sealed record ChangePasswordRequest(
    string CurrentPassword,
    string NewPassword);

/// <summary>
/// Reply to a recovery challenge. UserId and Code are nullable, so a reply can carry Required
/// alone.
/// </summary>
public sealed record RecoveryChallengeResponse(
    bool Required,
    Guid? UserId,
    string? Code);

/// <summary>
/// Reset payload in which UserId is nullable while Code and NewPassword are not.
/// </summary>
public sealed record RecoveryResetRequest(
    Guid? UserId,
    string Code,
    string NewPassword);

/// <summary>
/// Online recovery request: DeviceId is a non-nullable Guid, UserId may be null, and Challenge and
/// Response are free strings.
/// </summary>
public sealed record OnlineRecoveryRequest(
    Guid? UserId,
    Guid DeviceId,
    string Challenge,
    string Response);

/// <summary>
/// Differs from OnlineRecoveryRequest in that UserId is non-nullable and Response is replaced by
/// RequestedAt, a long whose unit is not fixed by this type.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(
    Guid UserId,
    Guid DeviceId,
    string Challenge,
    long RequestedAt);

/// <summary>
/// A code paired with ExpiresAt; as with RequestedAt, the long carries no unit of its own here.
/// </summary>
public sealed record OnlineRecoveryCloudResponse(
    string Code,
    long ExpiresAt);

/// <summary>
/// Outcome of online recovery, pairing the user id with a temporary password string.
/// </summary>
public sealed record OnlineRecoveryResponse(
    Guid UserId,
    string TemporaryPassword);

// Each JsonSerializable entry makes the source generator emit metadata for that exact type and for
// the types reachable through its properties. List<T> and T[] are distinct shapes, so UserInfo is
// listed both as List<UserInfo> and as UserInfo[]. Standalone payloads such as bool? and
// DateOnly[] are registered as roots too. A new contract needs its own entry here, otherwise this
// context holds no metadata for it. The CamelCase policy turns members such as PinMismatch into
// "pinMismatch". The class body is empty because the generator supplies the implementation of the
// partial class.
[JsonSerializable(typeof(System.Collections.Generic.List<DiskInfo>))]
[JsonSerializable(typeof(PrepareDisksRequest))]
[JsonSerializable(typeof(DiskIdentity))]
[JsonSerializable(typeof(DiskJobStatus))]
[JsonSerializable(typeof(NetworkDiskRequest))]
[JsonSerializable(typeof(NetworkDiskTestResult))]
[JsonSerializable(typeof(NetworkDiskInfo))]
[JsonSerializable(typeof(System.Collections.Generic.List<NetworkDiskInfo>))]
[JsonSerializable(typeof(System.Collections.Generic.List<NetworkInterfaceInfo>))]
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
[JsonSerializable(typeof(System.Collections.Generic.List<UserInfo>))]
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
[JsonSerializable(typeof(System.Collections.Generic.List<CameraInfo>))]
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
[JsonSerializable(typeof(System.Collections.Generic.List<PlaybackSegment>))]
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
[JsonSerializable(typeof(System.Collections.Generic.List<CameraPtzPreset>))]
[JsonSerializable(typeof(CameraPtzPresetRequest))]
[JsonSerializable(typeof(CameraAudioInfo))]
[JsonSerializable(typeof(System.Collections.Generic.List<CameraRecordingStats>))]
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
[JsonSerializable(typeof(System.Collections.Generic.List<AnalyticsEvent>))]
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
[JsonSerializable(typeof(System.Collections.Generic.Dictionary<System.Guid, CameraStorageAssignment>))]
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
