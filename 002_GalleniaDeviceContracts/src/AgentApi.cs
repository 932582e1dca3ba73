/*
 * Defines the immutable request and response shapes that the device agent exchanges for setup,
 * login, users, cameras, storage, cloud upload, USB export, analytics, alerts, motion, networking,
 * ports, resources and phone pairings. Each type except NetworkChange is a sealed positional
 * record, so it gets value equality, with-expressions and a constructor whose parameter names
 * serve as its property names. Optional data is expressed either as nullable or defaulted
 * constructor parameters or as init-only properties with initializers, so an object built without
 * those values still carries the defaults written here. The records hold no behavior of their own.
 * Smaller records such as RecordingPolicy, CameraStorageStatus, CloudQueueStatus and
 * DiscoveryHealth nest inside the larger status responses.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record SystemTimeStatus(DateTimeOffset UtcNow, bool Synchronized, string TimeZone, string Source);
/// <summary>
/// Available and UpdateAvailable are separate flags, so a client must read each one rather than
/// infer one from the other. LatestVersion, LastCheckedUtc and LastError are nullable and may be
/// absent together.
/// </summary>
public sealed record SystemUpdateStatus(bool Available, string CurrentVersion, string? LatestVersion, bool UpdateAvailable, bool Relaunch, bool AutoUpdateEnabled, DateTimeOffset? LastCheckedUtc, string? LastError);
/// <summary>
/// Both fields are nullable, so one request can carry only a time, only a zone, or both.
/// </summary>
public sealed record SystemTimeRequest(DateTimeOffset? Utc, string? TimeZone);
/// <summary>
/// Only the account fields, counts, Mode, StorageMode and RegisterCloud are required. Every
/// Cloud-prefixed value is nullable, so a setup that does not register with the cloud can leave all
/// of them null.
/// </summary>
public sealed record CompleteSetupRequest(string Username, string Password, string? DeviceName, int CameraCount, int ProductType, string Mode, string StorageMode, bool RegisterCloud, string? CloudApiUrl, string? CloudDeviceName, string? CloudOwnerName, string? CloudOwnerEmail, string? CloudOwnerPhone, string? CloudPassword, string? CloudRegisterToken);
public sealed record LoginRequest(string Username, string Password);
public sealed record PowerRequest(string Action);
public sealed record FactoryResetRequest(string Username, string Password);
/// <summary>
/// Features is required here, while UserInfo and CreateUserRequest default it to null.
/// </summary>
public sealed record LoginResponse(string AccessToken, string RefreshToken, DateTimeOffset ExpiresAtUtc, bool Braintv, UserFeatures Features);
public sealed record LogoutResponse(bool Revoked);
/// <summary>
/// Braintv defaults to false and Features to null, so a caller that passes only Id, Username and
/// Role still gets a complete record.
/// </summary>
public sealed record UserInfo(Guid Id, string Username, string Role, bool Braintv = false, UserFeatures? Features = null);
public sealed record UserFeatures(bool Live, bool Playback, bool Exports, bool Cameras, bool Settings, bool Storage);

public sealed record CreateUserRequest(string Username, string Password, string Role, bool Braintv = false, UserFeatures? Features = null);
/// <summary>
/// Braintv is a nullable bool here, unlike in CreateUserRequest, so null can be told apart from an
/// explicit false.
/// </summary>
public sealed record UpdateUserRequest(string Role, bool? Braintv = null, UserFeatures? Features = null);
public sealed record ChangePasswordRequest(string CurrentPassword, string NewPassword);
/// <summary>
/// The Challenge string and its expiry come back together; RecoveryResetRequest and
/// OnlineRecoveryRequest carry a field of the same name.
/// </summary>
public sealed record RecoveryChallengeResponse(string Challenge, DateTimeOffset ExpiresAtUtc);
public sealed record RecoveryResetRequest(string Challenge, string RecoveryKey, string Username, string NewPassword);
public sealed record OnlineRecoveryRequest(string Challenge);
public sealed record OnlineRecoveryCloudRequest(string ApiBaseUrl, string Email, string Password);
public sealed record OnlineRecoveryCloudResponse(string Token, DateTimeOffset ExpiresAtUtc, IReadOnlyList<UserInfo> Users);
public sealed record OnlineRecoveryResponse(string Message, IReadOnlyList<UserInfo> Users);
public sealed record ApiMessage(string Message);

/// <summary>
/// CatalogBrand and CatalogModel default to null and are kept apart from Brand and Model. Channel
/// is nullable, so a camera without a channel number can leave it out.
/// </summary>
public sealed record AddCameraRequest(string Name, string Protocol, string Host, int Port, string? Path, string? Username, string? Password,
    bool RecordAudio, string? Location, string? Brand, string? Model, int? Channel, string? Transport, string? CatalogBrand = null, string? CatalogModel = null);
/// <summary>
/// The discover request has the same four fields as NvrImportRequest; its response reports only a
/// channel count and any warnings.
/// </summary>
public sealed record NvrDiscoverRequest(string Brand, string Host, string? Username, string? Password);
public sealed record NvrDiscoverResponse(int ChannelCount, IReadOnlyList<string> Warnings);
public sealed record NvrImportRequest(string Brand, string Host, string? Username, string? Password);
/// <summary>
/// Unlike AddCameraRequest, this shape requires Transport and adds Enabled and RetentionClass, but
/// it has no catalog fields.
/// </summary>
public sealed record UpdateCameraRequest(string Name, string Protocol, string Host, int Port, string? Path, string? Username, string? Password,
    bool Enabled, bool RecordAudio, string Transport, string? Location, string? Brand, string? Model, int? Channel, string RetentionClass);
/// <summary>
/// Storage defaults to null, so an empty request can still be constructed.
/// </summary>
public sealed record BulkCameraRequest(StorageLedger? Storage = null);

/// <summary>
/// Authoritative storage state for preview, recording, playback, export, reports,
/// prediction, and users. Byte counters use binary GiB/TiB: usedBytes = totalBytes -
/// availableBytes.
/// </summary>
public sealed record StorageSummary(
    long TotalBytes,
    long AvailableBytes,
    int Cameras,
    RecordingPolicy Recording,
    IReadOnlyList<RecordingDisk> RecordingDisks,
    IReadOnlyList<StorageIncident> StorageIncidents,
    bool ReadOnly,
    long IncidentsTotal = 0,
    int IncidentsSkip = 0,
    int IncidentsLimit = 0);

/// <summary>
/// Preview frame rate, bitrate and scale are carried apart from the recording values, so the two
/// can differ. RecordingOffDates is a list, so record equality compares it by reference and not by
/// its contents.
/// </summary>
public sealed record RecordingPolicy(
    string Mode,
    int RetentionDays,
    int Fps,
    int Scale,
    int IndexHot,
    int IndexWarm,
    int CamerasCount,
    int BitrateMaxKbps,
    int SegmentSeconds,
    IReadOnlyList<DateOnly> RecordingOffDates,
    bool MotionOnly,
    bool EventsOnly,
    int PreviewFps,
    int PreviewBitrateMaxKbps,
    int PreviewScale,
    bool PreviewSubstream);

/// <summary>
/// Time and Seconds together describe one span of playback.
/// </summary>
public sealed record PlaybackSegment(DateTimeOffset Time, int Seconds, bool Continuous);
public sealed record CloudConnectionSettings(
    bool Enabled,
    string? ApiUrl,
    string Inform,
    string Proxy,
    string? DeviceId,
    bool Signed,
    bool UploadClips,
    int UploadBandwidthKbps,
    string? UploadWindow,
    string? AgentVersion,
    DateTimeOffset? LastAutomaticUpdateUtc);
public sealed record CloudSpeedRecommendation(int UpKbps, int DownKbps, int UploadKbps, string Source, string[] Notes);

/// <summary>
/// A segment and a CloudSpoolEntry share the identity, timing, size and checksum fields; this shape
/// adds ObjectKey and ExpiresAt.
/// </summary>
public sealed record CloudRecordingSegment(string Id, Guid CameraId, string StreamRole, DateTimeOffset Started,
    DateTimeOffset Ended, long SizeBytes, string Checksum, string ObjectKey, DateTimeOffset ExpiresAt);
/// <summary>
/// CatchupPlanCreatedUtc is a non-nullable DateTimeOffset that defaults to default(DateTimeOffset).
/// An unset value must therefore be found by comparing against that default, not against null.
/// </summary>
public sealed record CloudQueueStatus(int Pending, int Uploaded, int Failed, long RemainingBytes, DateTimeOffset? LastSyncUtc, string? LastError,
    DateTimeOffset? OldestSegmentUtc = null, long PlanBytes = 0, DateTimeOffset CatchupPlanCreatedUtc = default);
/// <summary>
/// Beyond the shared segment fields, this entry tracks upload progress: UploadedAt stays null until
/// a time is recorded, and Attempts and LastError hold the retry state.
/// </summary>
public sealed record CloudSpoolEntry(string Id, Guid CameraId, string StreamRole, DateTimeOffset Started, DateTimeOffset Ended,
    long SizeBytes, string Checksum, DateTimeOffset? UploadedAt, int Attempts, string? LastError,
    string? ObjectAssets = null, int ObjectCount = 0);
/// <summary>
/// Queue is required, while Notices defaults to null, so a status built without notices still has a
/// queue snapshot.
/// </summary>
public sealed record CloudStatus(bool Configured, bool Connected, string? ApiUrl, string? DeviceId, bool Signed, bool Enabled,
    long LicensedCameras, int? ConnectedWebClients, int UploadBandwidthKbps, string? UploadWindow, DateTimeOffset? GraceUntilUtc, CloudQueueStatus Queue,
    string? AgentVersion, DateTimeOffset? LastAutomaticUpdateUtc, bool AutoUpdateEnabled, int? LastSyncSeconds, CloudNotice[]? Notices = null);

public sealed record CloudNotice(string? Id, string Kind, string? Code, string Severity, string Title, string Message,
    DateTimeOffset? ExpiresUtc, bool Dismissed);
public sealed record CloudOwner(string Name, string Email, string? Phone);
public sealed record CloudAccountLoginRequest(string ApiUrl, string Email, string Password, bool MelbeliaRegistered);
public sealed record CloudPlan(int Cameras, int Days, DateTimeOffset? ExpiresUtc);
public sealed record CloudCameraUsage(Guid Id, string Name, long Bytes);

// USB backup: capture the same time range for one camera from every achievable
// source - edge recording (originals), cloud spool / cloud-stored segments, and
// native camera footage fetched on demand (RTSP playback or ONVIF Profile G) - muxed
// into one standard MKV on the chosen partition. No web browser in the path.
public sealed record ExportRequest(Guid CameraId, string StreamRole, DateTimeOffset Started, DateTimeOffset Ended, bool EdgeRecording, bool Cloud, bool Camera, string Partition);
/// <summary>
/// State is required; the partition, volume and size fields are nullable.
/// </summary>
public sealed record UsbEvent(string State, string? Name, string? Partition, string? Volume, int? SizeGb, int? FreeGb, string? Message);
/// <summary>
/// The fields repeat ExportRequest and add progress counters. RequiredBytes is in bytes but
/// AvailableMiB is in mebibytes, so they must be put into the same unit before comparing: 2048 MiB
/// is 2048 × 1,048,576 = 2,147,483,648 bytes.
/// </summary>
public sealed record ExportJob(string Id, Guid CameraId, string? CameraName, DateTimeOffset Started, DateTimeOffset Ended,
    bool EdgeRecording, bool Cloud, bool Camera, string Partition, string State, int Percent, int Segments, long SizeBytes,
    long RequiredBytes, int AvailableMiB, string? FileName, int ExpectedSegments, int ReadySegments, int FailedSegments,
    int RemainingSeconds, DateTimeOffset? UpdatedUtc, string? Error);
public sealed record ExportDestination(string Partition, long Total, long Available);
/// <summary>
/// SizeGb and FreeGb are whole-number ints. Supported is paired with a nullable Reason.
/// </summary>
public sealed record UsbPartition(string Partition, string? Label, int SizeGb, int FreeGb, bool SystemDisk, bool Supported, string? Reason);

public sealed record MelbeliaSettings(bool Enabled);
public sealed record CameraRecordingStats(Guid CameraId, string CameraName, long Bytes, double Percent);

public sealed record CameraDeviceInfo(string Manufacturer, string Model, string? Firmware, string? Serial, string? Hardware, string? Origin);
public sealed record CameraStreamInfo(string Role, string Codec, int Width, int Height, int Fps, int BitrateKbps);
/// <summary>
/// The response and CameraStreamsRequest wrap the same array type, so a list read from one can be
/// sent back in the other.
/// </summary>
public sealed record CameraStreamsResponse(CameraStreamInfo[] Streams);
public sealed record CameraStreamsRequest(CameraStreamInfo[] Streams);

public sealed record CameraPtzInfo(bool Supported, bool TokenCached);
/// <summary>
/// Each axis is a nullable float, so a move may set any subset of them; Stop is a separate flag.
/// </summary>
public sealed record CameraPtzMove(float? X, float? Y, float? Zoom, bool Stop);
public sealed record CameraPtzPreset(string Token, string Name);
public sealed record CameraPtzPresetRequest(string Action, string? Token, string? Name);
/// <summary>
/// The record has no members, so any two instances compare equal.
/// </summary>
public sealed record CameraAudioInfo;

/// <summary>
/// Enabled is a string, not a bool. TodayCounts and FaceModel default to null.
/// </summary>
public sealed record AnalyticsStatus(string Enabled, string Model, bool Available, IReadOnlyDictionary<string, long>? TodayCounts = null, string? FaceModel = null);
/// <summary>
/// X, Y, W and H are stored apart from the image's Width and Height; the image itself is carried as
/// a Base64 string.
/// </summary>
public sealed record AnalyticsFrameEvidence(string Format, int Width, int Height, int X, int Y, int W, int H, string ImageBase64);
/// <summary>
/// Playback and Frame are nullable, so an event can come without a clip, without an image, or
/// without both.
/// </summary>
public sealed record AnalyticsEventDetail(string Id, int Channel, string Kind, DateTimeOffset Time, double Confidence, string? Text, string? PersonId, string? PersonName, string? CameraId, AnalyticsEventPlayback? Playback, AnalyticsFrameEvidence? Frame);
public sealed record AnalyticsEventPlayback(string? Rtsp, bool UsedRecording, string Title, int ClipSeconds, int OffsetSeconds);
public sealed record AnalyticsFaceSample(string Format, int Width, int Height, string ImageBase64, double Confidence, int X, int Y, int W, int H);
/// <summary>
/// SampleCount is stored apart from Samples, which defaults to null, so a count can be reported
/// without any sample images.
/// </summary>
public sealed record AnalyticsPerson(string Id, string Name, DateTimeOffset Enrolled, int SampleCount, IReadOnlyList<AnalyticsFaceSample>? Samples = null);
public sealed record AnalyticsPersonRequest(string Name);
public sealed record AnalyticsEnrollRequest(string PersonId, string ImageBase64);
public sealed record AttendanceRow(string PersonId, string Name, string Day, DateTimeOffset First, DateTimeOffset Last, int Sightings, int MinSeenPercent, string Status);
public sealed record AnalyticsChannelsRequest(int? Count);
public sealed record CloudPairingResponse(string DeviceId, string Inform, string Proxy, string? ApiUrl);

/// <summary>
/// Webhook is a required string while Recipients is nullable; the other options are init-only
/// properties.
/// </summary>
public sealed record AlertSettings(bool Desktop, bool Email, string? Recipients, string Webhook)
{
    /// <summary>
    /// The header text is an optional string.
    /// </summary>
    public string? WebhookHeaders { get; init; }
    public string? NotifyShiftPh { get; init; }
    /// <summary>The phone outbox: official-app logins that receive alerts.</summary>
    public IReadOnlyList<PhonePairing>? Phones { get; init; }
    public string? NotifyShiftTh { get; init; }
    /// <summary>
    /// This and PushWhenLocked start as true, so any instance that is not given these values pushes
    /// in both states.
    /// </summary>
    public bool PushWhenUnlocked { get; init; } = true;
    public bool PushWhenLocked { get; init; } = true;
}
public sealed record AlertHistory(DateTimeOffset Time, string Kind, string Account, string? Result);

/// <summary>
/// StrictFalseAlarmControl defaults to true. The type lists below are init-only strings rather than
/// constructor parameters.
/// </summary>
public sealed record AlarmSettings(string Preset, double MinMovingConfidence, double MinStaticConfidence, int BackgroundGraceSeconds, bool AllowStaticAlerts, bool RequireNegativeRecheck, IReadOnlyList<string> CameraIds, bool StrictFalseAlarmControl = true)
{
    /// <summary>
    /// The list is one comma-separated string and must be split on commas. The default holds five
    /// entries.
    /// </summary>
    public string VehicleTypes { get; init; } = "car,truck,bus,motorcycle,bicycle";
    /// <summary>
    /// The default holds eight entries: the five vehicle types from VehicleTypes plus person, bag
    /// and carried_package.
    /// </summary>
    public string ObjectTypes { get; init; } = "person,car,truck,bus,motorcycle,bicycle,bag,carried_package";
}
public sealed record AlarmArmState(bool Armed, DateTimeOffset ChangedUtc, string Reason);
public sealed record AlarmLiveFeed(Guid CameraId, string Channel, string CameraName, bool Available, bool Selected, string Profile);
/// <summary>
/// CameraId is nullable, so a request can leave the camera out.
/// </summary>
public sealed record AlarmArmRequest(Guid? CameraId, bool Armed);
public sealed record AlarmDetectionPlan(Guid CameraId, string Profile, string PreviewProfile, bool SmallLabel, int MaxStreamingProcesses, string Route);

public sealed record MotionSettings(bool Enabled, int Sensitivity, int Cooldown, string Mask)
{
    /// <summary>
    /// Detector starts on, MinBoxPercent and MinSeconds start at 1, and PreventSleep stays false
    /// unless it is set.
    /// </summary>
    public bool Detector { get; init; } = true;
    public int MinBoxPercent { get; init; } = 1;
    public int MinSeconds { get; init; } = 1;
    public bool PreventSleep { get; init; }
}
public sealed record NativeMotionStatus(bool Loaded, string State, string Reason, bool CyclesActive, DateTimeOffset? LastRunStartedUtc, DateTimeOffset? LastRunCompletedUtc, DateTimeOffset? LastFrameUtc, DateTimeOffset? NoFrameSinceUtc, string? LastError)
{
    /// <summary>
    /// A single shared instance that reports state "unknown" with reason "initializing" and leaves
    /// all timestamps and the error null.
    /// </summary>
    public static readonly NativeMotionStatus Unknown = new(false, "unknown", "initializing", false, null, null, null, null, null);
}
public sealed record MotionCamera(Guid Id, string Name, bool Enabled, bool RecordAudio);
public sealed record MotionEvent(long Id, Guid CameraId, DateTimeOffset Started, DateTimeOffset Ended, int Intensity);
/// <summary>
/// Started and Ended are plain longs rather than DateTimeOffset values, unlike MotionEvent.
/// </summary>
public sealed record MotionInterval(long Started, long Ended);

public sealed record MelbeliaBot(string Engine, bool Ready, string With, string Strings, string Architecture, string License, IReadOnlyList<string> Plans)
{
    public bool Enabled { get; init; }
    public bool RoutingReady { get; init; }
    public string? FocusArea { get; init; }
    public string? FocusType { get; init; }
}
public sealed record MelbeliaSubscriber(string Device, string Seen, string State);

/// <summary>
/// Only Name is positional. Role starts as "Disabled" and Mode as "dhcp", so an adapter described
/// by its name alone gets those values.
/// </summary>
public sealed record NetworkAdapterSettings(string Name)
{
    public string Role { get; init; } = "Disabled";
    /// <summary>
    /// Roles is an optional list that sits next to the single Role string.
    /// </summary>
    public IReadOnlyList<string>? Roles { get; init; }
    public string Mode { get; init; } = "dhcp";
    public bool IpAssigned { get; init; }
    public string? Address { get; init; }
    public string? SubnetMask { get; init; }
    public string? Gateway { get; init; }
    public string? DnsServers { get; init; }
    public bool DnsAssigned { get; init; }
}

/// <summary>
/// Only the first sixteen values are required; every later parameter has a default of null, zero or
/// false.
/// </summary>
public sealed record NetworkAdapterDetails(string Name, string Kind, string Role, string? Mode, bool IpAssigned, string? Address, string? SubnetMask, string? Gateway, string? DnsServers, bool DnsAssigned,
    long Received, long Transmitted, double ReceiveBitsPerSecond, double TransmitBitsPerSecond, bool Routed, bool Default, IReadOnlyList<string>? Capabilities = null, IReadOnlyList<string>? WifiNetworks = null, IReadOnlyList<NetworkWifiProfile>? SavedWifiNetworks = null, IReadOnlyList<string>? BlockedWifiNetworks = null, IReadOnlyList<string>? ConfiguredRoles = null, int LinkSpeedMbps = 0, string? NoCarrierReason = null, bool Roaming = false, IReadOnlyList<string>? HardwareIds = null, string? WifiConnectedSsid = null, int WifiSignalBars = 0, string? WifiStateError = null, bool DriverResetPending = false, string? ManagedRouteName = null, bool Bridge = false, IReadOnlyList<string>? BridgeMembers = null);

public sealed record NetworkHostnameRequest(string Hostname, string? Password);
public sealed record NetworkConfirmRequest(bool Confirmed);
/// <summary>
/// Logins are required by the positional flag; by default five failures lead to a lockout of
/// fifteen minutes, and LAN binding is allowed.
/// </summary>
public sealed record NetworkExposureSettings(bool RequireLogin)
{
    public bool AllowLanBinding { get; init; } = true;
    public int LoginFailureLimit { get; init; } = 5;
    public int LockoutMinutes { get; init; } = 15;
}
/// <summary>
/// RollbackSeconds sits next to ExpiresUtc, which is nullable.
/// </summary>
public sealed record NetworkPendingChange(bool Pending, string Ticket, DateTimeOffset? ExpiresUtc, int RollbackSeconds);
public sealed record DiscoveryStatus(bool Onvif, string Onviflisten, string Ws, bool Announce)
{
    public bool Available { get; init; }
    public bool Ssdp { get; init; }
    public bool Mdns { get; init; }
    public bool Wsdd { get; init; }
    public bool Upnp { get; init; }
    public int WsDiscoveryPort { get; init; }
    /// <summary>
    /// Each instance gets its own inactive DiscoveryHealth with every timestamp and host null, so
    /// Health is never null unless it is set so.
    /// </summary>
    public DiscoveryHealth Health { get; init; } = new(false, null, null, null, null, null);
    public bool Mqtt { get; init; }
    public bool Twin { get; init; }
    public bool CloudClips { get; init; }
}
public sealed record DiscoveryHealth(bool Active, DateTimeOffset? LastCameraSeenUtc, DateTimeOffset? LastCameraSeenOnSelectedAdapterUtc, string? LastCameraVendor, string? LastCameraHost, string? LastCameraNetwork);
public sealed record UpnpMappingStatus(string Kind, Guid? CameraId, string Channel, int Port, bool Requested, bool Fresh, DateTimeOffset? AttemptedUtc, DateTimeOffset? ConfirmedUtc, DateTimeOffset? SweepStartedUtc, string? Reason, string? Error);
public sealed record UpnpStatus(bool Enabled, string Route, string State, string Mappings, DateTimeOffset? AttemptedUtc, DateTimeOffset? ConfirmedUtc, DateTimeOffset? SweepStartedUtc, string? Reason, string? Error, IReadOnlyList<UpnpMappingStatus>? Entries = null);
/// <summary>
/// Most of the top-level address fields are nullable, and Exposure defaults to null.
/// </summary>
public sealed record NetworkSettingsResponse(string? Hostname, bool? IpAssigned, string? Address, string? SubnetMask, string? Gateway, string? DnsServers, bool? DnsAssigned, bool Onvif, string Onviflisten, string Ws, bool Announce, bool Nat, NetworkAdapterDetails[] Adapters, NetworkExposureSettings? Exposure = null)
{
    public IReadOnlyList<string>? Roles { get; init; }
    /// <summary>
    /// NetworkEpoch is always present; the adapter, routing, Wi-Fi and uplink epochs below are
    /// nullable.
    /// </summary>
    public long NetworkEpoch { get; init; }
    public long? AdapterEpoch { get; init; }
    public long? RoutingEpoch { get; init; }
    public long? WifiEpoch { get; init; }
    public long? UplinkEpoch { get; init; }
    public IReadOnlyList<string>? ConfiguredRoles { get; init; }
    public bool DiscoveryAvailable { get; init; }
    public bool Ssdp { get; init; }
    public bool Mdns { get; init; }
    public bool Wsdd { get; init; }
    public bool Upnp { get; init; }
    public int WsDiscoveryPort { get; init; }
    public bool Mqtt { get; init; }
    public bool Twin { get; init; }
    public bool CloudClips { get; init; }
    public DiscoveryHealth DiscoveryHealth { get; init; } = new(false, null, null, null, null, null);
    public DateTimeOffset? DiscoveryHealthAsOfUtc { get; init; }
    /// <summary>
    /// The bool Upnp property already uses that name, so the mapping status lives here. Its default
    /// is disabled, with no timestamps and no mapping entries.
    /// </summary>
    public UpnpStatus Upnp_ { get; init; } = new(false, "disabled", "disabled", "last_mapping_off", null, null, null, null, null);
    public bool FreshWiFiInventory { get; init; }
    /// <summary>
    /// An array here, while NetworkAdapterDetails carries saved networks as a read-only list.
    /// </summary>
    public NetworkWifiProfile[]? SavedWifiNetworks { get; init; }
    public string? ConnectedWifiSsid { get; init; }
    public int WifiSignalBars { get; init; }
    public bool IpConflict { get; init; }
    public bool Roaming { get; init; }
    public string? RouteConflict { get; init; }
    public bool Stale { get; init; }
}
public sealed record NetworkWifiStatus(bool Available, bool Enabled, string? AdapterName, string? InterfaceName, string? State, string? ConnectedAccessPoint)
{
    /// <summary>
    /// Defaults to an empty collection, so the list is empty rather than null unless null is
    /// assigned.
    /// </summary>
    public IReadOnlyList<NetworkWifiNetwork> Networks { get; init; } = [];
}
public sealed record NetworkWifiNetwork(string Ssid, string Security, int SignalBars, string Positioning, int ChannelCenterMhz, string BestChannelReason, bool Connected);
public sealed record NetworkWifiScanResponse(bool Available, string State);
/// <summary>
/// Security and Passphrase are positional, while Ssid, Bssid and Hidden are optional init-only
/// properties.
/// </summary>
public sealed record NetworkWifiConnectRequest(string Security, string? Passphrase)
{
    public string? Ssid { get; init; }
    public string? Bssid { get; init; }
    public bool Hidden { get; init; }
}
/// <summary>
/// The explicit Mode and NatGateway properties have the same names as positional parameters, so the
/// compiler generates no properties for them. Each is initialized from its parameter instead:
/// omitting Mode gives "dhcp", and omitting NatGateway gives null.
/// </summary>
public sealed record NetworkRolesRequest(IReadOnlyList<string>? Roles, string? Mode = "dhcp", bool? NatGateway = null)
{
    /// <summary>"dhcp" follows a DHCP lease; "static" uses the fixed address below.</summary>
    public string? Mode { get; init; } = Mode;
    /// <summary>
    /// The static address fields are all nullable init-only properties.
    /// </summary>
    public string? Address { get; init; }
    public string? SubnetMask { get; init; }
    public string? Gateway { get; init; }
    public string? DnsServers { get; init; }
    public bool? NatGateway { get; init; } = NatGateway;
}
public sealed record NetworkRoute(string Destination, string? SubnetMask, string Gateway, string? Adapter, string Scope);
/// <summary>
/// All three fields are nullable, so a request can change routes, bridging or members on their own.
/// </summary>
public sealed record NetworkRoutesRequest(IReadOnlyList<NetworkRoute>? Routes, bool? Bridge, IReadOnlyList<string>? Members);
public sealed record NetworkPlan(string Summary, NetworkChange[] Changes);
public sealed record NetworkWifiProfile(string Ssid, bool Connect);
/// <summary>
/// This is the only record that is not sealed, so other records may derive from it. NetworkPlan
/// holds an array of these changes.
/// </summary>
public record NetworkChange(string? Hostname);

/// <summary>
/// Per-camera preview-tile input layout. The data AND preview tiles of one camera
/// share a strict 50/50 split of the camera's allotted disk limit in normal mode
/// (range enforced in Settings). Preview is always retained only as a 24 h rolling
/// window, fully isolated from the normal-mode settings. Preview can be switched
/// between normal mode (mirroring row/column counts, 50/50 share) and a fixed
/// 3x4 grid with an independent 30%/70% cloud/local split.
/// Preview is more important than long-term history, so it owns a second,
/// independent byte budget (<see cref="PreviewDiskLimitBytes"/>). When that
/// budget is spent, preview capacity for this camera is never taken from its
/// data reservation: preview cleanup deletes the oldest preview media first
/// and unrelated recordings are not collateral damage.
/// </summary>
public sealed record CameraStorageAssignment(
    double LimitGb,
    double PreviewLimitGb,
    int DataRows,
    int DataColumns,
    int PreviewRows,
    int PreviewColumns,
    int MinutesPerClip,
    double FullMotionDays,
    int PreviewMode,
    double FixedCloudGb,
    double FixedLocalGb,
    double PreviewCloudGb,
    double PreviewLocalGb)
{
    /// <summary>
    /// DEPRECATED by <see cref="PreviewMode"/>, but still accepted on the wire so
    /// that an old client can neither send an unknown field nor erase a saved
    /// camera storage limit. It is a normal-mode-only split aliased directly to
    /// <see cref="PreviewMode"/> (1 when absent on the read side), so WriteIndented
    /// always emits an explicit value and a round trip through
    /// <c>CameraStorage.Read</c> preserves it even where it conflicts with the
    /// active mode: the agent only consults it for PreviewMode == 0.
    /// </summary>
    public int StorageMode { get; init; } = 1;
    /// <summary>
    /// The three index values each start at 50.
    /// </summary>
    public int IndexPercent { get; init; } = 50;
    public int IndexHot { get; init; } = 50;
    public int IndexWarm { get; init; } = 50;
    /// <summary>
    /// The default is 1,099,511,627,776, which is 1024^4 bytes, or 1 TiB in binary units. A double
    /// holds it exactly because it is below 2^53.
    /// </summary>
    public double PreviewDiskLimitBytes { get; init; } = 1_099_511_627_776d;
    /// <summary>
    /// DEPRECATED, see <see cref="PreviewDiskLimitBytes"/>. The old byte-cap
    /// model could clean fresh video while media older than this 24 h display
    /// window was still retained. New settings always keep exactly 24 hours.
    /// </summary>
    public double RetentionWindowHours { get; init; } = 24;
    /// <summary>
    /// Exactly one entry per real camera (any protocol supported by the device).
    /// <c>false</c> means the camera has no preview tile at all, and its video,
    /// tile and time index are all removed together. The array is later positional
    /// with the device's camera registry: different length means the client's
    /// camera list is stale, and the agent rejects the whole control instead of
    /// guessing or truncating. Null (field absent) is rejected outright.
    /// </summary>
    public bool[]? PreviewCameras { get; init; }
}

/// <summary>
/// The one recording media database. Every size is the exact byte count the
/// recorder measured from the media it still holds on disk - there is no time
/// estimate anywhere in this contract.
/// </summary>
public sealed record RecordingDisk(string StorageUuid, string Label, string? Partition, bool Primary, bool Selected, long TotalBytes, long AvailableBytes, long RecordingBytes, long PreviewBytes, RecordingDiskMetrics[] Metrics);
/// <summary>
/// One CameraId and CameraName are positional, while CameraIds is a separate list that defaults to
/// empty.
/// </summary>
public sealed record StorageIncident(DateTimeOffset UtcTime, string CameraId, string CameraName, long Bytes, int Seconds, string Cause)
{
    /// <summary>
    /// A List is mutable, so its contents can change even though the property is init-only.
    /// </summary>
    public List<string> CameraIds { get; init; } = [];
    public bool Prepared { get; init; }
    public bool PreparationFinished { get; init; }
    public string? UnrecordedProfile { get; init; }
}
/// <summary>
/// Total is a long while Skip and Limit are ints, matching the paging fields of StorageSummary.
/// </summary>
public sealed record StorageIncidentPage(StorageIncident[] Incidents, long Total, int Skip, int Limit);
/// <summary>
/// The limit, assignment limit and used bytes are kept apart for recording and for preview. Disk
/// UUIDs here are nullable Guids, while RecordingDisk carries its StorageUuid as a string.
/// </summary>
public sealed record CameraStorageStatus(
    Guid CameraId,
    string CameraName,
    string Protocol,
    long UsedBytes,
    long LimitBytes,
    long AssignmentLimitBytes,
    long PreviewUsedBytes,
    long PreviewLimitBytes,
    long PreviewAssignmentLimitBytes,
    long[] LastMonthDailyUsedBytes,
    Guid? RecordingDiskUuid,
    int RecordingStatus,
    string? RecordingDiskLabel,
    Guid? PreviewDiskUuid,
    int PreviewStatus,
    string? PreviewDiskLabel);
public sealed record LostStorageRange(DateTimeOffset StartUtc, DateTimeOffset EndUtc, string Reason, int Seconds, string? Profile, string? Message);
/// <summary>
/// Pairs a timestamped policy and per-camera status with the incidents added since;
/// BulkCameraRequest can carry one of these.
/// </summary>
public sealed record StorageLedger(
    DateTimeOffset ObservedAtUtc,
    RecordingPolicy Policy,
    IReadOnlyList<CameraStorageStatus> Cameras,
    StorageIncident[] NewIncidents);
public sealed record CameraOrderRequest(Guid[] Ids);

/// <summary>
/// Autofocus is a nullable bool that defaults to null, so it can be left unset.
/// </summary>
public sealed record StartupSettings(bool OpenOnLogin, bool Autohide, bool Autominimize, string Language, LanguageSetting LanguageSetting, bool? Autofocus = null);
public sealed record LanguageSetting(string Mode, string EffectiveLanguage);
/// <summary>
/// PortSettings and DevicePorts have the same seven fields but are distinct types, so instances of
/// the two never compare equal.
/// </summary>
public sealed record PortSettings(int HttpPort, int HttpsPort, int RtspPort, int OnvifHttpPort, int RelayPort, int UpnpPort, bool AutoForward);
public sealed record DevicePorts(int HttpPort, int HttpsPort, int RtspPort, int OnvifHttpPort, int RelayPort, int UpnpPort, bool AutoForward);
/// <summary>
/// Holds the previous and next port sets side by side.
/// </summary>
public sealed record PortChange(DevicePorts Previous, DevicePorts Next);
/// <summary>
/// The flat fields sit next to the optional Saved and Running sets, which can be compared to decide
/// RestartRequired.
/// </summary>
public sealed record PortsResponse(int HttpPort, int HttpsPort, int RtspPort, int OnvifHttpPort, int RelayPort, int UpnpPort, bool AutoForward)
{
    public DevicePorts? Saved { get; init; }
    public DevicePorts? Running { get; init; }
    public bool RestartRequired { get; init; }
}

public sealed record CameraGroup(Guid Id, string Name, string[] Members);
public sealed record CameraGroupRequest(string? Name, string[]? Members);
public sealed record CameraGroupAssignment(string[] Members);

public sealed record GpuInfo(string[] Renderers, bool DebugRenderer, bool OpenGl, bool Vulkan, string? Version, string? Vendor);
public sealed record UiRenderReport(double Fps, double CpuPercent, double SectionFrameP99Ms, int DroppedFrames, int WitnessFps, int WitnessP50Ms, int WitnessP95Ms, int WitnessP99Ms, int WitnessSamples, int WitnessDroppedFrames);
/// <summary>
/// Only CPU, RAM and root-disk figures are required. GpuScore starts at 0 and GpuReason carries
/// explanatory text for when there is no GPU data.
/// </summary>
public sealed record DeviceResources(double CpuPercent, int RamPercent, int RamUsedMiB, int RamTotalMiB, int RootPercent, long RootUsedMiB, long RootTotalMiB,
    int? RecordingPercent = null, int? CameraCount = null, int? ActiveLiveCount = null, int? MaxLiveIndex = null, string? MaxLiveProfile = null, GpuInfo? Gpu = null, int? GpuPercent = null,
    int GpuScore = 0, string GpuReason = "GPU telemetry is not available", long? GpuUsedMiB = null, long? GpuTotalMiB = null, double? Temp = null, int? GpuTempPercent = null,
    bool? GpuDeviceFetched = null, SystemUsageSample[]? Samples = null, double DiskDeviceLoadPercent = 0, long DiskReadBytesPerSecond = 0, long DiskWriteBytesPerSecond = 0,
    int VideoDriverHandles = 0, int VaniMiB = 0, int VanPercent = 0, int VideoDriverRssMiB = 0, long UsbBytesPerSecond = 0,
    UiRenderReport? UiRender = null);
/// <summary>
/// Disk and USB rates here are in Kbps, while DeviceResources reports bytes per second.
/// </summary>
public sealed record SystemUsageSample(DateTimeOffset Time, double CpuPercent, int RamMiB, int GpuBusyPercent, int GpuMemoryMiB, int GpuClockMhz, double Temp, double DiskDeviceLoadPercent, long DiskReadKbps, long DiskWriteKbps, int VideoDriverHandles, int VaniMiB, int VanPercent, int VideoDriverRssMiB, long UsbRxKbps, long UsbTxKbps);
public sealed record DeviceInfoSnapshot(bool LInstall, string? OsVersion, string? Architecture, string? Kernel,
    string? Model, string? CpuModel, bool KMinProper, string? SwapState, bool BrainAvailable, bool BrainEnabled,
    string? BrainMode, string? BrainModel, string? BrainModelChecksumSha256, string? BrainDetector,
    string? BrainDetectorChecksumSha256, string? BrainLicense, string? BrainLicenseChecksumSha256);

/// <summary>
/// Count is stored apart from the Cameras array, so nothing in this record ties the two together.
/// </summary>
public sealed record SavedLiveView(Guid Id, string Name, int Count, Guid[] Cameras);

/// <summary>An official-app login.</summary>
public sealed record ConnectedPhonesResponse(string Reachable, string Note, IReadOnlyList<PhonePairing>? Phones);
/// <summary>
/// Added and LastSeen are strings, not timestamps. Attempts defaults to 0 and Logs to null.
/// </summary>
public sealed record PhonePairing(string Device, string Name, IReadOnlyList<string> Languages, string Added, string? LastSeen, int Attempts = 0, PhoneLog[]? Logs = null);
/// <summary>
/// Every field is a plain string.
/// </summary>
public sealed record PhoneLog(string Time, string Fact, string Result, string Intent);
