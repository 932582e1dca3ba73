/*
 * Defines the request, response and status shapes exchanged with the device agent as sealed
 * positional records, plus a System.Text.Json source-generation context that holds their
 * serialization metadata. Each record is built whole through its constructor and then only read.
 * Nothing here validates a value or ties one record to another, except where one record nests
 * inside another. AgentJson writes every property name in camel case. It generates metadata only
 * for the types listed on it and the types their members reach, so a new contract type needs an
 * entry there unless a listed type already reaches it.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// One physical disk as reported to a client. IsSystem and IsClean are independent flags that
/// nothing here keeps consistent. SummaryLine and IoHealth are free strings. Only
/// List&lt;DiskInfo&gt; is registered on AgentJson, so this record gets its metadata by being
/// reached through that list.
/// </summary>
public sealed record DiskInfo(int DiskNumber, string Model, string SerialNumber, long SizeBytes, bool IsSystem, bool IsClean, string FileSystem, string SummaryLine, string IoHealth);
/// <summary>
/// All four members are nullable, so a client may send any subset. After parsing, an omitted key
/// and an explicit null both arrive as null. Disks are named here by string IDs, while DiskInfo and
/// DiskIdentity use the integer DiskNumber.
/// </summary>
public sealed record PrepareDisksRequest(IReadOnlyList<string>? SystemDiskIds, IReadOnlyList<string>? RetentionPoolDiskIds, IReadOnlyList<string>? RecordingPoolDiskIds, NetworkDiskRequest? NetworkDisk);
public sealed record DiskIdentity(int DiskNumber, string SerialNumber, string Model);
/// <summary>
/// Snapshot of a disk job. IsComplete and Error are separate members, so a finished job can still
/// carry a null Error. RebootRequired and RestartAgent are reported beside State as their own
/// flags.
/// </summary>
public sealed record DiskJobStatus(string State, string Stage, int ProgressPercent, string Message, bool RebootRequired, bool RestartAgent, bool IsComplete, string? Error);

/// <summary>
/// ShareKind and HostNamespace are optional constructor parameters. System.Text.Json fills an
/// omitted optional parameter with its declared default, so a body without these keys still parses,
/// with both set to null.
/// </summary>
public sealed record NetworkDiskRequest(string MountName, string ShareUri, string Username, string Password, string? ShareKind = null, string? HostNamespace = null);
/// <summary>
/// Ok and Writable are separate flags, so a share can be reported reachable but not writable.
/// ConnectTimedOut marks that failure case on its own.
/// </summary>
public sealed record NetworkDiskTestResult(bool Ok, bool Writable, bool ConnectTimedOut, long FreeBytes, long TotalBytes, string Message);
/// <summary>
/// The last three members have defaults. JSON lacking them parses to ShareKind null,
/// CredentialSource null and ActiveShareConnections 0.
/// </summary>
public sealed record NetworkDiskInfo(string Id, string MountName, string Root, string ShareUri, string Username, bool SharedWithDevice, string Status, string? LastError, long TotalBytes, long FreeBytes, long RecordingBytes, DateTimeOffset? BackupCompletedAt, string? ShareKind = null, string? CredentialSource = null, int ActiveShareConnections = 0);
/// <summary>
/// Only Name is required. An entry parsed from an object holding just a name gets an empty
/// MacAddress and Kind, every flag false, and zero for link speed and both bit rates. Because the
/// text defaults are empty strings rather than null, a missing MAC address reads as "".
/// </summary>
public sealed record NetworkInterfaceInfo(string Name, string? IPv4Address, string? FriendlyName = null, string? InterfaceDescription = null, string MacAddress = "", bool IsUp = false, bool IsOnline = false, bool HasIpv4 = false, bool IsLoopback = false, string Kind = "", int LinkSpeedMbps = 0, long ReceiveBitsPerSecond = 0, long TransmitBitsPerSecond = 0);

/// <summary>
/// Stage and Message come with Ok in either outcome. RtspUrl, Manufacturer and Model are optional
/// and parse as null when absent.
/// </summary>
public sealed record CameraTestResult(bool Ok, string Stage, string Message, string? RtspUrl = null, string? Manufacturer = null, string? Model = null);

/// <summary>
/// IncludeOnvif and IncludeRtsp default to true, so an empty JSON object parses with both flags on.
/// TargetHosts stays null unless sent, and a null list is distinct from an empty one.
/// </summary>
public sealed record CameraScanRequest(string? SourceDescription = null, IReadOnlyList<string>? TargetHosts = null, bool IncludeOnvif = true, bool IncludeRtsp = true);

/// <summary>
/// Reuses AddCameraRequest and NvrDiscoverRequest, so each preview item carries the same fields,
/// credentials included, as the add and discover contracts. Either list may be null.
/// </summary>
public sealed record ScanPreviewRequest(IReadOnlyList<AddCameraRequest>? Cameras = null, IReadOnlyList<NvrDiscoverRequest>? Nvrs = null);

/// <summary>
/// Carries only the name, content type and byte size of a logs file, not its contents.
/// </summary>
public sealed record SupportLogsResponse(string Filename, string ContentType, long SizeBytes);
/// <summary>
/// GpuInfo and UiRenderReport are reached through these two lists, and each is also registered on
/// AgentJson on its own.
/// </summary>
public sealed record GraphicsReport(IReadOnlyList<GpuInfo> Gpus, IReadOnlyList<UiRenderReport> UiRenderers);
/// <summary>
/// ProgressPercent and the CurrentStep/TotalSteps pair are separate int members that nothing here
/// keeps consistent or bounds to 0–100. EstimatedRemainingSeconds, LastAddedOrUpdatedCameraId and
/// Error are nullable, so a status may omit them. IsComplete is its own flag rather than being
/// derived from State.
/// </summary>
public sealed record CameraScanStatus(
    string State,
    string Stage,
    int ProgressPercent,
    int CurrentStep,
    int TotalSteps,
    int AddedOrUpdatedCount,
    string Message,
    long? EstimatedRemainingSeconds,
    Guid? LastAddedOrUpdatedCameraId,
    string? Error,
    bool IsComplete);

/// <summary>
/// ExpiresAt is nullable, so a license without an end instant is representable. SystemCode and
/// Status are required strings.
/// </summary>
public sealed record LicenseSummary(string? CustomerName, string? Edition, DateTimeOffset? ExpiresAt, int MaxCameras, string SystemCode, string Status);

/// <summary>
/// Most pairing and cloud fields are nullable strings. The last four members have defaults, so JSON
/// without them parses with Version and Model null and with CameraCount and MaxCameras 0.
/// ActivatedAt is required, while LastSeenAt may be null.
/// </summary>
public sealed record SystemInfo(
    string Hostname,
    string Platform,
    string AgentVersion,
    long UptimeSeconds,
    string EncodingMode,
    DateTimeOffset ActivatedAt,
    DateTimeOffset? LastSeenAt,
    string? RemoteAccessCode,
    string? PairingCode,
    string? PairingCodeShortUrl,
    string? CloudPairingCode,
    string? CloudPairingCodeUrl,
    string? CloudConnectionState,
    string? CloudEndpointId,
    string? CloudPairingError,
    string? Version = null,
    string? Model = null,
    int CameraCount = 0,
    int MaxCameras = 0);
/// <summary>
/// SystemTime is a string rather than a DateTimeOffset, so its format is whatever the producer
/// writes. AvailableTimeZones carries the choices together with the current TimeZoneId.
/// </summary>
public sealed record SystemTimeStatus(string SystemTime, string TimeZoneId, string TimeZoneDisplayName, bool AutomaticTimeZoneEnabled, IReadOnlyList<TimeZoneChoice> AvailableTimeZones);
public sealed record SystemUpdateStatus(bool Preflight);

/// <summary>
/// ClientTime is an optional DateTimeOffset. System.Text.Json reads and writes it as an ISO 8601
/// string that keeps the sender's offset.
/// </summary>
public sealed record SystemTimeRequest(string TimeZoneId, DateTimeOffset? ClientTime, bool AutomaticTimeZone);
public sealed record CompleteSetupRequest(string AccountUser, string AccountPassword);
/// <summary>
/// Code defaults to null, so a login body with only a username and password parses.
/// </summary>
public sealed record LoginRequest(string Username, string Password, string? Code = null);
public sealed record PowerRequest(bool Restart);
/// <summary>
/// All three members are nullable, so the record parses whichever of them a client supplies.
/// </summary>
public sealed record FactoryResetRequest(string? RecoveryCode, string? RecoveryAnswer, string? ConfirmationText);

/// <summary>
/// ExpiresAt is an absolute instant with an offset, not a duration.
/// </summary>
public sealed record LoginResponse(string Token, DateTimeOffset ExpiresAt);
public sealed record LogoutResponse(bool RevokeDevice);

/// <summary>
/// Features defaults to null, so a user serialized without it carries "features": null rather than
/// one of the UserFeatures presets.
/// </summary>
public sealed record UserInfo(Guid Id, string Username, string Role, bool Enabled, bool TotpEnabled, UserFeatures? Features = null);
/// <summary>
/// Five independent on/off flags. Record value equality compares all five, so two instances with
/// the same flags are equal.
/// </summary>
public sealed record UserFeatures(bool Analytics, bool Attendance, bool Cloud, bool Export, bool Alerts)
{
    /// <summary>
    /// All and Unrestricted are each built once by the static initializer, and every read returns
    /// that same instance. Both hold five true flags, so record equality treats them as equal even
    /// though they are distinct objects.
    /// </summary>
    public static UserFeatures All { get; } = new(true, true, true, true, true);
    public static UserFeatures Unrestricted { get; } = new(true, true, true, true, true);
    /// <summary>
    /// Five false flags. Like the other presets, it is shared, and because records are immutable it
    /// cannot be altered through any reference.
    /// </summary>
    public static UserFeatures None { get; } = new(false, false, false, false, false);
}
/// <summary>
/// Features is optional and defaults to null when the key is absent.
/// </summary>
public sealed record CreateUserRequest(string Username, string Password, string Role, UserFeatures? Features = null);
/// <summary>
/// Password and Features default to null. After parsing, an omitted key and an explicit null are
/// indistinguishable. Enabled and Role are always required.
/// </summary>
public sealed record UpdateUserRequest(bool Enabled, string Role, string? Password = null, UserFeatures? Features = null);
public sealed record ChangePasswordRequest(string CurrentPassword, string NewPassword);
/// <summary>
/// Returns the stored question for a username. RecoveryResetRequest sends that username back with
/// an answer and a new password.
/// </summary>
public sealed record RecoveryChallengeResponse(string Username, string Question);
public sealed record RecoveryResetRequest(string Username, string Answer, string NewPassword);
public sealed record OnlineRecoveryRequest(string? CloudEmail);
/// <summary>
/// Email, Password and DeviceId are all nullable. The response pairs a Session string with the
/// account's CloudOwner entries.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(string? Email, string? Password, string? DeviceId);
public sealed record OnlineRecoveryCloudResponse(string Session, string Email, IReadOnlyList<CloudOwner> Owners);
/// <summary>
/// SingleUseToken defaults to null, so a pending or message-only reply omits it without failing to
/// parse.
/// </summary>
public sealed record OnlineRecoveryResponse(bool Pending, string Message, string? SingleUseToken = null);

public sealed record ApiMessage(string Message);

/// <summary>
/// Unlike AddCameraRequest, this record has no username or password members. LiveStreamMode
/// defaults to Auto when the key is absent.
/// </summary>
public sealed record CameraInfo(Guid Id, string DisplayName, string RtspUrl, bool RecordingEnabled, LiveStreamMode LiveStreamMode = LiveStreamMode.Auto, string? Manufacturer = null, string? Model = null);
/// <summary>
/// RecordingEnabled defaults to true, so a new camera sent without that key parses as recording.
/// </summary>
public sealed record AddCameraRequest(string DisplayName, string RtspUrl, string Username, string Password, bool RecordingEnabled = true, string? Manufacturer = null, string? Model = null);
public sealed record NvrDiscoverRequest(string HostAddress, string Username, string Password, string? Manufacturer = null, string? Model = null);
/// <summary>
/// NvrId is nullable, so a discovery result can list streams before any recorder ID exists.
/// NvrImportRequest needs a non-null NvrId.
/// </summary>
public sealed record NvrDiscoverResponse(Guid? NvrId, string? DisplayName, string HostAddress, IReadOnlyList<UnmanagedRtspStream> Streams);
/// <summary>
/// Paths selects streams by string path. RecordingEnabled defaults to true for every imported
/// stream.
/// </summary>
public sealed record NvrImportRequest(Guid NvrId, IReadOnlyList<string> Paths, bool RecordingEnabled = true);
/// <summary>
/// Every member is optional and null by default, so a request can carry any subset of camera
/// fields. After parsing, an absent key and an explicit null both give null.
/// </summary>
public sealed record UpdateCameraRequest(string? DisplayName = null, string? RtspUrl = null, string? Username = null, string? Password = null, bool? RecordingEnabled = null, string? Manufacturer = null, string? Model = null, LiveStreamMode? LiveStreamMode = null);
/// <summary>
/// RecordingEnabled is nullable, so a bulk request may name cameras without giving a recording
/// value.
/// </summary>
public sealed record BulkCameraRequest(IReadOnlyList<Guid> CameraIds, bool? RecordingEnabled = null);
public sealed record CameraIpRequest(string IpAddress);

/// <summary>
/// Byte counts are longs. OldestRecordingAt and LastOfflineCopyCompletedAt are null when there is
/// nothing to report.
/// </summary>
public sealed record StorageSummary(long TotalBytes, long FreeBytes, long RecordingBytes, DateTimeOffset? OldestRecordingAt, DateTimeOffset? LastOfflineCopyCompletedAt, int ActiveUsbJobCount);
public sealed record RecordingPolicy(int RetentionDays);

/// <summary>
/// CrossDiskSplitSeconds defaults to 0 and SourceKind to null, so older payloads without them still
/// parse. IsCrossDisk is its own flag, separate from the split value.
/// </summary>
public sealed record PlaybackSegment(DateTimeOffset Start, DateTimeOffset End, string ContainerFormat, string ContainerCodec, bool IsCrossDisk, long CrossDiskSplitSeconds = 0, string? SourceKind = null);

/// <summary>
/// Every member after AllowStorageWarnings has a default. A settings object holding only the first
/// six keys parses with soft streaming on, a 20 Mbps cap with the automatic limit on, 1280×720 at
/// 12 fps and 2500 kbps, metering off with an 80 percent warning, billing day 1, and every counter
/// 0.
/// </summary>
public sealed record CloudConnectionSettings(string? EndpointId, string? State, bool SendOnlyWhenOffline, bool AllowMotionEvents, bool AllowConnectionEvents, bool AllowStorageWarnings, bool SoftStreamEnabled = true, int MaxUploadMbps = 20, bool AutomaticUploadLimit = true, int SoftStreamWidth = 1280, int SoftStreamHeight = 720, int SoftStreamFramesPerSecond = 12, int SoftStreamMaxKilobitsPerSecond = 2500, bool MeteredDataLimitEnabled = false, int MeteredDataLimitGb = 0, int MeteredDataWarningPercent = 80, int MeteredBillingCycleDay = 1, long MeteredUsageTrackedMonth = 0, long MeteredUsageBytes = 0, long EgressBytes = 0, long ActiveTransferBytes = 0, bool ActiveTransferToCloud = false);
/// <summary>
/// The resolution, frame rate and bitrate defaults match the soft-stream defaults in
/// CloudConnectionSettings: 1280×720, 12 fps, 2500 kbps.
/// </summary>
public sealed record CloudSpeedRecommendation(int DownloadMbps, int UploadMbps, int RecommendedUploadLimitMbps, IReadOnlyList<string> UsageConfidenceMessages, int ResolutionWidth = 1280, int ResolutionHeight = 720, int FramesPerSecond = 12, int MaxKilobitsPerSecond = 2500);
public sealed record CloudRecordingSegment(Guid Id, Guid CameraId, string CameraName, DateTimeOffset Start, DateTimeOffset End, DateTimeOffset UploadedAt, int RetentionDays);
/// <summary>
/// NextAttemptInSeconds is a long count. LastError is null when no error is set.
/// </summary>
public sealed record CloudQueueStatus(int Pending, int Completed, int Failed, int MaxQueueItems, long NextAttemptInSeconds, string? LastError);
public sealed record CloudSpoolEntry(int AgeHours, int CountUploaded, int CountPending, int CountFailed);
/// <summary>
/// Nests a full CloudConnectionSettings, so every default there also applies here. History is an
/// array of CloudSpoolEntry, each holding counts for one age in hours.
/// </summary>
public sealed record CloudStatus(CloudConnectionSettings Settings, bool IsConnected, DateTimeOffset? LastUploadedAtUtc, string? LastError, string? PublicDeviceIp, string? StunObservedIp, int StunLatencyMs, bool IsStunReachable, CloudSpoolEntry[] History);
public sealed record CloudNotice(string Code, string Message);
public sealed record CloudOwner(string OwnerId, string LicenseCode);
public sealed record CloudAccountLoginRequest(string Email, string Password);
/// <summary>
/// Price is a decimal, which System.Text.Json writes as a JSON number without the rounding a double
/// could add.
/// </summary>
public sealed record CloudPlan(string Code, string Name, int StorageGb, int RetentionDays, int MaxCameras, decimal Price, string Currency, string Interval, string ExportPriority);
public sealed record CloudCameraUsage(Guid CameraId, string CameraName, int OfflineWarningHours, int RecordingRetentionDays);

/// <summary>
/// RangeStart and RangeEnd are separate instants, and nothing here requires the start to come
/// first. SelectedUserId defaults to null.
/// </summary>
public sealed record ExportRequest(Guid CameraId, string PartitionDeviceId, DateTimeOffset RangeStart, DateTimeOffset RangeEnd, Guid? SelectedUserId = null);
public sealed record UsbEvent(string DriveLetter, string VolumeLabel, int DiskNumber, string SerialNumber, string PartitionDeviceId, bool EligibleState);
/// <summary>
/// ProgressPercent is stored alongside FilesCopied and TotalFiles, not computed from them.
/// CompletedAt and Error stay null until set.
/// </summary>
public sealed record ExportJob(Guid JobId, Guid CameraId, DateTimeOffset RangeStart, DateTimeOffset RangeEnd, string PartitionDeviceId, string State, int ProgressPercent, int FilesCopied, int TotalFiles, DateTimeOffset CreatedAt, DateTimeOffset? CompletedAt, string? Error);
/// <summary>
/// AutoExportEligible is a plain flag carried with the drive's free and total bytes.
/// </summary>
public sealed record ExportDestination(string DriveLetter, string VolumeLabel, string PartitionDeviceId, long FreeBytes, long TotalBytes, bool AutoExportEligible);
public sealed record UsbPartition(string DriveLetter, string VolumeLabel, int DiskNumber, string SerialNumber, string PartitionDeviceId, long FreeBytes, long TotalBytes);

/// <summary>
/// State, BotUsername, BrokerAddress and DisconnectReason are all nullable, so a device that has
/// not adopted a bot still serializes.
/// </summary>
public sealed record MelbeliaSettings(bool Adopted, bool Connected, string? State, string? BotUsername, string? BrokerAddress, string? DisconnectReason);

public sealed record CameraRecordingStats(Guid CameraId, long RecordingBytes, DateTimeOffset? NewestRecordingAt, int ActiveSegmentCount);
/// <summary>
/// All numeric members are nullable, so values a camera does not report serialize as null rather
/// than 0. Only VideoCodec and Container are required.
/// </summary>
public sealed record CameraDeviceInfo(string VideoCodec, string Container, int? Width, int? Height, double? FramesPerSecond, long? BitRateBps, string? AudioCodec, int? AudioSampleRateHz, int? AudioChannels, string? DeviceModel, string? SoftwareVersion, string? HardwareVersion);

/// <summary>
/// Count is reported per brand. CatalogModel carries only a code and a name.
/// </summary>
public sealed record CatalogBrand(string Code, string Name, int Count);
public sealed record CatalogModel(string Code, string Name);

public sealed record CameraOrientation(bool FlipHorizontal, bool FlipVertical);

/// <summary>
/// Kind defaults to "Video" when absent. BytesPerSecond is a required long.
/// </summary>
public sealed record CameraStreamInfo(string Name, string Url, string? Resolution, long BytesPerSecond, string Kind = "Video");
/// <summary>
/// The selection is held as URL strings in SelectedUrls, separate from the AllStreams entries.
/// CameraStreamsRequest sends back the same kind of URL list.
/// </summary>
public sealed record CameraStreamsResponse(IReadOnlyList<CameraStreamInfo> AllStreams, IReadOnlyList<string> SelectedUrls);
public sealed record CameraStreamsRequest(IReadOnlyList<string>? SelectedUrls);

/// <summary>
/// Supported is separate from the four capability flags. Message accompanies the result in every
/// case.
/// </summary>
public sealed record CameraPtzInfo(bool Supported, string? Protocol, bool HasPan, bool HasTilt, bool HasZoom, bool HasPresets, string Message);
/// <summary>
/// All three axes default to 0, so an empty body parses as a move of 0 pan, 0 tilt and 0 zoom.
/// </summary>
public sealed record CameraPtzMove(double Pan = 0, double Tilt = 0, double Zoom = 0);
public sealed record CameraPtzPreset(string Token, string Name);
public sealed record CameraPtzPresetRequest(string Name);

/// <summary>
/// Codec, sample rate and channel count are nullable, so a camera without audio still serializes
/// with Supported and Enabled set.
/// </summary>
public sealed record CameraAudioInfo(bool Supported, bool Enabled, string? Codec, int? SampleRateHz, int? Channels, string Message);

public sealed record AnalyticsStatus(bool PluginConnected, string PluginMessage, bool FrameGrabberAvailable, string FrameGrabberMessage, int TrackedFaceCount, int KnownPeopleCount, long LongestWaitSeconds, int PeopleInScene);
/// <summary>
/// The image travels as a Base64 string inside the JSON. HasImage is a separate flag, so an empty
/// string and a missing image are both representable.
/// </summary>
public sealed record AnalyticsFrameEvidence(string ContentType, string ImageBase64, int CropWidth, int CropHeight, bool HasImage);
/// <summary>
/// Start and end appear twice, once as a number and once as an ISO string, and all four are
/// nullable. Nothing here keeps each pair consistent.
/// </summary>
public sealed record AnalyticsEventDetail(Guid Id, long? TrackId, string? FaceId, string? RosterName, string? RosterEmployeeId, int? Confidence, long? StartTimestampUs, string? StartTimestampIso, long? EndTimestampUs, string? EndTimestampIso, long? DurationSeconds, AnalyticsFrameEvidence? Evidence);
public sealed record AnalyticsPerson(Guid Id, string FullName, string? EmployeeId, int SampleCount, DateTimeOffset? WarmupUntil, bool AttendanceEnabled, bool FaceMatchEnabled, bool ObjectEventsEnabled, DateTimeOffset? UpdatedAt);
/// <summary>
/// The three enable flags are nullable and default to null, so a request may change the name
/// without sending any of them.
/// </summary>
public sealed record AnalyticsPersonRequest(string FullName, string? EmployeeId, bool? AttendanceEnabled = null, bool? FaceMatchEnabled = null, bool? ObjectEventsEnabled = null);
public sealed record AnalyticsEnrollRequest(string ContentType, string ImageBase64);

public sealed record AnalyticsFaceSample(long TimestampUs, string ImageData);

/// <summary>
/// LocalDate is a string, not a date type. Faces and IsLiveToday default to null, so rows without
/// them still parse.
/// </summary>
public sealed record AttendanceRow(Guid PersonId, string FullName, string? LocalDate, DateTimeOffset EnteredAt, DateTimeOffset ExitedAt, string? EntryImageBase64, string? ExitImageBase64, bool IsComplete, AnalyticsFaceSample[]? Faces = null, bool? IsLiveToday = null);
/// <summary>
/// TimezoneOffsetMinutes is a nullable double, so both fractional offsets and an absent value can
/// be represented.
/// </summary>
public sealed record AnalyticsChannelsRequest(string[] X, string[] Y, double? TimezoneOffsetMinutes);

/// <summary>
/// ObjectType and ObjecType are distinct members, so the camel-case policy writes them as two
/// separate keys, "objectType" and "objecType". Every member after RoiLabel defaults to null.
/// </summary>
public sealed record AnalyticsEvent(Guid Id, string EventName, long StartTimestampUs, long EndTimestampUs, double Score, Guid CameraId, string RoiLabel, string? ObjectType = null, long? TimestampUs = null, long? DurationUs = null, string? ObjecType = null, double? Confidence = null, long? EvidenceStartTimestampUs = null);
public sealed record CloudPairingResponse(bool Pending, string Message);
/// <summary>
/// EncryptedPassword is a byte array, which System.Text.Json writes as one Base64 string.
/// ToAddresses is a single string rather than a list.
/// </summary>
public sealed record AlertSettings(string? SmtpHost, int? SmtpPort, string? Encryption, string? Username, byte[]? EncryptedPassword, string? FromAddress, string? ToAddresses);
public sealed record AlertHistory(Guid Id, string Channel, string State, string Message, DateTimeOffset Timestamp);

/// <summary>
/// Sources is a string-keyed dictionary. The camel-case policy renames properties but not
/// dictionary keys, so the source names keep their exact spelling in JSON.
/// </summary>
public sealed record AlarmSettings(bool Enabled, bool NotifyOnUpdate, System.Collections.Generic.Dictionary<string, VmsGatewayApiWebsite.Agent.Integration.AlarmSourceConfig>? Sources);
/// <summary>
/// Has the same two members as AlarmArmRequest, but they are distinct types, and records of
/// different types never compare equal.
/// </summary>
public sealed record AlarmArmState(bool Armed, string? Note);
public sealed record AlarmLiveFeed(System.Guid CameraId, string RtspUrl);
public sealed record AlarmArmRequest(bool Armed, string? Note);

/// <summary>
/// Bundles motion settings, the full cloud settings, and the camera list into one object, so
/// serializing a plan repeats all of CloudConnectionSettings.
/// </summary>
public sealed record AlarmDetectionPlan(MotionSettings MotionSettings, CloudConnectionSettings CloudSettings, IReadOnlyList<MotionCamera> MotionCameras);

/* Motion detection */
public sealed record MotionSettings(bool Enabled, int Sensitivity, int GridSize, bool ScaledGridDimensions);
/// <summary>
/// ActiveEvents defaults to null, so a status without an event list still parses.
/// </summary>
public sealed record NativeMotionStatus(bool PluginConnected, string PluginMessage, int TrackedFaceCount, int LongestPresenceSeconds, int PeopleInScene, IReadOnlyList<AnalyticsEvent>? ActiveEvents = null);
public sealed record MotionCamera(System.Guid Id, string DisplayName, string RtspUrl, bool RecordingEnabled);
/// <summary>
/// CameraId here is a string, while MotionCamera.Id is a Guid. EndedAt is null while an event has
/// no end.
/// </summary>
public sealed record MotionEvent(string CameraId, string CameraName, System.DateTimeOffset StartedAt, System.DateTimeOffset? EndedAt, bool Uploaded);
public sealed record MotionInterval(System.DateTimeOffset StartedAt, System.DateTimeOffset EndedAt);

