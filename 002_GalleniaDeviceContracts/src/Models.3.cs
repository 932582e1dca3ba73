/*
 * Defines the immutable request, response and status shapes the device exchanges for disks,
 * network shares, cameras, users and sign-in, cloud sync, recording storage, analytics, alarms,
 * motion, networking, ports and resource sampling. Nearly every type is a sealed positional
 * record, so the language supplies the constructor, init-only properties, value equality, ToString
 * and with-expressions. The only hand-written behaviour is the State alias on ExportJob. Larger
 * records nest others: StorageSummary holds RecordingDisk, RecordingPolicy, CameraStorageStatus
 * and StorageIncidentPage, and CloudStatus holds the cloud, disk and camera records. No record
 * validates its values, so ranges, ordering and consistency between fields rest with whatever code
 * builds them.
 */
using System.Text.Json.Serialization;
using SysJsonSerializer = System.Text.Json.JsonSerializer;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Parameters after Status carry defaults, and C# requires optional parameters to follow required
/// ones. A new member added without breaking existing positional calls therefore has to go at the
/// end with a default. A record built without the optional members reports a null thumbprint, zero
/// free bytes and zero channels.
/// </summary>
public sealed record DiskInfo(
    string Id,
    string Name,
    string Model,
    string Interface,
    string MediaType,
    string BusType,
    long SizeBytes,
    string HealthStatus,
    string OperationalStatus,
    int PartitionCount,
    bool Removable,
    string Type,
    string Status,
    string? Thumbprint = null,
    long FreeBytes = 0,
    int ChannelCount = 0);

/// <summary>
/// Disks is not checked here for emptiness or duplicates, and ChannelsPerDisk is an unconstrained
/// int. AddressSpaceSource and PoolBytes are null when the caller leaves them out.
/// </summary>
public sealed record PrepareDisksRequest(
    IReadOnlyList<DiskIdentity> Disks,
    int ChannelsPerDisk,
    string? AddressSpaceSource = null,
    long? PoolBytes = null);

/// <summary>
/// Thumbprint and ExpectedModel may be null, but ExpectedSizeBytes is a non-nullable long, so every
/// identity carries some size value.
/// </summary>
public sealed record DiskIdentity(string Id, string? Thumbprint, string? ExpectedModel, long ExpectedSizeBytes);

/// <summary>
/// PercentComplete is a plain int with no 0 to 100 bound, and Error stays null unless set. Two
/// statuses compare equal only when every member matches, UpdatedAt included.
/// </summary>
public sealed record DiskJobStatus(
    Guid JobId,
    string Action,
    string State,
    int PercentComplete,
    string Message,
    DateTimeOffset UpdatedAt,
    string? Error = null);

/// <summary>
/// Username, Password, Domain, Type and Role are all nullable, so one shape also covers addresses
/// sent without credentials.
/// </summary>
public sealed record NetworkDiskRequest(
    string Address,
    string? Username,
    string? Password,
    string? Domain,
    string? Type,
    string? Role = null);

public sealed record NetworkDiskTestResult(string State, string Message);

/// <summary>
/// Paths, Kind and PathMode default to null!, so their types are not marked nullable, yet an
/// instance built without them holds null and readers must guard them. The other defaults give a
/// MaxLatencyMs of 60, Failback on and OnFailover off.
/// </summary>
public sealed record NetworkDiskInfo(
    string VolumeId,
    string Name,
    string Address,
    string Username,
    string? Domain,
    string State,
    string? Error,
    string? Adapter,
    string? Role = null,
    string? SourceAddress = null,
    bool Direct = false,
    double? ConnectMs = null,
    double? PingMs = null,
    long TotalBytes = 0,
    long FreeBytes = 0,
    DateTimeOffset? ConnectedAt = null,
    IReadOnlyList<NetworkDiskPath> Paths = null!,
    string Kind = null!,
    string? FtpMode = null,
    long PendingBytes = 0,
    string PathMode = null!,
    string? PrimaryAdapter = null,
    string? FailoverAdapter = null,
    int MaxLatencyMs = 60,
    bool Failback = true,
    bool OnFailover = false,
    string? FailoverReason = null);

public sealed record NetworkInterfaceInfo(
    string Name,
    string Adapter,
    string Ip,
    bool Loopback,
    bool Established,
    string State,
    string Message);

/// <summary>
/// The lower-case parameters broadcast_hits, port80_open, port554_open, etime, diagnostic, message
/// and lines become property names exactly as written. A serializer without a naming policy emits
/// them in that form beside the capitalised members.
/// </summary>
public sealed record CameraTestResult(string State, string? Vendor, string? Model, string? Firmware, int broadcast_hits, bool port80_open, bool port554_open, string etime, string diagnostic, string message, IReadOnlyList<string> lines, AppError? error = null);

public sealed record CameraScanRequest(string Kind, string Target, string Test, string? ExpectedVendor = null);

