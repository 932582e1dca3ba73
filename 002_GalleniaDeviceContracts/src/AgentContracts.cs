/*
 * Declares the request, response and status shapes of the device API as sealed records in one
 * namespace, so each is a reference type with value-based equality, a generated ToString and
 * non-destructive copying through with expressions. None of the types holds behavior. Positional
 * parameters become init-only properties that the primary constructor must set, and some records
 * add further init-only properties that callers may leave at their defaults. Nested records build
 * larger snapshots, such as the network settings response carrying Wi-Fi, discovery and UPnP
 * status, or the device snapshot bundling resources, usage, GPU, license, system info and disks.
 * Nullable annotations mark which fields may be absent, but they are checked only at compile time.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// The positional constructor takes all nine values in this order, so adding or reordering a
/// parameter breaks every positional construction and deconstruction site. Nothing here
/// range-checks SizeBytes or ties Status to the two flags.
/// </summary>
public sealed record DiskInfo(
    string Path,
    string DisplayName,
    string Model,
    string Serial,
    string Type,
    long SizeBytes,
    bool IsRemovable,
    bool IsRecommended,
    string Status);

/// <summary>
/// Two identities compare equal only when path, model, serial and size all match, so a disk at the
/// same path with a different serial is a different value.
/// </summary>
public sealed record DiskIdentity(string Path, string Model, string Serial, long SizeBytes);

/// <summary>
/// Record equality compares the Disks list by reference, not by its elements, because each member
/// is compared with its type's default comparer; two requests listing identical disks in separate
/// list instances are not equal.
/// </summary>
public sealed record PrepareDisksRequest(IReadOnlyList<DiskIdentity> Disks, string Label);

/// <summary>
/// Progress is reported as text plus an integer exit code; the record enforces no pairing between
/// State and ExitCode.
/// </summary>
public sealed record DiskJobStatus(string JobId, string State, string Message, int ExitCode);

/// <summary>
/// Credentials travel in the same value as the address and share, and equality compares all five
/// strings, Password included.
/// </summary>
public sealed record NetworkDiskRequest(string Name, string Address, string Share, string Username, string Password);

/// <summary>
/// Members are numbered from 0 in declaration order, so Ok is 0 and Error is 6; inserting a member
/// in the middle renumbers every later one, and any stored integer would then map to a different
/// name.
/// </summary>
public enum NetworkDiskTestResult { Ok, Unreachable, Unauthorized, NotFound, PermissionDenied, Timeout, Error }

/// <summary>
/// AddedAt is a DateTimeOffset, whose equality compares the instant, so the same moment written
/// with two different offsets still counts as equal.
/// </summary>
public sealed record NetworkDiskInfo(
    string Name,
    string Address,
    string Share,
    string Mount,
    string Username,
    bool Writable,
    NetworkDiskTestResult Result,
    bool Mounted,
    long SizeBytes,
    long FreeBytes,
    DateTimeOffset AddedAt);

/// <summary>
/// Addresses holds whatever list instance the constructor receives; IReadOnlyList only narrows this
/// view, so a mutable list passed in can still change afterwards.
/// </summary>
public sealed record NetworkInterfaceInfo(
    int Index,
    string Name,
    string Description,
    string State,
    string Type,
    long SpeedBps,
    IReadOnlyList<string> Addresses);

/// <summary>
/// Address is the only nullable field, so a result can report Reachable or an Error without an
/// address; RoundTripTime is a long whose type carries no unit.
/// </summary>
public sealed record CameraTestResult(bool Reachable, long RoundTripTime, string? Address, string Error);

public sealed record CameraScanRequest(string DeviceType, string Manufacturer, string Username, string Password);

/// <summary>
/// CameraId is a nullable Guid, so an instance may name an existing camera or leave it null while
/// still carrying Host and credentials.
/// </summary>
public sealed record ScanPreviewRequest(Guid? CameraId, string Host, string Username, string Password);

/// <summary>
/// GeneratedAt is a string rather than a DateTimeOffset, so its format is whatever the producer
/// writes; this type never parses it.
/// </summary>
public sealed record SupportLogsResponse(string SchemaVersion, string GeneratedAt, string ContractExport);

/// <summary>
/// The nested UiRenderReport is itself a record, so the outer report's equality and ToString
/// include every field of the inner one, while WorkingRenderers is compared by list reference.
/// </summary>
public sealed record GraphicsReport(
    string Status,
    IReadOnlyList<string> WorkingRenderers,
    string Reason,
    string KernelVersion,
    string OpenGlVersion,
    string OpenGlRenderer,
    string OpenGlVendor,
    UiRenderReport UiRender);

/// <summary>
/// Progress, Probed and Total are independent ints; nothing here derives Progress from the other
/// two, so the three can disagree.
/// </summary>
public sealed record CameraScanStatus(
    string State,
    string DeviceType,
    int Progress,
    int Probed,
    int Total,
    IReadOnlyList<CameraInfo> Results,
    string Error,
    DateTimeOffset UpdatedAt);

public sealed record LicenseSummary(int CameraLimit);

/// <summary>
/// The three timestamps, ProbeDelayMilliseconds and NtpElapsed are stored as given rather than
/// computed from one another, so each reflects only what its producer set.
/// </summary>
public sealed record SystemInfo(
    string Hostname,
    DateTimeOffset CpuBootTime,
    DateTimeOffset NtpTime,
    DateTimeOffset ProbeTime,
    long ProbeDelayMilliseconds,
    bool NtpElapsed,
    string Timezone,
    bool SetupCompleted,
    string CertificateRenewal,
    string CertificateRecovery,
    string FactoryHash);

/// <summary>
/// TimeSkewSeconds is stored beside the two clock readings; the record computes nothing from them.
/// </summary>
public sealed record SystemTimeStatus(
    DateTimeOffset CpuBootTime,
    DateTimeOffset NtpTime,
    DateTimeOffset CheckedAt,
    long TimeSkewSeconds,
    IReadOnlyList<string> AvailableZones,
    string CurrentZone,
    string Notice);

/// <summary>
/// StartedAt and FinishedAt are nullable, so a status can be reported while either time is unknown.
/// </summary>
public sealed record SystemUpdateStatus(
    string State,
    string Message,
    DateTimeOffset? StartedAt,
    DateTimeOffset? FinishedAt,
    IReadOnlyList<string> Bundles);

/// <summary>
/// TimeZone may be null while NtpTime is always present.
/// </summary>
public sealed record SystemTimeRequest(DateTimeOffset NtpTime, string? TimeZone);

public sealed record CompleteSetupRequest(string Username, string Password, bool DeleteExistingUsers);

/// <summary>
/// RememberMe has a default of false, so positional construction may pass only the two strings; the
/// default applies only when the argument is left out.
/// </summary>
public sealed record LoginRequest(string Username, string Password, bool RememberMe = false);

/// <summary>
/// Shutdown and Restart are separate booleans, so the type allows both true, or both false, in one
/// request.
/// </summary>
public sealed record PowerRequest(bool Shutdown, bool Restart, string Reason);

public sealed record FactoryResetRequest(string Username, string Password);

/// <summary>
/// Nests a UserInfo record, so two responses are equal only when the token, expiry, flag and every
/// user field match.
/// </summary>
public sealed record LoginResponse(string SessionToken, DateTimeOffset ExpiresAt, bool RememberMe, UserInfo User);

public sealed record LogoutResponse(bool Success);

/// <summary>
/// Email and Phone are the only nullable fields; Features nests a UserFeatures record, so two users
/// compare equal only if every feature flag also matches.
/// </summary>
public sealed record UserInfo(
    Guid UsrUsrRef,
    string UsrDsc,
    int UsrSta,
    long UsrCrt,
    int UsrSui,
    long UsrSct,
    string UsrRcm,
    string? Email,
    string? Phone,
    UserFeatures Features,
    long PasswordChangedAt);

/// <summary>
/// Eight independent flags, so any combination is representable, including SystemAdmin with every
/// other flag false.
/// </summary>
public sealed record UserFeatures(
    bool Live,
    bool Time,
    bool Event,
    bool Export,
    bool Camera,
    bool Network,
    bool Portal,
    bool SystemAdmin);

/// <summary>
/// IsAdmin and IsActive are plain booleans and always present, while Features is nullable and may
/// be omitted.
/// </summary>
public sealed record CreateUserRequest(
    string Username,
    string Password,
    bool IsAdmin,
    bool IsActive,
    string Email,
    string Phone,
    UserFeatures? Features);

/// <summary>
/// Every field is nullable, so an instance can carry any subset of values, with bool? telling false
/// apart from absent.
/// </summary>
public sealed record UpdateUserRequest(
    string? Username,
    bool? IsAdmin,
    bool? IsActive,
    string? Email,
    string? Phone,
    UserFeatures? Features);

/// <summary>
/// NewPassword and ConfirmPassword arrive as separate strings; this type never compares them.
/// </summary>
public sealed record ChangePasswordRequest(
    string CurrentPassword,
    string NewPassword,
    string ConfirmPassword,
    bool ForceChangeOnNextLogin);

public sealed record RecoveryChallengeResponse(string Challenge);

/// <summary>
/// Pairs a ChallengeToken with the Response to it, together with the account name and the new
/// password.
/// </summary>
public sealed record RecoveryResetRequest(
    string Username,
    string ChallengeToken,
    string Response,
    string NewPassword);

/// <summary>
/// Shares Username and NewPassword with the cloud variant below but carries BundleText where that
/// one carries Email.
/// </summary>
public sealed record OnlineRecoveryRequest(
    string Username,
    string BundleText,
    string NewPassword);

public sealed record OnlineRecoveryCloudRequest(
    string Username,
    string Email,
    string NewPassword);

/// <summary>
/// The cloud and bundle recovery responses have identical fields but are distinct types; record
/// equality checks the runtime type first, so one never equals the other even with the same Result
/// and Message.
/// </summary>
public sealed record OnlineRecoveryCloudResponse(string Result, string Message);

public sealed record OnlineRecoveryResponse(string Result, string Message);

public sealed record ApiMessage(string Message);

/// <summary>
/// Six values go through the constructor; the remaining settings are init-only properties set in an
/// object initializer, and any left out stay null, or false for BrandAuto.
/// </summary>
public sealed record AddCameraRequest(
    string Name,
    string Address,
    string Username,
    string Password,
    bool HttpsEnabled,
    bool RtspEnabled)
{
    public string? RtspUrl { get; init; }
    public int? HttpPort { get; init; }
    public int? RtspPort { get; init; }
    public string? RtspPath { get; init; }
    /// <summary>
    /// Storage and Recording nest their own records; a null here means the request carries no
    /// assignment or policy.
    /// </summary>
    public CameraStorageAssignment? Storage { get; init; }
    public Guid? GroupId { get; init; }
    /// <summary>
    /// A plain bool, so it reads false when not set, unlike the nullable Manufacturer, Model and
    /// BrandKey that follow.
    /// </summary>
    public bool BrandAuto { get; init; }
    public string? Manufacturer { get; init; }
    public string? Model { get; init; }
    public string? BrandKey { get; init; }
    public CameraRecordingPolicy? Recording { get; init; }
}

public sealed record NvrDiscoverRequest(int HttpPort);

/// <summary>
/// Ips is nullable but Channels is not, so a response can omit addresses while still carrying a
/// channel list, which may be empty.
/// </summary>
public sealed record NvrDiscoverResponse(
    string Manufacturer,
    string Model,
    string Serial,
    string Firmware,
    IReadOnlyList<string>? Ips,
    IReadOnlyList<NvrChannel> Channels);

/// <summary>
/// Channel and HttpPort are plain ints with no range limit in this type; RtspPath and BrandKey may
/// be null.
/// </summary>
public sealed record NvrImportRequest(
    string Name,
    string Address,
    string Username,
    string Password,
    int Channel,
    int HttpPort,
    string? RtspPath,
    string? BrandKey);

/// <summary>
/// The nullable fields let an update carry only the values present; BrandAuto is a plain bool and
/// so holds true or false in every instance.
/// </summary>
public sealed record UpdateCameraRequest(
    string? Name,
    string? Address,
    string? Username,
    string? Password,
    string? RtspUrl,
    int? HttpPort,
    int? RtspPort,
    string? RtspPath,
    string? Intelligence,
    bool? HttpsEnabled,
    bool? RtspEnabled,
    bool? Enabled,
    bool BrandAuto,
    string? Manufacturer,
    string? Model,
    string? BrandKey,
    CameraRecordingPolicy? Recording,
    CameraStorageAssignment? Storage);

/// <summary>
/// One username and password travel with the whole Addresses array; an empty array is still a valid
/// value.
/// </summary>
public sealed record BulkCameraRequest(string Username, string Password, string[] Addresses);

public sealed record CameraIpRequest(string Address);

/// <summary>
/// Page and PageSize sit beside IncidentCount and the Incidents list; the record does not check
/// that the list length fits PageSize.
/// </summary>
public sealed record StorageSummary(
    bool Ready,
    IReadOnlyList<CameraStorageAssignment> Assignments,
    IReadOnlyList<RecordingDisk> Disks,
    int IncidentCount,
    int Page,
    int PageSize,
    IReadOnlyList<StorageIncident> Incidents);

/// <summary>
/// Mode is a string here, while CameraRecordingPolicy uses RecordingMode, and ScheduledDates is
/// nullable here but required there, so converting between the two needs a parse and a null check.
/// </summary>
public sealed record RecordingPolicy(
    string Mode,
    int DetectionDays,
    int RecordingDays,
    long MaxSegmentBytes,
    DateOnly[]? ScheduledDates,
    IReadOnlyList<PlaybackSegment> Ranges);

public sealed record CloudConnectionSettings(string Endpoint, string Username, string Password);

/// <summary>
/// Speeds are decimal, so a value such as 2.5 is held exactly in base ten; the byte sizes are int,
/// which caps them at 2147483647.
/// </summary>
public sealed record CloudSpeedRecommendation(
    string Level,
    decimal CalculatedMbps,
    decimal RecommendedMbps,
    string Message,
    int SegmentBytes,
    int EffectiveSegmentBytes,
    int CameraCount,
    int MaxConcurrentUploads);

/// <summary>
/// Counts and bytes are longs; the three attempt timestamps are nullable, so a queue with no
/// history can still be reported.
/// </summary>
public sealed record CloudQueueStatus(
    long Pending,
    long Failed,
    long Bytes,
    string Status,
    DateTimeOffset? LastAttemptAt,
    DateTimeOffset? LastSuccessAt,
    DateTimeOffset? NextAttemptAt,
    string Reason,
    string Message);

/// <summary>
/// The positional fields describe one spooled span for a camera; the init-only extras carry
/// optional analytics context, an envelope, events and images, and each stays null unless set.
/// </summary>
public sealed record CloudSpoolEntry(
    string CameraId,
    DateTimeOffset Start,
    DateTimeOffset End,
    int Attempts,
    string LastError,
    long Size,
    string NotificationCategory,
    DateTimeOffset? NextAttemptAt)
{
    public string? AnalyticsCameraId { get; init; }
    public string? AnalyticsCameraName { get; init; }
    public string? AnalyticsCameraAddress { get; init; }
    public string? AnalyticsCameraUsername { get; init; }
    public string? AnalyticsCameraPassword { get; init; }
    /// <summary>
    /// Held as a nullable string, not a bool, so its text is not validated here.
    /// </summary>
    public string? AnalyticsCameraHttpsEnabled { get; init; }
    public CloudRecordingSegment? Envelope { get; init; }
    public AnalyticsEvent? Event { get; init; }
    public AnalyticsEvent[]? Coalesced { get; init; }
    /// <summary>
    /// Snapshot and Thumbnail are byte arrays: record equality compares them by reference, and a
    /// with copy shares the same arrays, so changing bytes through the copy also changes the
    /// original.
    /// </summary>
    public byte[]? Snapshot { get; init; }
    public byte[]? Thumbnail { get; init; }
}

/// <summary>
/// Nests speed, queue and notice records so one instance reports the whole cloud state; the pairing
/// and callback properties below are init-only and stay null unless set.
/// </summary>
public sealed record CloudStatus(
    bool Enabled,
    string Endpoint,
    bool DatabaseConfigured,
    bool Connected,
    int BackfillDays,
    CloudSpeedRecommendation Speed,
    CloudQueueStatus Queue,
    string Message,
    string? DeviceToken,
    CloudNotice CurrentNotice)
{
    public string? PairingSessionToken { get; init; }
    public string? PairingCode { get; init; }
    public string? PairingConfirmation { get; init; }
    public DateTimeOffset? PairingExpiresAt { get; init; }
    public string? MicrosoftAppCallback { get; init; }
}

/// <summary>
/// NextHour is a plain int with no range check here.
/// </summary>
public sealed record CloudNotice(
    string Scope,
    string Code,
    string State,
    string Message,
    string Action,
    int NextHour,
    DateTimeOffset UpdatedAt);

public sealed record CloudOwner(
    Guid Id,
    string Email,
    string Name,
    string AvatarUrl,
    bool MicrosoftLinked);

public sealed record CloudAccountLoginRequest(
    string Endpoint,
    string Email,
    string Password,
    string MicrosoftEmail);

/// <summary>
/// MonthlyPrice is decimal; RenewsAt is a nullable DateOnly that carries no time of day or offset.
/// </summary>
public sealed record CloudPlan(
    Guid DeviceId,
    string Code,
    string Name,
    decimal MonthlyPrice,
    int CameraLimit,
    int RetentionDays,
    string SupportLevel,
    DateOnly? RenewsAt,
    CloudCameraUsage[] Usage);

/// <summary>
/// Start and End are separate values with no ordering check here; SegmentMaxMinutes has no bound in
/// this type, and PartitionsMarker may be null.
/// </summary>
public sealed record ExportRequest(
    Guid UsbPartitionId,
    string? PartitionsMarker,
    string Password,
    Guid[] CameraIds,
    DateTimeOffset Start,
    DateTimeOffset End,
    string ContainerFormat,
    int SegmentMaxMinutes);

public sealed record UsbEvent(
    string Kind,
    string Device,
    Guid? PartitionId,
    string Floor,
    string Filesystem,
    string? ExportFormat);

/// <summary>
/// CreatedAt is always present while CompletedAt is nullable; the init-only extras leave Container
/// and SegmentScope null and SegmentMaxMinutes at 0 when omitted.
/// </summary>
public sealed record ExportJob(
    Guid Id,
    Guid? UsbPartitionId,
    string PartitionFloor,
    Guid[] CameraIds,
    DateTimeOffset Start,
    DateTimeOffset End,
    string Reason,
    string State,
    int Progress,
    int Retries,
    DateTimeOffset CreatedAt,
    DateTimeOffset? CompletedAt,
    string Error)
{
    public string? Container { get; init; }
    public string? SegmentScope { get; init; }
    public int SegmentMaxMinutes { get; init; }
}

/// <summary>
/// Partitions is an init-only nullable array, so a destination can be built without a partition
/// list.
/// </summary>
public sealed record ExportDestination(
    bool Connected,
    string Floor,
    Guid? PartitionId,
    string? PreferredContainer)
{
    public UsbPartition[]? Partitions { get; init; }
}

/// <summary>
/// ErrorCode is a nullable int stored beside the Error string, so a partition can carry error text
/// with no code.
/// </summary>
public sealed record UsbPartition(
    Guid Id,
    string Floor,
    string Filesystem,
    string Error,
    int? ErrorCode,
    string Profile,
    string RequestedContainer,
    int SegmentMaxMinutes);

/// <summary>
/// ProcessedUpdates is a single string, not a count or list, so its content is opaque to this type.
/// </summary>
public sealed record MelbeliaSettings(
    bool Enabled,
    bool Encrypted,
    string DeviceToken,
    string TelegramTokenEncrypted,
    string TelegramToken,
    Guid FormSubscriberId,
    string Status,
    string LastGetMeMessage,
    DateTimeOffset? LastGetMeAt,
    DateTimeOffset? LastWebhookAt,
    string ProcessedUpdates);

/// <summary>
/// The six segment counters are separate longs; nothing here sums them or requires them to match a
/// total.
/// </summary>
public sealed record CameraRecordingStats(
    Guid CameraId,
    string Name,
    string Profile,
    long CompletedSegments,
    long SealedSegments,
    long PartialSegments,
    long MissingSegments,
    long FailedSegments,
    long ActiveSegments);

public sealed record CameraDeviceInfo(
    string Driver,
    string Manufacturer,
    string Model,
    string Firmware,
    string Serial,
    string MacAddress,
    string SdkName,
    string SdkVersion,
    string NativeVersion);

public sealed record CatalogBrand(string Key, string Name, bool Supported);

public sealed record CatalogModel(string Key, string Brand, string Model);

/// <summary>
/// Each rotation is its own flag rather than one angle, so the type can represent more than one
/// rotation set at once.
/// </summary>
public sealed record CameraOrientation(bool Mirror, bool FlipVertical, bool Rotate90, bool Rotate180, bool Rotate270);

/// <summary>
/// The four stream profiles are required constructor values; SnapshotProfile is an init-only extra
/// that stays null unless set.
/// </summary>
public sealed record CameraStreamInfo(
    Guid CameraId,
    string Name,
    string Status,
    bool HttpsEnabled,
    bool RtspEnabled,
    StreamProfile MainProfile,
    StreamProfile SubProfile,
    StreamProfile RecordingProfile,
    StreamProfile DetectionProfile)
{
    public StreamProfile? SnapshotProfile { get; init; }
}

public sealed record CameraStreamsResponse(CameraStreamInfo[] Cameras);

public sealed record CameraStreamsRequest(Guid[] CameraIds);

/// <summary>
/// The capability flags are independent of Supported, so an instance can hold Supported false while
/// other flags are true.
/// </summary>
public sealed record CameraPtzInfo(
    bool Supported,
    IReadOnlyList<CameraPtzPreset> Presets,
    bool SupportsPanTilt,
    bool SupportsZoom,
    bool SupportsFocus,
    bool SupportsAbsoluteMove,
    bool SupportsContinuousMove,
    bool SupportsPresetSave,
    bool SupportsPresetRemove,
    string Provider,
    string Diagnostic);

public sealed record CameraPtzMove(string Command, int BacklightCompensation, double XSpeed, double YSpeed, double ZoomSpeed);

public sealed record CameraPtzPreset(int Token, string Name);

public sealed record CameraPtzPresetRequest(string Action, int Token, string Name);

/// <summary>
/// Frequency, Quality and Bitrate are nullable ints, so an unknown value stays distinct from zero.
/// </summary>
public sealed record CameraAudioInfo(
    bool HasAudioBlock,
    bool HasAudioMix,
    string AudioUid,
    string AudioMixUid,
    string EncoderType,
    string Channels,
    int? Frequency,
    int? Quality,
    int? Bitrate,
    bool CanConfigure,
    string Diagnostic,
    string FieldState,
    string AudioSupportSource,
    string SupportDiagnostic);

/// <summary>
/// Only Weight and Fast are positional and every other property has an initializer, so new
/// CameraStorageAssignment(1.0, false) yields Threshold 80, Priority 50, Availability "optimal",
/// Class "Hdd", SpeedTier 0, ColdEligible true, Locked false and three empty arrays.
/// </summary>
public sealed record CameraStorageAssignment(double Weight, bool Fast)
{
    public int Threshold { get; init; } = 80;
    public int Priority { get; init; } = 50;
    public string Availability { get; init; } = "optimal";
    public string Class { get; init; } = "Hdd";
    public int SpeedTier { get; init; }
    public bool ColdEligible { get; init; } = true;
    public bool Locked { get; init; }
    /// <summary>
    /// The arrays start empty rather than null, so reading Length needs no null check unless an
    /// initializer sets null; a with copy shares these arrays with the original.
    /// </summary>
    public Guid[] Disks { get; init; } = [];
    public Guid[] ColdDisks { get; init; } = [];
    public DateTimeOffset[] ReadOnlyIntervals { get; init; } = [];
}

/// <summary>
/// Unlike RecordingPolicy, every array here is a required non-nullable parameter.
/// </summary>
public sealed record CameraRecordingPolicy(
    RecordingMode Mode,
    int DetectionDays,
    int RecordingDays,
    DateOnly[] ScheduledDates,
    PlaybackSegment[] ScheduledRanges,
    DateTimeOffset[] MotionIntervals,
    long MaxSegmentBytes);

public sealed record AnalyticsStatus(
    string Driver,
    string NativeVersion,
    string ModelSet,
    string RecognitionMode,
    string Provider,
    long RssMb,
    long WorkingSetMb,
    long PrivateMemoryMb,
    UsbEvent[] UsbEvents,
    bool SearchEnabled,
    bool EventRetentionForever,
    bool FaceSamplesRetentionForever);

/// <summary>
/// The strike and inference fields are nullable so evidence without them still fits; only Source
/// and FaceCount are always present.
/// </summary>
public sealed record AnalyticsFrameEvidence(
    string Source,
    Guid? StrikeCameraId,
    string? StrikeCameraLabel,
    long? StrikeCaptureTimestampMs,
    string? RequestedInferenceProcessor,
    int? InferenceImageWidth,
    int? InferenceImageHeight,
    int FaceCount);

/// <summary>
/// Confidence is a float while the box coordinates are doubles; the screen size and orientation may
/// be null, and the four timestamps are stored separately.
/// </summary>
public sealed record AnalyticsEventDetail(
    string Type,
    Guid CameraId,
    string CameraName,
    DateTimeOffset CapturedAt,
    DateTimeOffset ServedAt,
    DateTimeOffset NativeReceivedAt,
    DateTimeOffset CreatedAt,
    string Severity,
    float Confidence,
    double X,
    double Y,
    double Width,
    double Height,
    double? ScreenWidth,
    double? ScreenHeight,
    string? ScreenOrientation,
    bool Identified,
    AnalyticsFrameEvidence? Evidence);

/// <summary>
/// The recommended window is stored as given; the record does not check that RecommendedStart
/// precedes RecommendedEnd or lies within the chunk.
/// </summary>
public sealed record AnalyticsEventPlayback(
    Guid? ResolvedCameraId,
    string? ResolvedCameraName,
    string SourceKind,
    DateTimeOffset ChunkStart,
    DateTimeOffset ChunkEnd,
    long EvidenceMs,
    long MarginMs,
    DateTimeOffset RecommendedStart,
    DateTimeOffset RecommendedEnd,
    string Reason);

public sealed record AnalyticsFaceSample(
    Guid CameraId,
    string CameraName,
    string DetectionId,
    DateTimeOffset CapturedAt,
    string StoragePath,
    long SizeBytes,
    DateTimeOffset CreatedAt,
    long? FrameTimestampMs,
    string? Processor,
    int FrameWidth,
    int FrameHeight);

/// <summary>
/// FullName is stored alongside FirstName and LastName, so nothing here keeps the three consistent.
/// </summary>
public sealed record AnalyticsPerson(Guid Id, string FullName, string FirstName, string LastName, DateTimeOffset CreatedAt, DateTimeOffset UpdatedAt);

public sealed record AnalyticsPersonRequest(string FullName);

/// <summary>
/// Only FullName and FaceImageBase64 are non-nullable; the image arrives as Base64 text, which is
/// about four thirds the size of the raw bytes.
/// </summary>
public sealed record AnalyticsEnrollRequest(
    string? AnonymousId,
    Guid? PersonId,
    string FullName,
    string FaceImageBase64,
    string? ClientCaptureId,
    string? DeviceId,
    string? DeviceName,
    string? RegistrationImageId,
    string? DecisionSource,
    string? DecisionTransport,
    IReadOnlyList<string>? DecisionOptions);

public sealed record AttendanceRow(
    Guid Id,
    Guid PersonId,
    string FullName,
    string Direction,
    DateTimeOffset OccurredAt,
    DateTimeOffset? VerificationStartedAt,
    DateTimeOffset? VerificationSucceededAt,
    string? DecisionId,
    string? DeviceId,
    string? DeviceName,
    string? VerificationType,
    string Source,
    DateTimeOffset CreatedAt);

public sealed record AnalyticsChannelsRequest(Guid[] CameraIds);

public sealed record CloudPairingResponse(string SessionToken, string PairingCode, string ConfirmationCode, DateTimeOffset ExpiresAt);

public sealed record AlertSettings(
    int NotificationDays,
    string BrevoApiKey,
    string BrevoSenderEmail,
    string BrevoSenderName,
    string TelegramToken,
    bool SendPush,
    string PortalPublicUrl,
    bool AlarmEnabled,
    string[] ArmedCameraIds);

public sealed record AlertHistory(
    Guid Id,
    string Type,
    Guid? CameraId,
    string Camera,
    string Message,
    string States,
    int Attempts,
    string? LastError,
    DateTimeOffset CreatedAt,
    DateTimeOffset? UpdatedAt,
    DateTimeOffset? ConvertedAt);

/// <summary>
/// ArmedCameraIds are strings, while AlarmDetectionPlan uses Guid arrays, so moving ids between
/// them needs parsing.
/// </summary>
public sealed record AlarmSettings(
    bool Enabled,
    string[] ArmedCameraIds,
    string Sensitivity,
    bool PlaySound);

public sealed record AlarmArmState(bool Enabled);

public sealed record AlarmLiveFeed(bool Enabled, string[] CameraIds);

/// <summary>
/// CameraIds is nullable, so a request may change Enabled without listing any cameras.
/// </summary>
public sealed record AlarmArmRequest(bool Enabled, string[]? CameraIds);

/// <summary>
/// CameraCount is stored apart from FilteredCameraIds, so the type does not tie the count to the
/// array length.
/// </summary>
public sealed record AlarmDetectionPlan(
    Guid[] FilteredCameraIds,
    int CameraCount,
    int PlannedFps,
    int MaxInFlight,
    string Profile,
    string Mode,
    bool ArmedMacEnabled,
    Guid[] MasterCandidates,
    Guid[] SubCandidates);

public sealed record MotionSettings(int Sensitivity, double MinimumArea, int GraceSeconds);

public sealed record NativeMotionStatus(
    string Driver,
    string NativeVersion,
    string ModelSet,
    long RssMb,
    MotionSettings Settings,
    MotionCamera[]? Cameras);

/// <summary>
/// LastMovement is kept as text and LastMovementNs as a long, side by side, with nothing here
/// linking them.
/// </summary>
public sealed record MotionCamera(
    Guid CameraId,
    string Name,
    double Luma,
    double Contrast,
    double Edges,
    double Coverage,
    double Activity,
    bool Triggered,
    int SensitivityScore,
    bool MovementSnapshot,
    int MovementCount,
    string LastMovement,
    long LastMovementNs);

public sealed record MotionEvent(
    Guid Id,
    Guid CameraId,
    string CameraName,
    DateTimeOffset CreatedAt,
    double Coverage,
    double Activity);

public sealed record MotionInterval(DateTimeOffset Start, DateTimeOffset End);

public sealed record MelbeliaBot(string Code, string Status);

public sealed record MelbeliaSubscriber(
    Guid Id,
    string TelegramUsername,
    string TelegramName,
    string Status,
    string OptInPhone,
    string OptInWhatsapp,
    string OptInSms,
    string GrantedAt,
    string PairedAt);

public sealed record NetworkAdapterSettings(IReadOnlyList<string> ManagementInterfaces);

/// <summary>
/// Addresses, mask, gateway and DNS entries are plain strings, so this type checks no address
/// format.
/// </summary>
public sealed record NetworkAdapterDetails(
    string Id,
    string Name,
    string Type,
    bool Active,
    bool Restricted,
    bool Dhcp,
    string Mac,
    string IpAddress,
    string SubnetMask,
    string Gateway,
    string Dns1,
    string Dns2,
    string Status);

public sealed record NetworkHostnameRequest(string Hostname);

public sealed record NetworkConfirmRequest(string Code);

public sealed record NetworkExposureSettings(
    bool UpnpEnabled,
    bool IpLinkEnabled,
    bool SkipPortTest,
    IReadOnlyList<int> ManualWanPorts);

public sealed record NetworkPendingChange(string State, int Remaining);

public sealed record DiscoveryStatus(
    string Provider,
    string LocalIp,
    string PublicIp,
    IReadOnlyList<string> CandidateAddresses,
    int DiagnosticCount,
    IReadOnlyList<string> Recovered,
    DiscoveryHealth Health);

/// <summary>
/// LastSuccessAt and LastErrorAt are non-nullable, unlike the nullable times in CloudQueueStatus,
/// so every instance carries both values.
/// </summary>
public sealed record DiscoveryHealth(
    string Level,
    string Reason,
    DateTimeOffset LastSuccessAt,
    DateTimeOffset LastErrorAt,
    int ConsecutiveFailures);

/// <summary>
/// ExpiresAt is the only nullable field; ObservedAt is a string.
/// </summary>
public sealed record UpnpMappingStatus(
    string Kind,
    string Source,
    int IntendedPort,
    int ActivePort,
    string Code,
    string RemoteHost,
    int Timeout,
    string PortSource,
    string Safety,
    string? ExpiresAt,
    string ObservedAt,
    string Fingerprint);

/// <summary>
/// The base and current WAN ports are ints while their effective values, sources, safety,
/// fingerprints and times are strings; the desired and observed mappings for HTTPS and RTSP are
/// nested records.
/// </summary>
public sealed record UpnpStatus(
    string State,
    string Session,
    string GatewayIp,
    string ExternalIp,
    string ServerIp,
    int BaseWanHttpsPort,
    int BaseWanRtspPort,
    int WanRtspPort,
    int WanHttpsPort,
    string WanRtspPortEffective,
    string WanHttpsPortEffective,
    string WanRtspPortSource,
    string WanHttpsPortSource,
    string WanRtspPortSafety,
    string WanHttpsPortSafety,
    string WanRtspPortFingerprint,
    string WanHttpsPortFingerprint,
    string WanRtspPortObservedAt,
    string WanHttpsPortObservedAt,
    string WanRtspPortExpiresAt,
    string WanHttpsPortExpiresAt,
    int Retries,
    int RetryCount,
    DateTimeOffset BackoffUntil,
    string LastError,
    string Health,
    UpnpMappingStatus DesiredHttpsMapping,
    UpnpMappingStatus ObservedHttpsMapping,
    UpnpMappingStatus DesiredRtspMapping,
    UpnpMappingStatus ObservedRtspMapping);

/// <summary>
/// Repeats the exposure flags and manual ports of NetworkExposureSettings as its own fields;
/// Discovery and Upnp are init-only and stay null unless set.
/// </summary>
public sealed record NetworkSettingsResponse(
    NetworkAdapterSettings Adapters,
    NetworkAdapterDetails[] AvailableAdapters,
    string Hostname,
    bool DisableNetworking,
    NetworkPendingChange? Pending,
    bool UpnpEnabled,
    bool IpLinkEnabled,
    bool SkipPortTest,
    IReadOnlyList<int> ManualWanPorts,
    string MdnsNote,
    NetworkWifiStatus Wifi)
{
    public DiscoveryStatus? Discovery { get; init; }
    public UpnpStatus? Upnp { get; init; }
}

public sealed record NetworkWifiStatus(
    bool Available,
    bool Enabled,
    bool Connected,
    string Ssid,
    string Device,
    string Connection,
    string Ipv4,
    string Mac,
    int? Signal,
    int? FrequencyMhz,
    IReadOnlyList<NetworkWifiNetwork>? Networks);

public sealed record NetworkWifiNetwork(
    string Ssid,
    int Signal,
    int? FrequencyMhz,
    string Security,
    bool Connected,
    bool Known);

public sealed record NetworkWifiScanResponse(IReadOnlyList<NetworkWifiNetwork> Networks);

public sealed record NetworkWifiConnectRequest(string Ssid, string Password, bool Hidden);

/// <summary>
/// Each role is a nullable string, so a request may name any subset of interfaces while
/// DisableNetworking is always present.
/// </summary>
public sealed record NetworkRolesRequest(string? Management, string? Camera, string? Internet, bool DisableNetworking);

public sealed record NetworkRoute(string InterfaceId, string Destination);

public sealed record NetworkRoutesRequest(IReadOnlyList<NetworkRoute> Managed);

public sealed record NetworkPlan(
    IReadOnlyList<string> ConfinedCameras,
    IReadOnlyList<string> MissingCameraSubnets,
    IReadOnlyList<string> AmbiguousCameraSubnets,
    IReadOnlyList<string> Moves,
    IReadOnlyList<string> UnknownWridInterfaces);

public sealed record NetworkChange(
    string Session,
    int Minutes,
    string Tag,
    NetworkWifiProfile? OriginalWifi,
    NetworkPendingChange Pending);

public sealed record NetworkWifiProfile(
    bool RadioEnabled,
    NetworkWifiNetwork? Connected,
    IReadOnlyList<NetworkWifiNetwork> Known);

/// <summary>
/// DiskUid, CameraUid and both range ends are nullable, so an incident need not refer to a disk, a
/// camera or a time span.
/// </summary>
public sealed record StorageIncident(
    long Id,
    Guid? DiskUid,
    Guid? CameraUid,
    DateTimeOffset? RangeStart,
    DateTimeOffset? RangeEnd,
    string Severity,
    string Category,
    string Reason,
    string Message,
    string Diagnostic,
    int Occurrences,
    string Payload,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt);

/// <summary>
/// TotalCount is stored apart from the Incidents list, so the list length and the total are
/// independent values.
/// </summary>
public sealed record StorageIncidentPage(
    IReadOnlyList<StorageIncident> Incidents,
    int Page,
    int PageSize,
    int TotalCount);

public sealed record CameraStorageStatus(
    Guid[] Disks,
    PlaybackSegment[] Segments,
    PlaybackSegment? Requested,
    PlaybackSegment? Covered,
    string Reliability,
    LostStorageRange[] LostRanges,
    string Summary);

public sealed record LostStorageRange(DateTimeOffset Start, DateTimeOffset End);

public sealed record StorageLedger(
    IReadOnlyList<RecordingDisk> Disks,
    IReadOnlyList<CameraStorageStatus> Cameras,
    int IncidentCount,
    DateTimeOffset GeneratedAt);

public sealed record CameraOrderRequest(Guid[] CameraIds);

public sealed record StartupSettings(bool Fullscreen);

public sealed record LanguageSetting(string Selected, string ActivationCulture);

/// <summary>
/// Every parameter defaults to null, so new PortSettings(HttpsPort: 8443) sets that one port and
/// leaves the other five null.
/// </summary>
public sealed record PortSettings(
    bool? Https = null,
    bool? Rtsp = null,
    int? HttpsPort = null,
    int? RtspPort = null,
    bool? UpnpEnabled = null,
    bool? ListenAllInterfaces = null);

/// <summary>
/// The non-nullable counterpart of PortSettings: every field must be supplied.
/// </summary>
public sealed record DevicePorts(bool Https, bool Rtsp, int HttpsPort, int RtspPort);

/// <summary>
/// ConfirmationCode is the only optional parameter, so five-argument construction is valid.
/// </summary>
public sealed record PortChange(
    DevicePorts Desired,
    string Session,
    int Minutes,
    IReadOnlyList<Uri> PortalUrls,
    bool Fullscreen,
    string ConfirmationCode = "");

/// <summary>
/// Change is nullable, so a response can report ports with no change attached.
/// </summary>
public sealed record PortsResponse(
    bool Https,
    bool Rtsp,
    int HttpsPort,
    int RtspPort,
    IReadOnlyList<int> UpnpCandidatePorts,
    bool UpnpEnabled,
    bool ListenAllInterfaces,
    NetworkChange? Change);

public sealed record CameraGroup(Guid Id, string Name, int CameraCount);

public sealed record CameraGroupRequest(string Name);

public sealed record CameraGroupAssignment(Guid? GroupId);

public sealed record GpuInfo(
    string VendorId,
    string DrmVendorId,
    string DeviceId,
    string PciDeviceId,
    string DriverId,
    string ComponentVersion,
    string ProductId,
    string ProductVersion,
    string Source,
    string Identity,
    bool Available);

/// <summary>
/// CreatedAt is a string rather than a timestamp; RssMemoryKb is a long.
/// </summary>
public sealed record UiRenderReport(
    string Id,
    string SchemaVersion,
    string ComponentVersion,
    string CreatedAt,
    string Renderer,
    string GpuVendor,
    string GpuModel,
    string GpuModelSource,
    string OperatingSystemVersion,
    string KernelVersion,
    string AgentVersion,
    long RssMemoryKb,
    string TerminationCode,
    string Region,
    string Status,
    string Reason,
    IReadOnlyList<string> CurrentNotices);

public sealed record DeviceResources(long DiskEncryptedFreeBytes, long SystemFreeBytes);

/// <summary>
/// GpuPercent is nullable while CpuPercent is not, so a sample can lack a GPU reading.
/// </summary>
public sealed record SystemUsageSample(double CpuPercent, double? GpuPercent, string GpuSource);

public sealed record DeviceInfoSnapshot(
    DeviceResources Resources,
    SystemUsageSample Usage,
    GpuInfo Gpu,
    LicenseSummary License,
    SystemInfo System,
    RecordingDisk[] StorageDisks);

/// <summary>
/// SavedAt is a long and Layout an int; CameraIds is compared by reference in record equality.
/// </summary>
public sealed record SavedLiveView(Guid UsrUsrRef, string Name, string[] CameraIds, int Layout, long SavedAt);

public sealed record ConnectedPhonesResponse(PhonePairing[] Phones);

/// <summary>
/// LastSeenAt is nullable while PairedAt is required; Logs nests PhoneLog records in an array.
/// </summary>
public sealed record PhonePairing(
    string Id,
    string Name,
    string Model,
    string Os,
    string App,
    DateTimeOffset PairedAt,
    DateTimeOffset? LastSeenAt,
    PhoneLog[] Logs);

public sealed record PhoneLog(
    string Id,
    DateTimeOffset OccurredAt,
    string Level,
    string Source,
    string Message,
    string Exception,
    string Context,
    string AppVersion);