/* Melbelia */
public sealed record MelbeliaBot(string Username, string BrokerAddress);
/// <summary>
/// Each notification category is a constructor parameter. The marketing flag declared in the body
/// is not.
/// </summary>
public sealed record MelbeliaSubscriber(string SubscriberId, string Name, string? CreatedBy, bool ReceiveSoftwareUpdateNotifications, bool ReceiveEnterpriseNotifications, bool ReceiveMotionDetectionNotifications, bool ReceiveTamperingNotifications, bool ReceiveConnectionStatusNotifications, bool ReceiveStorageFullNotifications, System.DateTimeOffset CreatedAt, System.DateTimeOffset UpdatedAt) {
    /// <summary>
    /// Copied once from ReceiveEnterpriseNotifications when the record is constructed. A
    /// with-expression that changes only the enterprise flag keeps the old value here. It is
    /// written to JSON, but on reading System.Text.Json binds only constructor parameters, so it is
    /// always re-derived from the enterprise flag.
    /// </summary>
    public bool ReceiveMarketingNotifications { get; } = ReceiveEnterpriseNotifications;
}

/* Network adapters */
public sealed record NetworkAdapterSettings(string AdapterName, string Mode, string? StaticIpAddress, string? Gateway, string? PreferredDns, string? AlternateDns, string? Hostname);
/// <summary>
/// InterfaceIndex is an unsigned int that may be null. Mode and the address fields are nullable
/// strings.
/// </summary>
public sealed record NetworkAdapterDetails(string AdapterName, bool Enabled, System.Nullable<System.UInt32> InterfaceIndex, string RecommendedType, string? FriendlyName, string? HardwareDescription, string? MacAddress, bool NetworkActive, string? Mode, string? StaticIpAddress, string? SubnetMask, string? Gateway, string? PreferredDns, string? AlternateDns, bool IsCurrentMode);
public sealed record NetworkHostnameRequest(string Hostname);
/// <summary>
/// PendingId is nullable. NetworkPendingChange stores SavedAt and ExpiresAt as strings, not as
/// DateTimeOffset.
/// </summary>
public sealed record NetworkConfirmRequest(string? PendingId);
public sealed record NetworkExposureSettings(bool WanAccessRequested, string RecommendedMode, IReadOnlyList<UpnpMappingStatus> Mappings);
public sealed record NetworkPendingChange(string Id, string SavedAt, string ExpiresAt);
/// <summary>
/// NtpResponderRunning, NtpAvailable and MdnsAvailable appear here and again inside Health. Nothing
/// in these records keeps the two copies in agreement.
/// </summary>
public sealed record DiscoveryStatus(
    bool Enabled,
    string State,
    string Message,
    bool NtpResponderRunning,
    bool NtpAvailable,
    bool MdnsAvailable,
    DiscoveryHealth Health);