public sealed record ScanPreviewRequest(string? Address, int Port, bool UseSavedCredentials = true, string? Username = null, string? Password = null);

public sealed record SupportLogsResponse(string KernelText, string Generated, GraphicsReport Graphics);

/// <summary>
/// Result and Error are both nullable, so one status can carry a result, an error text, both or
/// neither.
/// </summary>
public sealed record CameraScanStatus(
    CameraScanState State,
    string TestKind,
    string TestName,
    IReadOnlyList<NetworkInterfaceInfo> Inspection,
    CameraTestResult? Result,
    string? Error,
    AppError? ErrorInfo = null);

public sealed record LicenseSummary(
    string? LicenseeName,
    string MachineIdShort,
    DateTimeOffset? ExpiresAt,
    IReadOnlyList<string> Tags,
    string Status);

/// <summary>
/// The License-prefixed optional members repeat LicenseSummary's fields as flat values. Nothing
/// here keeps them in step with LicenseStatus or LicenseMode.
/// </summary>
public sealed record SystemInfo(
    string DeviceId,
    string DeviceName,
    string ProductGroup,
    string ProductName,
    string Edition,
    string LicenseStatus,
    string LicenseMode,
    string? SerialNumber,
    string Version,
    DateTimeOffset Generated,
    string? LicenseLicenseeName = null,
    string? LicenseMachineIdShort = null,
    DateTimeOffset? LicenseExpiresAt = null,
    IReadOnlyList<string>? LicenseTags = null,
    string? Sku = null,
    string? BootChainVersion = null,
    double DiskUsedPercent = 0,
    string? DiskPayload = null);

/// <summary>
/// ManualDate and ManualTime are non-nullable, so a status always carries them whatever Mode holds.
/// </summary>
public sealed record SystemTimeStatus(
    string Mode,
    bool Synchronized,
    DateTimeOffset Now,
    string TimeZoneId,
    string Server,
    DateOnly ManualDate,
    TimeOnly ManualTime);

public sealed record SystemUpdateStatus(
    string CurrentVersion,
    string AvailableVersion,
    string State,
    double Progress,
    string Message);

/// <summary>
/// Unlike SystemTimeStatus, date, time, zone and server are nullable here, so a request may omit
/// any of them; only Mode is required.
/// </summary>
public sealed record SystemTimeRequest(
    DateOnly? Date,
    TimeOnly? Time,
    string? TimeZone,
    string Mode,
    string? Server);

public sealed record CompleteSetupRequest(string DeviceName, string? Language, StartupSettings Startup);

public sealed record LoginRequest(string Qkey, string Username, string Password);

/// <summary>
/// The property: target puts the attribute on the generated property, so System.Text.Json reads and
/// writes Code under the JSON name "password" rather than "Code".
/// </summary>
public sealed record PowerRequest([property: JsonPropertyName("password")] string Code);

/// <summary>
/// A dynamic member compiles as object with member access bound at run time, so this record fixes
/// no shape for PasswordEnc. ConfirmReset is a nullable bool with three states: true, false and
/// absent.
/// </summary>
public sealed record FactoryResetRequest(dynamic? PasswordEnc, bool? ConfirmReset);

/// <summary>
/// Token, Expires and User are nullable, so a response with Ok false needs no values for them.
/// </summary>
public sealed record LoginResponse(bool Ok, string? Token, DateTimeOffset? Expires, UserInfo? User);

public sealed record LogoutResponse(bool Ok);

/// <summary>
/// Features is nullable, so a user may carry no feature set at all, and FailedCount is an
/// unconstrained int.
/// </summary>
public sealed record UserInfo(
    string Username,
    string Role,
    bool Locked,
    int FailedCount,
    DateTimeOffset? LastLogin,
    UserFeatures? Features);

/// <summary>
/// Each flag is independent of the others. Devices and Device are two separate members.
/// </summary>
public sealed record UserFeatures(
    bool LiveView,
    bool Playback,
    bool PTZ,
    bool Export,
    bool Cases,
    bool Devices,
    bool Users,
    bool Messages,
    bool Settings,
    bool Analytics,
    bool Device);

public sealed record CreateUserRequest(string Username, string Password, string Role, UserFeatures? Features);

public sealed record UpdateUserRequest(string? Role, UserFeatures? Features, bool? Locked);

/// <summary>
/// Both members are dynamic, so the record sets no format for the encoded values. The same holds
/// for the other Enc members that follow.
/// </summary>
public sealed record ChangePasswordRequest(dynamic CurrentPwdEnc, dynamic NewPwdEnc);

public sealed record RecoveryChallengeResponse(string Challenge);

public sealed record RecoveryResetRequest(dynamic ResponseEnc, string Username, dynamic NewPwdEnc);

public sealed record OnlineRecoveryRequest(string Username, dynamic NewPwdEnc, dynamic TokenEnc);

/// <summary>
/// Here Username is dynamic too, whereas OnlineRecoveryRequest types it as string.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(dynamic Username, dynamic NewPwdEnc);

