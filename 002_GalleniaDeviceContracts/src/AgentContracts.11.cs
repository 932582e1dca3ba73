/*
 * Defines the JSON contracts for disk handling: listing local disks, requesting disk preparation,
 * reporting job progress and testing network disks. It also registers these and many other device
 * contract types with one source-generated serializer context. Each contract is an immutable
 * positional record, so serializing and deserializing both go through its primary constructor.
 * AgentJson supplies compile-time metadata with camelCase property names, so every registered type
 * shares the same wire naming.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Only the first ten parameters are required. The rest default to empty strings, false or a null
/// Benchmark. When JSON lacks one of those properties, System.Text.Json falls back to the
/// parameter's default value, so payloads without the newer fields still bind. Model and Serial are
/// non-nullable here, unlike in DiskIdentity. The serialized names are camelCase forms of these
/// parameters, for example "sizeBytes" and "isSystemDisk".
/// </summary>
public sealed record DiskInfo(string Id, string Name, string Model, string Serial, long SizeBytes, string SizeLabel, string BusType, string HealthStatus, bool IsSystemDisk, string RecommendedRole, string HealthDetail = "", string Interface = "", string MediaType = "", string ConnectionDetail = "", bool IsSolidState = false, DiskBenchmark? Benchmark = null);
/// <summary>
/// Carries only string identifiers for the disks, with no size or role. Whatever handles the
/// request must resolve each entry against its own disk list. An empty list is still a valid
/// payload.
/// </summary>
public sealed record PrepareDisksRequest(IReadOnlyList<string> Disks);
/// <summary>
/// State is a free string and ProgressPercent an int, and neither is checked here. Error defaults
/// to null, so a status without a failure serializes with "error": null rather than dropping the
/// property.
/// </summary>
public sealed record DiskJobStatus(string JobId, string State, int ProgressPercent, string? Error = null);
/// <summary>
/// Username and Password are nullable, so a request for an anonymous share can leave them out. Port
/// is a plain int and is not range-checked by the record.
/// </summary>
public sealed record NetworkDiskRequest(string Protocol, string Host, int Port, string? Username, string? Password);
/// <summary>
/// Test outcome as a flag plus a human-readable Message, with no separate error code.
/// </summary>
public sealed record NetworkDiskTestResult(bool Success, string Message);
/// <summary>
/// Unlike NetworkDiskRequest, this record holds no credentials, so a list of these can be returned
/// without exposing secrets.
/// </summary>
public sealed record NetworkDiskInfo(string Protocol, string Host, int Port, string Name);

/// <summary>
/// Identifies a disk by Type and Path plus its size. Model and Serial may be null, so any code
/// comparing identities must allow for disks that report neither.
/// </summary>
public sealed record DiskIdentity(
    string Type,
    string Path,
    long SizeBytes,
    string? Model,
    string? Serial);

// Each attribute tells the System.Text.Json source generator to emit metadata for a root type. A
// record or collection shape that is not listed, and not reachable as a property of a listed type,
// cannot be serialized through this context. That is why both List<T> and T[] appear for some
// types: each collection shape needs its own entry. The Dictionary<Guid, CameraStorageAssignment>
// entry writes its Guid keys as JSON property-name strings. Registering bool? allows a bare
// nullable boolean body. The CamelCase option applies to every type here, so renaming a C#
// property changes its wire name. The class stays empty and partial because the generator fills in
// the other half.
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
public sealed partial class AgentJson : JsonSerializerContext
{
}