/// <summary>
/// NtpPermissionErrorCode is a nullable unsigned 16-bit value, serialized as a JSON number or null.
/// </summary>
public sealed record DiscoveryHealth(
    string State,
    string Message,
    IReadOnlyList<DiscoveryNotice> Notices,
    bool NtpResponderRunning,
    bool NtpAvailable,
    System.Nullable<System.UInt16> NtpPermissionErrorCode,
    bool MdnsAvailable);
/// <summary>
/// Ports are ints and State is a free string. The same mapping list type appears in exposure
/// settings, UPnP status and each NetworkChange.
/// </summary>
public sealed record UpnpMappingStatus(string ExternalAddress, int ExternalPort, int InternalPort, string Protocol, string State, string Message);
public sealed record UpnpStatus(IReadOnlyList<UpnpMappingStatus> Mappings);
/// <summary>
/// Aggregates adapters, exposure, pending changes, discovery, UPnP and Wi-Fi into one response.
/// NetworkPlan embeds it as Current.
/// </summary>
public sealed record NetworkSettingsResponse(IReadOnlyList<NetworkAdapterDetails> Adapters, NetworkExposureSettings Exposure, IReadOnlyList<NetworkPendingChange> PendingChanges, DiscoveryStatus Discovery, UpnpStatus Upnp, NetworkWifiStatus Wifi);
public sealed record NetworkWifiStatus(bool Supported, bool AdapterPresent, string? AdapterName, bool RadioOn, bool Connecting, bool Connected, string? ConnectedSsid, string? Message);
/// <summary>
/// SignalPercent is an int, and nothing here bounds it.
/// </summary>
public sealed record NetworkWifiNetwork(string Ssid, int SignalPercent, bool EncryptionEnabled, bool Connected, bool Known);
public sealed record NetworkWifiScanResponse(IReadOnlyList<NetworkWifiNetwork> Networks);
/// <summary>
/// Password is nullable, so connecting to an open network sends only the SSID.
/// </summary>
public sealed record NetworkWifiConnectRequest(string Ssid, string? Password);
public sealed record NetworkRolesRequest(string Nic1, string Nic2);
public sealed record NetworkRoute(string Cidr, string Interface);
public sealed record NetworkRoutesRequest(IReadOnlyList<NetworkRoute> Routes);
/// <summary>
/// Holds the current settings snapshot next to the requested changes, with RequestedJson kept as
/// raw text. WifiProfile and Adapters default to null.
/// </summary>
public sealed record NetworkPlan(NetworkRolesRequest? Roles, NetworkExposureSettings? Exposure, NetworkRoutesRequest? Routes, NetworkSettingsResponse Current, string RequestedJson, NetworkExposureSettings? GrandfatheredExposure, IReadOnlyList<NetworkChange> Changes, NetworkWifiProfile? WifiProfile = null, IReadOnlyList<NetworkAdapterSettings>? Adapters = null);
public sealed record NetworkWifiProfile(string? Ssid, string AuthenticationName, string EncryptionName, string SecretPayloadHex);
/// <summary>
/// Each change carries its own question, warning text and button labels, together with the raw
/// RequestedJson it refers to.
/// </summary>
public sealed record NetworkChange(string ChangeId, string Question, string? WarningText, string AcceptButtonText, string CancelButtonText, string RequestedJson, IReadOnlyList<UpnpMappingStatus> Mappings);