public sealed record OnlineRecoveryCloudResponse(bool Ok, string? Status);

public sealed record OnlineRecoveryResponse(bool Ok, string? Status);

public sealed record ApiMessage(string Message);

/// <summary>
/// Confidence is a double with no range enforced.
/// </summary>
public sealed record AnalyticsEvent(
    Guid Id,
    int Channel,
    string Kind,
    string? PersonId,
    string? PersonName,
    DateTimeOffset Timestamp,
    double Confidence,
    string Path);

/// <summary>
/// Members from IpConflict on carry defaults. An instance built without them has Kind "onvif",
/// AssignedChannel and Bitrate zero, Disabled false and the nullable settings null. Owners is a
/// nullable int here, while UpdateCameraRequest carries owners as a string-to-int map.
/// </summary>
public sealed record CameraInfo(
    Guid Id,
    string? AssetId,
    string Name,
    string Host,
    int Port,
    string Model,
    string Firmware,
    string Codec,
    string Stream,
    string Ip,
    string Status,
    int Channel,
    string Market,
    string Driver,
    int PtzPresetsCount,
    DateTimeOffset? LastSeen,
    bool IpConflict = false,
    bool LicenseLocked = false,
    string? GroupId = null,
    string Kind = "onvif",
    int AssignedChannel = 0,
    int Bitrate = 0,
    string? OsdName = null,
    string? OsdMode = null,
    string? AnalyticsEntry = null,
    string? AntiFlicker = null,
    bool? AudioEnable = null,
    string? PtzToken = null,
    bool Disabled = false,
    int? Owners = null,
    AnalyticsRecognitionSettings? Recognition = null,
    IReadOnlyList<CameraOrientation>? Orientations = null);

public sealed record NvrDiscoverRequest(string Host, int Port, string Username, string Password, int RecorderId = 1);

/// <summary>
/// The recorder and its channels share the CameraInfo shape.
/// </summary>
public sealed record NvrDiscoverResponse(CameraInfo Nvr, IReadOnlyList<CameraInfo> Channels);

/// <summary>
/// Channels lists channel numbers to import; nothing here ties them to the channels a discovery
/// returned.
/// </summary>
public sealed record NvrImportRequest(NvrDiscoverRequest Source, IReadOnlyList<int> Channels);

public sealed record AddCameraRequest(
    string? Host,
    int Port,
    string Username,
    string Password,
    string? Kind,
    string Driver,
    string? Market,
    string? Name,
    string? GroupId);

/// <summary>
/// Every member is nullable, so an update can carry only some fields. The record itself does not
/// define what a null field means.
/// </summary>
public sealed record UpdateCameraRequest(
    string? Name,
    string? Username,
    string? Password,
    string? Host,
    int? Port,
    string? Driver,
    string? Market,
    string? GroupId,
    bool? Disabled,
    int? AssignedChannel,
    string? AntiFlicker,
    IReadOnlyDictionary<string, int>? Owners = null,
    AnalyticsRecognitionSettings? Recognition = null);

/// <summary>
/// Action is free text. TargetCameraId, GroupId and the credentials are nullable, so one shape
/// serves actions needing some, all or none of them.
/// </summary>
public sealed record BulkCameraRequest(
    IReadOnlyList<Guid> CameraIds,
    string Action,
    Guid? TargetCameraId,
    string? GroupId,
    string? Username,
    string? Password);

public sealed record CameraIpRequest(string? Ip, string? Mask, string? Gateway, string? ManagementIp);

/// <summary>
/// The counts, byte totals and UsedPercent are stored, not computed. Nothing keeps TotalCount equal
/// to Disks.Count, or UsedBytes plus FreeBytes equal to TotalBytes. RecentEvents and
/// RecentEventsPage are separate members and can hold different incidents.
/// </summary>
public sealed record StorageSummary(
    IReadOnlyList<RecordingDisk> Disks,
    int TotalCount,
    int OnlineCount,
    int WarningCount,
    long TotalBytes,
    long UsedBytes,
    long FreeBytes,
    double UsedPercent,
    DateTimeOffset Updated,
    RecordingPolicy Policy,
    IReadOnlyList<StorageIncident> RecentEvents,
    string ActiveMedium,
    int WarningDay,
    int WarningKey,
    int OverlayDay,
    int OverlayKey,
    IReadOnlyList<DateOnly> AvailableDays,
    int ActiveCameraCount,
    int AssignedCameraCount,
    int UnassignedCameraCount,
    IReadOnlyList<CameraStorageStatus> Cameras,
    StorageIncidentPage RecentEventsPage);

/// <summary>
/// By default a policy has SegmentSeconds 300 and SegmentSecondsExplicit false. Passing
/// SegmentSeconds does not set the flag, so a caller that supplies 300 must also pass true for the
/// two cases to be told apart.
/// </summary>
public sealed record RecordingPolicy(
    int RetentionDays,
    int WarningThresholdPercent,
    bool AutoRepair,
    int PreAlarmSeconds,
    int PostAlarmSeconds,
    bool OverwriteInSms12 = false,
    int SegmentSeconds = 300,
    bool SegmentSecondsExplicit = false);

