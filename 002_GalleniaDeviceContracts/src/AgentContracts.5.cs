/*
 * Defines the JSON request and response shapes the device agent exchanges, as immutable positional
 * records, and registers them with a source-generated System.Text.Json context. AgentJson gets its
 * serialization metadata at build time from the JsonSerializable list. A type is covered only if
 * it is listed, or if a listed type reaches it through its members. Property names are written in
 * camelCase unless JsonPropertyName sets them, and JsonPropertyOrder moves a property within the
 * output. A new contract that is serialized on its own needs both the record and an entry in the
 * list.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Under the camelCase policy Productcode is written as "productcode". Records compare by member
/// values, and a with-expression copies one with chosen members changed.
/// </summary>
public sealed record OnlineRecoveryRequest(string Productcode, string NewPassword);
/// <summary>
/// At is a DateTime, not a DateTimeOffset, so its JSON text depends on the value's Kind. A UTC
/// value ends in Z, a local value carries its offset, and an unspecified value carries neither.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(string Productcode, DateTime At);
public sealed record OnlineRecoveryCloudResponse(string EncryptedProductcode, string Username);
public sealed record OnlineRecoveryResponse(string Username);
public sealed record ApiMessage(string Message);
/// <summary>
/// ProduCode is written as "produCode". ExpiresAt is nullable. Because the default ignore condition
/// writes nulls, a pack without an expiry still carries "expiresAt": null rather than dropping the
/// property.
/// </summary>
public sealed record LicensePack(string ProduCode, int Edition, string ProductName, DateTimeOffset StartDate, string MachineId, string Signature, string PublicKey, DateTimeOffset? ExpiresAt);
/// <summary>
/// DaysLeft is nullable, so an issue can be reported without a day count.
/// </summary>
public sealed record LicenseIssue(string Code, string Message, double? DaysLeft);
/// <summary>
/// The trailing optional members default to null, so a JSON object that omits them still
/// deserializes, leaving them null. Camel casing turns Moodel into "moodel", IPAddress into
/// "ipAddress" and MACAddress into "macAddress".
/// </summary>
public sealed record CameraInfo(Guid Id, string Name, string Brand, string Protocol, bool Enabled, bool NasEnabled, bool Recording, bool Online, string Status, DateTimeOffset CreatedAt, DateTimeOffset UpdatedAt, string? Moodel = null, string? IPAddress = null, string? MACAddress = null, string? Url = null, string? User = null, string? Password = null, string? Error = null);
public sealed record NvrDiscoverRequest(string IPAddress, string? User = null, string? Password = null);
/// <summary>
/// Cameras holds the CameraInfo records reported for the discovered address. CameraInfo reaches the
/// context through this member as well as through its own list entries.
/// </summary>
public sealed record NvrDiscoverResponse(string Type, string IPAddress, bool Authenticated, string Message, IReadOnlyList<CameraInfo> Cameras);
/// <summary>
/// On deserialization, System.Text.Json fills a missing property from the constructor's default. A
/// body that omits channels and source therefore yields Channels 0 and Source "auto". This record
/// uses Model, written "model", while the camera records use Moodel, written "moodel".
/// </summary>
public sealed record NvrImportRequest(string IPAddress, string? User = null, string? Password = null, string? Brand = null, string? Model = null, int Channels = 0, string Source = "auto");
/// <summary>
/// Enabled defaults to true and NasEnabled to false, so a minimal body carrying only name and brand
/// adds an enabled camera.
/// </summary>
public sealed record AddCameraRequest(string Name, string Brand, bool Enabled = true, bool NasEnabled = false, string? Moodel = null, string? IPAddress = null, string? Url = null, string? User = null, string? Password = null);
/// <summary>
/// Every member is nullable and defaults to null, so a body can carry any subset of fields. After
/// deserialization an omitted field and an explicit null look the same.
/// </summary>
public sealed record UpdateCameraRequest(string? Name = null, string? Brand = null, bool? Enabled = null, bool? NasEnabled = null, string? Moodel = null, string? IPAddress = null, string? MACAddress = null, string? Url = null, string? User = null, string? Password = null);
/// <summary>
/// Each way of choosing cameras is optional. Ids, Brand, Brands, OnlyOffline and IdsOrBrandQuery
/// can all be absent together, leaving an empty selection.
/// </summary>
public sealed record BulkCameraRequest(IReadOnlyList<Guid>? Ids = null, string? Brand = null, string[]? Brands = null, bool? OnlyOffline = null, string? IdsOrBrandQuery = null);
public sealed record CameraIpRequest(string IPAddress);
public sealed record StorageSummary(int Recording, int Online, double Timebank, string[] Queries, string? Error = null);
public sealed record RecordingPolicy(bool Enabled, string? Error = null);
/// <summary>
/// Each [property:] target puts the attribute on the generated property, where the serializer reads
/// it, rather than on the constructor parameter. The explicit names match what camelCase would give
/// anyway, and Name still gets "name" from the policy. Orders 0 to 4 fix the output as id, name,
/// cameras, grid, updatedAt.
/// </summary>
public sealed record SavedLiveView([property: JsonPropertyName("id"), JsonPropertyOrder(0)] string Id, [property: JsonPropertyOrder(1)] string Name, [property: JsonPropertyName("cameras"), JsonPropertyOrder(2)] Guid[]? Cameras, [property: JsonPropertyName("grid"), JsonPropertyOrder(3)] int[]? Grid, [property: JsonPropertyName("updatedAt"), JsonPropertyOrder(4)] string UpdatedAt);
/// <summary>
/// Pairing and Logs are both nullable, so a response can carry only Error.
/// </summary>
public sealed record ConnectedPhonesResponse(PhonePairing? Pairing, PhoneLog[]? Logs, string? Error = null);
public sealed record PhonePairing(string? Type, string? Url, string? Code, string? CloudUrl = null, string? ExpiresAt = null, string? Device = null, string? LinkedAt = null);
/// <summary>
/// Details is typed object. When reading, it arrives as a JsonElement rather than any specific
/// type. The other orders keep the output in declaration order, starting with "id".
/// </summary>
public sealed record PhoneLog([property: JsonPropertyName("id"), JsonPropertyOrder(0)] Guid Id, [property: JsonPropertyOrder(1)] Guid? Phone, [property: JsonPropertyOrder(2)] string Type, [property: JsonPropertyOrder(3)] string Time, [property: JsonPropertyName("cameraId"), JsonPropertyOrder(4)] Guid? CameraId, [property: JsonPropertyOrder(5)] string? CameraName, [property: JsonPropertyOrder(6)] object? Details);
/// <summary>
/// Gpu has order -2 and every other member has the default order 0. So "gpu" is written first,
/// ahead of "messages", even though it is declared second.
/// </summary>
public sealed record GraphicsReport(string[] Messages, [property: JsonPropertyOrder(-2)] GpuInfo? Gpu, UiRenderReport Ui, DeviceResources Resources, DeviceInfoSnapshot Device);
/// <summary>
/// All members after Supported are optional, so an unsupported GPU can be reported with only
/// Supported false and an Error.
/// </summary>
public sealed record GpuInfo(bool Supported, string? Error = null, string? Name = null, string? Vendor = null, string? DriverVersion = null, string? Provider = null, double? DriverEngineUsage = null, double? DriverMemoryUsage = null, double? NvidiaGpuUsage = null, double? NvidiaMemoryUsage = null, double? NvidiaTemperatureCelsius = null, int? NvidiaPowerUsageWatts = null, IReadOnlyList<GpuEngineUsage>? Engines = null);
public sealed record UiRenderReport(int FramesPerSecond, bool Displayed, IReadOnlyList<string> FrameworkOwners, bool GpuComputeRequired, string CompositionBackend, string RenderActivity, DateTimeOffset MeasuredAt);
/// <summary>
/// All figures are doubles in the units their names give, percent or MiB. Usage holds the
/// SystemUsageSample series alongside the current values.
/// </summary>
public sealed record DeviceResources(double CpuUsagePercent, double MemoryCalculatedPercent, double MemoryQualityPercent, double MemoryManagedApplicationPercent, double MemoryContractedAvailabilityPercent, double MemoryUsedMiB, double MemoryAvailableMiB, double MemoryMiB, double SafeMemoryMiB, double MemoryContractAvailableMiB, IReadOnlyList<SystemUsageSample> Usage);
public sealed record SystemUsageSample(double CpuPercent, double MemoryPercent, DateTimeOffset Time);
/// <summary>
/// MemoryMiB is a long here but a double in DeviceResources, so the same quantity can appear as an
/// integer in one report and a fraction in the other.
/// </summary>
public sealed record DeviceInfoSnapshot(int LogicalCores, int PhysicalCores, long MemoryMiB, string? Type = null, string? Board = null, string? Platform = null, string? Hostname = null, string? OperatingSystem = null);
public sealed record CloudAccountLoginRequest(string Phone, string Email, string Password);
/// <summary>
/// Registry nests a full ConnectedPhonesResponse, so its own pairing and logs appear inside this
/// response next to the top-level Pairing.
/// </summary>
public sealed record CloudPairingResponse(PhonePairing? Pairing, ConnectedPhonesResponse Registry);
/// <summary>
/// TotalCount, Offset and Limit travel alongside Incidents so a caller can tell how many incidents
/// exist beyond this array.
/// </summary>
public sealed record StorageIncidentPage(StorageIncident[] Incidents, int TotalCount, int Offset, int Limit);
public sealed record PortChange(string Name, int Port);

// Each collection shape needs its own entry, which is why several types appear as both List and
// array: one does not cover the other. Entries such as bool? and DateOnly[] let bare values be
// serialized through the context. Dictionary keys of type Guid are written as their string form.
// The context class stays empty because the generator supplies its members, including a Default
// instance. Serializing an unregistered type through this context fails at runtime.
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
