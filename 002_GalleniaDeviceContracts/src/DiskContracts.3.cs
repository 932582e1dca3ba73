/*
 * Defines the JSON shapes for local disk listings, disk preparation requests, network storage
 * targets and disk job progress, and registers them with many other contract types in one
 * source-generated serializer context. Every class here is sealed with init-only properties, so
 * values are set while the object is built or deserialized and stay fixed afterwards. The
 * AgentJson context at the end has serialization metadata generated at build time for each listed
 * type, and its camel-case policy maps a property such as SizeBytes to the JSON name sizeBytes. A
 * type has to be listed there before it can be serialized through this context.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Describes one local disk. Non-nullable strings start as an empty string, so a JSON payload that
/// omits them still yields a usable value rather than null, while the nullable properties stay null
/// when absent.
/// </summary>
public sealed class DiskInfo
{
    public string Disk { get; init; } = "";
    public string Path { get; init; } = "";
    public string Model { get; init; } = "";
    /// <summary>
    /// Held as a long because disk sizes pass the int limit: a 4 TB disk is 4,000,000,000,000
    /// bytes, far above 2,147,483,647.
    /// </summary>
    public long SizeBytes { get; init; }
    public bool Removable { get; init; }
    public bool Internal { get; init; }
    public string? Serial { get; init; }
    /// <summary>
    /// Starts as "unknown", so a disk whose payload carries no status reads as unknown rather than
    /// empty.
    /// </summary>
    public string Status { get; init; } = "unknown";
    public string? StatusReason { get; init; }
    public string? Alias { get; init; }
    public string? MountRoot { get; init; }
    public string? PartitionRoot { get; init; }
    /// <summary>
    /// Nullable so three states are possible: true, false, or null when the payload gives no
    /// alignment result at all.
    /// </summary>
    public bool? PartitionAlignmentOk { get; init; }
    public string? AlignmentReason { get; init; }

    public string? Product { get; init; }
    /// <summary>
    /// Null when the payload has no links, which differs from an empty list.
    /// </summary>
    public IReadOnlyList<string>? DeviceLinks { get; init; }
}

/// <summary>
/// Names the disks to prepare, either as a list of DiskIdentity entries or through the single
/// DiskPath. Both may appear in one payload, and nothing in this type chooses between them.
/// </summary>
public sealed class PrepareDisksRequest
{
    public IReadOnlyList<DiskIdentity>? Disks { get; init; }
    public string? DiskPath { get; init; } // eski tekli akış uyumluluğu
    /// <summary>
    /// Shrink and Verify are nullable so a missing flag can be told apart from an explicit false.
    /// </summary>
    public bool? Shrink { get; init; }
    public bool? Verify { get; init; }
}

/// <summary>
/// Input for adding or testing a network storage target. Only Address has a non-null default, and
/// every other field is null when the caller leaves it out.
/// </summary>
public sealed class NetworkDiskRequest
{
    public string Address { get; init; } = "";
    public string? Username { get; init; }
    public string? Password { get; init; }
    public string? Domain { get; init; }    // SMB etki alanı (opsiyonel)
    public string? Name { get; init; }      // görünen ad
    public string? Kind { get; init; }      // SMB | NFS | SFTP | FTP (otomatik tanınır)
    /// <summary>
    /// Null when no port is given, as opposed to a concrete port number.
    /// </summary>
    public int? Port { get; init; }
    public string? FtpMode { get; init; }   // FTP — None | Explicit | Implicit (varsayılan Explicit)
    /// <summary>
    /// Nullable long, so a capacity can be left unset, and values beyond the int range such as
    /// 2,199,023,255,552 bytes (2 TiB) still fit.
    /// </summary>
    public long? CapacityBytes { get; init; }
    public string? VolumeId { get; init; }
    public string? PathMode { get; init; }
    public string? PrimaryAdapter { get; init; }
    public string? FailoverAdapter { get; init; }
    /// <summary>
    /// A latency limit in milliseconds, or null when none is given.
    /// </summary>
    public int? MaxLatencyMs { get; init; }
    /// <summary>
    /// Nullable so an omitted setting differs from an explicit false.
    /// </summary>
    public bool? Failback { get; init; }
}

/// <summary>
/// Outcome of a connection test. Reachable is false by default, so a result built without setting
/// it reports the target as not reachable.
/// </summary>
public sealed class NetworkDiskTestResult
{
    public bool Reachable { get; init; }   // hedefe bağlanılabildi mi
    public string Kind { get; init; } = "";
    public string Address { get; init; } = "";
    public string Message { get; init; } = "";
}

/// <summary>
/// A stored network storage target: the request fields plus an id, an enabled flag, a check status
/// and size figures.
/// </summary>
public sealed class NetworkDiskInfo
{
    /// <summary>
    /// Nullable, so a payload without an id still deserializes.
    /// </summary>
    public Guid? Id { get; init; }
    public string Address { get; init; } = "";
    public string Kind { get; init; } = "";
    public string? Username { get; init; }
    public string? Password { get; init; }
    public string? Domain { get; init; }
    public int? Port { get; init; }
    public string? FtpMode { get; init; }
    public long? CapacityBytes { get; init; }
    public string? VolumeId { get; init; }
    public string? Alias { get; init; }
    /// <summary>
    /// Plain bools default to false when the JSON omits them.
    /// </summary>
    public bool Enabled { get; init; }
    public string Status { get; init; } = "unchecked";   // ok | error | unchecked
    public string? Message { get; init; }
    /// <summary>
    /// The three size figures are nullable, so a target that has not been measured carries null
    /// rather than zero.
    /// </summary>
    public long? SizeBytes { get; init; }
    public long? FreeBytes { get; init; }
    public long? UsedBytes { get; init; }
    public bool RecordingCapable { get; init; }
    public bool Recurring { get; init; }
    public string? PathMode { get; init; }
    public string? PrimaryAdapter { get; init; }
    public string? FailoverAdapter { get; init; }
    public int? MaxLatencyMs { get; init; }
    public bool? Failback { get; init; }
}

/// <summary>
/// Progress report for a disk job. A new instance reads as idle with progress 0, and Sealed is
/// false until set.
/// </summary>
public sealed class DiskJobStatus
{
    public string Status { get; init; } = "idle"; // idle | running | ok | failed
    public string? Step { get; init; }
    /// <summary>
    /// A plain int with no range check here, so any value the producer sets is kept as is.
    /// </summary>
    public int Progress { get; init; }
    public string? Message { get; init; }
    /// <summary>
    /// The disk list attached to this status, or null when none is included.
    /// </summary>
    public IReadOnlyList<DiskInfo>? Disks { get; init; }
    public bool Sealed { get; init; }
}

// Each attribute has build-time serialization metadata generated for exactly that type, so
// collection shapes are listed one by one: List<UserInfo> and UserInfo[] are separate entries, as
// are List<CameraInfo> and CameraInfo[]. The bool? entry lets a bare nullable boolean be read or
// written as a whole payload, and the Dictionary<Guid, CameraStorageAssignment> entry writes each
// Guid key as a JSON property name string. The options attribute gives every listed type
// camel-case property names.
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
