/*
 * Defines immutable sealed record types for requests, responses and status values covering local
 * disks and network storage, cameras and where they record, cloud uploads, users and password
 * recovery, alarms, motion, and network settings. The records hold no behavior and connect by
 * nesting. CameraInfo embeds device info, orientation, analytics and storage records.
 * StorageLedger gathers RecordingDisk, LostStorageRange and StorageIncident values, CloudStatus
 * gathers speed, queue and notice records, and NetworkPlan gathers adapter, wifi, exposure and
 * change records. There is no shared state and no required call order, and each record's equality,
 * ToString and Deconstruct are generated by the compiler.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// Only the first four values are required; the eight after them default to null. Code that reads
/// TemperatureC, StorageUsedPercent or the slot counts must handle null before using the number.
/// </summary>
public sealed record DiskInfo(
    string Id,
    string Name,
    string Model,
    long SizeBytes,
    DiskIdentity? Identity = null,
    string? Serial = null,
    string? Health = null,
    double? TemperatureC = null,
    bool? Encrypted = null,
    int? FreeSlot = null,
    int? TotalSlots = null,
    int? StorageUsedPercent = null);
/// <summary>
/// All four members are positional with no defaults, so each must be supplied. SmartId and Wwn may
/// be null. Kind and Confidence are declared non-null, but nullable annotations are checked only by
/// the compiler, not at run time.
/// </summary>
public sealed record DiskIdentity(
    string Kind,
    string? SmartId,
    string? Wwn,
    string Confidence);

/// <summary>
/// TrustNewSshHostKey is the only member with a default, false, so a request built without naming
/// it does not opt in. Password and key-file fields sit side by side, and the record itself does
/// not choose between them by Kind. The generated ToString prints every member, including Password
/// and KeyFilePassphrase.
/// </summary>
public sealed record NetworkDiskRequest(
    DiskAttachKind Kind,
    string Server,
    string? ShareOrExport,
    int? Port,
    string? Username,
    string? Password,
    string? KeyFilePath,
    string? KeyFilePassphrase,
    bool TrustNewSshHostKey = false);

/// <summary>
/// Messages is held by reference. Two results whose lists contain the same text still compare
/// unequal under record equality unless they share one list instance.
/// </summary>
public sealed record NetworkDiskTestResult(
    bool IsReachable,
    bool AuthenticationSucceeded,
    bool IsWritable,
    long AvailableBytes,
    bool SupportsHardLinks,
    IReadOnlyList<string> Messages,
    string? SshHostKeyFingerprint = null);

/// <summary>
/// MountPath is the only nullable member. AvailableBytes is a long, so a size such as 4,294,967,296
/// bytes, above the int limit of 2,147,483,647, fits without overflow.
/// </summary>
public sealed record NetworkDiskInfo(
    string Id,
    DiskAttachKind Kind,
    string Server,
    string ShareOrExport,
    string? MountPath,
    DiskPurpose Purpose,
    long AvailableBytes,
    bool IsConnected);

/// <summary>
/// SpeedMegabitsPerSecond may be null, and SupportsGigabit is a separate non-null flag. Nothing in
/// the record ties the two together, so a speed of 1000 does not by itself set SupportsGigabit.
/// </summary>
public sealed record NetworkInterfaceInfo(
    string Name,
    string? MacAddress,
    int? SpeedMegabitsPerSecond,
    bool SupportsGigabit,
    bool IsUp,
    bool SupportsMulticast,
    bool IsLoopback,
    bool IsWireless,
    string? IpAddress);

/// <summary>
/// Two required members come first, then nine with defaults. With both encryption flags defaulting
/// to false, an omitted choice and an explicit choice of no encryption differ only in
/// HasExplicitEncryptionChoice. The network fields all default to null.
/// </summary>
public sealed record PrepareDisksRequest(
    IReadOnlyList<string> DiskIds,
    string? Label,
    bool HasExplicitEncryptionChoice = false,
    bool EnableEncryption = false,
    string? EncryptionPassword = null,
    ConnectionProtocol? NetworkProtocol = null,
    string? NetworkHost = null,
    string? NetworkPath = null,
    string? NetworkUsername = null,
    string? NetworkPassword = null,
    bool PromoteRecordingDisksOnly = false);

/// <summary>
/// Percent is a double with no range enforced here. Done and Error are separate members, so a
/// finished job may or may not carry an error string.
/// </summary>
public sealed record DiskJobStatus(
    string JobId,
    string Step,
    double Percent,
    bool Done,
    string? Error);

/// <summary>
/// RetryAfter is the only member with a default and stays null unless set. Error is required
/// positionally but may be null.
/// </summary>
public sealed record ApiMessage(
    bool Ok,
    string? Error,
    int? RetryAfter = null);

public sealed record CameraTestResult(
    bool Ok,
    string? Error,
    int? Channels,
    bool Privacy,
    bool MainOk,
    bool SubOk,
    string? Name);

/// <summary>
/// Ports and Choices may be null, which is distinct from an empty list. Workers is a plain int with
/// no lower bound here, so zero or negative counts can be represented.
/// </summary>
public sealed record CameraScanRequest(
    IReadOnlyList<int>? Ports,
    IReadOnlyList<string>? Choices,
    int Workers);

public sealed record ScanPreviewRequest(
    Guid AssignmentId,
    string? Ip,
    int Port,
    string? User,
    string? Password);

/// <summary>
/// Archive is an array, so generated equality and GetHashCode compare the array reference, not its
/// bytes. A with-expression copy shares the same array rather than duplicating it.
/// </summary>
public sealed record SupportLogsResponse(
    byte[] Archive,
    string FileName);

/// <summary>
/// UiRender and DisplayOutputs may be null, unlike Monitors and Notes, so readers of the last two
/// must check for absence first.
/// </summary>
public sealed record GraphicsReport(
    GpuInfo Gpu,
    IReadOnlyList<string> Monitors,
    IReadOnlyList<string> Notes,
    UiRenderReport? UiRender,
    IReadOnlyList<string>? DisplayOutputs);

public sealed record CameraScanStatus(
    double Progress,
    string Step,
    bool Done,
    string? Error);

/// <summary>
/// All eight flags are required and positional. Adding one changes the constructor and Deconstruct
/// signatures, so every positional construction must be updated.
/// </summary>
public sealed record LicenseSummary(
    int MaxChannels,
    bool SmartRecord,
    bool Ptz,
    bool Cloud,
    bool RemoteTransfer,
    bool Analytics,
    bool WebRelay,
    bool MelbeliaBot);
/// <summary>
/// The interval and delay values are plain ints with no validation here, so zero or negative
/// seconds can be represented and must be checked by whatever consumes them.
/// </summary>
public sealed record CloudConnectionSettings(
    bool Enabled,
    string Endpoint,
    int PairingIntervalSeconds,
    int HealthIntervalSeconds,
    bool UploadSegments,
    int MaxRetryDelaySeconds);

public sealed record CloudSpeedRecommendation(
    int RecommendedParallelUploads,
    bool NeedsSpoolPrebuffer,
    string Level,
    string Message,
    int TargetHls1080pBitrateKbps,
    int SustainedUploadKbps);

/// <summary>
/// LastAttemptAt, UploadedAt and Error are the only nullable members. Status and StorageProtection
/// are free text rather than enums, so this type does not limit their values.
/// </summary>
public sealed record CloudRecordingSegment(
    Guid SegmentId,
    Guid CameraId,
    DateTimeOffset StartTime,
    DateTimeOffset EndTime,
    string StreamName,
    string LocalPath,
    string StorageProtection,
    string ObjectKey,
    string Status,
    int Attempts,
    DateTimeOffset? LastAttemptAt,
    DateTimeOffset? UploadedAt,
    string? Error);

/// <summary>
/// EstimatedSeconds is nullable while the counts are not, so a missing estimate is expressed as
/// null rather than a sentinel number. OutstandingBytes is a long to hold totals beyond the int
/// range.
/// </summary>
public sealed record CloudQueueStatus(
    int Pending,
    int Uploading,
    int Uploaded,
    int Metadata,
    int Dead,
    int InFlight,
    long OutstandingBytes,
    double? EstimatedSeconds,
    int NextRetrySeconds,
    string Message);

/// <summary>
/// EntryKind is plain text and DeviceEventId is optional, so one record shape carries different
/// kinds of entry, told apart only by that string.
/// </summary>
public sealed record CloudSpoolEntry(
    Guid SegmentId,
    Guid CameraId,
    DateTimeOffset StartTime,
    string ObjectKey,
    long SizeBytes,
    string? Error,
    string EntryKind,
    string? DeviceEventId);

/// <summary>
/// The nested speed, queue and notice values may each be null. Notices is an array, so equality
/// compares it by reference and a with-expression copy shares it.
/// </summary>
public sealed record CloudStatus(
    bool Enabled,
    string State,
    Guid? DeviceId,
    string? DeviceName,
    string? OrganizationName,
    DateTimeOffset? LastPairedAt,
    DateTimeOffset? LastSuccessfulConnectionAt,
    string? Message,
    CloudSpeedRecommendation? SpeedRecommendation,
    CloudQueueStatus? Queue,
    CloudNotice[]? Notices);

public sealed record CloudNotice(
    string Severity,
    string Title,
    string Message,
    bool Shrinking,
    int DurationSeconds);

/// <summary>
/// The generated ToString prints Password as plain text, as it does for every record here that has
/// a password member.
/// </summary>
public sealed record LoginRequest(string Username, string Password);
public sealed record LoginResponse(string Token, string Username, string DisplayName, string Role);
public sealed record LogoutResponse(bool Ok);
public sealed record UserInfo(Guid Id, string Username, string DisplayName, string Role, bool Enabled, DateTimeOffset CreatedAt, UserFeatures? Features);

/// <summary>
/// Each flag is a nullable bool, so a feature has three states: true, false, or null.
/// </summary>
public sealed record UserFeatures(
    bool? PlayLive,
    bool? PlayRecordings,
    bool? ExportRecordings,
    bool? EditSettings);

/// <summary>
/// Role and Features may be null, while Username, Password and DisplayName are declared non-null.
/// </summary>
public sealed record CreateUserRequest(string Username, string Password, string DisplayName, string? Role, UserFeatures? Features);
/// <summary>
/// Every member is nullable, so an instance can name only the values a caller supplies. A null
/// value is distinct from an empty string.
/// </summary>
public sealed record UpdateUserRequest(string? Username, string? DisplayName, string? Role, bool? Enabled, UserFeatures? Features);
public sealed record ChangePasswordRequest(string CurrentPassword, string NewPassword);
public sealed record RecoveryChallengeResponse(
    string ChallengeFile,
    string ChallengeCode);

public sealed record RecoveryResetRequest(
    string NewPassword,
    string EmergencyKey);

public sealed record OnlineRecoveryRequest(
    string TicketId,
    string NewPassword);

public sealed record OnlineRecoveryCloudRequest(string? RecoveryEmail);

public sealed record OnlineRecoveryCloudResponse(
    string Challenge,
    Guid DeviceId);

public sealed record OnlineRecoveryResponse(
    string TicketId,
    DateTimeOffset ExpiresAt,
    bool RebootRequired,
    bool NetworkRecoveryRequired,
    string? NetworkExposure);

public sealed record CompleteSetupRequest(string Username, string Password, string DisplayName);
/// <summary>
/// Now is a DateTimeOffset and carries its own UTC offset, separate from the TimeZone string; this
/// type does not reconcile the two.
/// </summary>
public sealed record SystemTimeStatus(DateTimeOffset Now, string TimeZone, string NtpSource, bool Synchronized);
public sealed record SystemTimeRequest(DateTimeOffset Now, string TimeZone);
/// <summary>
/// Action is free text. ConfirmDiskTrim defaults to false, so a caller that omits it does not
/// confirm.
/// </summary>
public sealed record PowerRequest(string Action, bool SyncRecordings, bool ConfirmDiskTrim = false);
public sealed record FactoryResetRequest(bool ConfirmAdministrator, string AdministratorPassword);

/// <summary>
/// Every descriptive member is nullable except Source.
/// </summary>
public sealed record CameraDeviceInfo(
    string? Manufacturer,
    string? Model,
    string? FirmwareVersion,
    string? HardwareId,
    string? SerialNumber,
    string Source);

public sealed record CatalogBrand(string Id, string Name, CameraBrandFamily Family);
public sealed record CatalogModel(string Brand, string Model, string DefaultPath, string? WebPath, string Protocol);
/// <summary>
/// Both members are nullable, so an orientation can state only a flip, only a rotation, or neither.
/// Rotation has no range check here.
/// </summary>
public sealed record CameraOrientation(string? Flip, int? Rotation);
/// <summary>
/// Nineteen required members come first, then eleven with defaults. MotionSensitivity defaults to 5
/// and MotionZones to 300. Those constants are compiled into each caller that omits them, so
/// changing a default reaches a caller only after it is recompiled. CameraOrientation and
/// AnalyticsStatus are also members of UpdateCameraRequest, so changing either record changes both
/// shapes.
/// </summary>
public sealed record CameraInfo(
    Guid Id,
    string Name,
    string Ip,
    int Port,
    string Brand,
    CameraBrandFamily AdapterFamily,
    int Channel,
    bool AutoGenerated,
    string Username,
    string? Password,
    string RtspPath,
    string SubRtspPath,
    string Mode,
    bool SmartRecord,
    int PreBufferSeconds,
    bool Ptz,
    string? Warning,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt,
    bool? Recording = null,
    double? DiskProjectedDays = null,
    double? DiskAverageMbps = null,
    CameraDeviceInfo? DeviceInfo = null,
    CameraOrientation? Orientation = null,
    bool MotionEnabled = false,
    int MotionSensitivity = 5,
    int MotionZones = 300,
    AnalyticsStatus? Analytics = null,
    CameraStorageAssignment? StorageAssignment = null,
    CameraStorageStatus? StorageStatus = null);

/// <summary>
/// Password is the only nullable member, and unlike CameraInfo there are no stream paths or mode.
/// </summary>
public sealed record AddCameraRequest(
    string Name,
    string Ip,
    int Port,
    string Brand,
    int Channel,
    string Username,
    string? Password,
    bool SmartRecord);

public sealed record NvrDiscoverRequest(string Ip, int Port, string Username, string? Password);
public sealed record NvrDiscoverResponse(string? Vendor, string ProtoType, int ChannelCount);
/// <summary>
/// ProtoType and ChannelCount have the same names and types as in NvrDiscoverResponse, so values
/// from a discovery response can be passed directly into an import request.
/// </summary>
public sealed record NvrImportRequest(string Host, int Port, string Username, string? Password, string ProtoType, int ChannelCount, bool SmartRecord);
/// <summary>
/// Every member is nullable. The first fourteen have no default and must be passed positionally
/// even when null; the last six default to null. Here the motion switch is named MotionDetection,
/// whereas CameraInfo calls it MotionEnabled, and storage is a single Guid rather than a
/// CameraStorageAssignment.
/// </summary>
public sealed record UpdateCameraRequest(
    string? Name,
    int? Port,
    int? Channel,
    string? Username,
    string? Password,
    string? RtspPath,
    string? SubRtspPath,
    string? Mode,
    bool? SmartRecord,
    int? PreBufferSeconds,
    bool? Audio,
    bool? Ptz,
    string? TimezoneOffset,
    CameraOrientation? Orientation,
    bool? MotionDetection = null,
    int? MotionFrameGap = null,
    int? MotionSensitivity = null,
    int? MotionZones = null,
    AnalyticsStatus? Analytics = null,
    Guid? StorageDiskId = null);

/// <summary>
/// Ids and Items are separate lists, and nothing here requires their lengths to match.
/// </summary>
public sealed record BulkCameraRequest(IReadOnlyList<Guid> Ids, IReadOnlyList<BulkItem> Items);
public sealed record CameraIpRequest(string Ip);
/// <summary>
/// RequestedDiskId may be null, so an assignment can exist for a camera without a requested disk.
/// </summary>
public sealed record CameraStorageAssignment(
    Guid CameraId,
    Guid? RequestedDiskId,
    DateTimeOffset UpdatedAt);

/// <summary>
/// RequestedDiskId is required but PlacementDiskId may be null. Nothing checks that AvailableBytes
/// is no larger than CapacityBytes.
/// </summary>
public sealed record RecordingDisk(
    Guid RequestedDiskId,
    Guid? PlacementDiskId,
    string Name,
    string DisplayPath,
    long CapacityBytes,
    long AvailableBytes,
    bool IsOnline,
    bool IsWritable,
    string HealthSummary,
    bool IsSharedWithCriticalServices,
    bool FallbackEligible);

/// <summary>
/// EndsAt may be null, so an incident can have a start without an end. RequestedDiskName is
/// non-null even though RequestedDiskId may be null.
/// </summary>
public sealed record StorageIncident(
    Guid Id,
    Guid CameraId,
    DateTimeOffset StartsAt,
    DateTimeOffset? EndsAt,
    StorageIncidentKind Kind,
    Guid? RequestedDiskId,
    string RequestedDiskName,
    Guid? UsedDiskId,
    string? UsedDiskName,
    string Reason,
    bool RequiresAcknowledgement,
    DateTimeOffset? AcknowledgedAt,
    int? RecoveryPercent);

/// <summary>
/// NextCursor may be null, and this type does not define the cursor's format.
/// </summary>
public sealed record StorageIncidentPage(
    StorageIncident[] Items,
    string? NextCursor);

/// <summary>
/// ActiveDiskName is non-null while ActiveDiskId may be null. UsingFallback and FallbackSince are
/// independent members, so the type does not enforce that they agree.
/// </summary>
public sealed record CameraStorageStatus(
    Guid? RequestedDiskId,
    string RequestedDiskName,
    Guid? ActiveDiskId,
    string ActiveDiskName,
    bool UsingFallback,
    string Reason,
    DateTimeOffset? FallbackSince,
    bool RequiresAcknowledgement);

/// <summary>
/// Nothing here checks that StartsAt comes before EndsAt.
/// </summary>
public sealed record LostStorageRange(
    DateTimeOffset StartsAt,
    DateTimeOffset EndsAt);

/// <summary>
/// Preferred is required and Current is optional. OtherDisks, LostRanges and Incidents reuse the
/// records above, and NextCursor has the same nullable type as in StorageIncidentPage.
/// </summary>
public sealed record StorageLedger(
    Guid CameraId,
    DateTimeOffset From,
    DateTimeOffset To,
    RecordingDisk Preferred,
    RecordingDisk? Current,
    IReadOnlyList<RecordingDisk> OtherDisks,
    IReadOnlyList<LostStorageRange> LostRanges,
    long EstimatedLostBytes,
    IReadOnlyList<StorageIncident> Incidents,
    string? NextCursor);

public sealed record CameraOrderRequest(IReadOnlyList<Guid> CameraIds);

public sealed record RecordingPolicy(int RetentionDays, string Quality);

/// <summary>
/// StartFullscreen is the only nullable member.
/// </summary>
public sealed record StartupSettings(
    LanguageSetting Language,
    bool? StartFullscreen,
    PortSettings Ports,
    bool ConfirmDiskTrim);

public sealed record LanguageSetting(string Language);

public sealed record PortSettings(int Edge, int Signaling, int WebRtcUdp);

/// <summary>
/// PortSettings and PortChange declare the same three ints, while DevicePorts inserts Api between
/// Signaling and WebRtcUdp. Positional construction or deconstruction of DevicePorts must follow
/// that order.
/// </summary>
public sealed record DevicePorts(int Edge, int Signaling, int Api, int WebRtcUdp);
public sealed record PortChange(int Edge, int Signaling, int WebRtcUdp);
public sealed record PortsResponse(DevicePorts Ports, bool RestartPending);
public sealed record CameraGroup(Guid Id, string Name, int SortOrder);

public sealed record CameraGroupRequest(string Name);

/// <summary>
/// GroupId may be null, so an assignment can name a camera without a group.
/// </summary>
public sealed record CameraGroupAssignment(Guid CameraId, Guid? GroupId);

public sealed record StorageSummary(
    long PlatformTotalBytes,
    long PlatformFreeBytes,
    long DataTotalBytes,
    long DataFreeBytes,
    IReadOnlyList<string> Warnings);

public sealed record CameraStreamInfo(string Name, string Path, string? Resolution, string? Codec);

/// <summary>
/// Streams is non-null and Error is nullable, so a response can carry both a list and an error
/// string.
/// </summary>
public sealed record CameraStreamsResponse(IReadOnlyList<CameraStreamInfo> Streams, string? Error);

public sealed record CameraStreamsRequest(string Ip, int Port, string Brand, string? Username, string? Password);

/// <summary>
/// The bounds are doubles with no check that each minimum is below its maximum.
/// </summary>
public sealed record CameraPtzInfo(double MinPan, double MaxPan, double MinTilt, double MaxTilt, double MinZoom, double MaxZoom);

public sealed record CameraPtzMove(double Pan, double Tilt, double Zoom, string? Profile);

public sealed record CameraPtzPreset(string Token, string? Name);

public sealed record CameraPtzPresetRequest(string? Name);

public sealed record CameraAudioInfo(bool Available, bool Enabled);

public sealed record CameraRecordingStats(Guid CameraId, double AverageMbps, string Mode);

/// <summary>
/// Installed, enabled and licensed flags are separate booleans, so any combination, including
/// enabled but not licensed, can be represented. The last three members default to null.
/// </summary>
public sealed record AnalyticsStatus(
    bool FaceRecognitionInstalled,
    bool FaceRecognitionEnabled,
    bool AttendanceEnabled,
    bool AlarmEnabled,
    bool FaceRecognitionLicensed,
    bool AttendanceLicensed,
    bool AlarmLicensed,
    string Retention,
    int? ProviderChannels = null,
    int? EventLimit = null,
    string? ActiveFeedback = null);

public sealed record AnalyticsEventPlayback(Guid CameraId, int Channel, DateTimeOffset RecordingStart, string? Url);

public sealed record AnalyticsFaceSample(string JpegBase64, int? Width, int? Height, bool Representative, double? Quality);

public sealed record AnalyticsPerson(Guid Id, string Name, string? Sid, bool Authorized, DateTimeOffset CreatedAt, bool Enrolled, int SampleCount);

public sealed record AnalyticsPersonRequest(string Name, string? Sid, bool Authorized);

public sealed record AnalyticsEnrollRequest(string EventId, string? FaceId, string? PersonName, string? Sid);

/// <summary>
/// TimestampMs is a long count rather than a DateTimeOffset, unlike the other time members in this
/// file, and its epoch is not stated here.
/// </summary>
public sealed record AttendanceRow(
    Guid EventId,
    Guid PersonId,
    string PersonName,
    string? Sid,
    long TimestampMs,
    Guid CameraId,
    string CameraName,
    string Result);

public sealed record AnalyticsChannelsRequest(IReadOnlyList<int> Channels);

public sealed record CloudPairingResponse(string PairingCode, int ExpiresInSeconds);

/// <summary>
/// The phone value may be null, and CooldownMinutes has no range check.
/// </summary>
public sealed record AlertSettings(
    string? WhatsAppPhone,
    int CooldownMinutes,
    IReadOnlyList<string> Triggers);

public sealed record AlertHistory(
    DateTimeOffset At,
    Guid? CameraId,
    string? CameraName,
    string Channel,
    string Trigger,
    string? ImagePath);

/// <summary>
/// Twenty-four required members come before two with defaults: Blink false and BlinkIntervalMs
/// 1000. ArmedAt appears both here and inside State, and nothing keeps the two equal.
/// </summary>
public sealed record AlarmSettings(
    string Name,
    bool Enabled,
    bool StorageBacked,
    AlarmArmState State,
    DateTimeOffset? ArmedAt,
    int ArmingDelaySeconds,
    int EntryDelaySeconds,
    string AuthorizedGroup,
    string Send,
    int Record,
    int Drive,
    string? CarrierId,
    string Severity,
    bool UseMail,
    string? MailSubject,
    IReadOnlyList<string>? InputIds,
    Guid? CameraId,
    string? TargetReference,
    double? LocationFactor,
    string? PresetToken,
    string? TourId,
    string? RelayOutputId,
    bool Silent,
    bool HonorVmsMask,
    bool Blink = false,
    int BlinkIntervalMs = 1000);

/// <summary>
/// Armed and Arming are independent, so the type itself allows both to be true at once.
/// </summary>
public sealed record AlarmArmState(bool Armed, bool Arming, int Countdown, DateTimeOffset? ArmedAt, DateTimeOffset? ChangedAt);

/// <summary>
/// CameraId, CameraName and Sound are init-only properties set with an object initializer. They are
/// left out of the generated Deconstruct but still take part in equality, hashing and ToString.
/// Left unset, they are Guid.Empty, null and false.
/// </summary>
public sealed record AlarmLiveEvent(
    long Seq,
    DateTimeOffset At,
    string AlarmId,
    string AlarmName,
    string Severity,
    int Channel,
    string Trigger)
{
    public Guid CameraId { get; init; }

    public string? CameraName { get; init; }

    public bool Sound { get; init; }
}

/// <summary>
/// Events is an array compared by reference under equality. Cursor is a long, like Seq on each
/// event.
/// </summary>
public sealed record AlarmLiveFeed(
    long Cursor,
    bool Active,
    AlarmLiveEvent[] Events);

/// <summary>
/// ActivatedByProgram defaults to false.
/// </summary>
public sealed record AlarmArmRequest(bool Arm, bool ActivatedByProgram = false);

/// <summary>
/// IntrusionPluginId and IntrusionRuleId may be null, and TriggerSeconds has no range check.
/// </summary>
public sealed record AlarmDetectionPlan(
    IReadOnlyList<int> ChannelIndices,
    IReadOnlyList<string> AnalyticsTypes,
    string? IntrusionPluginId,
    string? IntrusionRuleId,
    int TriggerSeconds,
    bool UseMotion);

/// <summary>
/// All four members are nullable, unlike the non-null frame gap, sensitivity and zone values in
/// NativeMotionStatus and MotionCamera.
/// </summary>
public sealed record MotionSettings(
    bool? Enabled,
    int? FrameGap,
    int? Sensitivity,
    int? Zones);

public sealed record NativeMotionStatus(
    bool Enabled,
    bool Active,
    bool WorkerRunning,
    int FrameGap,
    int Sensitivity,
    int Zones,
    int ActiveCameras,
    string Detail);

public sealed record MotionCamera(
    Guid CameraId,
    string Name,
    bool MotionDetection,
    int MotionFrameGap,
    int MotionSensitivity,
    int MotionZones);

/// <summary>
/// The lowercase parameter suppressed produces a property of that exact name, so anything matching
/// members by name sees it in that casing. The detection members after it are nullable strings.
/// </summary>
public sealed record MotionEvent(
    DateTimeOffset Timestamp,
    Guid CameraId,
    int Intensity,
    string Occupancy,
    bool suppressed,
    string? Masks,
    string? Authorized,
    string? DetectionGroup,
    string? People,
    string? Cars,
    string? Faces);

/// <summary>
/// The token is a plain non-null string here, while the bot record below exposes only HasToken and
/// MaskedToken.
/// </summary>
public sealed record MelbeliaSettings(
    bool Enabled,
    string TelegramBotToken,
    bool AllowEmergencyCommands);

public sealed record MelbeliaBot(
    Guid Id,
    string Username,
    string DisplayName,
    string Role,
    bool Enabled,
    bool IsPrimary,
    bool HasToken,
    string MaskedToken,
    bool AllowEmergencyCommands,
    bool HasQrCode,
    long? TelegramUserId);

public sealed record MelbeliaSubscriber(long ChatId, bool IsAdmin);

/// <summary>
/// PrimaryAdapterId may be null, and nothing here requires it to appear in AdapterIds.
/// </summary>
public sealed record NetworkAdapterSettings(IReadOnlyList<string> AdapterIds, string? PrimaryAdapterId);

/// <summary>
/// ip_address keeps its snake-case spelling as the generated property name, unlike the other
/// members.
/// </summary>
public sealed record NetworkAdapterDetails(
    string Id,
    string Kind,
    string ip_address,
    bool IsActive,
    bool IsPrimary);

public sealed record NetworkHostnameRequest(string Hostname);

public sealed record NetworkConfirmRequest(bool Confirmed);

public sealed record NetworkExposureSettings(
    bool RemoteAccessEnabled,
    bool AutomaticPortMappingEnabled,
    bool LocalDiscoveryEnabled,
    string? ExternalEdgeAddress,
    string? DetectedPublicAddress,
    string PermittedSources);

/// <summary>
/// TrafficPercent, BlockedReason and CheckedAt may be null, while Health is a required
/// DiscoveryHealth.
/// </summary>
public sealed record DiscoveryStatus(
    bool Enabled,
    string State,
    int? TrafficPercent,
    int GreenSeconds,
    string? BlockedReason,
    string Message,
    DateTimeOffset? CheckedAt,
    DiscoveryHealth Health);

public sealed record DiscoveryHealth(
    bool EdgeHealthy,
    bool SignalingHealthy,
    bool CertificateHealthy,
    bool UdpMultiplexerHealthy,
    bool HasParticipation,
    bool LocationConfigured,
    bool IdentityTrusted,
    bool OperatorPaused,
    string Message);

public sealed record UpnpMappingStatus(
    string Service,
    int Port,
    string Protocol,
    bool Active,
    string Message);

public sealed record UpnpStatus(
    bool Available,
    bool Active,
    string? GatewayAddress,
    string? ExternalAddress,
    IReadOnlyList<UpnpMappingStatus> Mappings,
    string Message);

/// <summary>
/// AdapterDetails, Wifi and AvailableRoles are arrays rather than read-only lists, so equality
/// compares them by reference and a with-expression copy shares them.
/// </summary>
public sealed record NetworkSettingsResponse(
    NetworkAdapterDetails[] AdapterDetails,
    string Hostname,
    string DetectedHostname,
    NetworkWifiNetwork[] Wifi,
    bool WifiAvailable,
    string[] AvailableRoles,
    bool RestartPending,
    DiscoveryStatus? Discovery);

public sealed record NetworkWifiStatus(bool Connected, string DeviceState, NetworkWifiNetwork? ActiveNetwork);

public sealed record NetworkWifiNetwork(
    string Device,
    string Name,
    string Bssid,
    double SignalPercent,
    string Band,
    int ChannelNumber,
    int BitRateMbps,
    bool HasCredentials,
    bool Active);

public sealed record NetworkWifiScanResponse(NetworkWifiNetwork[] Networks, string Message);

/// <summary>
/// NetworkWifiProfile has the same four members, but there Password is nullable.
/// </summary>
public sealed record NetworkWifiConnectRequest(
    string Name,
    string Password,
    string? Device,
    string? Bssid);

public sealed record NetworkRolesRequest(
    string? Camera,
    string? Server,
    string? Dns,
    string? Internet,
    string? Any);

public sealed record NetworkRoute(string Role, string AdapterId);

/// <summary>
/// Nothing here prevents two routes with the same Role.
/// </summary>
public sealed record NetworkRoutesRequest(IReadOnlyList<NetworkRoute> Routes);

/// <summary>
/// Only Wifi may be null, and Changes is an array compared by reference under equality.
/// </summary>
public sealed record NetworkPlan(
    NetworkAdapterSettings Adapters,
    string Hostname,
    NetworkWifiProfile? Wifi,
    NetworkExposureSettings Exposure,
    NetworkChange[] Changes);

public sealed record NetworkWifiProfile(string Name, string? Password, string? Device, string? Bssid);

/// <summary>
/// Kind and Risk are free text, so this type does not limit their values.
/// </summary>
public sealed record NetworkChange(string Kind, string? AdapterId, string Summary, string Risk);