public sealed record PlaybackSegment(int Channel, DateTimeOffset Start, DateTimeOffset End, string Path, long SizeBytes, string Format);

/// <summary>
/// Mode is "primary" when not passed.
/// </summary>
public sealed record CloudConnectionSettings(
    bool Enabled,
    string Link,
    string MaximumSpeed,
    string? Username,
    string? Domain,
    string? DiskGroupId,
    double DownloadMbps,
    double UploadMbps,
    double Rtt,
    DateTimeOffset Tested,
    string Mode = "primary");

public sealed record CloudSpeedRecommendation(
    double DownloadMbps,
    double UploadMbps,
    double Rtt,
    DateTimeOffset Tested,
    string Maximum,
    string Recommended,
    string RecommendationWarning);

/// <summary>
/// Size is an int, so it holds at most 2,147,483,647.
/// </summary>
public sealed record CloudRecordingSegment(
    int Channel,
    DateTimeOffset From,
    DateTimeOffset To,
    string Path,
    int Size,
    string Status);

/// <summary>
/// HasEntries, PendingBytes, PendingSegments and OldestPending are stored beside Entries rather
/// than derived from it.
/// </summary>
public sealed record CloudQueueStatus(
    bool HasEntries,
    long PendingBytes,
    int PendingSegments,
    DateTimeOffset? OldestPending,
    IReadOnlyList<CloudSpoolEntry> Entries);

public sealed record CloudSpoolEntry(
    Guid JobId,
    string FilePath,
    long FileSize,
    string Status,
    DateTimeOffset EnqueuedAt,
    DateTimeOffset LastAttemptAt,
    DateTimeOffset NextAttemptAt,
    string? LastError);

/// <summary>
/// Record equality compares each member with its own Equals, which for the dictionary and arrays
/// here is reference equality. Two statuses holding equal contents in separately built collections
/// are therefore not equal. RecordingSegments maps a channel number to that channel's segments.
/// </summary>
public sealed record CloudStatus(
    Guid OwnerId,
    bool Connected,
    string? Owner,
    CloudConnectionSettings ConnectionSettings,
    CloudSpeedRecommendation Recommendation,
    IReadOnlyDictionary<int, CloudRecordingSegment[]> RecordingSegments,
    CloudQueueStatus Queue,
    DiskInfo[] Disks,
    CloudNotice[] AccountNotices,
    CloudOwner? CloudOwner,
    string? Email,
    DateTimeOffset? SessionExpiresAt,
    CloudPlan? Plan,
    CloudCameraUsage[]? CameraUsages,
    IReadOnlyList<CameraDeviceInfo>? Cameras = null,
    IReadOnlyList<CameraStreamInfo>? CameraStreams = null,
    IReadOnlyList<AnalyticsStatus>? Analytics = null);

public sealed record CloudNotice(Guid Id, string Severity, string Title, string Message, DateTimeOffset CreatedAt, bool IsRead);

public sealed record CloudOwner(string Name, string Address, string City, string Email, Guid Id);

public sealed record CloudAccountLoginRequest(string Email, string Password);

/// <summary>
/// PlanEndsAt and GracePeriodEndsAt are nullable, so a plan may have no end date or no grace
/// period.
/// </summary>
public sealed record CloudPlan(Guid PlanId, string Code, string Label, int RetentionDays, DateTimeOffset StartedAt, DateTimeOffset? PlanEndsAt, DateTimeOffset? GracePeriodEndsAt);

public sealed record CloudCameraUsage(int Channel, Guid CameraId, string Name, string Model, string IpAddress, long UsedBytes);

/// <summary>
/// Nothing enforces From before To or a non-empty Channels list. DriveId and EventId default to
/// null.
/// </summary>
public sealed record ExportRequest(
    string Type,
    IReadOnlyList<int> Channels,
    DateTimeOffset From,
    DateTimeOffset To,
    Guid? DriveId = null,
    Guid? EventId = null);

public sealed record UsbEvent(
    string EventType,
    string DeviceId,
    string DriveLetter,
    string Label,
    string FileSystem,
    long TotalBytes,
    long FreeBytes,
    string DeviceKind,
    DateTimeOffset At);

/// <summary>
/// Status is the only stored state value; the State property below reads and writes it.
/// </summary>
public sealed record ExportJob(
    Guid Id,
    Guid UsbDiskId,
    string Status,
    int Progress,
    string Message,
    DateTimeOffset? StartedAt,
    DateTimeOffset? CompletedAt)
{
    /// <summary>
    /// State has no backing field. Reading it returns Status, and setting it in an initializer or
    /// with-expression overwrites Status, so with Status "queued" and { State = "done" } the job
    /// ends up with Status "done". Equality uses fields only, so State adds nothing to it.
    /// ToString, and any serializer that writes public properties, shows both names with the same
    /// value.
    /// </summary>
    public string State { get => Status; init => Status = value; }
}

