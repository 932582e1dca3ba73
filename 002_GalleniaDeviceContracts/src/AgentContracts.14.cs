/*
 * Defines the JSON request and response records for licensing, system info and time, updates,
 * first-run setup, login, power and factory reset, and registers them with the contract types in
 * `AgentJson`. `AgentJson` is a `System.Text.Json` source-generated context. It produces
 * serialization metadata at compile time for each registered type, so endpoints pass
 * `AgentJson.Default` or one of its typed properties instead of relying on reflection. Every
 * record is an immutable positional record. JSON property names come from the constructor
 * parameters, converted by the context's camelCase policy.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// `Valid` is the only non-nullable member, so a summary can report a result with every other field
/// null. Under the camelCase policy the keys are `valid`, `hardwareId`, `expiresAt`,
/// `maximumChannels`, `features` and `message`. `Features` is one string, not a collection.
/// </summary>
public sealed record LicenseSummary(bool Valid, string? HardwareId, DateTimeOffset? ExpiresAt, int? MaximumChannels, string? Features, string? Message);
public sealed record SystemInfo(string MachineName, string ProductVersion, string? FirmwareVersion);
/// <summary>
/// Both timestamps are `DateTimeOffset`, so each serializes as an ISO 8601 value that carries its
/// own offset. `TimeZone` is free text that the serializer does not check against either offset.
/// </summary>
public sealed record SystemTimeStatus(DateTimeOffset UtcTime, DateTimeOffset LocalTime, string TimeZone);
/// <summary>
/// `Progress` is a plain `int` with no range enforced here. `StartedAt`, `CompletedAt`, `LogPath`
/// and `Error` may be null, for example while an update has not started or has not finished.
/// </summary>
public sealed record SystemUpdateStatus(Guid Id, string Status, int Progress, string Message, string Version, string? LogPath, DateTimeOffset? StartedAt, DateTimeOffset? CompletedAt, string? Error);
/// <summary>
/// `Time` is nullable, so a body of `{}` or `{"time":null}` deserializes to a request whose `Time`
/// is null. A missing constructor parameter takes its default value.
/// </summary>
public sealed record SystemTimeRequest(DateTimeOffset? Time);
/// <summary>
/// Camera, network, gateway and license details arrive together in one body. Only `CameraPassword`
/// and the three `Gateway*` fields are declared nullable. The string fields are not validated by
/// the record itself.
/// </summary>
public sealed record CompleteSetupRequest(
    string Brand,
    string Model,
    string CameraUsername,
    string? CameraPassword,
    string DefaultGateway,
    string PrimaryDns,
    string SecondaryDns,
    string? GatewayAddress,
    string? GatewayUsername,
    string? GatewayPassword,
    LicenseRequest License)
{
    /// <summary>
    /// Returns `License` unchanged but typed as nullable. `License` can still be null after
    /// deserialization when the JSON omits it or sends null, because non-nullable reference
    /// annotations are not enforced by default. Being a public get-only property, it is also
    /// written out as `effectiveLicense` when the record is serialized. It is ignored when reading.
    /// </summary>
    public LicenseRequest? EffectiveLicense => License;
}
public sealed record LoginRequest(string Username, string Password);
/// <summary>
/// `Confirm` is a non-nullable bool, so a body that omits `confirm` deserializes with `Confirm`
/// false. `Action` is an unchecked string.
/// </summary>
public sealed record PowerRequest(string Action, bool Confirm);
/// <summary>
/// As with `PowerRequest`, an absent `confirm` key becomes false, so a caller must send `"confirm":
/// true` explicitly to set the flag.
/// </summary>
public sealed record FactoryResetRequest(bool Confirm);
/// <summary>
/// Serialized as `{"token": ..., "user": {...}}`, with the nested `AuthenticatedUser` object
/// written using the same camelCase policy.
/// </summary>
public sealed record LoginResponse(string Token, AuthenticatedUser User);
/// <summary>
/// A single boolean result, written as `{"revoked": true}` or `{"revoked": false}`.
/// </summary>
public sealed record LogoutResponse(bool Revoked);
/// <summary>
/// A general body holding one text field, serialized as `{"message": "..."}`.
/// </summary>
public sealed record ApiMessage(string Message);

// Each `JsonSerializable` attribute tells the generator to emit metadata for that exact root type
// and for the types reachable through its properties. Collection shapes are distinct types, which
// is why both `List<UserInfo>` and `UserInfo[]` appear, and why `bool?` and `DateOnly[]` need
// their own entries. Serializing a root type that is not listed through this context fails at
// runtime, not at compile time. `PropertyNamingPolicy` camelCases property names, for example
// `MaximumChannels` becomes `maximumChannels`. It does not rename dictionary keys, so the `Guid`
// keys of the `Dictionary` entry are written in their usual string form. The class is `partial`
// because the generator supplies its body, including `Default`.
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
