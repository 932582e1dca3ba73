/*
 * Defines the request, response and status records the device agent API exchanges, plus a
 * source-generated System.Text.Json context that serializes them. Most records are positional data
 * with no behaviour of their own. A few records compute values. DiskJobStatus.Idle builds a fresh
 * idle status. RecordingPolicy.IsActive tests a timestamp against a daily time window and a set of
 * weekdays. AnalyticsEventPlayback derives a camera id and a video path from its frame evidence.
 * AgentJson generates serializer metadata at compile time for each type listed on it and writes
 * property names in camelCase.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Disks are chosen by Guid and paired with a confirmation string. C# callers who omit the last two
/// arguments get UseBtrfs false and FileSystem null.
/// </summary>
public sealed record PrepareDisksRequest(
    string Token,
    IReadOnlyList<Guid> DiskIds,
    string ConfirmationText,
    bool UseBtrfs = false,
    string? FileSystem = null);

/// <summary>
/// Id is a string here, while PrepareDisksRequest selects disks by Guid, so any mapping between the
/// two happens outside this record.
/// </summary>
public sealed record DiskIdentity(string Id, string Model, string SerialNumber);

/// <summary>
/// FinishedAt is nullable. Idle sets it to the same instant as StartedAt, so a null check alone
/// does not tell an idle status from a finished job.
/// </summary>
public sealed record DiskJobStatus(
    bool Running,
    string Phase,
    int ProgressPercent,
    string Message,
    DateTimeOffset StartedAt,
    DateTimeOffset? FinishedAt)
{
    /// <summary>
    /// Returns a new status that is not running, with progress 0 and an empty message. Phase is the
    /// fixed literal below, so any code that matches on Phase must use that exact string.
    /// </summary>
    public static DiskJobStatus Idle()
    {
        // The clock is read once so StartedAt and FinishedAt are exactly equal. Two UtcNow calls
        // could return different ticks.
        var now = DateTimeOffset.UtcNow;
        return new DiskJobStatus(false, "Hazır", 0, "", now, now);
    }
}

/// <summary>
/// Credentials are nullable so a share can be requested without them. ReadOnly defaults to false.
/// </summary>
public sealed record NetworkDiskRequest(string Address, string Share, string? Username, string? Password, bool ReadOnly = false);

public sealed record NetworkDiskTestResult(bool Reachable, string ComputerName, IReadOnlyList<string> SharePaths, string Message);

/// <summary>
/// TotalBytes and AvailableBytes are 64-bit, so shares larger than 2 GiB fit. Nothing here requires
/// AvailableBytes to be at most TotalBytes.
/// </summary>
public sealed record NetworkDiskInfo(
    Guid Id,
    string Address,
    string Share,
    string RemotePath,
    string MountPath,
    bool ReadOnly,
    string State,
    long TotalBytes,
    long AvailableBytes);


public sealed record CameraTestResult(bool Success, string Message);

/// <summary>
/// Https and AllowInsecureCertificate are separate flags, so a certificate exemption can be sent
/// even when Https is false. Credentials are nullable here, unlike NvrDiscoverRequest.
/// </summary>
public sealed record CameraScanRequest(
    string BaseAddress,
    int Port,
    bool Https,
    bool AllowInsecureCertificate,
    string? Username,
    string? Password);

/// <summary>
/// Https is a nullable bool, so leaving it null passes the choice to the receiver instead of
/// forcing plain HTTP.
/// </summary>
public sealed record ScanPreviewRequest(
    Guid DeviceId,
    string Username,
    string Password,
    bool? Https = null,
    bool AllowInsecureCertificate = false);

public sealed record SupportLogsResponse(string Content, string FileName);

/// <summary>
/// Timing fields are doubles in milliseconds and frames per second. Stable is sent as its own flag
/// and is not derived from the other numbers here.
/// </summary>
public sealed record GraphicsReport(
    int CaptureWidth,
    int CaptureHeight,
    double CaptureCompleteFps,
    double AverageCaptureMilliseconds,
    double P95CaptureMilliseconds,
    int ChangedPixelSum,
    bool Stable);


/// <summary>
/// Scanned, Total and ProgressPercent are all carried, and nothing here keeps them consistent. Nvr
/// is null unless the caller sets it.
/// </summary>
public sealed record CameraScanStatus(
    bool Running,
    int Scanned,
    int Total,
    int ProgressPercent,
    int FoundCount,
    string Message,
    CameraInfo[] Results,
    NvrDiscoverResponse? Nvr = null);

public sealed record LicenseSummary(
    string State,
    string ProductName,
    string? Serial,
    string? Owner,
    int MaximumCameras,
    string? Edition,
    string? MachineId,
    IReadOnlyList<string> Features,
    string Message);

/// <summary>
/// ProcessId is carried as a string, not a number.
/// </summary>
public sealed record SystemInfo(
    string? Model,
    string SoftwareVersion,
    string Os,
    string? Kernel,
    string MachineArchitecture,
    string ProcessId,
    string? SerialNumber,
    string? SetupId,
    DateTimeOffset AgentStartedAt,
    DateTimeOffset Now);

/// <summary>
/// The last two parameters are optional, so callers that omit them send OffsetSeconds as null and
/// HostManaged as false.
/// </summary>
public sealed record SystemTimeStatus(
    DateTimeOffset Now,
    string TimeZone,
    bool NtpAvailable,
    bool NtpEnabled,
    bool Synchronized,
    string? ConfiguredServer,
    string? ActiveServer,
    double? OffsetSeconds = null,
    bool HostManaged = false);

/// <summary>
/// ProgressPercent is nullable but defaults to 0, not null. Leaving it out reports 0 percent, and a
/// null must be passed explicitly.
/// </summary>
public sealed record SystemUpdateStatus(
    string CurrentVersion,
    string State,
    string Message,
    int? ProgressPercent = 0,
    string? AvailableId = null,
    string? RequestedTargetId = null,
    string? LockedTargetId = null);

/// <summary>
/// CurrentClock is optional, so a time zone or NTP change can be sent without setting the clock.
/// </summary>
public sealed record SystemTimeRequest(string TimeZone, bool NtpEnabled, string? NtpServer, DateTimeOffset? CurrentClock = null);

/// <summary>
/// Bundles the two settings records declared at the end of this file into a single setup payload.
/// </summary>
public sealed record CompleteSetupRequest(LanguageSetting Language, StartupSettings Startup);

public sealed record LoginRequest(string Username, string Password);

public sealed record PowerRequest(string Action);

public sealed record FactoryResetRequest(string Password);

/// <summary>
/// Token is nullable, so a response can carry MustChangePassword or Message without a session
/// token.
/// </summary>
public sealed record LoginResponse(string? Token, bool MustChangePassword = false, string? Message = null);

public sealed record LogoutResponse(bool Closed, string Message);

/// <summary>
/// AuthenticationMode and Role are free strings, so nothing here restricts their values.
/// </summary>
public sealed record UserInfo(
    Guid Id,
    string Username,
    string Role,
    string AuthenticationMode,
    bool ManualFaceLoginEnabled,
    bool MustChangePassword,
    bool HasConfiguredPassword,
    UserFeatures Features,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt);

/// <summary>
/// With every argument omitted, the first eight flags are true and the other fourteen are false.
/// All the flags ending in Hidden are among the false ones.
/// </summary>
public sealed record UserFeatures(
    bool Dashboard = true,
    bool LiveView = true,
    bool Recordings = true,
    bool Attendance = true,
    bool Events = true,
    bool MultiLive = true,
    bool Groups = true,
    bool Devices = true,
    bool Users = false,
    bool Network = false,
    bool Settings = false,
    bool Support = false,
    bool Updates = false,
    bool Ptz = false,
    bool ExportHidden = false,
    bool SpecialCamerasHidden = false,
    bool RecordingSettingsHidden = false,
    bool RecordingPollingHidden = false,
    bool RecordingMinuteCountHidden = false,
    bool LostDataHidden = false,
    bool LicenseHidden = false,
    bool PhoneRemoteHidden = false);

/// <summary>
/// AuthenticationMode defaults to "Password" and MustChangePassword defaults to true, so a new
/// account requires a password change unless the caller passes false. A null Features leaves the
/// choice to the receiver.
/// </summary>
public sealed record CreateUserRequest(
    string Username,
    string Password,
    string Role,
    UserFeatures? Features,
    string AuthenticationMode = "Password",
    bool ManualFaceLoginEnabled = false,
    bool MustChangePassword = true);

/// <summary>
/// Unlike CreateUserRequest, the optional fields default to null, so an update can leave them
/// unset. Username and Role must still be sent on every update.
/// </summary>
public sealed record UpdateUserRequest(
    string Username,
    string? Password,
    string Role,
    UserFeatures? Features,
    string? AuthenticationMode = null,
    bool? ManualFaceLoginEnabled = null,
    bool? MustChangePassword = null);

public sealed record ChangePasswordRequest(string CurrentPassword, string NewPassword);

/// <summary>
/// ExpiresAt travels with the challenge, so a client can see when a RecoveryResetRequest built from
/// it will no longer be accepted.
/// </summary>
public sealed record RecoveryChallengeResponse(string Challenge, string Serial, string Model, string Edition, DateTimeOffset ExpiresAt);

public sealed record RecoveryResetRequest(string Challenge, string Key);

public sealed record OnlineRecoveryRequest(string ServerUrl, string RecoveryCode);

/// <summary>
/// Wraps an OnlineRecoveryRequest and adds an optional workspace code rather than repeating its
/// fields.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(OnlineRecoveryRequest Recovery, string? WorkspaceCode);

public sealed record OnlineRecoveryCloudResponse(
    string NodeReplicationToken,
    string? WorkspaceCode,
    string ServerUrl);

/// <summary>
/// Only SubscriberPassword and Serial are required. The remaining fields default to null when the
/// caller omits them.
/// </summary>
public sealed record OnlineRecoveryResponse(
    string SubscriberPassword,
    string Serial,
    string? UsengineerPassword = null,
    string? WorkspaceCode = null,
    string? ServerUrl = null,
    string? NodeReplicationToken = null);

public sealed record ApiMessage(bool Success, string Message);

/// <summary>
/// Event credentials are separate, optional values, so a camera can use different accounts for
/// streaming and for events.
/// </summary>
public sealed record AddCameraRequest(CameraInfo Camera, string Username, string Password, string? EventUsername = null, string? EventPassword = null);

/// <summary>
/// Has the same connection shape as CameraScanRequest, but Username and Password are non-nullable
/// strings here.
/// </summary>
public sealed record NvrDiscoverRequest(
    string BaseAddress,
    int Port,
    bool Https,
    bool AllowInsecureCertificate,
    string Username,
    string Password);

/// <summary>
/// InputProtocol defaults to "RTSP". Channels is a non-nullable array, so the receiver should send
/// an empty array when it finds no channels.
/// </summary>
public sealed record NvrDiscoverResponse(
    bool IsNvr,
    string? Model,
    string? Firmware,
    int MaxChannels,
    int PreviewChannels,
    CameraInfo[] Channels,
    string InputProtocol = "RTSP",
    string? Message = null);

/// <summary>
/// Device already carries credentials, and Username and Password appear again as nullable values.
/// Which pair applies is decided by the code that consumes this request. BypassCredentialTest
/// defaults to false.
/// </summary>
public sealed record NvrImportRequest(
    NvrDiscoverRequest Device,
    int[] Channels,
    CameraQuality Quality,
    int CoolDownMilliseconds,
    bool CreateDetectIndexRule,
    bool CreateFaceLibraryRule,
    bool CreateVehicleRule,
    int LabelLimit,
    bool AlarmEnabled,
    string? SoundName,
    string? Username,
    string? Password,
    bool BypassCredentialTest = false);

/// <summary>
/// Name, Username and Password are nullable, so each can be left unset. Quality must always be
/// sent.
/// </summary>
public sealed record UpdateCameraRequest(Guid Id, string? Name, string? Username, string? Password, CameraQuality Quality);

public sealed record BulkCameraRequest(Guid[] Ids, CameraQuality Quality);

public sealed record CameraIpRequest(Guid Id, string IpAddress, int Port);

/// <summary>
/// BudgetUnit defaults to "GiB". LiveCameraUsageBytes defaults to 0 when omitted.
/// </summary>
public sealed record StorageSummary(Guid DiskId, string Mode, string State, long TotalBytes, long AvailableBytes, long PlannedBytes, string RootPath, string BudgetUnit = "GiB", long LiveCameraUsageBytes = 0);

/// <summary>
/// ActiveDays and ContinuousDays are HashSet members. Record equality compares them by reference,
/// so two policies with the same days but different set instances are not equal. IsActive reads
/// only ActiveStart, ActiveEnd and ActiveDays.
/// </summary>
public sealed record RecordingPolicy(
    Guid CameraId,
    bool Enabled,
    int BeforeSeconds,
    int AfterSeconds,
    bool Mute,
    HashSet<int> ActiveDays,
    TimeOnly ActiveStart,
    TimeOnly ActiveEnd,
    RecordingStorageMode StorageMode = RecordingStorageMode.Even,
    string[]? StorageDiskPaths = null,
    HashSet<int>? ContinuousDays = null)
{
    /// <summary>
    /// An end of 00:00 is read as 23:59, so a window from 08:00 to 00:00 runs to 23:59 and does not
    /// wrap. A window from 00:00 to 00:00 becomes 00:00 to 23:59, which covers everything except
    /// the seconds after 23:59:00.
    /// </summary>
    public TimeOnly EffectiveActiveEnd => ActiveEnd == new TimeOnly(0, 0) ? new TimeOnly(23, 59) : ActiveEnd;

    /// <summary>
    /// Uses the timestamp's own TimeOfDay and DayOfWeek in whatever offset it carries, with no
    /// conversion to local time or UTC. Both window bounds are inclusive, and the day check runs
    /// only after the time check passes.
    /// </summary>
    public bool IsActive(DateTimeOffset time)
    {
        var start = ActiveStart;
        var end = EffectiveActiveEnd;

        // Same-day window. With 08:00 to 17:00, a time of 17:00:00 is active and 17:00:01 is
        // rejected.
        if (start <= end)
        {
            if (time.TimeOfDay < start.ToTimeSpan() || time.TimeOfDay > end.ToTimeSpan())
                return false;
        }
        else
        {
            // Overnight window, where the end is earlier than the start. With 22:00 to 06:00, only
            // times after 06:00 and before 22:00 are rejected, so 23:00 and 05:00 both pass.
            if (time.TimeOfDay < start.ToTimeSpan() && time.TimeOfDay > end.ToTimeSpan())
                return false;
        }

        // DayOfWeek casts to 0 for Sunday through 6 for Saturday, and ActiveDays must use the same
        // numbering. In an overnight window, 05:00 on Tuesday is checked against Tuesday, not
        // against the Monday the window opened on. An empty ActiveDays set is never active.
        var day = (int)time.DayOfWeek;
        return ActiveDays.Contains(day);
    }
}
/// <summary>
/// Kind defaults to "Recording". Start and End are longs whose unit this record does not fix.
/// </summary>
public sealed record PlaybackSegment(string File, long Start, long End, string Kind = "Recording");


public sealed record CloudConnectionSettings(
    bool Enabled,
    bool UplinkHealthy,
    string ServerUrl,
    string NodeId,
    DateTimeOffset LastHeartbeatUtc,
    long QueuedBytes,
    int QueuedItems,
    string? LastError);

/// <summary>
/// Connection is nullable, so a recommendation can be sent without connection details.
/// </summary>
public sealed record CloudSpeedRecommendation(
    CloudConnectionSettings? Connection,
    int RecommendedConcurrency,
    string Classification,
    string Message);

/// <summary>
/// Times here use millisecond-suffixed names, while CloudSpoolEntry uses plain Start and End.
/// </summary>
public sealed record CloudRecordingSegment(
    Guid Id,
    Guid CameraId,
    string File,
    long StartMs,
    long EndMs,
    long Size,
    string Hash);

public sealed record CloudQueueStatus(bool Enabled, bool UplinkHealthy, int Pending, long PendingBytes);


public sealed record CloudSpoolEntry(
    Guid EventId,
    Guid CameraId,
    string Path,
    long Start,
    long End,
    long Size,
    string Hash);


public sealed record CloudStatus(bool Enabled, bool Linked, bool UsEngineerAccess, int TunnelCount, bool UplinkHealthy, int QueueDepth, DateTimeOffset? LastHeartbeatUtc);

public sealed record CloudNotice(Guid Id, string Type, string Severity, string Title, string Message, bool Read, DateTimeOffset CreatedUtc);

public sealed record CloudOwner(string Email, string DisplayName, string Role);

public sealed record CloudAccountLoginRequest(string Email, string Password, string WorkspaceCode);

/// <summary>
/// Parameters is a nullable Dictionary, which record equality also compares by reference.
/// </summary>
public sealed record CloudPlan(
    Guid Id,
    Guid[] CameraIds,
    Guid[] NodeIds,
    string Mode,
    int Concurrency,
    int QueueDepth,
    Dictionary<string, string>? Parameters,
    DateTimeOffset CreatedUtc,
    DateTimeOffset ExpiresUtc);

/// <summary>
/// Total is sent as given. Nothing here checks it against the two retention byte counts.
/// </summary>
public sealed record CloudCameraUsage(
    Guid CameraId,
    string Name,
    long LiveRetentionBytes,
    long LiveRetentionMs,
    long InactiveRetentionBytes,
    long Total);

/// <summary>
/// All three fields are nullable, so an export can omit the camera filter or either end of the time
/// range.
/// </summary>
public sealed record ExportRequest(Guid? CameraId, long? Start, long? Until);

public sealed record UsbEvent(Guid Id, string DiskId, bool Added, DateTimeOffset CreatedUtc);

public sealed record ExportJob(Guid Id, string Destination, string Status, long Bytes, int Files, string? Error);

public sealed record ExportDestination(string Id, string Device, string Path, string Label, long Total, long Available);
/// <summary>
/// Reason is nullable and sits beside Removable and FileSystem, which are sent as given.
/// </summary>
public sealed record UsbPartition(string Id, string DiskId, string Label, string? FileSystem, long Total, long Available, bool Removable, string? Reason);


/// <summary>
/// BotToken and ChannelId are nullable here, while MelbeliaBot carries a non-nullable BotToken.
/// </summary>
public sealed record MelbeliaSettings(bool Enabled, string BotId, string? BotToken, string? ChannelId, Guid[] CameraIds);

/// <summary>
/// Size is a long but Bytes and Frames are ints. Capacity and Current default to 0 and false when
/// omitted.
/// </summary>
public sealed record CameraRecordingStats(
    Guid CameraId,
    string File,
    long Size,
    long Start,
    long End,
    int Frames,
    int Bytes,
    long Capacity = 0,
    bool Current = false);

public sealed record CameraDeviceInfo(
    Guid Id,
    string Model,
    string Manufacturer,
    string Firmware,
    string Serial,
    string Hardware,
    DateTimeOffset CheckedUtc,
    string? Error = null);

public sealed record CatalogBrand(string Id, string Label);

public sealed record CatalogModel(string Id, string Brand, string Label);



public sealed record CameraOrientation(Guid CameraId, int Rotation);


/// <summary>
/// Split and Resolution are nullable, so the sender can leave them unknown.
/// </summary>
public sealed record CameraStreamInfo(
    int Channel,
    int Subtype,
    string Name,
    string? Resolution,
    bool? Split,
    bool Active);

/// <summary>
/// RequiresPassword pairs with CameraStreamsRequest, whose nullable Password can be supplied in a
/// follow-up call.
/// </summary>
public sealed record CameraStreamsResponse(
    Guid CameraId,
    string Brand,
    string Model,
    string Protocol,
    CameraStreamInfo[] Streams,
    bool RequiresPassword);

public sealed record CameraStreamsRequest(string? Password);


public sealed record CameraPtzInfo(bool Supported, string? Protocol);

public sealed record CameraPtzMove(string Action, int Speed);


public sealed record CameraPtzPreset(int Position, string Name);

public sealed record CameraPtzPresetRequest(string? Name);


public sealed record CameraAudioInfo(bool Present, bool Enabled, string? Source, int Volume, int Sensitivity);


/// <summary>
/// TrackingAvailable and StableTrackIdentifiers default to true, unlike most optional flags in this
/// file, which default to false.
/// </summary>
public sealed record AnalyticsStatus(
    bool DetectionActive,
    bool FaceAvailable,
    bool VehicleAvailable,
    int EvidenceWidth,
    int EvidenceHeight,
    string Source,
    string Message,
    bool TrackingAvailable = true,
    bool StableTrackIdentifiers = true);

/// <summary>
/// The image travels inline as Base64 with its ContentType. EventId is nullable, so evidence can
/// exist without an event.
/// </summary>
public sealed record AnalyticsFrameEvidence(
    Guid CameraId,
    Guid? EventId,
    string ContentType,
    string ImageBase64,
    int Width,
    int Height,
    DateTimeOffset CapturedAt,
    string Source);

/// <summary>
/// The first thirteen parameters are required and the remaining ten default to null. FaceSamples is
/// an IEnumerable, so it is enumerated only when serialized and may be deferred until then.
/// </summary>
public sealed record AnalyticsEventDetail(
    Guid CameraId,
    Guid EventId,
    string Trigger,
    string Name,
    DateTimeOffset Time,
    long StartMs,
    long EndMs,
    string Label,
    string Color,
    string Renderer,
    int PlaceOrder,
    Coord[] Points,
    AnalyticsEventPlayback Playback,
    Coord[]? OutlinePoints = null,
    Coord[]? ObjectRegion = null,
    double? Confidence = null,
    string? Track = null,
    Guid? Person = null,
    IReadOnlyList<double>? Embedding = null,
    IEnumerable<AnalyticsFaceSample>? FaceSamples = null,
    string[]? Classes = null,
    double? IntelligenceConfidence = null,
    Coord[][]? TrackHistory = null);

/// <summary>
/// The two computed properties are public getters, so System.Text.Json writes them on
/// serialization. They have no setter or constructor parameter, so incoming values for them are not
/// read back.
/// </summary>
public sealed record AnalyticsEventPlayback(
    Guid? EventId,
    bool CanRepeatEvent,
    bool CanPlayBeforeEvent,
    bool CanPlayAfterEvent,
    bool CanContinueLive,
    AnalyticsFrameEvidence? Frame)
{
    /// <summary>
    /// Combines the CameraId derived from Frame with this record's own EventId, not Frame.EventId,
    /// so the two sources can differ. A null EventId contributes nothing, which leaves an empty
    /// segment between the two slashes.
    /// </summary>
    public string ProcessedVideoEndpoint => $"/cameras/{CameraId}/analytics/{EventId}/video";
    /// <summary>
    /// Falls back to Guid.Empty when no frame evidence is attached.
    /// </summary>
    public Guid CameraId => Frame?.CameraId ?? Guid.Empty;
}

public sealed record AnalyticsFaceSample(string ContentType, string ImageBase64, string Source, DateTimeOffset CapturedAt, Coord[]? OutlinePoints, Coord[]? ObjectRegion);

public sealed record AnalyticsPerson(Guid Id, string Name, int SampleCount, DateTimeOffset CreatedAt);

public sealed record AnalyticsPersonRequest(string Name);

/// <summary>
/// The outline and region are optional, so enrollment can send only a name and an image.
/// </summary>
public sealed record AnalyticsEnrollRequest(string Name, string ImageBase64, Coord[]? OutlinePoints = null, Coord[]? ObjectRegion = null);

public sealed record AttendanceRow(
    Guid Id,
    Guid CameraId,
    string CameraName,
    string PersonName,
    DateTimeOffset SeenAt,
    double Confidence);

/// <summary>
/// CameraIds defaults to null, which is a different value from an empty array.
/// </summary>
public sealed record AnalyticsChannelsRequest(Guid[]? CameraIds = null);

/// <summary>
/// Event and Rule default to empty strings rather than null. Detail is null unless the caller
/// attaches one.
/// </summary>
public sealed record AnalyticsEvent(
    Guid Id,
    Guid CameraId,
    string CameraName,
    string Message,
    DateTimeOffset CreatedUtc,
    bool Alarm,
    string Source,
    string Level,
    string Event = "",
    string Rule = "",
    AnalyticsEventDetail? Detail = null);

/// <summary>
/// Carries NodeSecret together with the status in a single response.
/// </summary>
public sealed record CloudPairingResponse(CloudStatus Status, string NodeSecret);

public sealed record AlertSettings(bool Enabled, bool SoundEnabled, string? SoundName);

public sealed record AlertHistory(
    Guid Id,
    string Title,
    string Description,
    string CameraName,
    string Metric,
    double MeasuredValue,
    double Threshold,
    DateTimeOffset CreatedUtc);

/// <summary>
/// ArmedCameraIds is nullable here, while AlarmArmState uses non-nullable arrays for both camera
/// lists.
/// </summary>
public sealed record AlarmSettings(bool Enabled, string? SoundName, Guid[]? ArmedCameraIds);

/// <summary>
/// AudioReady defaults to false and AudioStatus to an empty string when omitted.
/// </summary>
public sealed record AlarmArmState(
    bool CanArm,
    bool Enabled,
    bool Armed,
    string? SoundName,
    Guid[] ArmableCameraIds,
    Guid[] ArmedCameraIds,
    string? Warning,
    bool AudioReady = false,
    string AudioStatus = "");

public sealed record AlarmLiveFeed(bool Enabled, bool Armed, AnalyticsEvent[] Events, AlertHistory[] Alerts);

public sealed record AlarmArmRequest(Guid[] CameraIds);

public sealed record AlarmDetectionPlan(int BaseMilliseconds, int DecodeIntervalMilliseconds, bool UseMainStream);

/// <summary>
/// Sensitivity is a double, and no range is enforced here.
/// </summary>
public sealed record MotionSettings(bool Enabled, double Sensitivity, bool Adaptive, int Stability);

public sealed record NativeMotionStatus(bool Available, string Source, string Message);

public sealed record MotionCamera(Guid Id, string Name, string Provider, bool CanRead, string Message);

/// <summary>
/// Kind and DisplayId default to null. Start and End are longs whose unit this record does not fix.
/// </summary>
public sealed record MotionEvent(
    Guid Id,
    Guid CameraId,
    string Source,
    long Start,
    long End,
    bool HasVideo,
    double Magnitude,
    string Summary,
    string? Kind = null,
    string? DisplayId = null);

public sealed record MelbeliaBot(Guid Id, string BotId, string BotToken, bool Enabled, DateTimeOffset ConnectedAt, DateTimeOffset LastSeenAt, int SubscriberCount);

/// <summary>
/// BotId is a Guid, matching the type of MelbeliaBot.Id, not its string BotId.
/// </summary>
public sealed record MelbeliaSubscriber(Guid Id, Guid BotId, string ApiKeyId, string PublicKey, int StreamCount, bool Enabled, int CameraCount, DateTimeOffset LastSeenAt);

/// <summary>
/// ManagementAdapterId is nullable here, but required in NetworkRolesRequest.
/// </summary>
public sealed record NetworkAdapterSettings(Guid? ManagementAdapterId, Guid[] EnabledAdapterIds);

/// <summary>
/// PrefixLength and SubnetMask are sent together, and nothing here keeps them consistent. The link
/// state and the two rate fields are nullable, so they can be left unknown.
/// </summary>
public sealed record NetworkAdapterDetails(
    Guid Id,
    string Name,
    string Provider,
    string Type,
    string OperationalState,
    long SpeedBitsPerSecond,
    bool IsDefault,
    string IpAddress,
    int PrefixLength,
    string SubnetMask,
    string GatewayAddress,
    string MacAddress,
    string PrimaryDns,
    string SecondaryDns,
    bool CanChange,
    bool AutomaticAddressing,
    bool AutomaticDns,
    bool CanLink,
    bool? CopperLinkUp,
    double? DownloadBytesPerSecond,
    double? UploadBytesPerSecond);

public sealed record NetworkHostnameRequest(string DeviceName);

public sealed record NetworkConfirmRequest(string Phrase);

public sealed record NetworkExposureSettings(
    bool Internal,
    bool External,
    IReadOnlyList<int> InternalPorts,
    IReadOnlyList<int> ExternalPorts,
    bool UpnpHealthy,
    string UpnpState);

/// <summary>
/// Exposure and Adapters are both nullable, so a pending change can cover either one. ChangeToken
/// identifies the change and SecondsRemaining gives the time left.
/// </summary>
public sealed record NetworkPendingChange(
    NetworkExposureSettings? Exposure,
    NetworkAdapterSettings? Adapters,
    Guid ChangeToken,
    int SecondsRemaining);

public sealed record DiscoveryStatus(
    bool WsDiscovery,
    bool MdnsAnnouncement,
    bool NetbiosFallback);

public sealed record DiscoveryHealth(
    IReadOnlyList<DiscoveryProtocolStatus> Protocols,
    DateTimeOffset? LastInboundWsDiscoveryAt,
    DateTimeOffset? LastOutboundDiagnosticAt);

public sealed record UpnpMappingStatus(
    int ExternalPort,
    int InternalPort,
    string Protocol,
    bool Active,
    string? State,
    string? Description);

/// <summary>
/// Healthy and State are separate from Available, and Mappings lists each port mapping.
/// </summary>
public sealed record UpnpStatus(bool Available, bool Healthy, string State, IReadOnlyList<UpnpMappingStatus> Mappings);

/// <summary>
/// PendingChange is null when no change is waiting.
/// </summary>
public sealed record NetworkSettingsResponse(
    string DeviceName,
    NetworkExposureSettings Exposure,
    NetworkAdapterSettings Adapters,
    NetworkPendingChange? PendingChange);

/// <summary>
/// SSID and Signal are nullable, so they can be left empty while not connected.
/// </summary>
public sealed record NetworkWifiStatus(
    bool Available,
    bool Connected,
    string? SSID,
    int? Signal);

public sealed record NetworkWifiNetwork(
    string SSID,
    int Signal,
    string Security,
    bool Saved);

public sealed record NetworkWifiScanResponse(
    NetworkWifiNetwork[] Networks,
    bool Available);

public sealed record NetworkWifiConnectRequest(string SSID, string? Password);

public sealed record NetworkRolesRequest(Guid ManagementAdapterId, Guid[] DataAdapterIds);

/// <summary>
/// Peer selects between the nullable PeerAddress and PhoneId fields. AdapterId is always required.
/// </summary>
public sealed record NetworkRoute(bool Peer, Guid AdapterId, string? PeerAddress, string? PhoneId);

public sealed record NetworkRoutesRequest(NetworkRoute[] Routes);

/// <summary>
/// Valid is sent beside the Errors array, and nothing here ties the two together. Changes defaults
/// to null.
/// </summary>
public sealed record NetworkPlan(
    bool Valid,
    Guid? ManagementAdapterId,
    Guid[] DataAdapterIds,
    NetworkRoute[] Routes,
    string[] Errors,
    bool CloudRelayAvailable,
    NetworkChange[]? Changes = null);

/// <summary>
/// The SSID property is named Ssid here, while the other Wi-Fi records name it SSID.
/// </summary>
public sealed record NetworkWifiProfile(Guid AdapterId, string Ssid, string? Password);

public sealed record NetworkChange(Guid AdapterId, string AdapterName, string AddressMode, string AppliedAddress, string SubnetMask, string Gateway, string DnsServer);


/// <summary>
/// Also registered as a Dictionary keyed by camera Guid, so a whole assignment table can be
/// serialized as one object.
/// </summary>
public sealed record CameraStorageAssignment(Guid CameraId, Guid DiskId, bool Legacy);


public sealed record RecordingDisk(
    Guid Id,
    string Path,
    string Label,
    string FileSystem,
    long Total,
    long Available,
    bool Removable,
    int CameraCount);


/// <summary>
/// CreatedUtc is a DateTime, not a DateTimeOffset, so no offset is carried with it.
/// </summary>
public sealed record StorageIncident(
    Guid Id,
    Guid CameraId,
    Guid DiskId,
    long Start,
    long End,
    string Reason,
    DateTime CreatedUtc);

/// <summary>
/// Next is a nullable string sent beside the page items.
/// </summary>
public sealed record StorageIncidentPage(StorageIncident[] Items, string? Next);

/// <summary>
/// FirstMs and LastMs default to 0 when omitted.
/// </summary>
public sealed record CameraStorageStatus(
    Guid CameraId,
    bool Assigned,
    Guid DiskId,
    string DiskPath,
    string DiskLabel,
    string State,
    string Reason,
    long OfflineMs,
    DateTimeOffset? OfflineSince,
    StorageIncident[] Incidents,
    long FirstMs = 0,
    long LastMs = 0);

public sealed record LostStorageRange(Guid CameraId, long Start, long End, string Reason, Guid DiskId);

/// <summary>
/// ExpectedMs, RecordedMs and MissingMs are sent as given. Nothing here checks that they add up.
/// </summary>
public sealed record StorageLedger(
    Guid CameraId,
    long ExpectedMs,
    long RecordedMs,
    long MissingMs,
    LostStorageRange[] Ranges,
    string RecordsUrl);

public sealed record CameraOrderRequest(Guid[] Ids);


/// <summary>
/// All seven flags are required, so every setup or startup payload must state each one.
/// </summary>
public sealed record StartupSettings(
    bool PreventShutdown,
    bool StartOnBoot,
    bool ManualStream,
    bool AutoStream,
    bool AutoMinimize,
    bool AutoExpandModules,
    bool WatchdogEnabled);


public sealed record LanguageSetting(string Culture, bool AutoDetect);

// Only types listed here, and types reachable through their properties, get generated metadata.
// That is why lists and arrays of the same element are registered separately, and why a bare
// nullable bool is registered too. The context does not set case-insensitive matching, so with its
// options incoming JSON must use the camelCase names it writes. The partial class receives its
// generated members from the source generator.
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