/// <summary>
/// IsRemovable, IsSystem and Available are separate flags; no rule here links them.
/// </summary>
public sealed record ExportDestination(
    Guid Id,
    string Label,
    string DriveLetter,
    string Filesystem,
    long TotalBytes,
    long FreeBytes,
    bool IsRemovable,
    string Kind,
    bool IsSystem,
    bool Available);

public sealed record UsbPartition(
    string DriveLetter,
    string Label,
    string Filesystem,
    long TotalBytes,
    long FreeBytes,
    bool ReadOnly);

public sealed record MelbeliaSettings(string Url, bool RelOnly, string Secret);

public sealed record CameraDeviceInfo(
    Guid Id,
    string Ipaddress,
    int Icamtype,
    int Channel,
    string Modelname,
    string Vendor,
    string Name,
    string? Description,
    string Status,
    DateTimeOffset LastDetected,
    bool GeneralFault,
    string? GeneralFaultDetails,
    string? GeneralFaultCode);

/// <summary>
/// Stream, Crop, Rotate, Fps and Bitrate are plain ints and Url is nullable. Nothing here limits
/// their values.
/// </summary>
public sealed record CameraStreamInfo(
    Guid Id,
    Guid CameraId,
    int Stream,
    bool Enable,
    string Protocol,
    string Encoding,
    string Codec,
    int Fps,
    int Bitrate,
    int Keyframeinterval,
    string Resolution,
    string Source,
    string? Url,
    int Crop,
    int Rotate);

public sealed record CameraStreamsRequest(IReadOnlyList<CameraStreamInfo> Streams);

/// <summary>
/// Pan, Tilt and Zoom are nullable lists, and each speed or timeout is a nullable double, so an
/// absent capability can be sent as null. StopTimeoutEnabled is typed double? like its neighbours,
/// not bool.
/// </summary>
public sealed record CameraPtzInfo(
    bool Supported,
    bool Absolute,
    bool Relative,
    bool Continuous,
    IReadOnlyList<double>? Pan,
    IReadOnlyList<double>? Tilt,
    IReadOnlyList<double>? Zoom,
    double? PanSpeed,
    double? TiltSpeed,
    double? ZoomSpeed,
    double? MoveTimeout,
    double? GoPresetSpeed,
    double? GoPresetTimeout,
    double? StopTimeout,
    double? StopTimeoutEnabled);

/// <summary>
/// Id and the three positions are nullable, while Index is always present.
/// </summary>
public sealed record CameraPtzPreset(int Index, Guid? Id, string Name, double? Pan, double? Tilt, double? Zoom, string Source);

/// <summary>
/// Noise is "none" when not passed.
/// </summary>
public sealed record CameraAudioInfo(
    bool Supported,
    bool Enabled,
    int Volume,
    string Codec,
    int Sampling,
    int Bitrate,
    int Channels,
    string Noise = "none");

public sealed record CameraRecordingStats(int Channel, int Bps, bool Recording);

/// <summary>
/// LatestFrame and StartedAt are nullable, so a channel with no frame or start time yet can still
/// be reported. RecentEvents and Persons are arrays.
/// </summary>
public sealed record AnalyticsStatus(
    int Channel,
    bool FrontCamera,
    bool Healthy,
    bool Locked,
    string RuntimeEntry,
    string Health,
    string RuntimeMessage,
    DateTimeOffset? StartedAt,
    AnalyticsFrameEvidence? LatestFrame,
    AnalyticsEvent[] RecentEvents,
    AnalyticsPerson[] Persons);

public sealed record AnalyticsFrameEvidence(Guid FrameId, int Channel, DateTimeOffset Time, int Width, int Height, string Path, int Faces);
public sealed record AnalyticsEventDetail(AnalyticsEvent Event, AnalyticsFrameEvidence? Frame, AnalyticsFaceSample[] FaceSamples, AnalyticsEventPlayback? Playback);
public sealed record AnalyticsEventPlayback(string Path, int Channel, DateTimeOffset From, DateTimeOffset To, string Format, DateTimeOffset CannedUntil);
/// <summary>
/// X, Y, W and H are decimal, so they keep exact base-10 values rather than binary floating point.
/// </summary>
public sealed record AnalyticsFaceSample(DateTimeOffset Time, string State, int TrackId, string? Name, bool Recognized, double Confidence, decimal X, decimal Y, decimal W, decimal H);

public sealed record AnalyticsPerson(Guid Id, string Name, string? Team, string? Role, string? Notes, int SampleCount);

/// <summary>
/// Unlike the sealed records around it, this one can be inherited. A base instance never equals a
/// derived one, because record equality also compares EqualityContract.
/// </summary>
public record AnalyticsPersonRequest(string Name, string? Team, string? Role, string? Notes);

