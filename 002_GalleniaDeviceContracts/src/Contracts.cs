/*
 * Defines the JSON request and response shapes exchanged with the device agent, along with a
 * source-generated serializer context that produces camelCase metadata for them at compile time.
 * Deserialization creates each class with its parameterless constructor and then sets only the
 * properties present in the payload, so the initializers below are the values a caller gets for
 * any field the JSON leaves out. Properties marked JsonIgnore never appear on the wire and exist
 * only for in-process code to fill and read.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed class LoginRequest
{
    /// <summary>
    /// An absent "username" leaves this as an empty string rather than null, and the same holds for
    /// every string initialized to "" in this file.
    /// </summary>
    public string Username { get; init; } = "";
    public string Password { get; init; } = "";
    public bool AllowWeakPassword { get; init; }
    /// <summary>
    /// Unlike the string fields, this list has no initializer, so a payload without
    /// "networkConfirmations" leaves it null rather than empty; readers must handle both null and
    /// an empty list.
    /// </summary>
    public List<string>? NetworkConfirmations { get; init; }
}
public sealed class PowerRequest
{
    public string Action { get; init; } = "";
}
/// <summary>
/// Carries the password twice, as Password and ConfirmPassword; nothing in this type compares them,
/// so any equality check must happen wherever the request is handled.
/// </summary>
public sealed class OnlineRecoveryRequest
{
    public string Code { get; init; } = "";
    public string Password { get; init; } = "";
    public string ConfirmPassword { get; init; } = "";
    public bool AllowWeakPassword { get; init; }
}
/// <summary>
/// Positional records are bound through their constructor, and the serializer matches JSON names to
/// constructor parameters case-insensitively, so "cloudUrl" fills CloudUrl.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(string CloudUrl, string Email, string Password);
public sealed record NvrInput(int Number, string Name);
/// <summary>
/// Every field except Ids and ClearGroup is nullable, so an omitted property stays null and can be
/// told apart from an explicit false or zero. For example, {"ids":[…],"hidden":true} sets Hidden to
/// true and leaves Enabled, GroupId and RetentionDays null.
/// </summary>
public sealed class BulkCameraRequest
{
    /// <summary>
    /// Defaults to an empty list, so a payload without "ids" yields zero targets instead of a null
    /// reference.
    /// </summary>
    public List<Guid> Ids { get; init; } = [];
    public bool? Enabled { get; init; }
    public Guid? GroupId { get; init; }
    /// <summary>
    /// A null GroupId cannot be told apart from an omitted one, so removing a group assignment
    /// needs this separate flag. Both GroupId and ClearGroup can arrive set together, and this type
    /// does not decide which one wins.
    /// </summary>
    public bool ClearGroup { get; init; }
    public int? RetentionDays { get; init; }
    public bool? Hidden { get; init; }
    public bool? SnapshotEnabled { get; init; }
    public int? SnapshotIntervalMinutes { get; init; }
}
public sealed class LogoutResponse
{
    /// <summary>
    /// Initialized to true, so a response body that omits "ok" still deserializes as success; only
    /// an explicit "ok": false makes it false.
    /// </summary>
    public bool Ok { get; init; } = true;
    public bool LastUser { get; init; }
    /// <summary>
    /// Stays null unless the payload includes a "recovery" object.
    /// </summary>
    public RecoveryChallengeResponse? Recovery { get; init; }
}
public sealed class CloudRecordingSegment
{
    public Guid Id { get; init; }
    /// <summary>
    /// JsonIgnore keeps this value out of both serialization and deserialization. It always starts
    /// as an empty string after parsing and is settable (not init-only), so in-process code can
    /// attach it once the object exists.
    /// </summary>
    [JsonIgnore] public string Acknowledgement { get; set; } = "";
}
public sealed class CloudQueueStatus
{
    public int Pending { get; init; }
    public int Inflight { get; init; }
    public int Failed { get; init; }
    /// <summary>
    /// Nullable, so a missing "oldestPendingAt" can be told apart from a zero timestamp. The same
    /// applies to CheckedAt.
    /// </summary>
    public long? OldestPendingAt { get; init; }
    public long? CheckedAt { get; init; }
    /// <summary>
    /// Never serialized and defaults to an empty array, so a status parsed from JSON carries no
    /// candidates until in-process code assigns them.
    /// </summary>
    [JsonIgnore] public CloudSpoolEntry[] AckCandidates { get; set; } = [];
}
/// <summary>
/// Has the same shape as CloudRecordingSegment, with a wire-visible Id and a JsonIgnore'd, settable
/// Acknowledgement.
/// </summary>
public sealed class CloudSpoolEntry
{
    public Guid Id { get; init; }
    [JsonIgnore] public string Acknowledgement { get; set; } = "";
}

// Each attribute names a root type for which the source generator emits serialization metadata;
// types reachable through those roots' properties get metadata as well. A List<T> and a T[] are
// separate roots, which is why several types are listed in both forms, and the bare bool? entry
// lets a nullable boolean be serialized as a top-level value. The options attribute applies
// camelCase naming to every property, so for example SnapshotIntervalMinutes is written as
// "snapshotIntervalMinutes". Serializing a type through AgentJson that is neither listed here nor
// reachable from a listed type fails, because the context has no metadata for it.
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
