/*
 * Declares the records that carry requests, replies and status between the device agent and its
 * clients, covering disks, network, cameras, users, recovery, cloud, export, analytics, alarms,
 * motion and ports, and registers them with a source-generated System.Text.Json context. Most
 * types are positional sealed records. Their value equality compares each field, but array and
 * list fields compare by reference. Trailing parameters with defaults let a constructor call or an
 * incoming payload leave those values out. Some records add read-only computed properties that
 * turn status strings into flags or display text. AgentJson at the end names the root types it can
 * serialize without reflection, with camelCase property names.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Under the options in the AgentJson attribute, with no converter on the enum, a DiskJobState is
/// written as its number, from Pending = 0 to Failed = 5, so reordering or inserting members
/// changes what clients receive.
/// </summary>
public enum DiskJobState { Pending, Running, Waiting, Completed, Partial, Failed }

/// <summary>
/// Partitions and StorageKind are optional, defaulting to null and DiskStorageKind.Unknown. A disk
/// built without them reports no partition list at all rather than an empty one. Entries inside
/// Partitions may themselves be null.
/// </summary>
public sealed record DiskInfo(Guid DiskId, string Name, string? Serial, string? Model, string Transport, long CapacityBytes, DiskType Type, DiskUse Use, bool IsValid, bool IsRecording, bool IsSystem, bool IsProtected, IReadOnlyList<string?>? Partitions = null, DiskStorageKind StorageKind = DiskStorageKind.Unknown);

/// <summary>
/// ConfirmFormat travels with the disk selections, so the confirmation applies to the whole batch
/// in this request rather than to each PrepareDiskSelection.
/// </summary>
public sealed record PrepareDisksRequest(PrepareDiskSelection[] Disks, bool ConfirmFormat);
/// <summary>
/// Progress is a plain int and nothing here keeps it within a range. Because Details and Disks are
/// arrays, two statuses with identical contents but separate arrays are not equal under record
/// equality.
/// </summary>
public sealed record DiskJobStatus(string JobId, DiskJobState State, int Progress, string Phase, string[] Details, DiskInfo[] Disks, string? Error);

/// <summary>
/// Username and Password are nullable, so a request can name a server and share without
/// credentials.
/// </summary>
public sealed record NetworkDiskRequest(string Server, string Share, string? Username, string? Password);
public sealed record NetworkDiskTestResult(bool Success, string Status);
/// <summary>
/// Unlike NetworkDiskRequest it has no password field, so a listed network disk exposes server,
/// share and username only. Username and Error are non-nullable here, while the request allows a
/// null username.
/// </summary>
public sealed record NetworkDiskInfo(Guid Id, string Server, string Share, string Username, bool IsRecording, bool IsSystem, DiskAllocationState AllocationState, string Error);
/// <summary>
/// Subnet, speed, duplex, gateway, both DNS entries and Mtu are nullable, so a client must handle
/// each being absent. Mtu is text, not a number.
/// </summary>
public sealed record NetworkInterfaceInfo(string Name, string State, string Address, string? Subnet, string MacAddress, bool IsPrimary, long? SpeedMbps, string? Duplex, string LinkState, bool CanConfigure, string? Gateway, string? Dns1, string? Dns2, string? Mtu);
public sealed record GraphicsReport(GpuProfileStatus Status, UiRenderReport Ui);
public sealed record UiRenderReport(string Mode, string Representative, string[] Cameras);
/// <summary>
/// Bundles per-client counts with one SystemUsageSample, so live and playback counts describe the
/// same moment as the process sample.
/// </summary>
public sealed record DeviceResources(int LiveClients, int PlaybackClients, SystemUsageSample System);
/// <summary>
/// SystemCpuPercent is the only optional field and defaults to null, so a sample without a
/// system-wide CPU figure still builds. The memory fields are raw byte counts next to a separately
/// supplied used percentage, and nothing here checks them against each other.
/// </summary>
public sealed record SystemUsageSample(long Pid, double CpuPercent, long RssBytes, long VmsBytes, int ThreadCount, int ProcessorCount, long SystemMemoryTotalBytes, long SystemMemoryAvailableBytes, double SystemMemoryUsedPercent, double? SystemCpuPercent = null);
/// <summary>
/// Gathers system, network, storage, disks, ledger, graphics, resources and cameras into one
/// snapshot. Only Analytics is optional and defaults to null.
/// </summary>
public sealed record DeviceInfoSnapshot(SystemInfo System, NetworkAdapterDetails[] NetworkCards, StorageSummary Storage, StorageVolumeStatus[] StorageVolumes, DiskInfo[] Disks, StorageLedger Ledger, GraphicsReport Graphics, DeviceResources Resources, CameraInfo[] Cameras, AnalyticsStatus? Analytics = null);
public sealed record GpuInfo(string Name, string Profile, string Driver = "");
public sealed record CameraScanRequest(string Mode, string? Begin, string? End, string[]? DeviceIds = null);
public sealed record ScanPreviewRequest(string Mode, string? Begin, string? End, int Limit, string? Query = null);
public sealed record CameraScanStatus(string State, int Progress, int Discovered, double Speed, string Mode, string? Message);
/// <summary>
/// MaximumDate is required while MinimumDate, From and To are nullable, so a response always states
/// the latest date even when no range or earliest date is known.
/// </summary>
public sealed record SupportLogsResponse(string[] Areas, DateOnly? MinimumDate, DateOnly MaximumDate, DateOnly? From, DateOnly? To, PlaybackSegment[] Entries);
public sealed record LicenseSummary(string Type, DateTimeOffset? ExpiresAt);
/// <summary>
/// The last three fields are optional. LastCleanShutdown defaults to null, PreviousBootEnd to
/// "unknown" and PreviousBootEndConfidence to "none", so a caller that knows nothing about the
/// previous boot still produces explicit text values.
/// </summary>
public sealed record SystemInfo(string Version, DateTimeOffset Time, string Timezone, string NtpServer, string NtpStatus, TimeSpan Uptime, string Host, int Port, int Cameras, LicenseSummary License, DateTimeOffset? LastCleanShutdown = null, string PreviousBootEnd = "unknown", string PreviousBootEndConfidence = "none");
/// <summary>
/// SoftwareClockLineageInvalid defaults to false, so a status built without it reports the clock
/// lineage as valid.
/// </summary>
public sealed record SystemTimeStatus(DateTimeOffset Time, string Timezone, string NtpServer, string NtpStatus, TimeSpan Uptime, bool SoftwareClockLineageInvalid = false);
public sealed record SystemUpdateStatus(string CurrentVersion, string LatestVersion, bool Available, string Channel, DateTimeOffset? CheckedAt, string State);
public sealed record SystemTimeRequest(DateTimeOffset? Time, string? Timezone, string? NtpServer);
public sealed record CompleteSetupRequest(string Username, string Password);
public sealed record LoginRequest(string Username, string Password);
/// <summary>
/// Every field has a default, so an empty request means Reboot false. KeepTemporaryAdmin is a
/// nullable bool, so the receiver can tell null apart from an explicit false.
/// </summary>
public sealed record PowerRequest(bool Reboot = false, bool? KeepTemporaryAdmin = null, string? ConfirmationPassword = null);
/// <summary>
/// ConfirmationPassword is required here, unlike in PowerRequest where it may be left out.
/// </summary>
public sealed record FactoryResetRequest(string ConfirmationPassword, bool? KeepTemporaryAdmin = null);
public sealed record LoginResponse(string Token, DateTimeOffset ExpiresAt);
/// <summary>
/// Session is always present while User may be null, so a logout reply can carry a new session
/// without any user.
/// </summary>
public sealed record LogoutResponse(UserInfo? User, LoginResponse Session);
public sealed record UserInfo(Guid Id, string Username, string Role, DateTimeOffset CreatedAt, UserFeatures Features);
/// <summary>
/// All nine flags default to false, so a UserFeatures created with no arguments grants no feature
/// areas.
/// </summary>
public sealed record UserFeatures(bool Cameras = false, bool Storage = false, bool Network = false, bool System = false, bool Users = false, bool Playback = false, bool LiveView = false, bool Export = false, bool Alarm = false);
public sealed record CreateUserRequest(string Username, string Password, string Role, UserFeatures Features);
/// <summary>
/// Password is the only nullable field, so an update can change name, role and features without
/// supplying a password.
/// </summary>
public sealed record UpdateUserRequest(string Username, string Role, UserFeatures Features, string? Password);
public sealed record ChangePasswordRequest(string CurrentPassword, string NewPassword);
/// <summary>
/// Uses DateTime rather than DateTimeOffset for the issue and expiry times. System.Text.Json writes
/// the DateTime Kind as part of the value, so these should be built with Kind Utc to keep the UTC
/// meaning their names state.
/// </summary>
public sealed record RecoveryChallengeResponse(string UsbVerifier, string CloudNonce, DateTime IssuedAtUtc, DateTime ExpiresAtUtc, string PublicKeyThumbprint, string KeyId);
public sealed record RecoveryResetRequest(string ChallengeResponse);
public sealed record OnlineRecoveryRequest(string Username, string Otp, string NewPassword, string ConfirmPassword);
public sealed record OnlineRecoveryCloudRequest(string Username);
/// <summary>
/// Like RecoveryChallengeResponse, its times are DateTime values whose names mark them as UTC.
/// </summary>
public sealed record OnlineRecoveryCloudResponse(string ChallengeNonce, DateTime IssuedAtUtc, DateTime ExpiresAtUtc);
public sealed record OnlineRecoveryResponse(bool Success, string? Message);
public sealed record ApiMessage(string Status);
/// <summary>
/// A1AdmissionState and A1ExclusionReason default to "Offline" and "CameraOffline". NativeWidth and
/// NativeHeight default to null, so a camera built without them reports no native resolution.
/// </summary>
public sealed record CameraInfo(Guid CameraId, string Name, string Ip, int Port, string Username, string ProtocolPreference, bool IsOnline, bool IsRecording, string RecordingReason, string EffectiveRecordingSource, string StorageState, Guid? AssignedDiskId, string StorageDisplayName, string StorageUnavailableReason, bool IsCloudExcluded, string? Brand, string? Model, CameraOrientation Orientation, string A1AdmissionState = "Offline", string A1ExclusionReason = "CameraOffline", int? NativeWidth = null, int? NativeHeight = null);
/// <summary>
/// Everything after ProtocolPreference is optional. DisableVirtualPtz and IsCloudExcluded default
/// to false, and Orientation defaults to null rather than CameraOrientation.Normal.
/// </summary>
public sealed record AddCameraRequest(string Name, string Ip, int Port, string Username, string? Password, string ProtocolPreference, string? CustomMainPath = null, string? CustomSubPath = null, bool DisableVirtualPtz = false, bool IsCloudExcluded = false, string? Brand = null, string? Model = null, CameraOrientation? Orientation = null);
public sealed record NvrDiscoverRequest(string Ip, int Port, string Username, string? Password);
public sealed record NvrDiscoverResponse(string NvrModel, int TotalChannels, int ImportableChannels, int UsedChannels, NvrChannelInfo[] Channels);
/// <summary>
/// Channels lists the channel numbers to import, and NamePrefix is shared by every imported camera.
/// </summary>
public sealed record NvrImportRequest(string Ip, int Port, string Username, string? Password, string NamePrefix, bool IsCloudExcluded, int[] Channels);
/// <summary>
/// Every field is nullable and none has a default, unlike AddCameraRequest. A C# caller must supply
/// all thirteen positions, passing null for the ones it leaves empty.
/// </summary>
public sealed record UpdateCameraRequest(string? Name, string? Ip, int? Port, string? Username, string? Password, string? ProtocolPreference, bool? DisableVirtualPtz, string? CustomMainPath, string? CustomSubPath, bool? IsCloudExcluded, string? Brand, string? Model, CameraOrientation? Orientation);
/// <summary>
/// Password defaults to null, so a bulk action can be sent with just the camera ids.
/// </summary>
public sealed record BulkCameraRequest(IReadOnlyList<Guid> Ids, string? Password = null);
public sealed record CameraIpRequest(string Ip, int Port);
/// <summary>
/// The prepared network disk list and the system partition list default to null, so a summary may
/// omit them entirely.
/// </summary>
public sealed record StorageSummary(IReadOnlyList<string> Disks, long CapacityBytes, long UsedBytes, double Retention, int Incidents, string Health, string SystemState, IReadOnlyList<NetworkDiskInfo>? PreparedNetworkDisks = null, IReadOnlyList<string?>? SystemPartitions = null);
public sealed record RecordingPolicy(bool AlwaysRecord, long SegmentLengthMinutes, int RetentionDays, string? Schedule);
/// <summary>
/// Source defaults to "Local". CameraId and CameraName are nullable because SupportLogsResponse
/// reuses this record for its Entries, which need not belong to a camera.
/// </summary>
public sealed record PlaybackSegment(Guid? CameraId, string? CameraName, DateOnly Date, DateTimeOffset Start, DateTimeOffset End, string Source = "Local");
/// <summary>
/// PairingRevoked defaults to false, so a settings value built without it reports pairing as
/// intact.
/// </summary>
public sealed record CloudConnectionSettings(string Mode, string Status, string Message, bool PairingRevoked = false);
public sealed record CloudSpeedRecommendation(long AverageUploadBytesPerSecond, long RecordingBytesPerSecond, double? RequiredMbps, string Message, IReadOnlyList<CloudCameraSpeedRecommendation> Cameras);
/// <summary>
/// Reason defaults to an empty string rather than null. The flags below are derived from Status
/// only.
/// </summary>
public sealed record CloudRecordingSegment(string Start, string End, string Status, string Reason = "")
{
    /// <summary>
    /// Each flag is an exact, case-sensitive comparison with one literal, so at most one flag is
    /// true. A status such as "exported" or any unlisted value leaves all six false. These getters
    /// are public, so System.Text.Json also writes them, as isExported and so on, but it cannot
    /// read them back.
    /// </summary>
    public bool IsExported => Status == "Exported";
    public bool IsUploading => Status == "Uploading";
    /// <summary>
    /// IsCloudReady matches the text "CloudComplete", not "CloudReady".
    /// </summary>
    public bool IsCloudReady => Status == "CloudComplete";
    /// <summary>
    /// IsSpooled matches the text "LocalPending", not "Spooled".
    /// </summary>
    public bool IsSpooled => Status == "LocalPending";
    public bool IsLost => Status == "Lost";
    public bool IsPartial => Status == "Partial";
}
/// <summary>
/// Pairs the spool's byte usage and limit with its entries. The same two byte counts also appear
/// directly on CloudStatus.
/// </summary>
public sealed record CloudQueueStatus(long BytesUsed, long BytesLimit, IReadOnlyList<CloudSpoolEntry> Entries);
public sealed record CloudSpoolEntry(Guid CameraId, string Date, string? HourLabel, string State, string? Error);
/// <summary>
/// Everything after QueueBytesLimit defaults to null, so a minimal status needs only the connection
/// state, camera list and queue figures.
/// </summary>
public sealed record CloudStatus(bool Connected, string ConnectionMode, IReadOnlyList<CloudCameraSummary> Cameras, string QueueStatus, long QueueBytesUsed, long QueueBytesLimit, DateTimeOffset? LastUpload = null, string? LastUploadError = null, DateTimeOffset? LastError = null, string? Message = null, CloudOwner? Owner = null, CloudNotice[]? Notices = null);
public sealed record CloudNotice(string Code, string Severity, DateTimeOffset Time, string Title, string Message);
public sealed record CloudOwner(bool LoginRequired = false, string? Email = null, string? Subject = null);
public sealed record CloudAccountLoginRequest(string? Email, string Password);
public sealed record CloudPlan(string State, string? Identity, string Type, string Status, DateTimeOffset? ExpiresAt = null);
public sealed record CloudCameraUsage(Guid CameraId, long RawBytes);
public sealed record ExportRequest(Guid CameraId, DateTimeOffset StartUtc, DateTimeOffset EndUtc, string? DestinationRoot = null);
public sealed record UsbEvent(string Type, string DeviceId, string? SystemPath, string? FileSystem, long SizeBytes, bool ConfirmEject = false);
/// <summary>
/// Progress and the byte counts are nullable, so a job can be reported before its size is known.
/// Volumes defaults to null.
/// </summary>
public sealed record ExportJob(string JobId, string State, int? Progress, long? BytesCopied, long? BytesTotal, string? Destination, string? ErrorCode, string? Detail, IReadOnlyList<string>? Volumes = null)
{
    /// <summary>
    /// Declaring JobId explicitly replaces the property the record would otherwise create for that
    /// parameter. It is initialised from the constructor argument and stays init-only, so with
    /// expressions and deconstruction still use it.
    /// </summary>
    public string JobId { get; init; } = JobId;
}
/// <summary>
/// IsTrimmed, IsReadOnly and SelfImagePresent are plain flags supplied by the sender and are not
/// derived here.
/// </summary>
public sealed record ExportDestination(string DeviceId, string? SystemPath, string? FileSystem, long SizeBytes, bool IsTrimmed, bool IsReadOnly, bool SelfImagePresent)
{
    /// <summary>
    /// Same pattern as ExportJob.JobId: the explicit init-only property takes its value from the
    /// DeviceId constructor parameter.
    /// </summary>
    public string DeviceId { get; init; } = DeviceId;
}
/// <summary>
/// Shares ExportDestination's flags but has a nullable Label in place of SystemPath.
/// </summary>
public sealed record UsbPartition(string DeviceId, string? Label, string? FileSystem, long SizeBytes, bool IsTrimmed, bool IsReadOnly, bool SelfImagePresent)
{
    /// <summary>
    /// Same explicit init-only property, initialised from the DeviceId parameter.
    /// </summary>
    public string DeviceId { get; init; } = DeviceId;
}
/// <summary>
/// Password is nullable next to a separate PasswordConfigured flag, so a reply can report that a
/// password exists while carrying null for the password itself.
/// </summary>
public sealed record MelbeliaSettings(string? Username, string? Password, string ApiBaseUrl, bool BotEnabled, string ActiveBotJid, bool Running, string Message, bool PasswordConfigured, string ConnectionState, bool ConnectionLocked, bool CanDisconnect, bool CanModify);
/// <summary>
/// Both device lists are optional and default to null.
/// </summary>
public sealed record CameraRecordingStats(Guid CameraId, long RecordingBps, long UploadBps, IReadOnlyList<string>? StorageDevices = null, IReadOnlyList<CameraDiskFormatStatus>? RecordingDevices = null);
public sealed record CameraDeviceInfo(Guid CameraId, string? Brand, string? Model, string? Firmware, bool Onvif, string[] Profiles, string[] RtspPaths);
public sealed record CatalogBrand(string Name, int Models);
public sealed record CatalogModel(string Brand, string Model, string[] RtspPaths, string[] ExportPaths, string[] OnvifHints, string? Notes, DateTimeOffset UpdatedAt);
/// <summary>
/// With the AgentJson options, orientations are written as numbers, so Normal is 0 and Rotate180 is
/// 3. Reordering the members changes stored and sent values.
/// </summary>
public enum CameraOrientation { Normal, RotateCw90, RotateCcw90, Rotate180 }
public sealed record CameraStreamInfo(string Profile, string Role, string TransportUrl, string Codec, string GatewayPath);
public sealed record CameraStreamsResponse(Guid CameraId, CameraStreamInfo[] Streams);
public sealed record CameraStreamsRequest(string? Main, string? Sub);
public sealed record CameraPtzInfo(bool VirtualEnabled, bool OnvifAvailable, int VirtualMaxZoom, int OnvifMaxZoom);
public sealed record CameraPtzMove(string Direction, decimal? Pan, decimal? Tilt, decimal? Zoom);
public sealed record CameraPtzPreset(int Id, string? Name);
/// <summary>
/// Defaults are Kind "Onvif", PresetId 1 and no name, so an empty request targets preset 1.
/// </summary>
public sealed record CameraPtzPresetRequest(string Kind = "Onvif", int PresetId = 1, string? Name = null);
/// <summary>
/// Level is a nullable decimal, so an unknown level is null rather than zero.
/// </summary>
public sealed record CameraAudioInfo(bool OnvifAvailable, bool MuteSupported, bool Available, bool AudioPresent, bool Muted, decimal? Level);
/// <summary>
/// Only the first sixteen fields are required. The defaults include State "Disabled", DetectionMode
/// "Background", Mode "Heartbeat", MinConfidence 0.25, Fps 1 and Action "Record". DetectionClasses
/// is text defaulting to "[]", so it travels as a string value and not as a JSON array.
/// ActuallyEnabled defaults to false independently of Enabled, so both must be set for a status
/// that reports itself as enabled.
/// </summary>
public sealed record AnalyticsStatus(Guid CameraId, bool Enabled, string? Provider, string? Runtime, string? Model, string? ModelVersion, bool ModelInstalled, string? ModelSource, string? ModelSha256, long? ModelBytes, long? ModelExpected, double? Progress, string? PipelineImage, string? Device, int? NpuMinCapability, string? LastEvent, string State = "Disabled", string? Reason = null, string? HardwareError = null, bool ActuallyEnabled = false, DateTimeOffset? DisabledAt = null, string? DisabledUntil = null, string DetectionMode = "Background", int DetectionModeVersion = 0, string? DetectionModeBy = null, DateTimeOffset? DetectionModeAt = null, string Mode = "Heartbeat", string? EffectiveMode = null, string DetectionClasses = "[]", double MinConfidence = 0.25, int ChangeThreshold = 0, int Fps = 1, string Action = "Record", IReadOnlyDictionary<string, string>? Environment = null, IReadOnlyDictionary<string, string>? EffectiveEnvironment = null, DateTimeOffset? LastEventAt = null, string? ReanalysisState = null, string? HardwareLastError = null, double CurrentInferenceMs = 0, double SessionP95InferenceMs = 0, long DetectedCount = 0, string? InputResolution = null, string? CurrentFps = null, string? Provenance = null, int FaceCount = 0, string? RecognitionProvider = null, string? RecognitionState = null, string? RecognitionDevice = null, string? RecognitionRuntime = null, int RecognitionFaces = 0, double AttendanceConfidence = 0, int AttendanceStabilityFrames = 0, double AttendanceMinSeconds = 0, bool GpuMenuBlocked = false, IReadOnlyList<AnalyticsFaceSample>? RecentFaces = null);
public sealed record AnalyticsFrameEvidence(string Role, string Method, string DevicePath, string? Sha256, string? ContentType, long? Bytes, int? Width, int? Height, DateTimeOffset? VideoTime, DateTimeOffset CapturedAt);
/// <summary>
/// Beyond the first fourteen fields everything is optional. Counters and scores default to 0, text
/// and times to null, while AttendanceSyncVersion defaults to 1. Box and Embedding are lists, so
/// record equality compares them by reference.
/// </summary>
public sealed record AnalyticsEventDetail(string Id, Guid CameraId, string Kind, string Label, double Confidence, DateTimeOffset StartedAt, DateTimeOffset? EndedAt, string? Thumbnail, int? Person, string? RelativeModel, string? DetectionClasses, IReadOnlyList<double>? Box, string? AttributionSource, DateTimeOffset PublishedAt, string? Status = null, string? Reason = null, string? RetairStatus = null, string? RetairReason = null, string? SelectedPersonName = null, string? SelectedPersonEmployeeNo = null, string? SelectedPersonDepartment = null, double SelectedConfidence = 0, int CandidatesChecked = 0, string? ModelVersion = null, string? AlarmAt = null, string? RecordedAt = null, string? ImportedAt = null, string? Metadata = null, IReadOnlyList<double>? Embedding = null, double EmbeddingQuality = 0, string? EmbeddingCreatedAt = null, AnalyticsFrameEvidence? AlarmFrame = null, AnalyticsFrameEvidence? RecordedFrame = null, AnalyticsEventPlayback? Playback = null, Guid? AttendanceEventId = null, string? AttendanceMatchRuleVersion = null, double AttendanceMatchScore = 0, string? AttendanceEmployeeNoSnapshot = null, string? AttendanceNameSnapshot = null, string? AttendanceDepartmentSnapshot = null, string? AttendanceSyncState = null, int AttendanceAttempts = 0, DateTimeOffset? AttendanceNextRetryAt = null, string? AttendanceLastError = null, DateTimeOffset? AttendanceSyncedAt = null, int AttendanceSyncVersion = 1);
public sealed record AnalyticsEventPlayback(Guid CameraId, DateTimeOffset Start, DateTimeOffset? End, int? Milliseconds, string Status, string Reason);
/// <summary>
/// Day is a DateTimeOffset, not a DateOnly, so its offset and time of day are part of the value and
/// of equality.
/// </summary>
public sealed record AnalyticsFaceSample(string Id, Guid CameraId, Guid DiskId, DateTimeOffset Day, string FilePath, string Source, bool Operational, int RetainedCount, double Confidence, DateTimeOffset CreatedAt);
/// <summary>
/// EnrollmentCount defaults to 1 and EmployeeNoOrigin to "Manual", so a person built without them
/// reads as one manual enrollment. FutureOnly defaults to false and ActivationDate to null.
/// </summary>
public sealed record AnalyticsPerson(string Id, string Name, string KindHint, IReadOnlyList<double> Embedding, double QualityScore, string Enrollment, bool AttendanceEligible, DateTimeOffset CreatedAt, string? ModelVersion = null, int RawWidth = 0, int RawHeight = 0, int CropWidth = 0, int CropHeight = 0, int EnrollmentCount = 1, DateOnly? ActivationDate = null, Guid? EnrollmentBatchId = null, bool FutureOnly = false, string? Photo640Url = null, string? PhotoFullUrl = null, string? PreviewUrl = null, string? EmployeeNo = null, string? Department = null, string EmployeeNoOrigin = "Manual");
/// <summary>
/// Image is a single string, while AnalyticsEnrollRequest below takes an array of images.
/// </summary>
public sealed record AnalyticsPersonRequest(string Name, string KindHint, IReadOnlyList<double> Embedding, double QualityScore, string Enrollment, string Image);
public sealed record AnalyticsEnrollRequest(string[] Images, string? EmployeeNo = null, string? Department = null);
/// <summary>
/// FirstSeen and LastSeen are strings, not time values, so ordering them depends on how the sender
/// formats them.
/// </summary>
public sealed record AttendanceRow(Guid PersonId, string Kind, string FirstSeen, string LastSeen, int Events, double AverageConfidence, string? IdHash, string? FirstCamera, string? LastCamera, string? FirstThumbnail, string? LastThumbnail);
public sealed record AnalyticsChannelsRequest(Guid[] CameraIds);
/// <summary>
/// Box is required and non-nullable, even though the detail record allows a null box. Every flag
/// after EventId defaults to false and every optional value to null.
/// </summary>
public sealed record AnalyticsEvent(string Kind, Guid CameraId, string Model, string Label, double Confidence, DateTimeOffset? StartedAt, DateTimeOffset? EndedAt, DateTimeOffset TimestampUtc, int? Person, string? Snapshot, string? Thumbnail, IReadOnlyList<double> Box, string? EventId = null, string? DetectionClasses = null, bool Historical = false, string? RelativeModel = null, bool AttendanceEligible = false, bool AttendanceDuplicate = false, string? IdHash = null, double? Score = null, double? Quality = null, DateTimeOffset? FrameAt = null, DateTimeOffset? FrameCapturedAt = null, string? FrameInputSource = null, string? ModelVersion = null, int? ModelInputWidth = null, int? ModelInputHeight = null, string? AttributionSource = null);
/// <summary>
/// The qualified name Device.Contracts resolves inside this namespace to Gallenia.Device.Contracts.
/// DeviceIdentityResponse is not listed in AgentJson on its own but is reached through this record.
/// </summary>
public sealed record CloudPairingResponse(CloudStatus Status, Device.Contracts.DeviceIdentityResponse Identity);
/// <summary>
/// ReminderIntervalMinutes is the only numeric setting, and nothing here bounds it.
/// </summary>
public sealed record AlertSettings(bool Notifications, bool Buzzer, bool LowDisk, bool Health, bool Updates, bool Retention, bool System, bool Analytics, int ReminderIntervalMinutes);
public sealed record AlertHistory(string Message, DateTimeOffset At);
/// <summary>
/// The bell duration, repeat count and interval are plain ints in seconds and counts, with no
/// limits kept by this record.
/// </summary>
public sealed record AlarmSettings(string Mode, string LastSchedule, bool StartupGraceComplete, int BellMaximumDurationSeconds, int BellRepeatCount, int BellIntervalSeconds);
/// <summary>
/// The five schedule fields default to null, so a state changed manually can omit all schedule
/// details.
/// </summary>
public sealed record AlarmArmState(bool Armed, string Reason, DateTimeOffset ChangedAt, bool StartupGraceComplete, bool NightTransitionPending, Guid? ScheduleId = null, string? ScheduleDisplayName = null, DateTimeOffset? ScheduleWindowStart = null, DateTimeOffset? NextWindowStart = null, DateTimeOffset? NextWindowEnd = null);
/// <summary>
/// Missed is carried next to the delivered events, so a client can tell how many events it did not
/// receive.
/// </summary>
public sealed record AlarmLiveFeed(Guid CameraId, AnalyticsEvent[] Events, int Missed);
public sealed record AlarmArmRequest(bool Armed);
/// <summary>
/// CollapseReason is typed as a nullable DayOfWeek, so it names a weekday or is null. Configured
/// and Saved are lists of ints with no meaning enforced here.
/// </summary>
public sealed record AlarmDetectionPlan(DateTimeOffset Start, DateTimeOffset End, bool CrossesDay, bool Collapsed, DayOfWeek? CollapseReason, IReadOnlyList<int> Configured, IReadOnlyList<int> Saved, IReadOnlyList<FileMotionStatus> Videos);
public sealed record MotionSettings(bool Enabled, string Mode, string ArmingMode, string NightText, string DayText, string Ignored, string[] CameraIds, int Interval, int IdleSeconds, int HeartbeatGrace);
public sealed record NativeMotionStatus(bool Running, int Intervals, int Pixels, int Width, int Height, long LastUnixMs);
public sealed record MotionCamera(Guid Id, string Name);
/// <summary>
/// StartMs and EndMs are millisecond longs, and AssessedIntervals defaults to 0.
/// </summary>
public sealed record MotionEvent(string Camera, Guid CameraId, long StartMs, long EndMs, int Intervals, int Pixels, double Pixelau, double Intervalau, int AssessedIntervals = 0);
public sealed record MotionInterval(int Start, int End, double Pixelau, double Intervalau);
public sealed record MelbeliaBot(string Jid, string Label);
/// <summary>
/// RecordingText defaults to null, so a subscriber built without it has no recording text settings.
/// </summary>
public sealed record MelbeliaSubscriber(string Jid, string? Label, RecordingTextSettings? RecordingText = null);

public sealed record NetworkAdapterSettings(bool WifiEnabled, string RoamThreshold, string Sensitivity, string RecoveryMode, bool HostnameEnabled, string Hostname);

/// <summary>
/// Only the first nine fields are required. ControlState defaults to "Dhcp", Settings to "{}",
/// Error to an empty string and ApplyRequired to false. The computed properties below branch on
/// ControlState, Wifi, Link and Ip.
/// </summary>
public sealed record NetworkAdapterDetails(string Name, bool Link, bool Wifi, string? Mac, string? Ip, int? MaximumSpeed, string? Duplex, bool Profile, string Recovery, string? Health = null, string? HealthMessage = null, string? HealthChecked = null, string? Connected = null, string? DesiredIp = null, string ControlState = "Dhcp", string Settings = "{}", string Error = "", bool ApplyRequired = false)
{
    public string? IpEditor => ControlState is "Dhcp" && Ip is not null ? $"{Ip}/{Network.Prefix(Ip)}" : Settings;
    public string IpDisplay => ControlState is "Dhcp" ? Ip is { Length: > 0 } cachedIp ? $"{cachedIp} lease" : "No address" : DesiredIp is { Length: > 0 } desired ? $"{desired} declared" : "Saving...";
    /// <summary>
    /// Wifi is checked first, so a Wi-Fi adapter reads "Wi-Fi" whatever Link says. A cabled adapter
    /// without link reads "No cable". A MaximumSpeed of 1000 gives "Cable 1000 Mbps", while null or
    /// 0 gives plain "Cable".
    /// </summary>
    public string LinkDisplay => Wifi ? "Wi-Fi" : !Link ? "No cable" : MaximumSpeed is > 0 ? $"Cable {MaximumSpeed} Mbps" : "Cable";
    public string PowerDisplay => Wifi ? "Wi-Fi" : Link ? "Link" : "No link";
    /// <summary>
    /// Wi-Fi adapters can never be disabled. The substring checks are ordinal and case-sensitive,
    /// so a ControlState containing "Rollback" or "Review" blocks disabling, but "rollback" in
    /// lower case would not.
    /// </summary>
    public bool CanDisable => !Wifi && !ControlState.Contains("Rollback", StringComparison.Ordinal) && !ControlState.Contains("Review", StringComparison.Ordinal);
    /// <summary>
    /// True exactly when IpEditor is non-null, so in practice it is false only when the fallback
    /// Settings value is null.
    /// </summary>
    public bool CanApply => IpEditor is not null;
    /// <summary>
    /// The four flags below are not primary constructor parameters and default to false. A sender
    /// has to set them with an object initialiser or with an expression.
    /// </summary>
    public bool SaveRequired { get; init; }
    public bool DhcpLockRequired { get; init; }
    public bool DestructiveConfirmationRequired { get; init; }
    public bool PlanConfirmationOnly { get; init; }
    /// <summary>
    /// Unlike CanDisable it ignores "Review" states but also refuses while DhcpLockRequired is set.
    /// Like CanDisable, it is always false for Wi-Fi.
    /// </summary>
    public bool CanSave => !Wifi && !DhcpLockRequired && !ControlState.Contains("Rollback", StringComparison.Ordinal);

    /// <summary>
    /// The nested conditional always yields a value. A Wi-Fi adapter reads "Connected" with a
    /// profile and "Open" without one, and a cabled adapter reads "Healthy" with link and "No
    /// cable" without.
    /// </summary>
    public string? State => Wifi ? Profile ? "Connected" : "Open" : Link ? "Healthy" : "No cable";
}
public sealed record NetworkHostnameRequest(bool Enabled, string? Hostname);
public sealed record NetworkConfirmRequest(string ConfirmationId, string ChallengeId, string Response);
/// <summary>
/// Every field is optional except Advanced, so a partial settings change can leave the others null.
/// </summary>
public sealed record NetworkExposureSettings(string? Internet, string? Notifications, int? Threshold, bool Advanced);
public sealed record NetworkPendingChange(string Kind, string Id);
/// <summary>
/// DhcpServer is the only field with a default (null), and RetryAfter is a nullable time, so there
/// may be no pending retry.
/// </summary>
public sealed record DiscoveryStatus(string State, string? Server, string Source, DateTimeOffset? LastSuccess, DateTimeOffset? RetryAfter, string? Error, string? Adapter, string? PreservedDns1, string? Message, string? DhcpServer = null);
public sealed record DiscoveryHealth(string Host, string Source, string State, int Milliseconds, string Nameserver, string? Answer, string? Error, DateTimeOffset? LastSuccess, string? AdapterState = null);
/// <summary>
/// Error and State drive the two computed properties. Error is non-nullable here, and an empty
/// string counts as no error.
/// </summary>
public sealed record UpnpMappingStatus(string Name, int Port, string State, string Error, DateTimeOffset? LastError)
{
    /// <summary>
    /// A non-empty Error always wins. Otherwise "Active" gives null and any other state is shown as
    /// its own text, so state "Failed" with empty Error gives "Failed".
    /// </summary>
    public string? Detail => Error is { Length: > 0 } error ? error : State is "Active" ? null : State;

    /// <summary>
    /// Exact, case-sensitive matching maps the three known states to CSS-style class names. Every
    /// other value, including null and "Unavailable", falls to "unavailable".
    /// </summary>
    public string DetailClass => State switch
    {
        "TentativeRetry" => "tentative",
        "Failed" => "failed",
        "Active" => "active",
        _ => "unavailable"
    };
}
/// <summary>
/// Global defaults to "Master off", and LastChange, ConfirmationError and Server default to null.
/// Mobile and Rtsp are required mapping statuses.
/// </summary>
public sealed record UpnpStatus(bool Available, bool External, string? ExternalAddress, string? Gateway, UpnpMappingStatus Mobile, UpnpMappingStatus Rtsp, string Message, DateTimeOffset? LastCheck, string Global = "Master off", DateTimeOffset? LastChange = null, string? ConfirmationError = null, string? Server = null);
public sealed record NetworkSettingsResponse(DiscoveryStatus Discovery, UpnpStatus Upnp, string LanId, NetworkHealth Health);
public sealed record NetworkWifiStatus(bool Connected, string? Ssid, string? Bssid, int? FrequencyMhz, string? Band, int? Channel, int? Signal);
public sealed record NetworkWifiNetwork(string Ssid, int Signal, string Security, bool Saved, bool Connected, bool AutoConnect, int Priority);
public sealed record NetworkWifiScanResponse(NetworkWifiNetwork[] Networks);
public sealed record NetworkWifiConnectRequest(string Ssid, string? Password);
public sealed record NetworkRolesRequest(string Camera, string LanServices);
public sealed record NetworkRoute(string Destination, string? Prefix, string? Gateway, string Interface, int Metric, bool Default);
public sealed record NetworkRoutesRequest(NetworkRoute[] Routes, bool Api, bool Cloud, bool Api6 = false);
/// <summary>
/// ChallengeId and Summary default to null. Confirmation and ConfirmationRequired are separate
/// flags, and nothing here ties them together.
/// </summary>
public sealed record NetworkPlan(string[] Changes, bool Warning, bool Confirmation, bool ConfirmationRequired, string? ConfirmationId, string? SwitchId, string Message, string? ChallengeId = null, string? Summary = null);
public sealed record NetworkWifiProfile(string Name, bool AutoConnect, int Priority, bool Open);
public sealed record NetworkChange(string Area, string Subject, string ChangedAt);
/// <summary>
/// DesiredHash defaults to an empty string, and DesiredGeneration is a plain int with no ordering
/// rule kept here.
/// </summary>
public sealed record CameraStorageAssignment(Guid StorageDeviceId, DateTimeOffset ChangedAt, string ChangedBy, int DesiredGeneration, string DesiredHash = "");
public sealed record RecordingDisk(Guid StorageDeviceId, int Position, string State, string Path, bool Protected, DateTimeOffset ChangedAt, string ChangedBy, int DesiredGeneration, string AppliedPath);
public sealed record StorageIncident(int Id, Guid CameraId, string State, string EventType, string EventCode, DateTimeOffset OccurredAt, string Message);
/// <summary>
/// HasPrevious and HasNext are supplied by the sender and not computed from Total, Limit and
/// Offset, so they must be kept consistent by whoever builds the page.
/// </summary>
public sealed record StorageIncidentPage(StorageIncident[] Items, int Total, int Limit, int Offset, bool HasPrevious, bool HasNext);
/// <summary>
/// Everything after State is optional. Ids and times default to null, flags to false and counters
/// to 0. LostRanges and ActiveRecordingDisks are arrays, so equality between two statuses compares
/// them by reference.
/// </summary>
public sealed record CameraStorageStatus(Guid CameraId, string State, Guid? AssignedDiskId = null, string? SelectedDiskName = null, string? MissingSelectedDiskName = null, string? ReservationState = null, string? AsyncState = null, string? UnavailableReason = null, Guid? EffectiveRecordingDiskId = null, string? EffectiveSource = null, bool UploadSeekable = false, long RecordingBytesPerSecond = 0, long UploadBytesPerSecond = 0, DateTimeOffset? OldestCoverageUtc = null, DateOnly? OldestCoverageLocalDate = null, bool RetentionComplete = false, bool CoverageDetectonComplete = false, LostStorageRange[]? LostRanges = null, DateTimeOffset? RecordingLowSince = null, DateTimeOffset? UploadLowSince = null, RecordingDisk[]? ActiveRecordingDisks = null, string? RedundancyState = null, DateTimeOffset? CoverageFirstSeenUtc = null, DateTimeOffset? CoverageUpdatedUtc = null, DateOnly? CoverageLocalDate = null, bool CoverageComplete = false, int CoverageIntervalCount = 0, int CoverageHashPrefixSize = 0, long CoverageTotalBytes = 0);
/// <summary>
/// Start and end are tick counts held as longs. FirstSeenUtc records when the gap was first
/// observed, separately from the range itself.
/// </summary>
public sealed record LostStorageRange(long StartTicks, long EndTicks, string Reason, DateTimeOffset FirstSeenUtc);
/// <summary>
/// A sealed record can only derive from another record, so StorageLedger extends the record
/// DiskAssignmentState with its owner, class, state, path, mount flag and error.
/// </summary>
public sealed record StorageLedger(Guid Owner, string Class, string State, string Path, bool Mounted, string? Error) : DiskAssignmentState;
/// <summary>
/// MainViewCameraId is a nullable int, while CameraIds are Guids.
/// </summary>
public sealed record CameraOrderRequest(Guid[] CameraIds, int? MainViewCameraId);
public sealed record StartupSettings(LanguageSetting Language, PortSettings Ports);
/// <summary>
/// Locked defaults to false, so a language setting built with just a value can still be changed.
/// </summary>
public sealed record LanguageSetting(string Value, bool Locked = false);
/// <summary>
/// Has exactly the same fields as PortsResponse below, yet the two are distinct types. They produce
/// the same JSON shape, but values of one never compare equal to values of the other.
/// </summary>
public sealed record PortSettings(DevicePorts Current, DevicePorts Configured, PortChange[] Plan, bool Confirmable, string[] ConfirmationChallenges);
/// <summary>
/// Holds the HTTP, RTSP and mobile port numbers. Current and Configured are separate instances, so
/// a pending change shows up as a difference between them.
/// </summary>
public sealed record DevicePorts(int Http, int Rtsp, int Mobile);
public sealed record PortChange(string Service, int Current, int Configured, string Message);
/// <summary>
/// Same field list as PortSettings. A change to one shape has to be made to the other if both are
/// to stay matching on the wire.
/// </summary>
public sealed record PortsResponse(DevicePorts Current, DevicePorts Configured, PortChange[] Plan, bool Confirmable, string[] ConfirmationChallenges);

/// <summary>
/// SortOrder is an int supplied by the sender, and nothing here keeps it unique or contiguous.
/// </summary>
public sealed record CameraGroup(Guid Id, string Name, int SortOrder, IReadOnlyList<Guid> CameraIds);
public sealed record CameraGroupRequest(string Name);
public sealed record CameraGroupAssignment(Guid[] GroupIds);

// The naming policy turns each property into camelCase, so CameraId becomes "cameraId", and
// computed getters such as IsExported are written too. Only the listed roots and the types
// reachable from their properties get generated metadata. A new record used directly as a request
// or reply body needs its own attribute here. A record reached only as a field, such as DiskInfo
// inside DiskJobStatus, is covered through its parent. Lists and arrays are separate roots, which
// is why several types appear both as T[] and as List<T>.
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