public sealed record AnalyticsEnrollRequest(Guid CameraId);

/// <summary>
/// First and Last are nullable and Seen is a plain int; nothing ties Seen to whether First is set.
/// </summary>
public sealed record AttendanceRow(Guid PersonId, string Name, string? Team, string? Role, DateOnly Day, DateTimeOffset? First, DateTimeOffset? Last, int Seen);

public sealed record AnalyticsChannelsRequest(IReadOnlyList<int> Channels);

public sealed record CloudPairingResponse(string Result, string? Message);

public sealed record AlertSettings(bool Email, bool Sms, bool Push, bool StopContinuous, bool StopRecording);

public sealed record AlertHistory(Guid Id, string Method, string Severity, string OwnerName, int CameraChannel, string Category, string Description, string Message, DateTimeOffset OccurredAt, bool IsRead);

/// <summary>
/// FrigateMotion defaults to off and MotionClipMode to "startOnly".
/// </summary>
public sealed record AlarmSettings(string Mode, int MaxConcurrent, bool FrigateMotion = false, string MotionClipMode = "startOnly");

public sealed record AlarmArmState(bool Armed);

public sealed record AlarmLiveFeed(bool Enabled, string? Url);

public sealed record AlarmArmRequest(bool Arm, string? Qkey);

/// <summary>
/// CoexistenceExceeded is stored, not computed from OtherActiveChannels.
/// </summary>
public sealed record AlarmDetectionPlan(
    int Channel,
    string CameraId,
    int LiveStream,
    IReadOnlyList<int> OtherActiveChannels,
    bool CoexistenceExceeded);

public sealed record MotionSettings(bool Enabled, bool MotionMode);

/// <summary>
/// AnyCameraActive is a separate stored flag, not derived from the Active values in Cameras.
/// </summary>
public sealed record NativeMotionStatus(
    bool Enabled,
    bool MotionMode,
    string Mode,
    bool Running,
    string? Reason,
    bool AnyCameraActive,
    MotionCamera[] Cameras);

public sealed record MotionCamera(
    int Channel,
    bool FrontCamera,
    bool Eligible,
    string? Stream,
    bool Active);

/// <summary>
/// ClipRelativePath and ClipSizeBytes are nullable, and so is each interval's end, so an event with
/// no clip or an open interval can be carried.
/// </summary>
public sealed record MotionEvent(
    long Id,
    int Channel,
    string Status,
    DateTimeOffset EventTime,
    string? ClipRelativePath,
    long? ClipSizeBytes,
    string Reason,
    MotionInterval[] Intervals,
    bool ClipDeleted);

public sealed record MotionInterval(
    DateTimeOffset IntervalStart,
    DateTimeOffset? IntervalEnd,
    string? ClipRelativePath,
    long? ClipSizeBytes);

public sealed record MelbeliaBot(bool Enabled, string? MacAddress, string? PublicKey, string RouterUrl, string? Download);

public sealed record MelbeliaSubscriber(Guid Id, string MacAddress, string PublicKey, string Label);

/// <summary>
/// Metric is an unconstrained int, and Allowed and Primary are independent flags.
/// </summary>
public sealed record NetworkAdapterSettings(
    Guid Id,
    string AdapterName,
    bool Allowed,
    bool Primary,
    int Metric,
    string Description,
    string ResolvedName);

public sealed record NetworkAdapterDetails(
    string Name,
    string? MacAddress,
    bool Loopback,
    bool Dormant,
    bool Ethernet,
    bool Wireless,
    bool Virtual,
    string RecommendedUse,
    string IpAddress,
    string Subnet,
    string Gateway,
    bool Active);

public sealed record NetworkHostnameRequest(string Hostname);

/// <summary>
/// The record has no members, so every instance equals every other and its ToString lists no
/// properties.
/// </summary>
public sealed record NetworkConfirmRequest();

public sealed record NetworkExposureSettings(bool OpenDevice, bool OpenAnalytics);

/// <summary>
/// DeadlineUtc is nullable, so a change with Pending false needs no deadline.
/// </summary>
public sealed record NetworkPendingChange(bool Pending, DateTimeOffset? DeadlineUtc);

public sealed record DiscoveryStatus(
    bool MdnsRunning,
    string? MdnsInstance,
    string? LastMdnsAnnouncement,
    bool SsdpRunning,
    string? LastSsdpResponse,
    int DirectSearchHitsCount);

public sealed record DiscoveryHealth(
    string Label,
    string? MdnsInstance,
    string MdnsError,
    string MdnsStartupLog,
    string SsdpError,
    string IpHelperService);

/// <summary>
/// Expires is a DateTime rather than a DateTimeOffset, so the moment it names depends on its Kind,
/// not on an explicit offset.
/// </summary>
public sealed record UpnpMappingStatus(int Port, DateTime Expires, string State, string Message);

