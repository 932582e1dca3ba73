/*
 * Declares request and response records for disks, network storage and interfaces, camera tests
 * and scans, graphics, licensing, system information, time and updates, login, users and recovery.
 * It ends with AgentJson, the source-generated System.Text.Json context that lists the
 * serializable contract types of this namespace, including camera, cloud, export and storage
 * records. Positional records bind through their primary constructors, so a JSON property that is
 * left out takes the parameter's default. Two records add computed get-only properties,
 * IsRemovable and Correct; these are written when serializing and ignored when reading.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// RemovableReason and the two network flags default to "", false and true when absent. A disk that
/// omits them therefore reads as removable, not network storage, and available.
/// </summary>
public sealed record DiskInfo(
    string Id,
    string Name,
    string Model,
    string Serial,
    string Transport,
    long CapacityBytes,
    long UsedBytes,
    long FreeBytes,
    bool SmartHealthy,
    string Partitioning,
    string[] PartitionStyles,
    string CurrentLabel,
    string TargetLabel,
    bool IsRecordingCapable,
    string IneligibleReason,
    IReadOnlyList<DisplayProperty> Details,
    string RemovableReason = "",
    bool IsNetworkStorage = false,
    bool IsNetworkStorageAvailable = true)
{
    /// <summary>
    /// True when RemovableReason is null, empty or only whitespace, and false for any other text.
    /// For example, the default "" or a single space gives true, while any non-blank reason gives
    /// false. As a public getter it is written to JSON as isRemovable but ignored when reading.
    /// </summary>
    public bool IsRemovable => string.IsNullOrWhiteSpace(RemovableReason);
}

/// <summary>
/// Carries both Id and Serial, so a request names a disk by two values rather than one.
/// </summary>
public sealed record DiskIdentity(string Id, string Serial);

/// <summary>
/// Disks is a list of DiskIdentity pairs, and Confirmation travels as a plain string beside Mode
/// and Label.
/// </summary>
public sealed record PrepareDisksRequest(
    string Mode,
    string Label,
    IReadOnlyList<DiskIdentity> Disks,
    string Confirmation);

/// <summary>
/// Percent is an int. CurrentStep sits beside the full PlannedSteps list, so a client can place the
/// current step within the plan.
/// </summary>
public sealed record DiskJobStatus(
    Guid Id,
    string State,
    int Percent,
    string Message,
    DateTimeOffset UpdatedAt,
    string CurrentStep,
    IReadOnlyList<string> PlannedSteps);

/// <summary>
/// Every parameter has a default, so an empty JSON object binds: Enabled is true, Name and
/// AllowedIpAddresses are empty, and Permissions takes the fallback below. The null! only silences
/// the nullable warning on the Permissions default.
/// </summary>
public sealed record NetworkDiskRequest(
    Guid? Id = null,
    bool Enabled = true,
    string Name = "",
    string[] Permissions = null!,
    string AllowedIpAddresses = "")
{
    /// <summary>
    /// Redeclaring Permissions replaces the record's generated property, and its initializer swaps
    /// a null constructor argument for Read, Write and Delete. An explicit empty array stays empty.
    /// A with-expression or object initializer that sets Permissions to null bypasses this fallback
    /// and stores null.
    /// </summary>
    public string[] Permissions { get; init; } = Permissions ?? ["Read", "Write", "Delete"];
}

/// <summary>
/// Sizes are ulong here and in NetworkDiskInfo, unlike the long sizes in DiskInfo and
/// RecordingDisk, so values above long.MaxValue do not fit when converted.
/// </summary>
public sealed record NetworkDiskTestResult(
    bool Reachable,
    ulong TotalBytes,
    ulong FreeBytes,
    bool Writable,
    string Message);

/// <summary>
/// Unlike NetworkDiskRequest, Id is required here and Permissions has no fallback, so a missing
/// permissions property binds to null.
/// </summary>
public sealed record NetworkDiskInfo(
    Guid Id,
    bool Enabled,
    string Name,
    string Protocol,
    string[] Permissions,
    string AllowedIpAddresses,
    bool Mounted,
    ulong TotalBytes,
    ulong FreeBytes,
    string MountPath);

/// <summary>
/// A default parameter value must be a compile-time constant, so NetworkModels.DefaultPublicSubnet
/// is a const. SwitchCapabilities defaults to null, and only the first seven values are needed to
/// construct one.
/// </summary>
public sealed record NetworkInterfaceInfo(
    string Name,
    string AddressText,
    int PrefixLength,
    string State,
    bool IsPrimary,
    bool IsSelected,
    string SubnetText,
    bool Enabled = false,
    bool HasCarrier = false,
    bool Wireless = false,
    bool Supported = true,
    string SupportReason = "",
    string ManufacturerId = "",
    string ManufacturerName = "",
    string DisplayName = "",
    string PublicSubnetText = NetworkModels.DefaultPublicSubnet,
    bool PublicExposureSupported = false,
    string PublicExposureReason = "Not prepared for public internet exposure",
    string ServiceRole = "Closed",
    bool FromCamera = false,
    NetworkSwitchCapabilities? SwitchCapabilities = null);

/// <summary>
/// FramesPerSecond is a double, so fractional rates survive. Path and Codec are plain strings with
/// no fixed set of values here.
/// </summary>
public sealed record CameraTestResult(
    bool Reachable,
    string Path,
    string Codec,
    int Width,
    int Height,
    double FramesPerSecond,
    string Message);

/// <summary>
/// All three fields have defaults, so an empty JSON body binds to Interface "", CameraUsername
/// "admin" and CameraPassword "".
/// </summary>
public sealed record CameraScanRequest(
    string Interface = "",
    string CameraUsername = "admin",
    string CameraPassword = "");

/// <summary>
/// Has the same credential defaults as CameraScanRequest, but Address has no default, so a JSON
/// body without address binds it to null.
/// </summary>
public sealed record ScanPreviewRequest(
    string Address,
    string Username = "admin",
    string Password = "");

/// <summary>
/// DownloadUrl is a Uri and serializes as its string form, while ServerTime and TimeOffset travel
/// beside CreatedAt.
/// </summary>
public sealed record SupportLogsResponse(
    Uri DownloadUrl,
    DateTimeOffset CreatedAt,
    DateTimeOffset ServerTime,
    TimeSpan TimeOffset,
    long SizeBytes);

/// <summary>
/// Gpus reuses the GpuInfo record. OpenGlAvailable is a flag separate from the OpenGL and GLSL
/// version strings.
/// </summary>
public sealed record GraphicsReport(
    string Renderer,
    string RequestedRenderer,
    string Reason,
    string RealBackend,
    string OpenGlVersion,
    string GlslVersion,
    string Vendor,
    string GpuName,
    string DriverVersion,
    IReadOnlyList<GpuInfo> Gpus,
    string PrimaryGpuCategory,
    string PrimaryDriverState,
    string ViewportMode,
    string SelectedAdapter,
    bool OpenGlAvailable,
    DateTimeOffset UpdatedAt);

/// <summary>
/// Probed against Total gives scan progress; for example, Probed 64 of Total 256 is a quarter done.
/// Found holds full CameraInfo records, and Iface defaults to empty.
/// </summary>
public sealed record CameraScanStatus(
    int Probed,
    int Total,
    IReadOnlyList<CameraInfo> Found,
    string State,
    string Iface = "");

/// <summary>
/// Only RecordingStartedAt and LastAccountSyncAt are nullable, so they are the only fields here
/// that can be null; every count, byte total and percent always carries a value.
/// </summary>
public sealed record LicenseSummary(
    bool StrategicQuotaActive,
    bool LicenseActive,
    string Reason,
    int CameraLimit,
    int ConfiguredCameraCount,
    long QuotaBudgetBytes,
    long QuotaAssignedBytes,
    double QuotaPercent,
    string PlanSlug,
    DateTimeOffset? RecordingStartedAt,
    DateTimeOffset? LastAccountSyncAt);

/// <summary>Product identity and the local, non-secret hardware inventory.</summary>
public sealed record SystemInfo(
    string ProductName,
    string Version,
    string Platform,
    int WebPort,
    int StreamPort,
    string ConfigurationDirectory,
    string RecordingDirectory,
    string ClockSource,
    bool ClockSynchronized,
    string SynchronizationState,
    string MachineId = "",
    DateTimeOffset? LastKnownTimeUtc = null,
    string PowerCapability = "unknown",
    bool PowerAutomationSupported = false,
    string HardwareProfile = "Detecting…",
    string ServiceState = "Checking",
    string CloudRelayState = "Unavailable",
    string UpdateState = "Checking",
    bool UpdateAvailable = false,
    string UpdateInstallMode = "unsupported",
    string UpdateRecoveryState = "Normal",
    string UpdateRecoveryReason = "",
    string UpdateBundleSha256 = "",
    DateTimeOffset? LastUpdateCheck = null,
    string BootChain = "direct",
    int CurrentSlot = 0,
    string DesiredSlot = "unknown",
    DateTimeOffset? LastBootSuccessful = null,
    string BootRecoveryState = "Normal");

/// <summary>
/// Live service health plus the real clock quality. NTP can make the wall clock
/// correct while PTP still reports unlocked; both facts are rendered separately.
/// </summary>
public sealed record SystemTimeStatus(
    string Source,
    bool Synchronized,
    bool NtpSynchronized,
    bool TimedateAvailable,
    bool PtpActive,
    bool PtpLocked,
    string ServicePrimary,
    string ServiceFallback,
    string ServicePtp,
    string ComparedSources,
    string CompareLocalOffset,
    string ComparePtpTimeDiff,
    string ComparePtpClockDiff,
    string CompareLastMeasurement,
    string CompareMaximumError,
    string CheckedAt,
    string CompareState)
{
    /// <summary>
    /// Uses an ordinal, case-sensitive comparison with
    /// AutomaticTimeSynchronizer.CompareStateCorrect, so a null CompareState, or one that differs
    /// only in case, gives false. It is written to JSON as correct and not read back.
    /// </summary>
    public bool Correct =>
        string.Equals(CompareState, AutomaticTimeSynchronizer.CompareStateCorrect, StringComparison.Ordinal);
}

/// <summary>
/// Repeats the update and boot fields of SystemInfo with the same defaults, so both records report
/// unset values the same way.
/// </summary>
public sealed record SystemUpdateStatus(
    string State,
    bool Available,
    string InstallMode,
    string RecoveryState,
    string RecoveryReason,
    string BundleSha256,
    DateTimeOffset? LastCheckedAt,
    string BootChain = "direct",
    int CurrentSlot = 0,
    string DesiredSlot = "unknown",
    DateTimeOffset? LastBootSuccessful = null,
    string BootRecoveryState = "Normal");

/// <summary>
/// DateTimeOffset keeps the sender's offset alongside the instant.
/// </summary>
public sealed record SystemTimeRequest(DateTimeOffset Time);

/// <summary>
/// Username, Password and Recovery are required constructor values, and the three profile fields
/// default to empty strings.
/// </summary>
public sealed record CompleteSetupRequest(
    string Username,
    string Password,
    string Recovery,
    string FullName = "",
    string PhoneCountryCode = "",
    string PhoneNumber = "");

public sealed record LoginRequest(string Username, string Password);

/// <summary>Signed, one-use authority to restart or remove non-essential system parts.</summary>
public sealed record PowerRequest(string Action, string Authorization);

/// <summary>Signed, one-use authority for destructive device recovery actions.</summary>
public sealed record FactoryResetRequest(
    string Action = "reset-retain-recordings",
    string Authorization = "");

/// <summary>
/// FullName and NewUser default to empty and false, so a response built with only a session still
/// serializes all three fields.
/// </summary>
public sealed record LoginResponse(GuiSessionView Session, string FullName = "", bool NewUser = false);

/// <summary>
/// Logout also returns a GuiSessionView rather than an empty body.
/// </summary>
public sealed record LogoutResponse(GuiSessionView Session);

// User administration provides usernames only; session credentials never belong
// in UserInfo or any other collection enumerable through this API.
public sealed record UserInfo(
    Guid Id,
    string Username,
    string Role,
    UserFeatures Features,
    bool Active,
    string FullName = "",
    string PhoneCountryCode = "",
    string PhoneNumber = "");

/// <summary>
/// Holds four independent flags, and the record's value equality compares all four.
/// </summary>
public sealed record UserFeatures(bool Live, bool Playback, bool Export, bool Settings)
{
    /// <summary>
    /// A single instance, created once and returned on every read; a with-expression yields a copy
    /// and leaves it unchanged. Being static, it is not part of the JSON.
    /// </summary>
    public static UserFeatures Allowed { get; } = new(true, true, true, true);
}

/// <summary>
/// Unlike UserInfo, this request has no Role or Active, and Features must be supplied.
/// </summary>
public sealed record CreateUserRequest(
    string Username,
    string Password,
    UserFeatures Features,
    string FullName = "",
    string PhoneCountryCode = "",
    string PhoneNumber = "");

/// <summary>
/// Password is nullable here, whereas CreateUserRequest requires one, and Active is also set
/// through this request.
/// </summary>
public sealed record UpdateUserRequest(
    string Username,
    string? Password,
    UserFeatures Features,
    bool Active,
    string FullName = "",
    string PhoneCountryCode = "",
    string PhoneNumber = "");

public sealed record ChangePasswordRequest(string CurrentPassword, string NewPassword);

public sealed record RecoveryChallengeResponse(string Nonce);

/// <summary>
/// Nonce has the same name and type as RecoveryChallengeResponse.Nonce, and Response, Recovery and
/// NewPassword travel with it in one request.
/// </summary>
public sealed record RecoveryResetRequest(string Nonce, string Response, string Recovery, string NewPassword);

/// <summary>
/// Signed manufacturer authorization for the deliberately offline recovery
/// fallback. The fixed Boolean is included in the signed message; device
/// credentials never pass through this service.
/// </summary>
public sealed record OnlineRecoveryRequest(bool ConfirmOldRecoveryInvalid, string Authorization);

/// <summary>
/// Authenticated cloud request asking the cloud plan to sign a specific
/// device's one-use administrator recovery authorization.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(bool ConfirmOldRecoveryInvalid);

/// <summary>One-use administrator recovery issued by the cloud service.</summary>
public sealed record OnlineRecoveryCloudResponse(
    string RequestId,
    string DeviceSerial,
    string AccountUserId,
    string Nonce,
    string ChallengeSignature,
    DateTimeOffset IssuedAt,
    DateTimeOffset ExpiresAt,
    bool ConfirmOldRecoveryInvalid);

/// <summary>Returned only by the explicit cloud recovery path.</summary>
public sealed record OnlineRecoveryResponse(string NewRecovery, string Username = "admin");

/// <summary>
/// A single string wrapped in a JSON object, written as message under the camelCase policy.
/// </summary>
public sealed record ApiMessage(string Message);

// Source-generated serializer context; partial lets the generator add the metadata. CamelCase maps
// CameraId to cameraId, and with these options case-insensitive matching stays off, so incoming
// JSON must use those names. Each listed type, and any type reachable from its properties, gets
// metadata. List<T> and T[] are separate entries, so a new collection shape needs its own
// attribute.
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
[JsonSerializable(typeof(TimeModeSetting))]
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