/// <summary>
/// Retention scope and disk are nullable, while PrimaryScope is required.
/// </summary>
public sealed record CameraStorageAssignment(Guid CameraId, string PrimaryScope, string? PrimaryDiskId, string? RetentionScope, string? RetentionDiskId);
/// <summary>
/// Free and reserved space are given as double gigabyte values, unlike the byte counts used
/// elsewhere.
/// </summary>
public sealed record RecordingDisk(string DiskId, string MountName, string? Root, string Role, double FreeGigabytes, double ReservedGigabytes, string State);
/// <summary>
/// CameraId is a string here, not a Guid. StorageIncidentPage pairs a page of incidents with a
/// NextCursor that is null when none is given.
/// </summary>
public sealed record StorageIncident(long Id, string CameraId, string Kind, DateTimeOffset StartedAt, DateTimeOffset EndedAt, string Source, string? Note);
public sealed record StorageIncidentPage(IReadOnlyList<StorageIncident> Items, string? NextCursor);
public sealed record CameraStorageStatus(Guid CameraId, string CameraName, string PrimaryScope, string? PrimaryDiskId, string? RetentionScope, string? RetentionDiskId, long RetentionDays, long RecordingBytes, string State, IReadOnlyList<LostStorageRange> LostRanges);
/// <summary>
/// EndedAt is nullable, and DurationSeconds is carried as its own value rather than derived from
/// the two instants.
/// </summary>
public sealed record LostStorageRange(DateTimeOffset StartedAt, DateTimeOffset? EndedAt, long DurationSeconds);
/// <summary>
/// ActiveFingerprint is a string while AuditFingerprint and EvidenceFingerprint are ints, so their
/// JSON forms differ: a quoted string versus a number.
/// </summary>
public sealed record StorageLedger(string ActiveFingerprint, int AuditFingerprint, int EvidenceFingerprint, string ActiveBasis, string AuditBasis, string EvidenceBasis, IReadOnlyList<CameraStorageStatus> Cameras);
public sealed record CameraOrderRequest(IReadOnlyList<Guid> CameraIds);
/// <summary>
/// AutoStart is nullable, so the record can carry no value at all.
/// </summary>
public sealed record StartupSettings(bool? AutoStart);
public sealed record LanguageSetting(string Language);
/// <summary>
/// Most port members are strings here, while PortChange holds From and To as ints.
/// </summary>
public sealed record PortSettings(string Analytics, int MaxOverloadRestarts, int OverloadCooldownSeconds, string Video, string Admin, string Melbelia, string Onvif, string Export);
public sealed record DevicePorts(string Admin, string Video, string Onvif, string Export, string Analytics);
public sealed record PortChange(string Name, int From, int To, string Reason);
public sealed record PortsResponse(DevicePorts Current, IReadOnlyList<PortChange> PendingChanges);