public sealed record UpnpStatus(
    string State,
    bool Running,
    string Message,
    IReadOnlyList<UpnpMappingStatus> Mappings,
    string? NetworkState,
    string? CurrentAddress,
    DateTimeOffset? LastCheckedUtc,
    string? LastError);

/// <summary>
/// One response gathers adapter settings, exposure, the pending change, discovery status and
/// adapter details.
/// </summary>
public sealed record NetworkSettingsResponse(
    IReadOnlyList<NetworkAdapterSettings> Settings,
    NetworkExposureSettings Exposure,
    NetworkPendingChange Pending,
    DiscoveryStatus Discovery,
    IReadOnlyList<NetworkAdapterDetails> Details);

public sealed record NetworkWifiStatus(
    bool Available,
    bool Enabled,
    bool Connected,
    bool Scanning,
    string? Ssid,
    string? Message);

/// <summary>
/// SignalPercent and Channel are plain ints and FrequencyGhz a double; no range is enforced.
/// </summary>
public sealed record NetworkWifiNetwork(
    string Ssid,
    string? Bssid,
    int SignalPercent,
    bool Secured,
    bool Connected,
    bool Best,
    double FrequencyGhz,
    int Channel);

public sealed record NetworkWifiScanResponse(
    bool Scanned,
    NetworkWifiNetwork[] Networks,
    string? Message);

/// <summary>
/// Password, Adapter and Hidden are nullable, so a request may leave them unset.
/// </summary>
public sealed record NetworkWifiConnectRequest(string Ssid, string? Password, string? Adapter, bool? Hidden);

public sealed record NetworkRolesRequest(string? PrivateAdapter, string? PublicAdapter);

public sealed record NetworkRoute(
    string Cidr,
    string Gateway,
    int Metric,
    string Flags,
    string Service,
    string Interface,
    bool Default,
    bool Link);

/// <summary>
/// GatewayRouteMetric is null when not passed.
/// </summary>
public sealed record NetworkRoutesRequest(NetworkRoute[] Routes, int? GatewayRouteMetric = null);

public sealed record NetworkPlan(
    bool PrivateChanged,
    bool PublicChanged,
    bool WifiChanged,
    bool GlobalChanged,
    IReadOnlyList<NetworkChange> Changes);

/// <summary>
/// Default parameter values must be compile-time constants, so NetworkWifiAuthentication.Open and
/// NetworkWifiEncryption.None are const members. A profile built from Ssid alone has no key
/// material, no user name and UseOneX false.
/// </summary>
public sealed record NetworkWifiProfile(
    string Ssid,
    string? KeyMaterial = null,
    string? Username = null,
    string Authentication = NetworkWifiAuthentication.Open,
    string Encryption = NetworkWifiEncryption.None,
    bool UseOneX = false);

public sealed record NetworkChange(string Area, string Message);

public sealed record CameraStorageAssignment(Guid CameraId, int Channel, string CameraName, Guid? DiskId, bool Preferred, string Reason);

/// <summary>
/// Without further arguments a disk is described as Kind "internal", Medium "hdd", Connection
/// "internal" and Installation "smsManaged". It is not merge-available or merge-eligible, has
/// MergeFreeGbBack zero and BackupActive false. Both channel lists default to null, not to empty
/// lists.
/// </summary>
public sealed record RecordingDisk(
    Guid Id,
    string DriveLetter,
    string Label,
    string Filesystem,
    long TotalBytes,
    long FreeBytes,
    DiskState State,
    string ChannelMap,
    DateTimeOffset Updated,
    string Kind = "internal",
    string Medium = "hdd",
    string Connection = "internal",
    string ConnectionDetail = "",
    int? SpeedMbps = null,
    int? RotationalRpm = null,
    string? Identity = null,
    string Installation = "smsManaged",
    string? AddressSpace = null,
    bool NativeFormat = false,
    bool MergeAvailable = false,
    string? MergeCandidateId = null,
    bool MergeEligible = false,
    string? MergeBlockReason = null,
    long MergeFreeGbBack = 0,
    bool BackupActive = false,
    IReadOnlyList<int>? ConnectedCameraChannels = null,
    IReadOnlyList<int>? AssignedCameraChannels = null);

/// <summary>
/// DiskId is nullable, so an incident need not name a disk.
/// </summary>
public sealed record StorageIncident(DateTimeOffset Occurred, string Kind, string Severity, string Message, Guid? DiskId);

/// <summary>
/// TotalPages is stored, not computed. For example, 45 items at PageSize 20 need 3 pages, but the
/// record accepts whatever is passed.
/// </summary>
public sealed record StorageIncidentPage(
    IReadOnlyList<StorageIncident> Items,
    int Page,
    int PageSize,
    int TotalCount,
    int TotalPages);

