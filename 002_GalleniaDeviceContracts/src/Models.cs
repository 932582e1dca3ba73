/*
 * Defines the request, response and status shapes that the device agent exchanges as JSON. They
 * cover local and network disks, camera discovery, streams and PTZ, users, login and recovery,
 * cloud pairing and uploads, storage health, analytics, alerts, alarm, motion, networking and
 * ports. Every type except the last is a sealed positional record, so each has value equality,
 * with-expression copies and a constructor whose parameter names become the JSON property names.
 * AgentJson at the end is the source-generated System.Text.Json context that turns these records
 * into JSON and back.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// SizeBytes is a ulong, so a negative JSON number fails to deserialize with a JsonException.
/// IsEligible is carried as given and is not computed here from IsBoot, IsRecovery or
/// HasPartitions.
/// </summary>
public sealed record DiskInfo(
    string DeviceId,
    string TargetId,
    string DevicePath,
    string Name,
    string Model,
    string Transport,
    ulong SizeBytes,
    string FileSystem,
    bool IsBoot,
    bool IsRecovery,
    bool HasPartitions,
    bool IsEligible);

/// <summary>
/// Each DiskIdentity carries DeviceId, DevicePath, SizeBytes and Model under the same names
/// DiskInfo uses. Disks, as an IReadOnlyList, is filled with a List on read, and it is null when
/// the JSON sends null.
/// </summary>
public sealed record PrepareDisksRequest(string ChallengeId, string Password, IReadOnlyList<DiskIdentity> Disks);

public sealed record DiskIdentity(string DeviceId, string DevicePath, ulong SizeBytes, string Model);

/// <summary>
/// Error is nullable yet defaults to the empty string. A constructor call or JSON body that omits
/// it yields "", while an explicit null stays null, so both have to be read as carrying no error
/// text.
/// </summary>
public sealed record DiskJobStatus(
    string JobId,
    string State,
    int ProgressPercent,
    string Message,
    bool Preserve,
    string? Error = "");

/// <summary>
/// KeepMounted is the only parameter with a default. The others bind to null, zero or false when
/// missing from JSON, because System.Text.Json does not require constructor parameters by default.
/// Port has no range check here.
/// </summary>
public sealed record NetworkDiskRequest(
    string Host,
    string Share,
    string Username,
    string Password,
    string Domain,
    int Port,
    bool SmbV1,
    bool KeepMounted = false);

/// <summary>
/// Warnings is read back as a List. Record equality compares it by reference, so two results with
/// equal warning text are unequal unless they share the same list instance.
/// </summary>
public sealed record NetworkDiskTestResult(
    string DiskId,
    string Host,
    string Share,
    string UncPath,
    ulong CapacityBytes,
    ulong AvailableBytes,
    bool ReadOnly,
    bool IsAdmin,
    IReadOnlyList<string> Warnings);

/// <summary>
/// Sixteen positional fields: adding or reordering a parameter changes the constructor every
/// positional call site uses. JSON binding goes by name, so field order does not affect the wire
/// form.
/// </summary>
public sealed record NetworkDiskInfo(
    string Id,
    string DatasetUuid,
    string VddkPath,
    string Host,
    string Share,
    string UncPath,
    string MountPath,
    string Username,
    bool Mounted,
    ulong CapacityBytes,
    ulong AvailableBytes,
    string Status,
    string Role,
    bool IsAdmin,
    int Port,
    bool SmbV1);

/// <summary>
/// Only Reachable has no default. The five optional strings stay null when unset and are still
/// written as JSON nulls, since no ignore condition is configured.
/// </summary>
public sealed record CameraTestResult(
    bool Reachable,
    string? Brand = null,
    string? Model = null,
    string? Firmware = null,
    string? Stream = null,
    string? Error = null);

/// <summary>
/// CameraScanRequest and ScanPreviewRequest have identical fields but are distinct types. They
/// never compare equal and each needs its own registration. Port becomes 80 when the JSON omits it.
/// Range is a plain string with no format check here.
/// </summary>
public sealed record CameraScanRequest(string Range, int Port = 80);

public sealed record ScanPreviewRequest(string Range, int Port = 80);

public sealed record SupportLogsResponse(string DownloadPath, string FileName);

/// <summary>
/// Ui, Projection and Recording are required UiRenderReport values, while Resources and
/// AnalyticsResources are nullable. A report can therefore carry render figures with no resource
/// figures.
/// </summary>
public sealed record GraphicsReport(
    bool Available,
    IReadOnlyList<GpuInfo> Gpus,
    UiRenderReport Ui,
    UiRenderReport Projection,
    UiRenderReport Recording,
    long CaptureCount,
    DeviceResources? Resources,
    DeviceResources? AnalyticsResources,
    string Owner,
    string Message,
    bool OperationOverrideActive);

/// <summary>
/// Nothing here ties Scanned to Total, so code computing a fraction from them has to handle a Total
/// of zero.
/// </summary>
public sealed record CameraScanStatus(
    string State,
    int Total,
    int Scanned,
    string? Range,
    IReadOnlyList<CameraInfo> Cameras,
    string? Error);

/// <summary>
/// ExpiresAt is written in ISO 8601 form, and its DateTime Kind decides whether the text ends in Z,
/// a local offset or nothing. Only a Utc value round-trips with the Z marker.
/// </summary>
public sealed record LicenseSummary(
    string DeviceId,
    int ChannelCount,
    string Status,
    DateTime ExpiresAt,
    int GraceDays,
    string? OwnershipNumber);

/// <summary>
/// AvailableDiskBytes and TotalDiskBytes are long here, unlike the ulong byte counts in the storage
/// and disk records. License is nullable, and Address is the only other nullable field.
/// </summary>
public sealed record SystemInfo(
    string Product,
    string Version,
    string UpdateChannel,
    string InstallMode,
    string Hostname,
    string? Address,
    string Platform,
    int CameraCapacity,
    int CameraCount,
    long Uptime,
    long AvailableDiskBytes,
    long TotalDiskBytes,
    string BootDevice,
    string DataPath,
    bool SetupCompleted,
    LicenseSummary? License);

public sealed record SystemTimeStatus(
    string Timezone,
    string LocalTime,
    bool NtpSynchronized,
    string NtpService);

/// <summary>
/// CheckedAt is a required DateTime even when Available is false. LatestVersion, ReleaseNotes and
/// Error are nullable and stay null when absent.
/// </summary>
public sealed record SystemUpdateStatus(
    string Channel,
    string CurrentVersion,
    string State,
    DateTime CheckedAt,
    bool Available,
    string? LatestVersion,
    string? ReleaseNotes,
    string? Error);

/// <summary>
/// UtcTime is nullable, so a body can set Timezone and Ntp without sending a time. JSON text
/// without Z or an offset deserializes with DateTimeKind.Unspecified despite the field name.
/// </summary>
public sealed record SystemTimeRequest(
    string Timezone,
    DateTime? UtcTime,
    bool Ntp);

public sealed record CompleteSetupRequest(string Language, string ConfirmPassword);

public sealed record LoginRequest(string PrincipalName, string Password);

/// <summary>
/// ReviewUpdates defaults to true when omitted. Confirm has no default and binds to false when
/// missing, so a body must send confirm: true explicitly.
/// </summary>
public sealed record PowerRequest(bool Confirm, bool ReviewUpdates = true);

public sealed record FactoryResetRequest(string Password);

/// <summary>
/// TokenType defaults to "Bearer" when the constructor or JSON omits it. ExpiresAt is a long, so it
/// is written as a JSON number rather than a date string, unlike LicenseSummary.ExpiresAt.
/// </summary>
public sealed record LoginResponse(string Payload, string Signature, long ExpiresAt, string TokenType = "Bearer");

public sealed record LogoutResponse(string Token);

/// <summary>
/// HasConnectedApp and ConnectedAppCount both default, to false and 0, and are set independently,
/// so nothing here keeps the flag and the count in step.
/// </summary>
public sealed record UserInfo(
    string PrincipalName,
    string DisplayName,
    string Role,
    bool Enabled,
    bool IsPrimaryAdmin,
    UserFeatures? Features,
    bool HasConnectedApp = false,
    int ConnectedAppCount = 0);

/// <summary>
/// Each of the twelve flags is a nullable bool defaulting to null. Every feature thus has three
/// JSON states, true, false or null, and a plain bool could not tell null apart from false.
/// </summary>
public sealed record UserFeatures(
    bool? Dashboard = null,
    bool? Cameras = null,
    bool? LiveView = null,
    bool? Playback = null,
    bool? Alerts = null,
    bool? Alarm = null,
    bool? Cloud = null,
    bool? Analytics = null,
    bool? Users = null,
    bool? Network = null,
    bool? Logs = null,
    bool? Settings = null);

/// <summary>
/// DisplayName and Features are nullable. PrincipalName, Role and Password are annotated non-null
/// but, like any parameter without a default, bind to null when the JSON lacks them.
/// </summary>
public sealed record CreateUserRequest(
    string PrincipalName,
    string? DisplayName,
    string Role,
    string Password,
    UserFeatures? Features);

/// <summary>
/// Every field is nullable, so a body carrying only some of them leaves the rest null. For Enabled,
/// a null stays distinct from false.
/// </summary>
public sealed record UpdateUserRequest(
    string? Role,
    bool? Enabled,
    string? DisplayName,
    UserFeatures? Features);

public sealed record ChangePasswordRequest(string CurrentPassword, string NewPassword);

public sealed record RecoveryChallengeResponse(string ChallengeId, string Nonce);

/// <summary>
/// ChallengeId and Nonce have the same names and types as the two fields of
/// RecoveryChallengeResponse. Response is a required string and NewPassword is nullable.
/// </summary>
public sealed record RecoveryResetRequest(
    string ChallengeId,
    string Nonce,
    string Response,
    string? NewPassword);

public sealed record OnlineRecoveryRequest(string ActivationKey, string? Password);

/// <summary>
/// Both the cloud request and the cloud response carry a ProofOfPossession string. The response's
/// ExpiresAt is a long, like LoginResponse, and its recovery token is held only as a string.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(string Nonce, string ProofOfPossession);

public sealed record OnlineRecoveryCloudResponse(
    string EncryptedRecoveryToken,
    long ExpiresAt,
    string ProofOfPossession);

public sealed record OnlineRecoveryResponse(string? NewPassword);

public sealed record ApiMessage(string Message);

/// <summary>
/// The eight parameters up to ActiveStream have no defaults. The ten from GridPosition on bind to
/// 0, false or null when absent. AnalyticsWidth and AnalyticsHeight are nullable ints, so an unset
/// size is null rather than 0.
/// </summary>
public sealed record AddCameraRequest(
    string? Brand,
    string? Model,
    string Address,
    int Port,
    bool OnvifEnabled,
    string OnvifUsername,
    string OnvifPassword,
    string? ActiveStream,
    int GridPosition = 0,
    string? RecordStream = null,
    bool AnalyticsEnabled = false,
    string? AnalyticsStream = null,
    bool HumanAlarmEnabled = false,
    bool MotionTrackingEnabled = false,
    string? ExactModel = null,
    string? Colors = null,
    int? AnalyticsWidth = null,
    int? AnalyticsHeight = null);

public sealed record NvrDiscoverRequest(
    string? Address,
    int Port,
    string? OnvifUsername,
    string? OnvifPassword);

/// <summary>
/// Cameras is required even when NeedsCredentials is true, so an empty list and the flag can arrive
/// together.
/// </summary>
public sealed record NvrDiscoverResponse(
    string? Manufacturer,
    string? Model,
    string? DeviceInformation,
    IReadOnlyList<CameraInfo> Cameras,
    bool NeedsCredentials);

/// <summary>
/// Import embeds the same NvrDiscoverRequest used for discovery, so address, port and credentials
/// travel again alongside the chosen profile Guids.
/// </summary>
public sealed record NvrImportRequest(NvrDiscoverRequest Source, IReadOnlyList<Guid> Profiles);

/// <summary>
/// Every field is nullable, including Port as int?, so fields a body leaves out bind to null
/// instead of 0 or false.
/// </summary>
public sealed record UpdateCameraRequest(
    string? Name,
    string? Address,
    int? Port,
    bool? OnvifEnabled,
    string? OnvifUsername,
    string? OnvifPassword,
    string? ActiveStream);

/// <summary>
/// CameraIds and Action are required, and Value, Enabled and Order default to null. Order reuses
/// CameraOrderRequest pairs of Id and Position.
/// </summary>
public sealed record BulkCameraRequest(
    string? Username,
    string? Password,
    IReadOnlyList<Guid> CameraIds,
    string Action,
    string? Value = null,
    bool? Enabled = null,
    IReadOnlyList<CameraOrderRequest>? Order = null);

/// <summary>
/// All seven fields are nullable strings, including ChallengeId and Password. None of the address
/// values are parsed or validated as IP addresses here.
/// </summary>
public sealed record CameraIpRequest(
    string? Mode,
    string? Address,
    string? SubnetMask,
    string? Gateway,
    string? DnsServer,
    string? ChallengeId,
    string? Password);

/// <summary>
/// Carries the same three percentages as RecordingPolicy but with no defaults. Nothing here derives
/// UsedBytes or VideoUsedBytes from CapacityBytes and AvailableBytes.
/// </summary>
public sealed record StorageSummary(
    ulong CapacityBytes,
    ulong AvailableBytes,
    ulong UsedBytes,
    ulong VideoUsedBytes,
    IReadOnlyList<RecordingDisk> Disks,
    StorageLedger Ledger,
    int RetentionDays,
    bool OverwriteOldest,
    bool StopRecording,
    int RecordingPercentage,
    int AlarmPercentage,
    int AnalyticsPercentage);

/// <summary>
/// The default split is 70, 20 and 10, which sums to 100. The record does not check that a custom
/// split does. A copy such as policy with { RetentionDays = 30 } keeps the existing percentages.
/// </summary>
public sealed record RecordingPolicy(
    int RetentionDays,
    bool OverwriteOldest,
    bool StopRecording,
    int RecordingPercentage = 70,
    int AlarmPercentage = 20,
    int AnalyticsPercentage = 10);

/// <summary>
/// Now travels inside every segment, the same pattern CloudRecordingSegment follows and
/// AnalyticsEventPlayback names RecordedNow.
/// </summary>
public sealed record PlaybackSegment(DateTime StartsAt, DateTime EndsAt, DateTime Now);

public sealed record CloudConnectionSettings(
    bool Enabled,
    bool Unsecure,
    bool SmartAnalytics,
    int SensitivityPercent,
    bool Connected,
    string State,
    string Message,
    DateTime UpdatedAt);

/// <summary>
/// Rates come in two unit families by name, doubles in Mbps and ints in Kbps, and no conversion
/// happens here. RequiredMbps and RequiredKbps are two fields set independently, for example 2.5
/// and 2500.
/// </summary>
public sealed record CloudSpeedRecommendation(
    bool BandwidthTestAvailable,
    double DownloadMbps,
    double UploadMbps,
    double EffectiveUploadMbps,
    int LimitedMbps,
    double RequiredMbps,
    int RequiredKbps,
    int AutoLimitKbps,
    int ActiveCameraCount,
    bool Success,
    string Status,
    string Message);

public sealed record CloudRecordingSegment(
    DateTime StartsAt,
    DateTime EndsAt,
    DateTime Now,
    ulong SizeBytes,
    int ActiveCameraCount,
    string Mode);

public sealed record CloudQueueStatus(
    int PendingCount,
    ulong PendingBytes,
    int SentCount,
    int FailedCount);

/// <summary>
/// AttemptCount is an int and LastError is nullable. State is an unconstrained string, so any value
/// deserializes.
/// </summary>
public sealed record CloudSpoolEntry(
    string Id,
    ulong SizeBytes,
    int AttemptCount,
    string State,
    string? LastError);

/// <summary>
/// Segments, Spool and Notices are arrays, so record equality on CloudStatus compares them by
/// reference. Two snapshots with equal content in freshly built arrays compare unequal.
/// </summary>
public sealed record CloudStatus(
    CloudConnectionSettings Settings,
    CloudSpeedRecommendation Speed,
    CloudRecordingSegment[] Segments,
    CloudQueueStatus Queue,
    CloudSpoolEntry[] Spool,
    bool Paired,
    string? ServerUrl,
    CloudNotice[] Notices);

public sealed record CloudNotice(
    string Id,
    string Severity,
    string Message,
    DateTime OccurredAt);

/// <summary>
/// DeviceCode is the only optional field and defaults to null.
/// </summary>
public sealed record CloudOwner(string InstallationId, string Email, DateTime PairedAt, string? DeviceCode = null);

public sealed record CloudAccountLoginRequest(string ServerUrl, string Email, string Password);

/// <summary>
/// Camera usage is three separate counts with no check that RemainingCameras equals IncludedCameras
/// minus UsedCameras; 8, 3 and 5 would match, but nothing enforces it. PlanId and ActiveCameraCount
/// are nullable.
/// </summary>
public sealed record CloudPlan(
    string? PlanId,
    string Name,
    int IncludedCameras,
    int UsedCameras,
    int RemainingCameras,
    int RetentionDays,
    int MaxBitrateKbps,
    int? ActiveCameraCount,
    ulong RetentionCapacityBytes,
    ulong RetentionUsedBytes,
    ulong EstimatedDailyBytes,
    ulong UploadQuotaBytes,
    int UploadCarryoverDays,
    string Mode);

public sealed record CloudCameraUsage(
    string Name,
    string? Model,
    double PeakMbps,
    ulong RetentionUsedBytes,
    ulong UploadUsedBytes,
    string Mode);

/// <summary>
/// A null CameraId is allowed. Nothing here enforces From before To, and each keeps or drops its Z
/// suffix in JSON according to its Kind.
/// </summary>
public sealed record ExportRequest(Guid? CameraId, DateTime From, DateTime To, string FileName);

public sealed record UsbEvent(string DevicePath, string FileSystem, ulong SizeBytes, string EventKind);

/// <summary>
/// SizeBytes is a long here, while ExportDestination and UsbPartition use ulong for byte counts.
/// </summary>
public sealed record ExportJob(
    string Id,
    string State,
    int ProgressPercent,
    string? FilePath,
    string? Error,
    long SizeBytes,
    string? DestinationId);

/// <summary>
/// Path, Host, Username and Domain are nullable while Port and the byte counts are not, so an entry
/// without a port carries 0.
/// </summary>
public sealed record ExportDestination(
    string Id,
    string Kind,
    string Name,
    string? Path,
    string? Host,
    int Port,
    string? Username,
    string? Domain,
    ulong CapacityBytes,
    ulong AvailableBytes,
    bool Removable);

public sealed record UsbPartition(
    string DevicePath,
    string FileSystem,
    string Format,
    ulong SizeBytes,
    ulong AvailableBytes);

/// <summary>
/// RulesJson defaults to "{}" and is a string, so rules are serialized as escaped JSON text inside
/// a string, not as a nested object.
/// </summary>
public sealed record MelbeliaSettings(bool Enabled, string RulesJson = "{}");

/// <summary>
/// Writes and bytes are counted per minute and reconnects and drops per hour, all as ulong.
/// LastWriteUnixMs is a long. The five trailing parameters default to 0 or null.
/// </summary>
public sealed record CameraRecordingStats(
    Guid CameraId,
    ulong WritesPerMinute,
    ulong BytesPerMinute,
    ulong ReconnectsPerHour,
    ulong DroppedPerHour,
    long LastWriteUnixMs,
    string State,
    string FailureReason,
    double ActualFps = 0,
    double VideoKbps = 0,
    double AudioKbps = 0,
    Guid? ControlStorageId = null,
    Guid? RecordingStorageId = null);

public sealed record CameraDeviceInfo(
    Guid CameraId,
    string? Brand,
    string? Model,
    string? Firmware,
    string? DeviceId,
    string? HardwareId,
    string Protocol,
    int OnvifProfileCount);

public sealed record CatalogBrand(string Id, string Name);

public sealed record CatalogModel(string Id, string BrandId, string Name);

public sealed record CameraOrientation(string Mode, int ViewerRotationDegrees, bool FlipVideo);

/// <summary>
/// Codec is an int while SubCodec and AudioCodec are strings, so they serialize as a number and as
/// strings. Ten parameters are optional. RtspTemplate and SourceEndpoint default to the empty
/// string but SnapshotUrl to null, so an unset value looks different across them.
/// </summary>
public sealed record CameraStreamInfo(
    Guid Id,
    string Name,
    string MainRtsp,
    string SubRtsp,
    int Width,
    int Height,
    int Codec,
    string? SubCodec = null,
    int FrameRate = 0,
    bool PtzSupported = false,
    bool AudioSupported = false,
    string RtspTemplate = "",
    string? SnapshotUrl = null,
    string SourceEndpoint = "",
    CameraOrientation? Orientation = null,
    int Bitrate = 0,
    string? AudioCodec = null);

/// <summary>
/// Streams is the only required field. RecordStream, DisplayStream and Error default to null.
/// </summary>
public sealed record CameraStreamsResponse(
    CameraStreamInfo[] Streams,
    string? RecordStream = null,
    string? DisplayStream = null,
    string? Error = null);

/// <summary>
/// Only Address and Port are required. The method, catalog names, ONVIF credentials and stream
/// choices all default to null.
/// </summary>
public sealed record CameraStreamsRequest(
    string Address,
    int Port,
    string? Method = null,
    string? Brand = null,
    string? Model = null,
    string? OnvifUsername = null,
    string? OnvifPassword = null,
    string? RecordStream = null,
    string? DisplayStream = null);

public sealed record CameraPtzInfo(bool Supported, string Protocol);

/// <summary>
/// Pan, Tilt and Zoom default to 0 and Milliseconds to null. A body naming only pan gets 0 for the
/// other two. No range is enforced on the doubles here.
/// </summary>
public sealed record CameraPtzMove(
    double Pan = 0,
    double Tilt = 0,
    double Zoom = 0,
    int? Milliseconds = null);

public sealed record CameraPtzPreset(string Id, string Name);

public sealed record CameraPtzPresetRequest(string Name);

public sealed record CameraAudioInfo(
    bool Supported,
    bool Enabled,
    string Codec,
    string RecordPath,
    string ViewerPath,
    string Reason);

/// <summary>
/// The two license flags are plain bools while the matching Actual…Available fields are bool?. A
/// definite license value can therefore sit beside a null actual availability.
/// </summary>
public sealed record AnalyticsStatus(
    bool Enabled,
    bool FaceFullLicense,
    bool TrackingFullLicense,
    bool? ActualFaceRecognitionAvailable,
    bool? ActualPersonTrackingAvailable,
    string State,
    string Message,
    bool UpdatesPaused,
    bool BackgroundProcessingPaused,
    string LifetimeRule);

public sealed record AnalyticsFrameEvidence(
    long TimestampMs,
    string Reference,
    string Label,
    string Kind);

/// <summary>
/// Playback is nullable while Evidence is a required array. An event without frames needs an empty
/// array to round-trip as [] rather than null.
/// </summary>
public sealed record AnalyticsEventDetail(
    string? Description,
    string? Reason,
    AnalyticsEventPlayback? Playback,
    AnalyticsFrameEvidence[] Evidence);

public sealed record AnalyticsEventPlayback(
    DateTime StartsAt,
    DateTime EndsAt,
    DateTime RecordedNow);

/// <summary>
/// Embedding is a string and Quality a float. Source defaults to "agent" and CameraId to null, so
/// samples built without them get those values.
/// </summary>
public sealed record AnalyticsFaceSample(
    string CropReference,
    string Embedding,
    long TimestampMs,
    float Quality,
    string Source = "agent",
    string? CameraId = null);

public sealed record AnalyticsPerson(
    Guid Id,
    string Name,
    bool Babycare,
    string Summary,
    int EnrolledSampleCount,
    DateTime UpdatedAt);

/// <summary>
/// Embedding is optional and defaults to null, so a person can be created from Name and Babycare
/// alone.
/// </summary>
public sealed record AnalyticsPersonRequest(
    string Name,
    bool Babycare,
    string? Embedding = null);

public sealed record AnalyticsEnrollRequest(
    string? CameraId,
    AnalyticsFaceSample[] Samples);

/// <summary>
/// ExitedAt is nullable while EnteredAt is not, so a row can carry an entry with no exit.
/// </summary>
public sealed record AttendanceRow(
    Guid PersonId,
    string PersonName,
    string? CameraId,
    DateTime EnteredAt,
    DateTime? ExitedAt,
    string Evidence,
    string Aggregator);

/// <summary>
/// CameraIds is a nullable array, so null and an empty array are distinct JSON values, null versus
/// [].
/// </summary>
public sealed record AnalyticsChannelsRequest(Guid[]? CameraIds);

public sealed record CloudPairingResponse(string ChallengeId, bool Paired, string Message);

/// <summary>
/// Every parameter has a default, so new AlertSettings() and an empty JSON object give the same
/// values. Enabled is true, the six flags from PowerFailure to WaterLeakageCutoff are true,
/// DiskFreeWarningPercent is 10 and MailRateSeconds is 300. Every other flag, including
/// FeedPrivacyTempOff and HumanAlarm, is false.
/// </summary>
public sealed record AlertSettings(
    bool Enabled = true,
    bool FeedPrivacyTempOff = false,
    bool PowerFailure = true,
    bool NetworkFailure = true,
    bool RecordingFailure = true,
    bool StorageWarning = true,
    bool PbxSecurity = true,
    bool WaterLeakageCutoff = true,
    int DiskFreeWarningPercent = 10,
    bool Telegram = false,
    string TelegramChatId = "",
    bool Whatsapp = false,
    bool Mail = false,
    long MailRateSeconds = 300,
    bool PushNotification = false,
    bool HumanAlarm = false);

public sealed record AlertHistory(
    Guid Id,
    string Kind,
    string Channel,
    string Body,
    DateTime SentAt);

/// <summary>
/// All three fields default, to false, 30 and true, so an empty body is a complete settings value.
/// </summary>
public sealed record AlarmSettings(
    bool Enabled = false,
    int CountdownSeconds = 30,
    bool SummaryNotification = true);

/// <summary>
/// ArmingDeadline is nullable, so an armed or disarmed state can carry no deadline.
/// </summary>
public sealed record AlarmArmState(
    bool Armed,
    int CountdownSeconds,
    DateTime? ArmingDeadline);

/// <summary>
/// LastEvent is a required AlarmLastEvent, not nullable, so a feed always carries one.
/// </summary>
public sealed record AlarmLiveFeed(
    Guid Id,
    string Name,
    bool Live,
    bool Online,
    bool Sound,
    bool Recording,
    bool Error,
    AlarmLastEvent LastEvent);

public sealed record AlarmArmRequest(bool Arm);
public sealed record AlarmDetectionPlan(Guid[] CameraIds);


/// <summary>
/// Sensitivity is a string defaulting to "Medium", not an enum, so any text deserializes without
/// validation.
/// </summary>
public sealed record MotionSettings(
    bool MotionDetection = false,
    bool VideoLoss = false,
    string Sensitivity = "Medium");

public sealed record NativeMotionStatus(
    bool Available,
    string Mode,
    string Message,
    MotionCamera[] Cameras);

public sealed record MotionCamera(
    Guid Id,
    string Name,
    int Width,
    int Height,
    bool Online,
    bool Recording,
    bool MotionDetection,
    bool VideoLoss,
    string Sensitivity,
    string? LastEvent);

/// <summary>
/// EndsAt is nullable for an event still open. Frames, SourceWidth and SourceHeight default to
/// null.
/// </summary>
public sealed record MotionEvent(
    Guid Id,
    Guid CameraId,
    string Kind,
    DateTime StartsAt,
    DateTime? EndsAt,
    string Sensitivity,
    string Evidence,
    AnalyticsFrameEvidence[]? Frames = null,
    int? SourceWidth = null,
    int? SourceHeight = null);

public sealed record MotionInterval(
    DateTime StartsAt,
    DateTime? EndsAt,
    string Kind);

  /// <summary>
  /// HasToken is a separate bool next to Token, so the two are set independently. LastCheckedAt is
  /// nullable while LastError is not.
  /// </summary>
  public sealed record MelbeliaBot(bool Enabled, string Token, bool HasToken, DateTime? LastCheckedAt, string LastError);

public sealed record MelbeliaSubscriber(string ChatId, string Name, DateTime SubscribedAt);

/// <summary>
/// Dhcp is required. IpAddress, SubnetMask and Gateway are nullable strings, not parsed as
/// addresses here.
/// </summary>
public sealed record NetworkAdapterSettings(string Name, bool Dhcp, string? IpAddress, string? SubnetMask, string? Gateway);

/// <summary>
/// Holds single values (IpAddress, Gateway, DnsServer) beside the plural arrays, with nothing here
/// keeping them consistent. SubnetPrefixLength sits beside the string SubnetMask, as 24 does beside
/// 255.255.255.0.
/// </summary>
public sealed record NetworkAdapterDetails(
    string Name,
    string Kind,
    bool Connected,
    bool Up,
    string? MacAddress,
    string Mode,
    string? IpAddress,
    string? SubnetMask,
    string? Gateway,
    string? DnsServer,
    long? Speed,
    bool CanEdit,
    string? Message,
    string[]? IpAddresses,
    string[]? Gateways,
    string[]? DnsServers,
    string? AddressSource = null,
    int? SubnetPrefixLength = null);

public sealed record NetworkHostnameRequest(string Hostname);

public sealed record NetworkConfirmRequest(bool Confirm);

/// <summary>
/// HttpPort and HttpsPort are ints here, while PortSettings.Port is a uint.
/// </summary>
public sealed record NetworkExposureSettings(
    bool UpnpAllowed,
    bool PortForwardingEnabled,
    bool ExternalAccessEnabled,
    bool ManualHttpPortForward,
    bool ManualHttpsPortForward,
    int HttpPort,
    int HttpsPort,
    string? ExternalHost);

/// <summary>
/// Target is typed object?, so it is written by its runtime type, which must have metadata in
/// AgentJson or serialization throws NotSupportedException. On read it comes back as a JsonElement.
/// </summary>
public sealed record NetworkPendingChange(
    string Id,
    string Kind,
    object? Target,
    DateTime DeadlineUtc,
    string? ChallengeId,
    string? Intent = null);

/// <summary>
/// Health is optional and defaults to null, unlike the other eight parameters, which have no
/// defaults.
/// </summary>
public sealed record DiscoveryStatus(
    bool Enabled,
    string State,
    string? ServerName,
    DateTime? LastProbeUtc,
    string? LastError,
    string? EffectiveMode,
    string? CoexistenceNote,
    string? Status,
    IReadOnlyList<DiscoveryHealth>? Health = null);

public sealed record DiscoveryHealth(
    string Service,
    string State,
    bool NotificationEnabled,
    DateTime? LastNotifyUtc,
    DateTime? LastUnicastUtc,
    string? Error);

public sealed record UpnpMappingStatus(
    string Name,
    int ExternalPort,
    string Protocol,
    int InternalPort,
    string InternalClient,
    bool Enabled,
    string? Description,
    bool HealthOk,
    string? HealthError,
    DateTime? LastHealthCheckUtc);

/// <summary>
/// Mappings is a required list, while ExternalIp, Error and the status strings are nullable.
/// </summary>
public sealed record UpnpStatus(
    bool Found,
    bool Supported,
    bool UpnpAllowed,
    bool PortForwardingEnabled,
    string? ExternalIp,
    string? Error,
    IReadOnlyList<UpnpMappingStatus> Mappings,
    DateTime? LastSyncUtc,
    string? Status,
    string? ExposureState,
    string? ExposureReason,
    string? DiscoveryMode);

/// <summary>
/// Adapters, Exposure and Upnp are required. Changes, Wifi, WifiProfiles, Routes, Plan and
/// Discovery are nullable, so an absent section is null rather than empty.
/// </summary>
public sealed record NetworkSettingsResponse(
    string Hostname,
    IReadOnlyList<NetworkAdapterDetails> Adapters,
    bool AdapterRestartRequired,
    NetworkPendingChange? PendingChange,
    string? ChallengeId,
    NetworkExposureSettings Exposure,
    UpnpStatus Upnp,
    bool UpnpDiscoverable,
    string? UpnpDiscoveryMessage,
    bool AdaptersTooMany,
    IReadOnlyList<NetworkChange>? Changes,
    IReadOnlyList<NetworkWifiStatus>? Wifi,
    IReadOnlyList<NetworkWifiProfile>? WifiProfiles,
    IReadOnlyList<NetworkRoute>? Routes,
    NetworkPlan? Plan,
    DiscoveryStatus? Discovery);

public sealed record NetworkPlan(
    string Username,
    string Hostname,
    string Adapters);

/// <summary>
/// Private defaults to false. Username and Password are nullable.
/// </summary>
public sealed record NetworkWifiProfile(
    string Name,
    string Ssid,
    string? Username,
    string? Password,
    bool Private = false);

public sealed record NetworkChange(string Id, string Kind, string Summary);

/// <summary>
/// Both ids default to null. As the value type of Dictionary&lt;Guid, CameraStorageAssignment&gt;,
/// its Guid keys are written as property-name strings that the camelCase policy leaves unchanged.
/// </summary>
public sealed record CameraStorageAssignment(
    Guid? ControlStorageId = null,
    Guid? RecordingStorageId = null);

/// <summary>
/// SizeBytes and CapacityBytes are separate fields, and UsedBytes defaults to 0 when omitted.
/// </summary>
public sealed record RecordingDisk(
    Guid Id,
    string DeviceId,
    string DevicePath,
    string Name,
    string Model,
    string Transport,
    string FileSystem,
    ulong SizeBytes,
    ulong CapacityBytes,
    ulong AvailableBytes,
    bool Healthy,
    string Status,
    string Role,
    string MountPath,
    ulong UsedBytes = 0);

/// <summary>
/// Three timestamps and a nullable TimeAdjustmentMs travel together. Nothing here derives one from
/// another.
/// </summary>
public sealed record StorageIncident(
    DateTime OccurredAt,
    DateTime DeviceOccurredAt,
    DateTime ReceivedAt,
    long? TimeAdjustmentMs,
    string Kind,
    string Message,
    Guid? StorageId,
    Guid? CameraId);

/// <summary>
/// Incidents is a required array. HasMore, Limit and Offset are independent fields with no checks
/// between them.
/// </summary>
public sealed record StorageIncidentPage(
    StorageIncident[] Incidents,
    bool HasMore,
    int Limit,
    int Offset);

/// <summary>
/// Configured ids sit beside the effective ones (ConfiguredControlId with EffectiveControlId,
/// ConfiguredRecordingId with RecordingDiskId), so the two can differ. Most counters are nullable
/// ulong, so unreported figures are null rather than 0. The last four parameters default to null or
/// the empty string.
/// </summary>
public sealed record CameraStorageStatus(
    Guid CameraId,
    string CameraName,
    Guid? ConfiguredControlId,
    Guid? EffectiveControlId,
    string ControlDevice,
    string ControlState,
    string SplitReason,
    Guid? ConfiguredRecordingId,
    Guid? RecordingDiskId,
    string RecordingDevice,
    string RecordingState,
    string RecordingReason,
    ulong BytesWritten,
    ulong RetentionBytes,
    ulong? ControlWriteLatencyMicroseconds,
    ulong? RecordWriteLatencyMicroseconds,
    ulong? TransactAverageMicroseconds,
    double? TransactP95Microseconds,
    double? TransactP99Microseconds,
    ulong? WriteCallbacks,
    ulong? MaximumProbeDelaySeconds,
    ulong? Disconnects,
    ulong? Reconnects,
    ulong? CommandsQueued,
    ulong? CommandsCompleted,
    ulong? SaturatedRerouteAttempts,
    long? LastSuccessfulTimeUtcMs,
    RecordingBlockAllocation[]? RecordingBlocks = null,
    string RecordingSelection = "",
    long? SelectionAtUtcMs = null,
    RecordingAlternateEstimate[]? Alternates = null);

/// <summary>
/// StartUtcMs and EndUtcMs are longs, with no ordering enforced between them.
/// </summary>
public sealed record LostStorageRange(
    Guid CameraId,
    string CameraName,
    long StartUtcMs,
    long EndUtcMs,
    string Source);

/// <summary>
/// ListenerPort is a uint. ActionIntent defaults to "status" when omitted.
/// </summary>
public sealed record StorageLedger(
    int SchemaVersion,
    string BackingModel,
    bool Migrated,
    string? BackupPath,
    bool ListenerEnabled,
    uint ListenerPort,
    bool SecretConfigured,
    bool MigrationInProgress,
    long? LastSuccessMs,
    long? LastFailureMs,
    string ActionIntent = "status");

public sealed record CameraOrderRequest(Guid Id, int Position);

/// <summary>
/// Both flags are nullable and default to null, so a body can carry one without the other.
/// </summary>
public sealed record StartupSettings(
    bool? BlockScreenshots = null,
    bool? ShowUserIds = null);

public sealed record LanguageSetting(string Code);

/// <summary>
/// Port is a uint, so a negative JSON number fails to deserialize instead of wrapping. No upper
/// limit is checked here.
/// </summary>
public sealed record PortSettings(uint Port, bool? Enabled);

public sealed record DevicePorts(
    PortSettings Https,
    PortSettings Discovery,
    PortSettings Rtsp,
    bool SocksRevoked);

/// <summary>
/// DeadlineUtc is required. Enabled, ChallengeId and SocksRevoked are nullable.
/// </summary>
public sealed record PortChange(
    string Listener,
    uint Port,
    bool? Enabled,
    DateTime DeadlineUtc,
    string? ChallengeId,
    bool? SocksRevoked);

public sealed record PortsResponse(
    DevicePorts Ports,
    IReadOnlyList<PortChange>? Changes);

/// <summary>
/// Id and GroupId are two separate Guids. CameraIds defaults to null, so a group built without
/// members is written with cameraIds as null.
/// </summary>
public sealed record CameraGroup(
    Guid Id,
    Guid GroupId,
    string Name,
    int Sort,
    IReadOnlyList<Guid>? CameraIds = null);

public sealed record CameraGroupRequest(Guid? GroupId, string? Name);

public sealed record CameraGroupAssignment(Guid[] CameraIds, Guid GroupId);

/// <summary>
/// Usage figures are doubles and memory and resident sizes are ulong. Available is carried per GPU
/// as well as on GraphicsReport.
/// </summary>
public sealed record GpuInfo(
    string Name,
    string Vendor,
    bool Available,
    string DetectionMethod,
    double DecodeUsagePercent,
    double EncodeUsagePercent,
    double RenderUsagePercent,
    ulong DecodeResidentBytes,
    ulong EncodeResidentBytes,
    ulong RenderResidentBytes,
    ulong DedicatedMemoryBytes,
    ulong SharedMemoryBytes);

public sealed record UiRenderReport(
    bool Available,
    double Requested,
    double Actual,
    double Load,
    string? Owner);

/// <summary>
/// The three load values are separate doubles, LoadFirst to LoadThird, rather than an array.
/// MemoryUsedPercent is carried, not computed, here: 4 GiB used of 16 GiB would read 25 only if
/// whoever builds the record sets it so.
/// </summary>
public sealed record DeviceResources(
    bool Available,
    double CpuUserPercent,
    double CpuSystemPercent,
    double CpuIoWaitPercent,
    double CpuIdlePercent,
    double LoadFirst,
    double LoadSecond,
    double LoadThird,
    ulong MemoryTotalBytes,
    ulong MemoryUsedBytes,
    double MemoryUsedPercent,
    double MemoryBandwidthPercent);

/// <summary>
/// IntervalSeconds is an int beside two required arrays of per-camera and per-disk stats.
/// </summary>
public sealed record SystemUsageSample(
    DateTime CollectedAt,
    int IntervalSeconds,
    CameraRecordingStats[] CameraStats,
    DiskPerformanceStats[] DiskStats);

public sealed record DeviceInfoSnapshot(
    string Product,
    string Version,
    string InstallMode,
    string Platform,
    int CameraCount,
    bool LicenseEnabled,
    GpuInfo[] Gpus);

// Each JsonSerializable attribute makes the System.Text.Json source generator emit metadata for
// that type and the types it reaches, through AgentJson.Default. A shape outside this graph, such
// as T[] when only List<T> is listed, needs its own entry. Under these options, names are
// camelCased on write and read, for example SmbV1 to smbV1. Matching on read is case-sensitive,
// and dictionary keys are not renamed.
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
[JsonSerializable(typeof(GpuInfo))]
[JsonSerializable(typeof(UiRenderReport))]
[JsonSerializable(typeof(DeviceResources))]
[JsonSerializable(typeof(SystemUsageSample))]
[JsonSerializable(typeof(DeviceInfoSnapshot))]
[JsonSerializable(typeof(SavedLiveView))]
[JsonSerializable(typeof(SavedLiveView[]))]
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
[JsonSerializable(typeof(ConnectedPhonesResponse))]
[JsonSerializable(typeof(PhonePairing))]
[JsonSerializable(typeof(PhoneLog[]))]
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
public sealed partial class AgentJson : JsonSerializerContext
{
}