/// <summary>
/// Record equality compares the CameraIds array by reference, so two groups with identical IDs held
/// in separate arrays are not equal. The array elements can also be changed even though the record
/// cannot.
/// </summary>
public sealed record CameraGroup(Guid Id, string Name, Guid[] CameraIds, int SortOrder);
/// <summary>
/// CameraIds and SortOrder default to null, so a request holding only a name parses.
/// </summary>
public sealed record CameraGroupRequest(string Name, Guid[]? CameraIds = null, int? SortOrder = null);
/// <summary>
/// GroupId and GroupName are both nullable, letting an assignment name a group by either one.
/// </summary>
public sealed record CameraGroupAssignment(string Action, Guid? GroupId, string? GroupName);

/// <summary>
/// The lowercase parameter names become lowercase property names. Because their first letter is
/// already lowercase, the camel-case policy leaves them as written, e.g. "originApi" and
/// "xAdapterRamMb".
/// </summary>
public sealed record GpuInfo(
    bool Present,
    string originApi,
    string reason,
    string? Vendor = null,
    string? Card = null,
    string? xFeatureLevel = null,
    long? xAdapterRamMb = null,
    string? DriverVersion = null,
    int? Width = null,
    int? Height = null);
/// <summary>
/// Only the first seven members are required. Every later counter is nullable and defaults to null,
/// so a renderer that reports few metrics still parses, and the missing ones serialize as null.
/// </summary>
public sealed record UiRenderReport(
    string Name,
    long Window,
    long WindowLow,
    long WindowHigh,
    long LoopLatency,
    long LoopLatencyLow,
    long LoopLatencyHigh,
    string? Summary = null,
    long? Cxl = null,
    long? CursorStreamRetrieves = null,
    long? CursorStreamWaits = null,
    long? WinDr = null,
    long? WinDrLow = null,
    long? WinDrHigh = null,
    int? ActiveVideoStreams = null,
    int? DirtyVideoStreams = null,
    int? QueuedVideoFrames = null,
    long? VideoFramesIn = null,
    long? VideoFramesDropped = null,
    long? VideoFramesShown = null,
    long? VideoOldestAgeUs = null,
    long? WorstGap = null,
    int? WidgetInstances = null,
    long? WidgetTickLow = null,
    long? WidgetTickHigh = null,
    long? WidgetPaintLow = null,
    long? WidgetPaintHigh = null,
    long? LayoutHigh = null,
    long? RenderHigh = null,
    long? PresentHigh = null,
    long? VideoAppendHigh = null,
    long? VideoPrepareHigh = null,
    long? CopyHigh = null,
    long? SubmitHigh = null,
    long? SignalHigh = null,
    long? FramesHigh = null,
    long? GpuDeviceRemoved = null,
    long? PresentFailed = null,
    long? SlotNotified = null,
    long? SlotThrottled = null,
    long? SlotSkippedBusy = null,
    long? SlotReuseWaits = null,
    long? SlotDroppedDepth = null,
    long? SlotMapPending = null,
    long? QueueApplyHigh = null,
    string? Widgets = null);

