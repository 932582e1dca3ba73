/*
 * Declares immutable positional record types that carry settings, commands and status snapshots
 * between the device agent and its callers, covering disks, exports, network adapters, cameras,
 * users, cloud, storage, analytics, alarms and ports. None of them holds logic. Each
 * primary-constructor parameter becomes an init-only property, and equality compares members by
 * value. Array, list and dictionary members are compared by reference, and the objects they point
 * to can still be changed. Larger types are built by nesting smaller ones: StorageLedger holds
 * RecordingDisk and CameraStorageStatus arrays, and CloudStatus holds CloudQueueStatus and
 * CloudNotice values.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// Eligibility is spread over IsSystem, IsBlank, HasUsableContent, AllowedForSecondary and
/// EligibilityReason, and nothing here keeps them consistent. FileSystem is the only defaulted
/// parameter, so it must stay last, and a new member placed before it breaks every positional
/// caller. Two DiskInfo values whose Partitions arrays hold the same names are still unequal unless
/// they share one array instance.
/// </summary>
public record DiskInfo(
    string Name,
    string Serial,
    string Model,
    long SizeBytes,
    string Bus,
    string Transport,
    bool IsRemovable,
    bool IsSystem,
    bool IsBlank,
    bool HasUsableContent,
    string[] Partitions,
    string PowerState,
    bool AllowedForSecondary,
    string EligibilityReason,
    string FileSystem = "");

/// <summary>
/// Free is nullable, so unknown free space can be told apart from a partition that is full at 0.
/// Mounted defaults to false when a caller leaves it out.
/// </summary>
public record UsbPartition(
    string Name,
    string Label,
    string FileSystem,
    long Size,
    long? Free,
    bool Mounted = false);

/// <summary>
/// Picks disks by serial only, while DiskIdentity pairs a serial with a device name. The phrase
/// travels with the serials so that both reach the handler together.
/// </summary>
public record PrepareDisksRequest(
    string ConfirmPhrase,
    string[] DiskSerials);

public record DiskIdentity(string Name, string Serial);

/// <summary>
/// StartedAt and CompletedAt are strings rather than DateTime, so no parsing or time-zone
/// conversion happens in this type. Progress is a plain int with no range enforced here.
/// </summary>
public record DiskJobStatus(
    string JobId,
    string State,
    int Progress,
    string Step,
    string Error,
    string StartedAt,
    string CompletedAt);

public record NetworkDiskRequest(string ShareName);

/// <summary>
/// Reachability, write access and reachability after the write are three separate flags, so a share
/// can pass the first check and fail a later one. The byte totals are stored next to them without
/// any check that Used plus Free equals Total.
/// </summary>
public record NetworkDiskTestResult(
    bool ReachableOverSmb,
    bool WriteAccessOk,
    bool StillReachableAfterOperations,
    string ErrorDetail,
    long TotalBytes, long UsedBytes, long FreeBytes);

public record NetworkDiskInfo(
    string DisplayName,
    long TotalBytes, long UsedBytes, long FreeBytes,
    bool Available,
    bool AllowedForSecondary,
    string ServerHost,
    string ServerAddress,
    string ShareName,
    string DisplayUrl,
    string Warning);

/// <summary>
/// A single interface can report several addresses per family, so Ipv4 and Ipv6 are arrays and not
/// single strings.
/// </summary>
public record NetworkInterfaceInfo(int Index, string Name, string Mac,
    string[] Ipv4, string[] Ipv6, bool Up);

/// <summary>
/// RtspUrlMasked defaults to an empty string, so results built without it still have a non-null
/// value.
/// </summary>
public record CameraTestResult(string Status, string Detail, int DurationMs,
    string RtspUrlMasked = "");

/// <summary>
/// Only the credentials must be given, and both may be null. For example, new
/// CameraScanRequest(null, null) has Http, Rtsp and ProbeOpenPorts set to true and Onvif and
/// OtherPorts set to false.
/// </summary>
public record CameraScanRequest(
    string? Username,
    string? Password,
    bool Http = true,
    bool Rtsp = true,
    bool Onvif = false,
    bool OtherPorts = false,
    bool ProbeOpenPorts = true);

public record ScanPreviewRequest(
    string StreamUrl,
    string? Username,
    string? Password);

/// <summary>
/// Count and TotalBytes are stored separately from Files. Nothing here ties Count to Files.Length
/// or TotalBytes to a sum over the files.
/// </summary>
public record SupportLogsResponse(
    int Count,
    long TotalBytes,
    string GeneratedAt,
    SupportLogFile[] Files);

/// <summary>
/// Detection fields are nullable so that an absent vendor or driver stays null instead of an empty
/// string. ErrorClass and Exit are required. Gpus holds one RenderGpu entry per adapter that was
/// found.
/// </summary>
public record GraphicsReport(
    string Timestamp,
    string Factory,
    string? RenderFactory,
    string? RenderAdapter,
    string? Gpu0Vendor,
    string? Gpu0Renderer,
    string? LibGlVendor,
    string? LibEglVendor,
    string? NvidiaDriver,
    bool GlMatchedAdapter,
    string ErrorClass,
    int Exit,
    RenderGpu[] Gpus);

/// <summary>
/// The counters are independent ints. For example, Scanned can be less than Total while a scan
/// runs, and Found, Imported and SkippedDuplicates are each set on their own. LogLines is an array,
/// so equality between two statuses compares the array reference.
/// </summary>
public record CameraScanStatus(
    string Status,
    int Scanned,
    int Total,
    string StartedAt,
    string CompletedAt,
    int Found,
    int Imported,
    int CandidatesFound,
    int DevicesFound,
    int SkippedDuplicates,
    string Error,
    string[] LogLines);

public record LicenseSummary(
    string LicenseType,
    string Plan,
    bool CloudConnect,
    bool Customized,
    string WelcomeEmail,
    bool PartnerLicense,
    bool PartnerActivationRequired);

/// <summary>
/// DeviceProfile defaults to null, which lets callers leave it out.
/// </summary>
public record SystemInfo(
    int ChannelTotal,
    int MaxChannelCount,
    bool DistributedDeployment,
    DeviceProfile? DeviceProfile = null);

/// <summary>
/// AutoSync, NtpActive and SntpEnabled are reported as separate flags, with a server string for
/// each protocol.
/// </summary>
public record SystemTimeStatus(
    string TimeZone,
    string LocalTime,
    string UtcTime,
    bool AutoSync,
    bool NtpActive,
    bool SntpEnabled,
    string NtpServer,
    string SntpServer,
    string UpdatedAt,
    string Error);

/// <summary>
/// MelbeliaUpdateUrl is the only defaulted member, an empty string, and must stay last in the list.
/// </summary>
public record SystemUpdateStatus(
    string AvailableVersion,
    string AvailableMelbeliaVersion,
    string CheckedAt,
    string InstalledAt,
    string DownloadedAt,
    string RollbackAvailableVersion,
    string Status,
    string Error,
    string ManifestUrl,
    string MelbeliaUpdateUrl = "");
/// <summary>
/// Carries only an NTP server, although SystemTimeStatus reports both NtpServer and SntpServer.
/// </summary>
public record SystemTimeRequest(string TimeZone, string LocalTime, bool AutoSync, string NtpServer);
/// <summary>
/// RecoveryPassword is nullable and separate from Encrypt, so nothing in the type requires a
/// password when Encrypt is true.
/// </summary>
public record CompleteSetupRequest(string ConfirmPhrase, bool Encrypt, string? RecoveryPassword);
public record LoginRequest(string Username, string Password);

public record PowerRequest(string ConfirmPhrase);
public record FactoryResetRequest(string ConfirmPhrase);

/// <summary>
/// ExpiresAt is a string, and the full user record is embedded so one response carries both the
/// token and the identity.
/// </summary>
public record LoginResponse(string Token, string ExpiresAt, UserInfo User);
public record LogoutResponse(bool LoggedOut);
/// <summary>
/// CreatedAt is a string while LastLoginAt is a nullable DateTime, so the two timestamps use
/// different forms. Language defaults to UserLanguages.Default, which must be a compile-time
/// constant to be legal as a default. Features may be null.
/// </summary>
public record UserInfo(
    string Id,
    string Username,
    string Role,
    bool IsSystem,
    string? Email,
    string CreatedAt,
    DateTime? LastLoginAt,
    UserFeatures? Features,
    string Language = Gallenia.Device.Api.UserLanguages.Default);

/// <summary>
/// Holds one flag per feature area with no defaults, so each construction must pass every flag in
/// order. Swapping two adjacent bool arguments still compiles and silently grants the wrong
/// feature. Named arguments or a with-expression on an existing value avoid that risk.
/// </summary>
public record UserFeatures(
    bool CameraManagement,
    bool ApplicationUpdates,
    bool AutoUpdateEnabled,
    bool OfflineInstall,
    bool OperatorNotifications,
    bool ReportsViewExport,
    bool IncidentImages,
    bool MotionSettings,
    bool AlarmSettings,
    bool StorageSettings,
    bool NetworkWifi,
    bool NetworkForwarding,
    bool NetworkVpn,
    bool NetworkSharing,
    bool DateTimeTimezone,
    bool MobileAppApi,
    bool DeveloperApi,
    bool DataExport,
    bool RemovableMediaExport,
    bool PortableDiskExport,
    bool RtcSettings,
    bool Notifications,
    bool MelbeliaAssistant,
    bool DeviceCloud,
    bool AnalyticsSettings,
    bool AnalyticsSemanticSearch,
    bool AnalyticsEvents,
    bool AnalyticsFaces,
    bool AnalyticsPlates);
/// <summary>
/// Features is nullable, so a user can be created without any explicit feature flags.
/// </summary>
public record CreateUserRequest(string Username, string Role, string Password, string? Email, UserFeatures? Features);
/// <summary>
/// Every member is nullable, which lets a caller send only the members it sets. This type gives
/// null no meaning of its own.
/// </summary>
public record UpdateUserRequest(string? Role, bool? Disabled, string? Email, string? Password, UserFeatures? Features);
public record ChangePasswordRequest(string CurrentPassword, string NewPassword);
public record RecoveryChallengeResponse(string ChallengeId);
public record RecoveryResetRequest(string ChallengeId, string Answer, string NewPassword);

/// <summary>
/// Answer and VerificationCode are both nullable, so either proof may be sent. NewPassword and Code
/// are required.
/// </summary>
public record OnlineRecoveryRequest(string ChallengeId, string? Answer, string? VerificationCode,
    string NewPassword, string Code);
public record OnlineRecoveryCloudRequest(string ChallengeId, string? DeviceSecret);
public record OnlineRecoveryCloudResponse(string Email, string SentAt, string ExpiresAt);
public record OnlineRecoveryResponse(string Message);
public record ApiMessage(string Message);

/// <summary>
/// Exposes HasPassword but holds no password member, so the stored password is never part of this
/// record. BackupConnectionKind defaults to an empty string and must stay last. Failures is an
/// array and compares by reference.
/// </summary>
public record CameraInfo(
    Guid Id,
    string Name,
    string Model,
    string Brand,
    string Username,
    bool HasPassword,
    bool RecordEnabled,
    bool ManualStop,
    string ConnectionKind,
    int Channel,
    string Status,
    string RecorderStatus,
    string LastTest,
    string LastSeen,
    string LastError,
    string UpdatedAt,
    string Group,
    bool Pinned,
    bool PtzEnabled,
    int HttpPort,
    int RtspPort,
    string LastVerifiedAudit,
    string[] Failures,
    string ConnectionWarning,
    int SubRtspPort,
    string BackupRtspUrl,
    string BackupConnectionKind = "");

public record AddCameraRequest(
    string Ip,
    string Username,
    string Password,
    string Name = "",
    string ProfileToken = "",
    string StreamUri = "",
    string DiscoveryUuid = "",
    bool Adopt = true,
    int Channel = 0,
    string BackupUrl = "");

/// <summary>
/// Ip is nullable, so discovery can be asked for without an address.
/// </summary>
public record NvrDiscoverRequest(string? Ip, string Username, string Password);
public record NvrDiscoverResponse(
    bool NvrDetected,
    string Brand,
    string Model,
    int ChannelCount,
    int RtspPort,
    string RtspScheme,
    bool RtspProbed,
    string Source,
    string ConnectionKind);
/// <summary>
/// RtspScheme is nullable. ConnectionKind defaults to an empty string and AdoptOnly to false, and
/// both must stay at the end of the list.
/// </summary>
public record NvrImportRequest(
    string Ip,
    string Username,
    string Password,
    int RtspPort,
    int ChannelCount,
    string? RtspScheme,
    string ConnectionKind = "",
    bool AdoptOnly = false);
/// <summary>
/// Name, ConnectionKind, RecordEnabled, ManualStop and Username are non-nullable and always sent.
/// Every later member is nullable. Only BackupConnectionKind has a default, so positional callers
/// must still pass all the members before it.
/// </summary>
public record UpdateCameraRequest(
    string Name,
    string ConnectionKind,
    bool RecordEnabled,
    bool ManualStop,
    string Username,
    string? Password,
    string? Group,
    string? StreamUri,
    int? Channel,
    bool? Pinned,
    bool? PtzEnabled,
    string[]? Failures,
    int? RtspPort,
    string? Ip,
    int? HttpPort,
    string? LastVerifiedAudit,
    string? BackupRtspUrl,
    string? BackupConnectionKind = null);

/// <summary>
/// Action is a free string and the handler chooses its meaning. Group, ConnectionKind and Pinned
/// are nullable so one shape serves actions that need only some of them.
/// </summary>
public record BulkCameraRequest(
    Guid[] Ids,
    string Action,
    string? Group,
    string? ConnectionKind,
    bool? Pinned);

public record CameraIpRequest(string Ip);

/// <summary>
/// Carries overall, per-camera and per-disk byte figures side by side. Nothing here checks that
/// they agree, for example that UsedBytes plus FreeBytes equals TotalBytes. EffectiveMode may be
/// null.
/// </summary>
public record StorageSummary(
    int CameraCount,
    long TotalBytes,
    long UsedBytes,
    long FreeBytes,
    int RetentionDays,
    bool HasSpaceRetention,
    int SpaceRetentionPercent,
    string? EffectiveMode,
    string RecordingDir,
    long CameraUsageBytes,
    long DiskUsedBytes,
    long DiskFreeBytes);

/// <summary>
/// SpaceRetentionPercent and StorageAlertThresholdPercent are plain ints, and no 0–100 range is
/// enforced by this type.
/// </summary>
public record RecordingPolicy(
    int RetentionDays,
    bool HasSpaceRetention,
    int SpaceRetentionPercent,
    bool EmailAlerts,
    bool StorageAlerts,
    int StorageAlertThresholdPercent);
/// <summary>
/// Order and GridSize are plain ints, and CameraIds is an array compared by reference.
/// </summary>
public record SavedLiveView(
    Guid Id,
    string Name,
    Guid[] CameraIds,
    bool ShowLabels,
    bool CompactLabels,
    int GridSize,
    int Order,
    string LinkKind,
    bool LinkEnabled,
    int LinkIntervalSeconds,
    DateTime CreatedAt,
    DateTime UpdatedAt);
/// <summary>
/// MobilePairingOffer and MobilePairing come from Gallenia.Device.Core and are not registered in
/// AgentJson. Their serializer metadata exists only because this record reaches them.
/// </summary>
public record ConnectedPhonesResponse(string Status, int ActiveConnections, Gallenia.Device.Core.MobilePairingOffer? PairingOffer, Gallenia.Device.Core.MobilePairing[] Devices);

/// <summary>
/// Carries the bearer token together with the address, port and hostname a phone needs to reach the
/// API.
/// </summary>
public record PhonePairing(string PairingId, string Code, string BearerToken, string IpAddress,
    int ApiPort, string Hostname);

/// <summary>
/// Timestamp is a string, while ReceivedAt is a DateTime, so the record holds two separate times
/// for one entry.
/// </summary>
public record PhoneLog(string Id, string PairingId, string DeviceId, string? DeviceName, string Timestamp,
    string Severity, string EventType, string Message, string? Screen, string? AppVersion,
    string? Platform, string? Details, DateTime ReceivedAt);

/// <summary>
/// No end time is stored; the end is Start plus Duration. For example, a segment starting at
/// 10:00:00 with a 00:05:00 duration runs to 10:05:00.
/// </summary>
public record PlaybackSegment(string Path, DateTime Start, TimeSpan Duration, long SizeBytes);
/// <summary>
/// All video members are defaulted: both features off, both camera id lists null, both all-cameras
/// flags false and both retention values 0. A camera list and its all-cameras flag are separate
/// members, and the type does not decide which one wins.
/// </summary>
public record CloudConnectionSettings(
    string Provider,
    string Endpoint,
    bool Enabled,
    bool UploadEvents,
    bool HandleCommands,
    bool ConfigurationBackup,
    bool HealthReport,
    bool BackgroundSync,
    bool VideoBackup = false,
    bool VideoStreaming = false,
    Guid[]? VideoBackupCameraIds = null,
    Guid[]? VideoStreamingCameraIds = null,
    bool VideoBackupAllCameras = false,
    bool VideoStreamingAllCameras = false,
    int VideoBackupRetentionPercent = 0,
    int VideoBackupRetentionDays = 0);

/// <summary>
/// ExceedsProcessCapacity defaults to false and must stay last. Measured and required rates are
/// doubles with no unit conversion here.
/// </summary>
public record CloudSpeedRecommendation(
    double UploadMbps,
    double DownloadMbps,
    double RequiredUploadMbps,
    double RequiredDownloadMbps,
    int RecommendedConcurrentStreams,
    int MaxConcurrentStreams,
    string RecommendedUploadQuality,
    string RecommendedStreamQuality,
    string Decision,
    string Reason,
    DateTime MeasuredAt,
    bool ExceedsProcessCapacity = false);

public record CloudRecordingSegment(Guid CameraId, DateTime StartsAt, DateTime EndsAt, string FileName);
public record CloudQueueStatus(int Pending, int Uploading, int Failed, int Completed, long PendingBytes);
public record CloudSpoolEntry(Guid EventId, Guid IdempotencyKey, DateTime CreatedAt, int Attempts);
/// <summary>
/// The timestamps are nullable so that an event that never happened stays null instead of
/// DateTime.MinValue. Queue counters and non-blocking notices are nested in their own records.
/// </summary>
public record CloudStatus(
    bool Enabled,
    bool MockMode,
    bool Connected,
    string Provider,
    string? ProviderName,
    CloudQueueStatus Queue,
    DateTime? LastHeartbeatAt,
    string LastError,
    bool DeviceRegistered,
    string? RegistryMessage,
    long MachineRegistryUpdateKbps,
    int RegistrationResetCount,
    DateTime? LastSuccessAt,
    DateTime? LastErrorAt,
    string LastErrorCode,
    int ConsecutiveFailures,
    int ReconnectDelaySeconds,
    DateTime? NextRetryAt,
    bool CamerasDataSent,
    bool VideoBackupEnabled,
    bool StreamingEnabled,
    DateTime? LastConfigSyncAt,
    DateTime? LastCameraListSyncAt,
    DateTime? LastPairingRefreshAt,
    DateTime? LastHealthReportAt,
    DateTime? LastRemoteCommandAt,
    CloudNotice[] NonBlockingErrors);

public record CloudNotice(string Area, DateTime At, string Code, string Message);
/// <summary>
/// Only Connected and LastError are required. Every other member defaults to null.
/// </summary>
public record CloudOwner(
    bool Connected,
    string LastError,
    string? Email = null,
    string? CompanyName = null,
    DateTime? ConnectedAt = null,
    DateTime? LastRenewedAt = null,
    DateTime? OtpSentAt = null);
/// <summary>
/// Password and VerificationCode are both nullable, so a login step can carry either one.
/// </summary>
public record CloudAccountLoginRequest(string Email, string? Password, string? VerificationCode);
public record CloudPlan(Guid PlanId, Guid SiteId, string PlanName, string Provider, int IncludedCameras, int CurrentCameras, int ActiveStreamSessions);
public record CloudCameraUsage(Guid CameraId, string Name, long BytesThisMonth);
/// <summary>
/// CameraIds defaults to null, which lets a caller leave the camera selection out.
/// </summary>
public record ExportRequest(DateTime StartsAt, DateTime EndsAt, Guid[]? CameraIds = null);
/// <summary>
/// Job is nullable because a USB observation may have no export job attached.
/// </summary>
public record UsbEvent(string Name, string? FileSystem, bool Trusted, DateTime ObservedAt, ExportJob? Job);
/// <summary>
/// The nine leading members are required and the rest are defaulted. RetainUntil defaults to
/// default(DateTime), which is DateTime.MinValue with Unspecified kind, not a real retention time.
/// </summary>
public record ExportJob(
    Guid Id,
    string DestinationKind,
    long DestinationTotalBytes,
    long DestinationFreeBytes,
    bool RequiredFormat,
    bool Touched,
    string Name,
    string Status,
    int Progress,
    long TotalBytes = 0,
    long CopiedBytes = 0,
    string? Manifest = null,
    string? CurrentCamera = null,
    Guid[]? CameraIds = null,
    bool RequireCompleteData = false,
    string Error = "",
    DateTime RetainUntil = default);
/// <summary>
/// ExFat, Ntfs and Fat32 are separate strings, one per file system, rather than a single
/// collection. FormatWarnings and Partitions are arrays compared by reference.
/// </summary>
public record ExportDestination(
    bool Available,
    string Kind,
    bool Supported,
    bool AlreadyUsed,
    bool RequiresFormat,
    string ExFat,
    string Ntfs,
    string Fat32,
    UsbPartition[] Partitions,
    bool CanFormat,
    string[] FormatWarnings);

/// <summary>
/// Only Enabled and BotToken are required. For example, new MelbeliaSettings(true, token) gets
/// HostnameAliases "melbelia", StatusIntervalMinutes 30 and all four notification flags set to
/// true.
/// </summary>
public record MelbeliaSettings(
    bool Enabled,
    string BotToken,
    string HostnameAliases = "melbelia",
    int StatusIntervalMinutes = 30,
    bool StatusNotifications = true,
    bool MotionDetectionNotifications = true,
    bool LicenseAlertNotifications = true,
    bool CloudStateNotifications = true);

public record CameraRecordingStats(
    Guid CameraId,
    string Name,
    string State,
    int FileCount,
    long TotalBytes,
    string OldestUtc,
    string NewestUtc
);

/// <summary>
/// Supported, ErrorCode and Message travel with the identity fields, so a failed lookup can return
/// empty identity strings plus a reason.
/// </summary>
public record CameraDeviceInfo(
    bool Supported,
    string Manufacturer,
    string Model,
    string FirmwareVersion,
    string SerialNumber,
    string HardwareId,
    string ErrorCode,
    string Message);

public record CatalogBrand(string Id, string Name, string CountryCode);
/// <summary>
/// BrandId is a string that matches CatalogBrand.Id. The type itself does not enforce that link.
/// </summary>
public record CatalogModel(string Id, string BrandId, string Name, string Type, int RtspPort);

public record CameraOrientation(string Mode);

public record CameraStreamInfo(
    int Index,
    string Role,
    int Width,
    int Height,
    int FpsNominal,
    bool Primary,
    bool Reachable,
    string Detail);

/// <summary>
/// MaxStreams is stored separately from Streams, so its value need not equal Streams.Length.
/// </summary>
public record CameraStreamsResponse(Guid CameraId, int MaxStreams, CameraStreamInfo[] Streams);
/// <summary>
/// Picks a stream by its Index, the same value as CameraStreamInfo.Index.
/// </summary>
public record CameraStreamsRequest(Guid CameraId, int Index);

public record CameraPtzInfo(bool Supported, bool Moving, bool Dirty, bool Operating, CameraPtzPreset[] Presets);

/// <summary>
/// Pan, Tilt and Zoom sit next to a Stop flag, and no range is enforced on the floats here.
/// </summary>
public record CameraPtzMove(bool Stop, float Pan, float Tilt, float Zoom);

public record CameraPtzPreset(string Token, string Name);
/// <summary>
/// Token matches CameraPtzPreset.Token.
/// </summary>
public record CameraPtzPresetRequest(string Token);

public record CameraAudioInfo(bool Supported, bool Enabled);

/// <summary>
/// The counters are ints, each set on its own, with no relation enforced, for example between Faces
/// and FacesIdentified.
/// </summary>
public record AnalyticsStatus(
    bool Supported,
    bool Enabled,
    bool RuleConfigurationSupported,
    bool LogicalChannelSupported,
    bool Running,
    int FrameChecks,
    int DetectionsTotal,
    int EventsTotal,
    int Persons,
    int Vehicles,
    int Faces,
    int FacesIdentified,
    int LicensePlates,
    string Error);

public record AnalyticsFaceSample(long MediaId, int SequenceInBatch);
/// <summary>
/// A CRC-32 is a 32-bit unsigned value, so ChecksumCrc32 as an int cannot hold values above
/// int.MaxValue as positive numbers. ObservedUtc is a DateTimeOffset and keeps its offset.
/// </summary>
public record AnalyticsFrameEvidence(
    long MediaId,
    int SequenceInBatch,
    long FrameSentAtMs,
    DateTimeOffset ObservedUtc,
    int ChecksumCrc32);

/// <summary>
/// The three frame-evidence members default to null and the plate fields default to empty strings.
/// Events without a plate or frame evidence can leave them out.
/// </summary>
public record AnalyticsEventDetail(
    long Id,
    Guid CameraId,
    int Channel,
    string Rule,
    string Person,
    DateTime StartedAt,
    DateTime EndedAt,
    long FirstSquare,
    long BestSquare,
    long LastSquare,
    AnalyticsFrameEvidence? FirstFrame = null,
    AnalyticsFrameEvidence? BestFrame = null,
    AnalyticsFrameEvidence? LastFrame = null,
    string PlateNumber = "",
    string PlateCountry = "");
/// <summary>
/// Stores both absolute playback times and millisecond offsets. The record does not derive either
/// one from the other.
/// </summary>
public record AnalyticsEventPlayback(
    long EventId,
    Guid CameraId,
    DateTime EventStartedAt,
    DateTime EventEndedAt,
    DateTime PlaybackStartsAt,
    DateTime PlaybackEndsAt,
    long PlaybackStartOffsetMs,
    long PlaybackEndOffsetMs);
public partial record AnalyticsPerson(
    long Id,
    string Name,
    bool Active,
    string CreatedAt,
    AnalyticsFaceSample? Sample = null,
    string Type = Gallenia.Device.Contracts.AnalyticsPerson.TypePerson,
    string PlateNumber = "",
    string PlateCountry = "");

/// <summary>
/// Only Name is required. Type and the plate fields default to null, unlike AnalyticsPerson, which
/// gives them non-null defaults.
/// </summary>
public record AnalyticsPersonRequest(string Name, string? Type = null, string? PlateNumber = null,
    string? PlateCountry = null);

public record AnalyticsEnrollRequest(bool FolderCapture = false, bool ForceReplace = false);

/// <summary>
/// MinutesByCamera defaults to null. Being a Dictionary, its contents can be changed after
/// construction even though the record's properties cannot be reassigned.
/// </summary>
public record AttendanceRow(int Day, string FirstSeen, string LastSeen,
    Dictionary<string, int>? MinutesByCamera = null);

public record AnalyticsChannelsRequest(Guid[] CameraIds);

public record CloudPairingResponse(string CloudTenantId, string CloudSiteId, string CloudDeviceId);

/// <summary>
/// SheetRow defaults to 0 and must stay last. Password is nullable.
/// </summary>
public record AlertSettings(
    bool EmailEnabled, string Smtp, string From, string To, string Username, string? Password, bool UseTls,
    int SheetRow = 0);
public record AlertHistory(Guid Id, string Kind, string Recipient, string Status, string Error, DateTime AttemptedAt);

/// <summary>
/// SelectedCameraIds is typed as IReadOnlyList, which offers no methods to change the list through
/// this property.
/// </summary>
public record AlarmSettings(IReadOnlyList<Guid> SelectedCameraIds);
public record AlarmArmState(DateTime? ArmedAt, int CycleCount, string FileName);

/// <summary>
/// ElapsedMsSinceLastEvent is nullable alongside LastEventAt, and Now travels with the sample.
/// </summary>
public record AlarmLiveFeed(
    Guid CameraId,
    int Channel,
    bool Active,
    DateTime? LastEventAt,
    long LastDurationMs,
    long? ElapsedMsSinceLastEvent,
    DateTime Now);

/// <summary>
/// CameraIds defaults to null, so arming can be requested without a camera list.
/// </summary>
public record AlarmArmRequest(bool Armed, IReadOnlyList<Guid>? CameraIds = null);
public record AlarmDetectionPlan(Guid CameraId, int Channel, string Matrix, bool Applied, bool ReintroducedAfterFullMask, string Error);

/// <summary>
/// Its first seven members have the same names and order as AlertSettings, but it is a separate
/// type and does not convert to or from it.
/// </summary>
public record MotionSettings(
    bool EmailEnabled,
    string Smtp,
    string From,
    string To,
    string Username,
    string? Password,
    bool UseTls,
    int DebounceSeconds,
    int MaxAttachmentMb);

/// <summary>
/// QueueLength and the two event counters are separate ints. EventsDroppedOverflow counts events
/// apart from those enqueued.
/// </summary>
public record NativeMotionStatus(
    bool Running,
    string State,
    int QueueLength,
    int EventsEnqueued,
    int EventsDroppedOverflow);
public record MotionCamera(Guid Id, string Name, int Channel);
/// <summary>
/// OccurredAt and ReceivedAt are both stored, so two times for one event are kept apart.
/// </summary>
public record MotionEvent(
    long Id, Guid CameraId, int Channel, string State, string Detail, DateTime OccurredAt,
    DateTime ReceivedAt);
public record MotionInterval(DateTime StartsAt, DateTime EndsAt);
public record MelbeliaBot(long Id, string Username, string FirstName);
public record MelbeliaSubscriber(long UserId, string FirstName, string? Username, DateTime CreatedAt, DateTime UpdatedAt);
/// <summary>
/// PppoePassword is the only nullable member. UsePppoe, Mode and PppoeMode sit side by side with no
/// consistency check.
/// </summary>
public record NetworkAdapterSettings(
    bool UsePppoe,
    string Mode,
    string IpAddress,
    string SubnetMask,
    string DefaultGateway,
    string PreferredDns,
    string AlternateDns,
    string PppoeUsername,
    string? PppoePassword,
    string Transaction,
    bool DefaultAdapter,
    bool DeviceAdapter,
    string Preset,
    string PppoeMode);
/// <summary>
/// Has no PPPoE password member. Link timing is reported as long values alongside the address
/// settings.
/// </summary>
public record NetworkAdapterDetails(
    int Index, string Name, string Mac, string Mode, string IpAddress, string SubnetMask, string DefaultGateway,
    string PreferredDns, string AlternateDns, string PppoeUsername, string Transaction, bool DefaultAdapter, bool DeviceAdapter,
    string Preset, string PppoeMode, bool Up, string LinkState, long LinkDetectionMs, long DetectionKernelUptimeMs,
    long SpeedStarted, string SpeedError);
public record NetworkHostnameRequest(string Hostname);
public record NetworkConfirmRequest(string ConfirmPhrase);
/// <summary>
/// Discovery and Upnp default to null, so either status can be left out.
/// </summary>
public record NetworkExposureSettings(
    bool LocalDiscoveryEnabled, bool RelayOptedIn, bool CgnatLikely,
    bool CloudRelayActive, string LocalWarning, DiscoveryStatus? Discovery = null,
    UpnpStatus? Upnp = null);
public record NetworkPendingChange(
    int ConfirmWindowMs, int MaxRetries, int RemainingSeconds, string FailureReason);
public record DiscoveryStatus(
    bool LocalDiscoveryEnabled,
    bool Active,
    string ListenAddress,
    string Mode,
    string Reason,
    DiscoveryHealth Health);
public record DiscoveryHealth(
    string State,
    bool ListenerActive,
    bool AdvertisementsSent,
    int RecentRequests,
    int TotalRequests,
    int RecentResponses,
    int TotalResponses,
    long LastRequestAt,
    long LastSourcePort,
    string LastError,
    string SelectedInterface,
    string ActiveSubnet,
    string ExternalUrl,
    string PinnedInterface);
/// <summary>
/// Holds a full UpnpStatus, while UpnpStatus holds an array of these mappings, so the two types
/// refer to each other.
/// </summary>
public record UpnpMappingStatus(
    UpnpStatus Status, int ApiPort, int CameraPort, bool CameraPortSelected, string Error);
public record UpnpStatus(
    bool Supported, bool GatewayFound, bool GatewayAllowed, bool MappingActive, bool CameraPortActive,
    bool RouterPrivateSubnet, bool PublicIpObserved, string PublicIpAddress, string ExternalIp,
    UpnpMappingStatus[] Mappings, string ControlUrl, string ExternalUrlHelper);
/// <summary>
/// Exactly two wired adapters are modelled, as Port0 and Port1, next to one Wi-Fi status.
/// PendingChange is null when there is nothing to report.
/// </summary>
public record NetworkSettingsResponse(
    NetworkAdapterSettings Port0, NetworkAdapterSettings Port1, NetworkWifiStatus Wifi,
    string Ipv6Status, NetworkPendingChange? PendingChange);
public record NetworkWifiStatus(
    bool Available, bool RadioEnabled, bool Connected, string Ssid,
    int SignalPercent, string Security, string Adapter, bool Busy, string Error,
    NetworkWifiNetwork[] Networks);
public record NetworkWifiNetwork(
    string Ssid, bool Secure, int SignalPercent, bool Connected, bool Saved);
public record NetworkWifiScanResponse(bool ScanAccepted, NetworkWifiNetwork[] Networks, string Message);
/// <summary>
/// Password is nullable.
/// </summary>
public record NetworkWifiConnectRequest(string Ssid, string? Password);
public record NetworkRolesRequest(string LanRole, string VpnRole, bool AllowRelay, bool ConfirmPpp0Primary);
public record NetworkRoute(string Destination, string Prefix, string Gateway, string Adapter, int Metric, string Protocol);
public record NetworkRoutesRequest(bool Tr069ClientOnly, bool ConfirmNetworkCollapse, NetworkRoute[] Routes, bool ConfirmPpp0Primary);
/// <summary>
/// TotalTraffic defaults to null. The Affects flags are separate bools, set one by one.
/// </summary>
public record NetworkPlan(
    NetworkRoute[] Routes, string[] CaseNotes, string Mode, string Role, string VpnRole,
    bool AffectsOptionalVpn, bool AffectsCloudRemoteAccess, bool AffectsEmailAlerts,
    bool AffectsMelbeliaTelegram, bool AffectsModemTr069, Tr069LteDailyByteTotals? TotalTraffic = null);
public record NetworkWifiProfile(string Ssid, string Security, bool Saved);
public record NetworkChange(NetworkAdapterDetails[] Adapters, string[] Items, int RollbackSeconds);
/// <summary>
/// The only sealed record here, so no other record can derive from it.
/// </summary>
public sealed record CameraStorageAssignment(Guid Id, string DiskSerial, int StorageZoneIndex);

/// <summary>
/// A wide positional record that carries numeric values such as TotalMb, FreeMb and the retention
/// hours next to text versions such as CapacityText and RetentionText. Nothing keeps each pair in
/// agreement. Role and ConnectionType are plain ints. Id is a string.
/// </summary>
public record RecordingDisk(
    string Id, string ModelNumber, string Label, string Serial, string FileSystem, int ConnectionType,
    string MappedAs, int Role, long TotalMb, long FreeMb, long UsedMb, int RetentionHoursCurrent, int RetentionHoursLimited, int RetentionHoursDormant,
    string SpeedQuality, double WriteMbps, double ReadMbps, string Status, long AssignedCameras,
    long BookedMaxMb, string AlarmOverbooked, long ActualUsedMb, long CamerasUsingMb, long OtherFilesMb,
    string BookingState, double CapacityUsedPercent, long ReadyToRecycleMb, long AlarmReservedMb, long ProtectedMb, long BlockedMb, long AwaitingStatusMb, long OccupiedMb, long UnclaimedMb, long SystemFilesMb, long VerificationUnavailableMb,
    string Shares, string FreeSpaceText, string CapacityText, string RetentionText, string CameraText, string BookingText, string AlarmMaximumText,
    string ActualUseText, string OtherFilesText, string StatusText,
    string RoleGroup, string Make, string InterfaceName, string PhysicalPath, string DeviceLocation, string VendorId, string ProductId, string BusId, string BcdVersion, string TransferRate, string DeviceQuality,
    string FileSystemIntegrity, string DirtyState, string LastFileSystemCheck, string MountPath, double AllocationUnitKiB, string PercentFree,
    string PhotoReservedText, string MotionReservedText, string ProtectedText, string BlockedText, string AwaitingStatusText, string OccupiedText, string UnclaimedText, string SystemText, string VerificationUnavailableText,
    string Warnings);
public record StorageIncident(
    long Id, string CreatedAt, string DiskSerial, string DiskModel, Guid CameraId,
    string CameraName, string EventStart, string EventEnd, string FileName,
    string BlockReason, long MegabytesWanted, long MegabytesReserved);
/// <summary>
/// Total, Page, PageSize and TotalPages are stored independently. Nothing here computes TotalPages
/// from Total and PageSize.
/// </summary>
public record StorageIncidentPage(
    StorageIncident[] Items, int Total, int Page, int PageSize, int TotalPages);
/// <summary>
/// Id and DiskId are Guids, while RecordingDisk.Id is a string, so matching a camera to its disk
/// takes a conversion. Retention is stored as configured hours and as achievable hours. LostRanges
/// lists the gaps.
/// </summary>
public record CameraStorageStatus(
    Guid Id, Guid DiskId, string CameraName, string AssignmentState, string DiskModel, string DiskSerial,
    long DesiredMb, long ActualMb, int RetentionHoursCurrent, int RetentionHoursLimited, int RetentionHoursDormant, string State,
    string RecordingState, string CameraProblem, string Explanation,
    string ReasonCurrent, string ReasonLimited, string ReasonDormant, string FirstCurrentMissingConstraint,
    long RetentionAchievableHoursCurrent, long RetentionAchievableHoursLimited, long RetentionAchievableHoursDormant,
    string LastCompleteGap, string LowActivityNote, string DormantNote, string MergedDisplay,
    string AssignmentText, string DesiredText, string ActualText, string RetentionText,
    string StateText, string RecordingText, string ProblemText,
    LostStorageRange[] LostRanges);

/// <summary>
/// Gathers disks, cameras and recent incidents into one snapshot, with totals given as separate
/// long values. Nothing recomputes those totals from the nested arrays.
/// </summary>
public record StorageLedger(
    string Id, string AssignmentState, RecordingDisk[] Disks, CameraStorageStatus[] Cameras,
    string ModelPolicy, string RecycleAcknowledgmentText, string ClockConfidence, bool ClockReliable, long UnassignedActualMb,
    long ProtectedMb, long BlockedMb, long AwaitingStatusMb, long OccupiedMb, long UnclaimedMb, long SystemMb,
    string RetentionSummary, StorageIncident[] RecentIncidents);
public record CameraOrderRequest(Guid[] Ids);
public record LostStorageRange(DateTime StartsAt, DateTime EndsAt);
/// <summary>
/// Four LanguageSetting values, one per area, with AutoLogin nullable.
/// </summary>
public record StartupSettings(
    LanguageSetting UserLanguage,
    LanguageSetting OperatingSystemLanguage,
    LanguageSetting Interface,
    LanguageSetting AgentDiagnostics,
    bool? AutoLogin);
/// <summary>
/// Selected is nullable while Effective is not, so an area with no explicit choice still reports
/// the language in use and where it came from through Source.
/// </summary>
public record LanguageSetting(string? Selected, string Effective, string Source);
/// <summary>
/// The four live ports are required, and each Factory value is nullable and defaults to null.
/// </summary>
public record PortSettings(int ApiHttp, int ApiHttps, int WebUi, int WebUiHttps,
    int? FactoryApiHttp = null, int? FactoryApiHttps = null,
    int? FactoryWebUi = null, int? FactoryWebUiHttps = null,
    string? FactoryListenerBindAddress = null);
/// <summary>
/// Holds the same four port members as the leading members of PortSettings, without the factory
/// values.
/// </summary>
public record DevicePorts(int ApiHttp, int ApiHttps, int WebUi, int WebUiHttps);
public record PortChange(DevicePorts Ports, int RollbackSeconds);
public record PortsResponse(PortSettings Ports, PortChange? PendingChange,
    string? ListenerBindAddress = null);

public record CameraGroup(int Id, string Name);
public record CameraGroupRequest(string Name);
public record CameraGroupAssignment(Guid CameraId, string? Group);
public record GpuInfo(int Index, string Name, int UtilizationPercent, int MemoryUsedMb, int MemoryTotalMb);
/// <summary>
/// Only Source, Detail and Timestamp are required. Every other member defaults to an empty string
/// or 0.
/// </summary>
public record UiRenderReport(
    string Source, string Detail, string Timestamp,
    string QtVersion = "",
    string RenderFactory = "",
    string RenderAdapter = "",
    string ActiveSurface = "",
    string DisplayServer = "",
    int RenderedFrames = 0,
    int SurfaceFrames = 0,
    int LayoutComputations = 0,
    string GraphicsApi = "") { }

public record DeviceResources(
    bool GpuPresent,
    string GpuName,
    int EncoderCount,
    bool GlxAvailable,
    UiRenderReport? UiReport = null);
/// <summary>
/// CpuFrequencyMHz and CpuFrequencyUpdatedAt are both nullable, so a sample can hold no frequency
/// reading.
/// </summary>
public record SystemUsageSample(
    string At,
    int CpuPercent,
    int MemoryPercent, int? CpuFrequencyMHz,
    DateTime? CpuFrequencyUpdatedAt);
public record DeviceInfoSnapshot(string CpuName, int CpuCores, double TotalMemoryMb, string Os);
