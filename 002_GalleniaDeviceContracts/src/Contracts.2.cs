/*
 * Declares the data shapes that the device's services exchange: requests, responses, status
 * snapshots and settings for disks, network, cameras, users, the cloud link, alarms, analytics and
 * ports. Every type except the CameraOrientation enum is a sealed positional record. Each record
 * therefore gets value equality, a deconstructor and with-expressions, and callers build one by
 * passing values in parameter order. None of these types checks its input, and the only logic is
 * PortSettings.Ports, which copies the port numbers into a DevicePorts value. Types nest:
 * StorageSummary holds DiskInfo and NetworkDiskInfo lists, and CameraScanStatus holds
 * CameraTestResult entries.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// TotalBytes, FreeBytes and UsedBytes are each passed in separately, and nothing here derives one
/// from the others. The producer must fill all three. The access flags and the tested flags are
/// independent booleans.
/// </summary>
public sealed record DiskInfo(
    string Drive,
    string Path,
    long TotalBytes,
    long FreeBytes,
    long UsedBytes,
    bool Readable,
    bool Writable,
    bool ReadTested,
    bool WriteTested,
    string Status,
    string Message,
    long ReadBytesPerSecond,
    long WriteBytesPerSecond,
    int LatencyMs);

/// <summary>
/// Drives is nullable, so a request can leave out the list or send an empty one. These are two
/// different values.
/// </summary>
public sealed record PrepareDisksRequest(IReadOnlyList<string>? Drives);

/// <summary>
/// SerialNumber is the only nullable member, so every other identifying field must be supplied.
/// </summary>
public sealed record DiskIdentity(
    string Type,
    string VolumeLabel,
    string? SerialNumber,
    string DriveLetter,
    string Signature,
    DateTimeOffset LastSeenAt);

public sealed record DiskJobStatus(Guid Id, string Act, string Status, string Message, DateTimeOffset Date);

/// <summary>
/// Only Share is required. User, Password and Letter may each be null.
/// </summary>
public sealed record NetworkDiskRequest(
    string Share,
    string? User,
    string? Password,
    string? Letter);

/// <summary>
/// Capacity comes back as long byte counts, with latency as whole milliseconds.
/// </summary>
public sealed record NetworkDiskTestResult(
    bool Readable,
    bool Writable,
    int LatencyMs,
    long FreeBytes,
    long TotalBytes,
    string Message);

/// <summary>
/// Unlike NetworkDiskRequest, this result has no credentials, only the mapped drive, the share and
/// its measured state.
/// </summary>
public sealed record NetworkDiskInfo(
    string Drive,
    string Share,
    bool Readable,
    bool Writable,
    long TotalBytes,
    long FreeBytes,
    bool Persistent,
    DateTimeOffset UpdatedAt);

/// <summary>
/// IpAddresses is a list reference, so record equality compares that reference and not the
/// addresses inside it.
/// </summary>
public sealed record NetworkInterfaceInfo(
    string Name,
    string Description,
    string Status,
    string Guid,
    string Mac,
    bool IsPrivate,
    bool IsCurrent,
    IReadOnlyList<string> IpAddresses);

/// <summary>
/// The three reachability flags are separate, so a host can be reachable while its ONVIF or RTSP
/// check fails. The identity fields stay null when unknown.
/// </summary>
public sealed record CameraTestResult(
    string Host,
    int Port,
    string RtspPath,
    bool Reachable,
    bool OnvifReachable,
    bool RtspReachable,
    string? Brand,
    string? User,
    string? CredentialSource,
    string? Rejected,
    string? Manufacturer,
    string? Model,
    string? FirmwareVersion,
    string Message,
    long DurationMs);

/// <summary>
/// Scope is required and CidrRange is optional.
/// </summary>
public sealed record CameraScanRequest(string Scope, string? CidrRange);

public sealed record ScanPreviewRequest(string Host, string User, string? Password);

public sealed record SupportLogsResponse(Guid Id, string Message, DateTimeOffset Date);

public sealed record GraphicsReport(
    string Id,
    string? Chipset,
    string? Vram,
    string Driver,
    string Resolution,
    string Refresh,
    string Color,
    string Codec);

/// <summary>
/// Results is a list reference, so two statuses with the same entries in different list objects are
/// not equal under record equality.
/// </summary>
public sealed record CameraScanStatus(
    Guid Id,
    string Scope,
    string Status,
    string Message,
    IReadOnlyList<CameraTestResult> Results,
    DateTimeOffset OpenedAt,
    DateTimeOffset UpdatedAt);

/// <summary>
/// The three counts are set independently; nothing here computes Free from Purchased and Used.
/// </summary>
public sealed record LicenseSummary(int Purchased, int Used, int Free);

/// <summary>
/// Time is carried as a string while Uptime is a TimeSpan. License nests the LicenseSummary counts.
/// </summary>
public sealed record SystemInfo(
    string Product,
    string? Edition,
    string OperatingSystem,
    string Architecture,
    string Machine,
    string HardwareId,
    string Time,
    TimeSpan Uptime,
    LicenseSummary License,
    bool SetupComplete);

public sealed record SystemTimeStatus(bool Synchronized, string Message, DateTimeOffset CheckedAt);

/// <summary>
/// Version and StagedAt are nullable, so an unstaged result can leave them null.
/// </summary>
public sealed record SystemUpdateStatus(
    bool Staged,
    string? Version,
    DateTimeOffset? StagedAt,
    string Message);

/// <summary>
/// TimeZone and SyncOnStartup are nullable, so a request can set only the clock.
/// </summary>
public sealed record SystemTimeRequest(
    DateTimeOffset Time,
    TimeZoneRegion? TimeZone,
    bool? SyncOnStartup);

/// <summary>
/// Username and Password are required. Drives and Cameras may be null.
/// </summary>
public sealed record CompleteSetupRequest(
    string Username,
    string Password,
    IReadOnlyList<string>? Drives,
    IReadOnlyList<CameraSetupRequest>? Cameras);

public sealed record LoginRequest(string Username, string Password);

public sealed record PowerRequest(string? Delay);

public sealed record FactoryResetRequest(string? Password);

/// <summary>
/// RememberMe is the only optional parameter and defaults to false. A four-argument construction
/// therefore yields a session without it.
/// </summary>
public sealed record AgentSession(
    Guid UserId,
    UserRole Role,
    string Token,
    DateTimeOffset ExpiresAt,
    bool RememberMe = false);

/// <summary>
/// Holds the same first four values as AgentSession, without RememberMe.
/// </summary>
public sealed record LoginResponse(Guid UserId, UserRole Role, string Token, DateTimeOffset ExpiresAt);

public sealed record LogoutResponse(bool Success, string Message);

/// <summary>
/// Features is non-nullable here, so every user record carries a full flag set. UpdatedAt and the
/// phone fields may be null.
/// </summary>
public sealed record UserInfo(
    Guid Id,
    string Username,
    UserRole Role,
    bool Active,
    DateTimeOffset CreatedAt,
    DateTimeOffset? UpdatedAt,
    string? PhoneNumber,
    string? PhoneCountryCode,
    bool PhoneVerified,
    UserFeatures Features);

/// <summary>
/// Every flag defaults to true, so new UserFeatures() enables everything, and a caller turns
/// features off by name. For example, new UserFeatures(ActionDelete: false, PageSettingsReset:
/// false) leaves every other flag true. Because the flags are positional, inserting a new one
/// anywhere but the end shifts the meaning of every later value for callers that pass arguments
/// without names.
/// </summary>
public sealed record UserFeatures(
    bool PageDevice = true,
    bool PageChannels = true,
    bool PageStorageModify = true,
    bool PageAddCamera = true,
    bool PageSettingsNetwork = true,
    bool PageSettingsStorage = true,
    bool PageSettingsPhone = true,
    bool PageSettingsAlert = true,
    bool PageSettingsCloud = true,
    bool PageSettingsPassword = true,
    bool PageSettingsTime = true,
    bool PageSettingsLanguage = true,
    bool PageSettingsSpeed = true,
    bool PageSettingsAnalytics = true,
    bool PageSettingsBackup = true,
    bool PageSettingsReset = true,
    bool PageSettingsDisk = true,
    bool PageSettingsUpdate = true,
    bool PageLicenseReport = true,
    bool PageSupport = true,
    bool PageNetworkView = true,
    bool PageSoftwareReport = true,
    bool ActionDownload = true,
    bool ActionScreenshot = true,
    bool ActionFullscreen = true,
    bool ActionMaximize = true,
    bool ActionCloudSync = true,
    bool ActionEdit = true,
    bool ActionConfigure = true,
    bool ActionDelete = true,
    bool ActionBulkAction = true,
    bool ActionSave = true,
    bool ActionSettings = true,
    bool ActionRemove = true,
    bool ActionClear = true,
    bool ActionPath = true,
    bool ActionCheck = true,
    bool ActionBrowse = true,
    bool ActionLink = true);

/// <summary>
/// Features is nullable here, unlike UserInfo.Features, so a create request may leave the flags out
/// entirely.
/// </summary>
public sealed record CreateUserRequest(
    string Username,
    string Password,
    UserRole Role,
    bool Active,
    UserFeatures? Features);

/// <summary>
/// There is no Username or Password. Role and Active are always present, and only Features may be
/// null.
/// </summary>
public sealed record UpdateUserRequest(
    UserRole Role,
    bool Active,
    UserFeatures? Features);

/// <summary>
/// NewPassword comes first and is required, while CurrentPassword may be null.
/// </summary>
public sealed record ChangePasswordRequest(string NewPassword, string? CurrentPassword);

public sealed record RecoveryChallengeResponse(Guid Token, string Target, DateTimeOffset ExpiresAt);

/// <summary>
/// Token has the same Guid type as RecoveryChallengeResponse.Token and is sent with the Code and
/// NewPassword.
/// </summary>
public sealed record RecoveryResetRequest(Guid Token, string Code, string NewPassword);

public sealed record OnlineRecoveryRequest(string Username);

/// <summary>
/// All four strings are required, including both the current and the new password.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(
    string Username,
    string DeviceUid,
    string Password,
    string NewPassword);

public sealed record OnlineRecoveryCloudResponse(bool Success, string Message);

public sealed record OnlineRecoveryResponse(bool Success, string Message, string? CloudAccount);

/// <summary>
/// Id and Message default to null. For example, new ApiMessage(true) yields Success true, Id null
/// and Message null, and new ApiMessage(false, Message: "x") sets only the text.
/// </summary>
public sealed record ApiMessage(bool Success, Guid? Id = null, string? Message = null);

/// <summary>
/// Streams is an array, so equality compares the array reference. Orientation uses the
/// CameraOrientation enum declared below.
/// </summary>
public sealed record CameraInfo(
    Guid Id,
    string Name,
    string Host,
    int Port,
    string? Brand,
    string? User,
    string? RtspPath,
    bool Active,
    CameraOrientation Orientation,
    CameraStreamInfo[] Streams,
    DateTimeOffset CreatedAt,
    DateTimeOffset? UpdatedAt);

/// <summary>
/// Host is the only required string. The last six parameters have defaults, so Active is true,
/// Orientation is Normal and the identity fields are null unless given. Port, RtspPort and
/// OnvifPort are nullable ints, so null stands apart from any number.
/// </summary>
public sealed record AddCameraRequest(
    Guid? Id,
    string? Name,
    string Host,
    int? Port,
    string? User,
    string? Password,
    string? Brand,
    string? RtspPath,
    int? RtspPort,
    int? OnvifPort,
    string? StorageId,
    string? StrmId,
    string? StpId,
    bool Active = true,
    CameraOrientation Orientation = CameraOrientation.Normal,
    string? SerialNumber = null,
    string? MacAddress = null,
    string? FirmwareVersion = null,
    bool? EnableUpnp = null);

/// <summary>
/// Only Host is required, and every credential and the port may be null.
/// </summary>
public sealed record NvrDiscoverRequest(
    string Host,
    int? Port,
    string? User,
    string? Password,
    string? TransportPassword);

/// <summary>
/// Channels is a non-null int, while the API type, ports and TransportKeyHex may all be null.
/// </summary>
public sealed record NvrDiscoverResponse(
    Guid Id,
    string? Manufacturer,
    string? Model,
    int Channels,
    string? ApiType,
    int? HttpPort,
    int? NativePort,
    string? TransportKeyHex);

/// <summary>
/// Each camera reuses AddCameraRequest with its defaults. Overwrite is nullable, so null stands
/// apart from false.
/// </summary>
public sealed record NvrImportRequest(AddCameraRequest[] Cameras, bool? Overwrite);

/// <summary>
/// Host is nullable here, unlike AddCameraRequest. Active and Orientation have no defaults, so
/// every update must pass both. This type lacks the RTSP/ONVIF port and storage fields that
/// AddCameraRequest carries.
/// </summary>
public sealed record UpdateCameraRequest(
    Guid? Id,
    string? Name,
    string? Host,
    int? Port,
    string? User,
    string? Password,
    string? Brand,
    string? RtspPath,
    bool Active,
    CameraOrientation Orientation,
    string? SerialNumber = null,
    string? MacAddress = null,
    string? FirmwareVersion = null,
    bool? EnableUpnp = null);

/// <summary>
/// Action is a required string and Ids a nullable array.
/// </summary>
public sealed record BulkCameraRequest(Guid[]? Ids, string Action);

public sealed record CameraIpRequest(string? Host);

/// <summary>
/// Combines the local and network disk lists with one health figure held as a double percentage.
/// </summary>
public sealed record StorageSummary(
    IReadOnlyList<DiskInfo> Disks,
    IReadOnlyList<NetworkDiskInfo> NetworkDisks,
    double DiskHealthPercent);

/// <summary>
/// Days is a nullable DateOnly array, and Mirror and NvrSyncHour are nullable, so each can be left
/// unset apart from retention and event padding.
/// </summary>
public sealed record RecordingPolicy(
    int RetentionDays,
    DateOnly[]? Days,
    int PreEventSeconds,
    int PostEventSeconds,
    bool? Mirror,
    int? NvrSyncHour);

/// <summary>
/// Start, End and Updated carry offsets; Storage, MediaKind and MediaType are plain strings.
/// </summary>
public sealed record PlaybackSegment(
    DateTimeOffset Start,
    DateTimeOffset End,
    string Storage,
    string MediaKind,
    string MediaType,
    DateTimeOffset Updated);

/// <summary>
/// BandwidthProfile is the only non-nullable member; every connection string may be null.
/// </summary>
public sealed record CloudConnectionSettings(
    string? PlanKey,
    string? Owner,
    string? Password,
    string? QueueUrl,
    string? ApiUrl,
    string? ServerName,
    string? Address,
    int BandwidthProfile);

public sealed record CloudSpeedRecommendation(
    double EstimatedDsl,
    string SafetyProfile,
    int RecommendedCameras);

/// <summary>
/// Start and End are DateTime values with no offset, unlike the DateTimeOffset used by
/// PlaybackSegment, and Day is a DateOnly.
/// </summary>
public sealed record CloudRecordingSegment(
    string Id,
    DateOnly Day,
    DateTime Start,
    DateTime End,
    string MediaType);

/// <summary>
/// OldestQueuedAt is null when no time is known, while Pending and PendingBytes are always numbers.
/// </summary>
public sealed record CloudQueueStatus(int Pending, long PendingBytes, DateTimeOffset? OldestQueuedAt);

public sealed record CloudSpoolEntry(
    DateTimeOffset CreatedAt,
    string Camera,
    int Length,
    DateTimeOffset? SentAt);

/// <summary>
/// Queue is always present, while the link timestamps and server identifiers may be null.
/// RecentActivity is an array, so equality compares the reference.
/// </summary>
public sealed record CloudStatus(
    string State,
    string Message,
    DateTimeOffset? FirstLinkedAt,
    DateTimeOffset? LastHeartbeatAt,
    DateTimeOffset? LinkedAt,
    string? ServerAddress,
    string? ServerId,
    bool GrowattExcess,
    int ActiveCamera,
    CloudQueueStatus Queue,
    CloudSpoolEntry[] RecentActivity);

public sealed record CloudNotice(
    Guid Id,
    string? Alert,
    string Sc,
    string Notice,
    DateTimeOffset Timestamp);

/// <summary>
/// Uid is a non-null Guid, while DeviceUid is a nullable string.
/// </summary>
public sealed record CloudOwner(string User, string? DeviceUid, string? Cloud, Guid Uid);

public sealed record CloudAccountLoginRequest(string Username, string Password);

/// <summary>
/// Limits, usage and billing state are stored side by side as given. Only the billing cycle,
/// subscription dates and Currency may be null.
/// </summary>
public sealed record CloudPlan(
    int MaximumChannels,
    DateTimeOffset ExpireAt,
    string Status,
    int Type,
    int UsedChannels,
    string? BillingCycle,
    DateTimeOffset? SubStartAt,
    DateTimeOffset? SubEndAt,
    int RetentionDays,
    int MonthUsedGb,
    int MonthLimitGb,
    bool CancelAtPeriodEnd,
    int GraceDays,
    int DunningStep,
    string? Currency);

public sealed record CloudCameraUsage(
    Guid CameraId,
    string Name,
    string? Ip,
    int Channel,
    bool Active,
    int MonthUsedGb,
    int RetentionDays);

/// <summary>
/// Camera and MediaType may be null here, whereas ExportJob always carries a Camera string.
/// </summary>
public sealed record ExportRequest(string? Camera, DateTimeOffset Start, DateTimeOffset End, string? MediaType);

public sealed record UsbEvent(string Type, string? DriveLetter, Guid? DiskId, DateTimeOffset At);

/// <summary>
/// Progress is a double, and CompletedAt stays null until set. Event nests the optional UsbEvent.
/// </summary>
public sealed record ExportJob(
    Guid Id,
    string Camera,
    DateTimeOffset Start,
    DateTimeOffset End,
    string DriveLetter,
    string Status,
    double Progress,
    int Segments,
    long Bytes,
    string? Error,
    DateTimeOffset CreatedAt,
    DateTimeOffset? CompletedAt,
    bool Stopped,
    string? MediaType,
    UsbEvent? Event);

public sealed record ExportDestination(string DriveLetter, string Status, UsbEvent? LastEvent);

/// <summary>
/// DriveLetter and VolumeLabel may be null, so a partition without a letter can still be reported
/// with its sizes.
/// </summary>
public sealed record UsbPartition(
    string? DriveLetter,
    string? VolumeLabel,
    long TotalBytes,
    long UsedBytes,
    long FreeBytes,
    string DriveFormat);

/// <summary>
/// The three decimal values are nullable, so null is a different value from zero for each.
/// </summary>
public sealed record MelbeliaSettings(
    bool Enabled,
    string NotificationMode,
    decimal? OnlineDisk,
    decimal? Recorder,
    decimal? Camera);

/// <summary>
/// Segments and Bytes are longs while the spool counts are ints. LastCapture, StreamProfile and
/// VideoCodec may be null.
/// </summary>
public sealed record CameraRecordingStats(
    Guid CameraId,
    int Channel,
    string Name,
    long Segments,
    long Bytes,
    int SpoolQueued,
    int SpoolFailed,
    DateTimeOffset? LastCapture,
    string State,
    string? StreamProfile,
    string? VideoCodec);

/// <summary>
/// QueriedAt is the only parameter with a default, so callers may omit it and get null. Status is
/// the only required string.
/// </summary>
public sealed record CameraDeviceInfo(
    string? Hostname,
    string? Manufacturer,
    string? Model,
    string? FirmwareVersion,
    string? SerialNumber,
    string? HardwareId,
    IReadOnlyList<string>? StreamUris,
    string Status,
    string? Message,
    DateTimeOffset? QueriedAt = null);

public sealed record CatalogBrand(string Key, string Name, int Priority);

public sealed record CatalogModel(string Brand, string Model, string? RtspPath);

/// <summary>
/// Normal is declared first, so it has value 0 and default(CameraOrientation) is Normal. Values
/// follow declaration order, with FlipBoth as 3. Reordering members changes the numbers seen by any
/// code that stores or sends them numerically.
/// </summary>
public enum CameraOrientation
{
    Normal,
    FlipHorizontal,
    FlipVertical,
    FlipBoth
}

/// <summary>
/// FrameRate is a nullable list of ints, while Width and Height are required. BitrateKbps and Audio
/// may be null.
/// </summary>
public sealed record CameraStreamInfo(
    string Profile,
    string VideoCodec,
    string? StreamUri,
    int Width,
    int Height,
    IReadOnlyList<int>? FrameRate,
    int? BitrateKbps,
    bool? Audio);

public sealed record CameraStreamsResponse(CameraStreamInfo[] Streams);

/// <summary>
/// Streams is nullable in the request but required in CameraStreamsResponse.
/// </summary>
public sealed record CameraStreamsRequest(CameraStreamInfo[]? Streams);

/// <summary>
/// Reason, Kind and Presets may be null; only Status is required.
/// </summary>
public sealed record CameraPtzInfo(
    string Status,
    string? Reason,
    string? Kind,
    IReadOnlyList<CameraPtzPreset>? Presets);

/// <summary>
/// Direction is required. DurationMs, Speed and Preset are optional.
/// </summary>
public sealed record CameraPtzMove(
    string Direction,
    int? DurationMs,
    double? Speed,
    string? Preset);

public sealed record CameraPtzPreset(string Token, string? Name);

public sealed record CameraPtzPresetRequest(string? Name);

/// <summary>
/// TalkbackSupported is a nullable bool, so null stands apart from false.
/// </summary>
public sealed record CameraAudioInfo(
    string Status,
    string? Reason,
    bool? TalkbackSupported,
    int? OutputVolumeDb,
    string? Codec);

/// <summary>
/// GalleryPersons and LastProcessed may be null. The four detector and recognition flags are
/// separate booleans.
/// </summary>
public sealed record AnalyticsStatus(
    Guid CameraId,
    string Status,
    string? Reason,
    string Backend,
    bool PersonDetector,
    bool FaceRecognition,
    long? GalleryPersons,
    DateTimeOffset? LastProcessed,
    bool FaceDetector,
    bool FaceEmbedder);

/// <summary>
/// Shares its first six fields with AnalyticsEventPlayback and adds FrameIndex and Keyframes.
/// </summary>
public sealed record AnalyticsFrameEvidence(
    string FileName,
    string MediaType,
    string VideoCodec,
    long DurationMs,
    DateTimeOffset Start,
    DateTimeOffset End,
    int FrameIndex,
    int Keyframes);

/// <summary>
/// Both lists are nullable, so an event can carry evidence, playbacks, both or neither.
/// </summary>
public sealed record AnalyticsEventDetail(
    IReadOnlyList<AnalyticsFrameEvidence>? Evidence,
    IReadOnlyList<AnalyticsEventPlayback>? Playbacks);

public sealed record AnalyticsEventPlayback(
    string FileName,
    string MediaType,
    string VideoCodec,
    long DurationMs,
    DateTimeOffset Start,
    DateTimeOffset End);

public sealed record AnalyticsFaceSample(
    string FileName,
    float Confidence,
    int FrameIndex);

public sealed record AnalyticsPerson(
    Guid Id,
    string Name,
    bool Active,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt,
    int Faces);

public sealed record AnalyticsPersonRequest(string? Name);

public sealed record AnalyticsEnrollRequest(string Image);

/// <summary>
/// FirstSeen and LastSeen are nullable beside a plain Sightings count.
/// </summary>
public sealed record AttendanceRow(
    Guid PersonId,
    string Name,
    DateTimeOffset? FirstSeen,
    DateTimeOffset? LastSeen,
    int Sightings);

public sealed record AnalyticsChannelsRequest(int[] Channels);

public sealed record CloudPairingResponse(
    Guid DeviceId,
    string Token,
    string QueueUrl,
    string WebSocketUrl,
    string ApiUrl,
    string? Owner,
    string? Cloud);

public sealed record AlertSettings(bool Email, bool Sms, bool Push);

public sealed record AlertHistory(
    Guid Id,
    string Alert,
    Guid? Source,
    string Sc,
    string Message,
    DateTimeOffset Date);

public sealed record AlarmSettings(IReadOnlyList<int> Channels, bool Person, bool Face, bool Motion);

/// <summary>
/// Channels and Live are arrays compared by reference in record equality. RetryAfter is a nullable
/// TimeSpan.
/// </summary>
public sealed record AlarmArmState(
    int[] Channels,
    bool Armed,
    AlarmLiveFeed[] Live,
    bool CooldownActive,
    DateTimeOffset? PreviewAt,
    TimeSpan? RetryAfter);

public sealed record AlarmLiveFeed(
    int Channel,
    Guid CameraId,
    DateTimeOffset CaptureStart,
    DateTimeOffset CaptureEnd,
    string Profile,
    int CoverageMs);

public sealed record AlarmArmRequest(bool Armed);

/// <summary>
/// Every member is non-nullable, so a plan always holds the camera address, credentials, stream
/// choice, storage target and capture window.
/// </summary>
public sealed record AlarmDetectionPlan(
    int Channel,
    Guid CameraId,
    string Host,
    int Port,
    string User,
    string Password,
    string Path,
    string Profile,
    string VideoCodec,
    string Location,
    Guid StorageId,
    DateTimeOffset CaptureStart,
    DateTimeOffset CaptureEnd,
    int CoverageMs);

/// <summary>
/// Timing values are plain ints in seconds, and Sensitivity is a string.
/// </summary>
public sealed record MotionSettings(
    int[] Channels,
    bool Enabled,
    string Sensitivity,
    int StartupDelaySeconds,
    int CooldownSeconds,
    int PreEventSeconds,
    int PostEventSeconds);

public sealed record NativeMotionStatus(
    string Status,
    string Backend,
    string Message,
    MotionCamera[] Cameras,
    DateTimeOffset? GlobalLastSeenAt);

/// <summary>
/// Channel is an int here, while MotionEvent.Channel below is a string.
/// </summary>
public sealed record MotionCamera(
    Guid CameraId,
    string Name,
    int Channel,
    bool Active,
    string? Brand,
    string Host,
    int Port,
    bool Subscribed,
    string State,
    string? Error,
    long EventsSeen,
    long EventsRecorded,
    DateTimeOffset? LastSeenAt,
    DateTimeOffset? LastRecordedAt);

/// <summary>
/// EndDate is nullable, so an event can be reported before it has an end.
/// </summary>
public sealed record MotionEvent(
    Guid Id,
    string Name,
    string Channel,
    string Type,
    string Location,
    string Storage,
    DateTimeOffset StartDate,
    DateTimeOffset? EndDate);

public sealed record MelbeliaBot(Guid Id, string Name, DateTimeOffset CreatedAt);

/// <summary>
/// ChatId is a long, and BotId is held as a Guid beside the subscriber's own Id.
/// </summary>
public sealed record MelbeliaSubscriber(Guid Id, Guid BotId, long ChatId, DateTimeOffset PairedAt);

public sealed record NetworkAdapterSettings(
    string Mode,
    string? Address,
    bool Disabled,
    bool OnlyWhenConnected);

/// <summary>
/// Guid is a string here, while NetworkPlan.PrimaryNetworkAdapterId is a nullable Guid.
/// </summary>
public sealed record NetworkAdapterDetails(
    string Guid,
    string Description,
    bool Connected,
    bool PrimaryNetworkAdapter,
    string? CurrentIp,
    string? Mask,
    string? Gateway,
    bool Dhcp,
    string Mac,
    string Dns);

public sealed record NetworkHostnameRequest(string Hostname);

public sealed record NetworkConfirmRequest(Guid Id);

public sealed record NetworkExposureSettings(
    bool AutoHttpsCertificate,
    string PublicHostname,
    bool Upnp,
    bool TrustProxy);

public sealed record DiscoveryStatus(
    bool Advertising,
    int Port,
    string Name,
    string? Version,
    string? Product,
    string? Os,
    string Message,
    DiscoveryHealth Health,
    UpnpStatus? Upnp);

public sealed record DiscoveryHealth(
    string State,
    string Message,
    string Primary,
    string Fallback,
    int SentCount,
    int RequestedCount,
    DateTimeOffset? LastSeenAt);

/// <summary>
/// Conflict is a nullable bool, so null is different from false.
/// </summary>
public sealed record UpnpMappingStatus(
    string? InternalAddress,
    string? Description,
    int Port,
    string Protocol,
    int LeaseSeconds,
    bool Active,
    bool? Conflict);

/// <summary>
/// Mappings is an array, and CheckedAt and RenewAfter may be null.
/// </summary>
public sealed record UpnpStatus(
    bool Enabled,
    string State,
    string Message,
    DateTimeOffset? CheckedAt,
    DateTimeOffset? RenewAfter,
    UpnpMappingStatus[] Mappings);

/// <summary>
/// Every section is non-nullable, so a response always carries the Wi-Fi, adapter, exposure and
/// discovery parts.
/// </summary>
public sealed record NetworkSettingsResponse(
    bool Status,
    NetworkWifiStatus Wifi,
    NetworkAdapterDetails[] Adapters,
    NetworkExposureSettings Exposure,
    DiscoveryStatus Discovery);

public sealed record NetworkWifiStatus(
    bool Supported,
    bool Enabled,
    bool AutoConnect,
    string? Ssid,
    int Signal,
    bool Connected,
    string State,
    string Message,
    NetworkWifiNetwork[] Networks);

public sealed record NetworkWifiNetwork(
    string Ssid,
    int Signal,
    bool Secure,
    bool Connected,
    string State);

public sealed record NetworkWifiScanResponse(int Count, NetworkWifiNetwork[] Networks);

public sealed record NetworkWifiConnectRequest(
    string Ssid,
    string? Password,
    bool? AutoConnect);

public sealed record NetworkRolesRequest(
    string WanGuid,
    string LanGuid,
    string LanAddress,
    string LanMask);

/// <summary>
/// Mask and Metric may be null, while Destination and Gateway are required.
/// </summary>
public sealed record NetworkRoute(string Destination, string? Mask, string Gateway, int? Metric);

public sealed record NetworkRoutesRequest(NetworkRoute[] Routes);

/// <summary>
/// Wifi, PrimaryNetworkAdapterId and Exposure may be null, while Adapters is always an array.
/// </summary>
public sealed record NetworkPlan(
    NetworkWifiProfile? Wifi,
    Guid? PrimaryNetworkAdapterId,
    NetworkAdapterSettings[] Adapters,
    NetworkExposureSettings? Exposure);

public sealed record NetworkWifiProfile(string Ssid, string? Password, bool AutoConnect);

/// <summary>
/// Before and After are nullable strings, and Sensitive marks the entry with a flag.
/// </summary>
public sealed record NetworkChange(
    string Category,
    string Field,
    string? Before,
    string? After,
    bool Sensitive);

/// <summary>
/// All three storage ids are nullable, so each stream can be left without an assignment.
/// </summary>
public sealed record CameraStorageAssignment(
    Guid? PrimaryStorage,
    Guid? StreamStorage,
    Guid? SubstreamStorage);

/// <summary>
/// Sizes are doubles in gigabytes beside int day and hour estimates. Root is nullable.
/// </summary>
public sealed record RecordingDisk(
    Guid Id,
    string Label,
    string? Root,
    bool IsNetwork,
    string State,
    double UsedGb,
    double FreeGb,
    double TotalGb,
    double PctUsed,
    int SoonFullDays,
    int EstBackupHours,
    bool Readable,
    bool Writable);

/// <summary>
/// Id, CameraId and Bytes may be null. The time range, state and reason are required.
/// </summary>
public sealed record StorageIncident(
    Guid? Id,
    string Diskname,
    Guid? CameraId,
    string Mediakind,
    DateTimeOffset From,
    DateTimeOffset To,
    long? Bytes,
    string State,
    string Reason,
    DateTimeOffset LoggedAt);

/// <summary>
/// Total, Page and Pages are set independently and are not checked against Items.
/// </summary>
public sealed record StorageIncidentPage(
    int Total,
    int Page,
    int Pages,
    StorageIncident[] Items);

public sealed record CameraStorageStatus(
    Guid CameraId,
    string Name,
    int? Channel,
    Guid? Primary,
    Guid? Stream,
    Guid? Substream,
    bool Active);

public sealed record LostStorageRange(
    Guid Camera,
    string MediaKind,
    DateTimeOffset From,
    DateTimeOffset To,
    int Segments,
    long Bytes,
    int Incidents);

/// <summary>
/// Every array is required but may be empty; equality compares the array references.
/// </summary>
public sealed record StorageLedger(
    string Status,
    string Message,
    LostStorageRange[] Ranges,
    StorageIncident[] RecentIncidents,
    StorageIncident[] ActiveIncidents,
    DateTimeOffset CheckedAt);

public sealed record CameraOrderRequest(Guid[]? Ids);

/// <summary>
/// StartWpfApp is a nullable bool, so null is different from false.
/// </summary>
public sealed record StartupSettings(UserInfo[] Users, bool AutoLockScreen, bool? StartWpfApp);

public sealed record LanguageSetting(string Language);

/// <summary>
/// Each parameter has a default, so new PortSettings() gives HTTP 80, HTTPS 443, discovery 8787,
/// RTSP 554, ONVIF 8080 and VNC 5900, with ONVIF disabled and the others enabled.
/// </summary>
public sealed record PortSettings(
    int Http = 80,
    int Https = 443,
    int Discovery = 8787,
    int Rtsp = 554,
    int Onvif = 8080,
    bool RtspEnabled = true,
    bool OnvifEnabled = false,
    bool WebEnabled = true,
    int Vnc = 5900,
    bool VncEnabled = true)
{
    /// <summary>
    /// A new DevicePorts is built on every read from the six port numbers, without the enable
    /// flags. Since it has no backing field, record equality ignores it. Default settings yield
    /// DevicePorts(80, 443, 8787, 554, 8080, 5900).
    /// </summary>
    public DevicePorts Ports => new(Http, Https, Discovery, Rtsp, Onvif, Vnc);
}

public sealed record DevicePorts(int Http, int Https, int Discovery, int Rtsp, int Onvif, int Vnc);

/// <summary>
/// Desired nests a full PortSettings, and FallbackAt may be null.
/// </summary>
public sealed record PortChange(PortSettings Desired, bool RestartScheduled, DateTimeOffset? FallbackAt, string Message);

/// <summary>
/// Pending defaults to null and Message to an empty string, so a response can be built from the
/// settings alone.
/// </summary>
public sealed record PortsResponse(PortSettings Settings, PortChange? Pending = null, string Message = "");

public sealed record CameraGroup(
    Guid Id,
    string Name,
    string? Color,
    int Order,
    DateTimeOffset CreatedAt,
    DateTimeOffset? UpdatedAt);

public sealed record CameraGroupRequest(string? Name, string? Color);

/// <summary>
/// GroupId is nullable while Order is always an int.
/// </summary>
public sealed record CameraGroupAssignment(Guid? GroupId, int Order);

/// <summary>
/// Usage figures are doubles, and VramMb is nullable.
/// </summary>
public sealed record GpuInfo(
    string Name,
    int? VramMb,
    string DriverVersion,
    double IdlePercent,
    double RenderPercent,
    double VideoPercent,
    double CopyPercent,
    double Combined3DPercent,
    bool Detected);

public sealed record UiRenderReport(double Fps, int DisplayRefreshHz, DateTimeOffset MeasuredAt);

/// <summary>
/// Render and Device may be null, while Gpu is always present.
/// </summary>
public sealed record DeviceResources(
    double Cpu,
    long TotalMemory,
    long AvailableMemory,
    long ProcessMemory,
    GpuInfo Gpu,
    UiRenderReport? Render,
    DeviceInfoSnapshot? Device,
    Guid Id,
    DateTimeOffset CreatedAt);

/// <summary>
/// Holds single GPU percentages as doubles and memory as longs.
/// </summary>
public sealed record SystemUsageSample(
    double Cpu,
    long Total,
    long Available,
    long Process,
    double Gpu,
    double Video,
    double Render,
    double Copy,
    double GpuCombined,
    double Fps,
    DateTimeOffset TakenAt);

public sealed record DeviceInfoSnapshot(
    string? Chipset,
    string? VideoMemory,
    string? Driver,
    string? RefreshRate,
    string? ColorDepth,
    string? VideoCodec);

/// <summary>
/// Channels is an int array compared by reference.
/// </summary>
public sealed record SavedLiveView(
    Guid Id,
    string Name,
    int[] Channels,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt);

public sealed record ConnectedPhonesResponse(PhonePairing[] Active, PhonePairing[] Pending);

/// <summary>
/// PendingUntil is nullable beside the State string.
/// </summary>
public sealed record PhonePairing(
    Guid Id,
    string DeviceName,
    DateTimeOffset FirstPairedAt,
    DateTimeOffset LastSeenAt,
    string State,
    DateTimeOffset? PendingUntil);

/// <summary>
/// Durations and byte counts are longs, and Status is an int.
/// </summary>
public sealed record PhoneLog(
    Guid Id,
    Guid ClientId,
    DateTimeOffset RequestedAt,
    string Method,
    string Category,
    int Status,
    long DurationMs,
    long RequestBytes,
    long ResponseBytes,
    string Message,
    DateTimeOffset CreatedAt);