/// <summary>
/// Configured and assigned disk ids are nullable and kept apart, so the disk a camera is set to use
/// and the disk it is using can differ. Health, quotas and coverage are stored values.
/// </summary>
public sealed record CameraStorageStatus(
    Guid CameraId,
    int Channel,
    string CameraName,
    Guid? ConfiguredDiskId,
    string ConfiguredDiskLabel,
    bool Preferred,
    Guid? AssignedDiskId,
    string AssignedDiskLabel,
    string AssignedDiskRole,
    string Reason,
    bool IsReserve,
    string Health,
    long UsedBytes,
    int Files,
    DateTimeOffset? Oldest,
    DateTimeOffset? Newest,
    DateTimeOffset? LastSegment,
    long BytesPerHour,
    int QuotaPercent,
    int RetentionDays,
    int PolicySource,
    IReadOnlyList<DateOnly> Coverage,
    IReadOnlyList<LostStorageRange> Lost);

/// <summary>
/// Details defaults to null.
/// </summary>
public sealed record LostStorageRange(
    DateOnly Day,
    int Start,
    int End,
    int Seconds,
    string Reason,
    string? Details = null);

/// <summary>
/// Assignments is keyed by camera id. Nothing here checks that each key equals its value's
/// CameraId.
/// </summary>
public sealed record StorageLedger(
    StorageSummary Summary,
    IReadOnlyDictionary<Guid, CameraStorageAssignment> Assignments);

public sealed record CameraOrderRequest(IReadOnlyList<Guid> CameraIds);

public sealed record StartupSettings(bool CloudSettingsPage, bool P2pSettingsPage);

public sealed record LanguageSetting(string Language);

/// <summary>
/// Every port is nullable, so a request can carry some ports and omit others. DevicePorts below
/// always holds all six.
/// </summary>
public sealed record PortSettings(int? ProtocolPort, int? Rtsp, int? Http, int? Ftp, int? Melbelia, int? Cloud);

public sealed record DevicePorts(int ProtocolPort, int Rtsp, int Http, int Ftp, int Melbelia, int Cloud);

/// <summary>
/// OldValue is nullable and NewValue is not, so a change can report a field that had no earlier
/// value.
/// </summary>
public sealed record PortChange(string Field, int? OldValue, int NewValue);

/// <summary>
/// RestartRequired lists individual port changes alongside the full current DevicePorts.
/// </summary>
public sealed record PortsResponse(DevicePorts Ports, IReadOnlyList<PortChange> RestartRequired);

public sealed record CameraGroup(Guid Id, string Name, int DisplayOrder, string? Tier, string? Location);

public sealed record CameraGroupRequest(string Name, int DisplayOrder, string? Tier, string? Location);

public sealed record CameraGroupAssignment(Guid CameraId, Guid? GroupId);

public sealed record GpuInfo(string? Renderer, bool CpuOnly, string? Backend);

/// <summary>
/// Backend is required here though nullable in GpuInfo, and Error defaults to null.
/// </summary>
public sealed record UiRenderReport(
    string? Renderer,
    bool CpuOnly,
    string Backend,
    string? Error = null);

/// <summary>
/// CpuPercent and MemoryPercent are nullable, so a missing reading is null rather than zero; Gpu
/// defaults to null.
/// </summary>
public sealed record DeviceResources(
    int Cores,
    long TotalMemoryBytes,
    double? CpuPercent,
    double? MemoryPercent,
    GpuReport? Gpu = null);

public sealed record SystemUsageSample(DateOnly Day, int Second, float Cpu, float Memory, float Gpu);

/// <summary>
/// Each used, total and percent value is stored on its own, and no percent is derived from the byte
/// counts. A snapshot with DiskUsedBytes 50 and DiskTotalBytes 200 carries whatever DiskUsedPercent
/// the producer set, 25 only if it computed it that way.
/// </summary>
public sealed record DeviceInfoSnapshot(
    DateOnly Day,
    int Second,
    float Cpu,
    float Memory,
    float Gpu,
    long MemoryUsedBytes,
    long MemoryTotalBytes,
    long DiskUsedBytes,
    long DiskTotalBytes,
    float DiskUsedPercent,
    long InternalUsedBytes,
    long InternalTotalBytes,
    float InternalUsedPercent,
    long LinuxUsedBytes,
    long LinuxTotalBytes,
    float LinuxUsedPercent,
    long QueueBytes,
    int QueueCount,
    long TempUsedBytes,
    long TempTotalBytes,
    float TempUsedPercent,
    long SystemUsedBytes,
    long SystemTotalBytes,
    float SystemUsedPercent);

/// <summary>
/// Channels holds nullable ints, so entries may be null. SlotCount is stored separately and is not
/// checked against Channels.Count.
/// </summary>
public sealed record SavedLiveView(
    Guid Id,
    Guid UserId,
    string Name,
    int Layout,
    int SlotCount,
    IReadOnlyList<int?> Channels,
    bool EqualSplit,
    string? Crop);

/// <summary>
/// Active is a stored count, separate from Pairings.Count.
/// </summary>
public sealed record ConnectedPhonesResponse(
    int Active,
    IReadOnlyList<PhonePairing> Pairings,
    IReadOnlyList<PhoneLog> RecentLogs);