/// <summary>
/// VmCpuCores is an int while PhysicalCpuCores is a long. The three update instants are nullable
/// and independent of each other.
/// </summary>
public sealed record DeviceResources(
    int VmCpuCores,
    long VmTotalMemoryBytes,
    long VmSystemDataBytes,
    long VmDatabaseBytes,
    long VmAvailableRecordingBytes,
    long VmTotalRecordingBytes,
    long PhysicalCpuCores,
    long PhysicalMemoryBytes,
    int PhysicalDiskCount,
    long PhysicalDiskBytes,
    string? DataSource,
    string? DataStatus,
    DateTimeOffset? SystemUpdatedAt,
    DateTimeOffset? DatabaseUpdatedAt,
    DateTimeOffset? RecordingUpdatedAt);

/// <summary>
/// The three percentages are doubles, and nothing here bounds them. CpuTimeMs and UptimeMs are
/// longs.
/// </summary>
public sealed record SystemUsageSample(
    double CpuPercent,
    double MemoryPercent,
    double DiskPercent,
    long CpuTimeMs,
    long UptimeMs,
    DateTimeOffset Timestamp);

/// <summary>
/// DeviceNumber, Version and ApiVersion are required. The OS and health fields are nullable.
/// </summary>
public sealed record DeviceInfoSnapshot(
    string DeviceNumber,
    string Version,
    string ApiVersion,
    string? OsVersion,
    string? OsBuild,
    string? OsArchitecture,
    string? HealthStatus,
    string? HealthSeverity,
    string? HealthMessage);

/// <summary>
/// Like CameraGroup, it holds camera IDs in an array that record equality compares by reference.
/// Layout may be null.
/// </summary>
public sealed record SavedLiveView(Guid Id, string Name, Guid[] CameraIds, string? Layout, int SortOrder);

/// <summary>
/// StunHost is nullable. Phones lists each pairing with its slot number.
/// </summary>
public sealed record ConnectedPhonesResponse(string DeviceId, string? StunHost, IReadOnlyList<PhonePairing> Phones);
/// <summary>
/// Most device details are nullable, and the policy and metric lists are arrays that may be null.
/// PairedAt is required, while LastSeenAt may be null.
/// </summary>
public sealed record PhonePairing(int Slot, string Label, bool Viewer, bool Active, string? KeyFingerprint, string State, DateTimeOffset PairedAt, DateTimeOffset? LastSeenAt, string? Os, string? AgentVersion, string? SystemModel, string? Carrier, long? UptimeSeconds, string? Health, string? CellularAddress, int? BatteryLevel, string? BatteryState, string[]? VideoPolicy, string? GridPolicy, string? UploadPolicy, string[]? ClientMetricCodes, string[]? UploadMetricCodes, PhoneLog[]? Logs);
public sealed record PhoneLog(long Id, string Level, string Source, string Message, DateTimeOffset LoggedAt);

// Source-generated context: types listed below get compile-time metadata with camel-case property
// names. List<T>, T[] and single-item forms are listed separately where needed, because each one
// is its own type. A shape not listed and not reachable through a listed type, such as
// List<AlertHistory> when only AlertHistory[] is listed, has no metadata here.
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
// Alarms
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
public sealed partial class AgentJson : JsonSerializerContext { }
