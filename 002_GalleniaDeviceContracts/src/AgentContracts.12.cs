/*
 * Declares the request, response and status records exchanged over an API for disks, network disks
 * and adapters, cameras, users and recovery, cloud pairing and sync, exports, analytics, alarms,
 * motion reports, ports and live views. Nearly every type is an immutable positional record with
 * no body, so it carries data only and has value equality. Three records add members:
 * PrepareDisksRequest checks its own input, ExportJob exposes its output path under a second name,
 * and CloudLogPage derives a cursor kept out of JSON. Many records nest others, so changing a
 * shared shape such as CameraStreamInfo or CameraStorageAssignment reaches every record that
 * embeds it.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;
/// <summary>
/// Holds the disks to prepare and can check itself; record equality compares the Disks list by
/// reference, so two requests with equal but separate lists are not equal.
/// </summary>
public sealed record PrepareDisksRequest(List<DiskInfo> Disks)
{
    /// <summary>
    /// Returns the first failing rule's message, or null when the request passes. The empty-list
    /// check runs first, so an empty request reports "Select at least one disk." and never reaches
    /// the path check. A path of exactly 512 characters passes because the test is strictly greater
    /// than 512; a 513-character path on any disk yields "Invalid disk path."
    /// </summary>
    public string? Validate()
        => Disks.Count == 0 ? "Select at least one disk." : Disks.Any(x => x.PhysicalPath.Length > 512) ? "Invalid disk path." : null;
}
public sealed record DiskIdentity(int DiskNumber, long SizeBytes, string? Serial, string? Model);
/// <summary>
/// Health is nullable here but required in NetworkDiskTestResult and NetworkDiskInfo, so code that
/// copies health between these records must handle the null case.
/// </summary>
public sealed record DiskJobStatus(string State, int Progress, DeviceHealth? Health, string? Message);

/// <summary>
/// PairedTarget defaults to null, so a caller can build the request from BaseUri and Protocol
/// alone.
/// </summary>
public sealed record NetworkDiskRequest(string BaseUri, NetworkDiskProtocol Protocol, NetworkPairedDevice? PairedTarget = null);
public sealed record NetworkDiskTestResult(bool Success, string? Message, string? VolumeId, DeviceHealth Health);
public sealed record NetworkDiskInfo(string VolumeId, NetworkDiskProtocol Protocol, string BaseUri, long SizeBytes, long FreeBytes, bool Writable, DeviceHealth Health, bool SmartSupported);
public sealed record NetworkInterfaceInfo(string Name, string State, string MacAddress, string IpAddress, string Speed, bool Wireless, bool Carrier);
public sealed record CameraTestResult(bool Success, string? Model);
public sealed record CameraScanRequest(bool Deep);
public sealed record ScanPreviewRequest(bool Deep);
public sealed record SupportLogsResponse(string Path, int Entries, bool Success);
/// <summary>
/// Resources is typed as object values; when read back with System.Text.Json those values arrive as
/// JsonElement rather than their original types, so readers must unpack them.
/// </summary>
public sealed record GraphicsReport(string DeviceClass, string PrimaryBackend, bool PreferredBackendSelected, double FirstFrameMilliseconds, Dictionary<string, object?> Resources);
public sealed record CameraScanStatus(string State, string? Message, List<CameraInfo>? Cameras);
public sealed record LicenseSummary(string Status, string Plan, string? ExpiresAt, int Cameras);
/// <summary>
/// The trailing parameters have defaults ("stable", "local", false, true, null), so code that
/// builds SystemInfo positionally may stop after SixteenCameraBatch; inserting a new parameter
/// before them shifts every positional call.
/// </summary>
public sealed record SystemInfo(string Hostname, string Release, string Os, DateTimeOffset Time, string HardwareModel, string? HardwareSerial, string? HardwareAsset, DateTimeOffset FirmwareDate, string FirmwareVersion, string CpuModel, string Architecture, int CpuCores, double CpuGHz, ulong TotalMemoryBytes, LicenseSummary License, bool SixteenCameraBatch,
    string GalleniaReleaseChannel = "stable", string GalleniaReleaseNotesUrl = "local", bool GalleniaUpdateRollbackAvailable = false,
    bool GalleniaAutoUpdate = true, string? DiskSerial = null);
public sealed record SystemTimeStatus(bool Synchronized, string TimeZone);
public sealed record SystemUpdateStatus(int Pending);
public sealed record SystemTimeRequest(bool? Synchronized, string? TimeZone);
/// <summary>
/// Only Language, Timezone, AdminPassword and TechnicianName are required; the account flags
/// default to false and License, Password and Key default to null.
/// </summary>
public sealed record CompleteSetupRequest(string Language, string Timezone, string AdminPassword, string? TechnicianName, bool CreateAdmin = false, bool CreateOperator = false, LicenseActivationRequest? License = null, string? Password = null, string? Key = null);
public sealed record LoginRequest(string? Username, string? Password, string PairingToken);
public sealed record PowerRequest(string Mode);
/// <summary>
/// Under the camel-case policy only the leading "B" is lowered, so this property's JSON name is
/// "batchMelbeLia".
/// </summary>
public sealed record FactoryResetRequest(string Confirm, bool SixteenCameraBatch, BatchMelbeliaConfirmation? BatchMelbeLia = null);
public sealed record LoginResponse(string Token, AgentUser User);
public sealed record LogoutResponse(bool Ok);
public sealed record UserInfo(Guid Id, string Username, UserRole Role, bool IsSystem, bool IsActive, UserFeatures Features);
public sealed record CreateUserRequest(string Username, string Password, UserRole Role, UserFeatures? Features = null);
/// <summary>
/// Role and IsActive are both nullable and Features defaults to null, so one record shape can
/// represent a request that sets any subset of these, including none.
/// </summary>
public sealed record UpdateUserRequest(UserRole? Role, bool? IsActive, UserFeatures? Features = null);
public sealed record ChangePasswordRequest(string? CurrentPassword, string NewPassword);
/// <summary>
/// Challenge and reset share the same four string fields but are distinct record types, so a value
/// of one is never equal to a value of the other even with identical contents.
/// </summary>
public sealed record RecoveryChallengeResponse(string Salt, string Iv, string Ciphertext, string Tag);
public sealed record RecoveryResetRequest(string Salt, string Iv, string Ciphertext, string Tag);
public sealed record OnlineRecoveryRequest(string TechnicianPrincipal);
public sealed record OnlineRecoveryCloudRequest(string TechnicianPrincipal, string CloudBaseUrl);
public sealed record OnlineRecoveryCloudResponse(string OwnerPrincipal);
public sealed record OnlineRecoveryResponse(string OwnerUsername, OnlineRecoveryChallenge Challenge);
public sealed record ApiMessage(string Message);
/// <summary>
/// Only the connection fields, CameraId and RecordingChannels are required; every later parameter
/// has a default, and GpsHomeLatitude and GpsHomeLongitude are nullable independently, so one can
/// be set without the other.
/// </summary>
public sealed record AddCameraRequest(string Host, int Port, string Username, string Password, uint CameraId, List<int> RecordingChannels, uint ChannelOffset = 0, Guid? StorageVolumeId = null, CameraProfile? Profile = null, uint ProfileId = 0, bool? GpsEnabled = null, double? GpsHomeLatitude = null, double? GpsHomeLongitude = null, bool? BuzzerSuppressed = null);
public sealed record NvrDiscoverRequest(string Host, int Port, string Username, string Password, bool ResolveNames);
public sealed record NvrDiscoverResponse(List<NvrClientInfo> Clients, List<NvrRecordedDevice> Devices, uint ChannelCount);
public sealed record NvrImportRequest(string Host, int Port, string Username, string Password, List<string> DeviceIds, Guid? StorageVolumeId);
/// <summary>
/// Mirrors the editable fields of AddCameraRequest with every value nullable, so an instance can
/// carry a partial set of changes; RecordingChannels is a whole list, not a delta.
/// </summary>
public sealed record UpdateCameraRequest(string? Username, string? Password, List<int>? RecordingChannels, uint? CameraId, uint? ChannelOffset, Guid? StorageVolumeId, bool? GpsEnabled = null, double? GpsHomeLatitude = null, double? GpsHomeLongitude = null, bool? BuzzerSuppressed = null);
/// <summary>
/// Ids selects the cameras and Action names the operation; the optional values after Action default
/// to null.
/// </summary>
public sealed record BulkCameraRequest(List<Guid> Ids, BulkCameraAction Action, Guid? StorageVolumeId = null, bool? GpsEnabled = null, double? GpsHomeLatitude = null, double? GpsHomeLongitude = null, bool? BuzzerSuppressed = null);
public sealed record CameraIpRequest(string NewIp, string? SuggestedIp = null);
public sealed record StorageSummary(List<CameraStorageAssignment> Assignments, List<RecordingDisk> Disks, List<StorageIncident> BlockedIncidents, List<StorageIncident> FailedIncidents);
public sealed record RecordingPolicy(int ArchiveRetentionDays, int ErrorRetentionDays);
/// <summary>
/// Start and end times here are long values, while CloudRecordingSegment uses DateTimeOffset, so
/// moving a segment between the two shapes needs an explicit conversion.
/// </summary>
public sealed record PlaybackSegment(string Path, Guid CameraId, Guid StorageVolumeId, int Channel, long StartUnixMs, long EndUnixMs, long SizeBytes, int? Width, int? Height, string? Codec);
public sealed record CloudConnectionSettings(string BaseUrl, string PairingToken);
/// <summary>
/// Source defaults to "none" and TargetKilobaud may be null, so a recommendation can be created
/// without naming a target rate.
/// </summary>
public sealed record CloudSpeedRecommendation(string Mode, string Reason, long SynchronizedBytes, long QueuedBytes, int? TargetKilobaud, string Source = "none");
public sealed record CloudRecordingSegment(string Id, Guid CameraId, DateTimeOffset StartAt, DateTimeOffset EndAt, long SizeBytes, string Sha256, int Channel);
public sealed record CloudQueueStatus(long QueueSizeBytes, List<CloudSpoolEntry> Entries);
/// <summary>
/// Each entry embeds a full CloudRecordingSegment as Metadata beside its own Id and Path, so the
/// two Id values are separate fields that this record does not tie together.
/// </summary>
public sealed record CloudSpoolEntry(string Id, CloudRecordingSegment Metadata, string Path, bool Recovered, DateTimeOffset? ExpectedAt, DateTimeOffset? LastFailureAt);
/// <summary>
/// Owner, Plan and Usage are trailing optional members that default to null, so a status can be
/// built with only pairing, account, license and notices.
/// </summary>
public sealed record CloudStatus(bool Paired, string? AccountId, LicenseInfo License, List<CloudNotice> Notices, CloudOwner? Owner = null, CloudPlan? Plan = null, List<CloudCameraUsage>? Usage = null);
public sealed record CloudOwner(string Email, string Username);
public sealed record CloudAccountLoginRequest(string Email, string Password);
/// <summary>
/// IncrementalPrice is a string while MonthlyEstimate is a decimal, so arithmetic on the price
/// needs parsing first.
/// </summary>
public sealed record CloudPlan(string Status, int IncludedCameras, int PairedCameras, int BillableCameras, string IncrementalUnit, string IncrementalPrice, decimal MonthlyEstimate);
public sealed record CloudCameraUsage(Guid Id, long PlaybackBytes);
public sealed record UsbEvent(string Kind, string DevicePath);
/// <summary>
/// CameraId is nullable and the four trailing parameters default to false or null, so a request can
/// be formed from Destination and the time range alone.
/// </summary>
public sealed record ExportRequest(string Destination, Guid? CameraId, long StartUnixMs, long EndUnixMs, bool OptimizeWhenNecessary = false, string? OutputFileName = null, string? SegmentPort = null, string? ExportFormat = null);
/// <summary>
/// Preflight is the only optional parameter and defaults to null; the progress counters
/// BytesCopied, TotalBytes, VerifiedBytes and RemainingBytes are independent fields that the record
/// does not keep consistent with each other.
/// </summary>
public sealed record ExportJob(Guid Id, string Status, long StartUnixMs, long EndUnixMs, string Destination, bool OptimizeWhenNecessary, int Progress, long BytesCopied, long TotalBytes, string? OutputPath, string? Error, DateTimeOffset UpdatedAt, string Phase, long VerifiedBytes, long RemainingBytes, string? ActiveSegmentPath, double? MilliSecondsPerFrame, DateTimeOffset? Deadline, ExportPreflightResult? Preflight = null)
{
    /// <summary>
    /// Returns OutputPath under a second name; being computed rather than stored, it always follows
    /// OutputPath, including after a with-expression. It has no JsonIgnore, so default
    /// System.Text.Json writing emits it next to OutputPath.
    /// </summary>
    public string? FilePath => OutputPath;
}
public sealed record ExportDestination(string Path, long FreeBytes, bool Baseline, bool LimitedFat32);
public sealed record UsbPartition(string DevicePath, string Kind, string Label, string Filesystem, long Size, string MountPath);
public sealed record MelbeliaSettings(string WebhookUrl, string? SecretMasked, bool Enabled, string Token, int TokenTtlMinutes, string? Privacy, bool HasBotToken, string? BotAccountId, string? BotAccountUsername, string? BatchSetupState, string? BatchSetupReason, DateTimeOffset? UpdatedAt, string? ApiUrl, string? CineVideoUrl, string? Kiosk05Url);
public sealed record CameraRecordingStats(Guid CameraId, string Ip, List<int> Channels, int RecordingCount, long Bytes, double Progress, string Status);
public sealed record CameraDeviceInfo(int RoundTripMs, string? Brand, string? IpAddress, string? MacAddress, string? DeviceModel, string? FirmwareVersion);
public sealed record CatalogBrand(string Id, string Brand, string? Icon, string Kind, string Count, bool SupportsStreams, string RequestFormat, bool ProxyVideo);
public sealed record CatalogModel(string Id, string Brand, string Model, string? Kind);
public sealed record CameraOrientation(bool SupportsRotation, bool SupportsMirror);
/// <summary>
/// The codec appears both as an int and as a nullable name, and Orientation nests a
/// CameraOrientation inside each stream.
/// </summary>
public sealed record CameraStreamInfo(string Stream, int Codec, string? CodecName, int Width, int Height, double Fps, int KiloBitrate, double DataUsage, uint PacketRate, CameraOrientation Orientation);
public sealed record CameraStreamsResponse(List<CameraStreamInfo> Streams, string Source);
/// <summary>
/// Reuses CameraStreamInfo as the write shape, so any field added to CameraStreamInfo also becomes
/// part of this request.
/// </summary>
public sealed record CameraStreamsRequest(List<CameraStreamInfo> Streams);
public sealed record CameraPtzInfo(bool Pan, bool Tilt, bool Zoom, bool Focus);
public sealed record CameraPtzMove(string Operation, int Speed);
public sealed record CameraPtzPreset(string Name, string Token);
public sealed record CameraPtzPresetRequest(string Name);
public sealed record CameraAudioInfo(bool SendMute, bool SendOutputMute);
public sealed record AnalyticsStatus(int ModelVersion, string Runtime, List<string> Capabilities);
public sealed record AnalyticsFrameEvidence(string Mime, string DataBase64);
public sealed record AnalyticsEventDetail(string Kind, string? ExternalPersonId, int? FaceIndex, double? Distance, int? InitialDecoyPresent, double? InitialIdentityScore);
public sealed record AnalyticsEventPlayback(Guid CameraId, Guid StorageVolumeId, int ChannelId, long DecodingTimestampMs, long PresentationTimestampMs, long IdentityLockMs, long DecisionMs, string? Codec, double? FrameRate, string? Resolution, long PasswordGeneration);
public sealed record AnalyticsFaceSample(string Embedding, string Thumbnail);
public sealed record AnalyticsPerson(string ExternalId, Guid CameraId, int ChannelId, string Type, string DisplayName, List<AnalyticsFaceSample> Faces, string? Badge, bool Enabled);
public sealed record AnalyticsPersonRequest(Guid CameraId, string DisplayName, string? Badge = null, string? ExternalId = null);
public sealed record AnalyticsEnrollRequest(string Type = "employee", Guid? CameraId = null);
/// <summary>
/// Carries four separate long timestamps for lock, decision, open and close alongside the person
/// and camera identifiers; nothing here orders them.
/// </summary>
public sealed record AttendanceRow(string PersonExternalId, Guid CameraId, int ChannelId, long LockTimestampMs, long DecisionTimestampMs, long OpenTimestampMs, long CloseTimestampMs, string EmployeeName, string CardCode, int PayrollNumber, bool Verified);
public sealed record AnalyticsChannelsRequest(Guid CameraId, List<int> ChannelIds);
public sealed record CloudPairingResponse(bool Ok, string Username, string InitialPassword);
public sealed record AlertSettings(int DiskRetentionDays, List<string> SmtpServers, string? SmtpFrom, List<string> Recipients, string Privacy, bool SendPhotoAttachment);
public sealed record AlarmSettings(List<int> AlertEvents);

/// <summary>
/// ChangedAt is nullable while ChangedBy is not, and LiveFeed nests an AlarmLiveFeed whose camera
/// and channel are both nullable.
/// </summary>
public sealed record AlarmArmState(bool Armed, DateTimeOffset? ChangedAt, string ChangedBy, AlarmLiveFeed LiveFeed);
public sealed record AlarmLiveFeed(Guid? CameraId, int? ChannelId);
public sealed record AlarmArmRequest(bool Armed);
public sealed record AlarmDetectionPlan(int AnalyticsEventType, long KioskMotionAlarm, long RedCodes);
public sealed record MotionSettings(List<Guid> CameraIds);
public sealed record NativeMotionStatus(string BackendName, bool NativeStarted, bool HardwarePullSucceeded, bool FragilityFenceSucceeded, bool GrowableAllocation, int ActiveHardwareRegions, bool DisabledReading, double? IdleCpu, bool FrameSupplierServed);
public sealed record MotionCamera(Guid Id, string Name, string? Ip, List<int> Channels, List<int> MotionChannels);
/// <summary>
/// This record takes many positional parameters, so adding, removing or reordering one breaks every
/// positional construction. Minutes and Intervals are arrays, and record equality compares arrays
/// by reference, not by their elements.
/// </summary>
public sealed record MotionEvent(Guid CameraId, string Ip, int Channel, DateTimeOffset Start, DateTimeOffset End, int Seconds, double Percent, DateTimeOffset FirstMotion, DateTimeOffset LastMotion, int ObservationSeconds, int Boundary0000Samples, int RawActiveSamples, int MinuteActiveSamples, int UniqueTransitions, int DetectorHits, double PulseDensity, int LongestPulseSeconds, int MotionBoundarySamples, int MotionConfirmationSeconds, int MotionSpans, int MotionSpansWithoutSustainedPulse, int MotionFalsePositives, int Fragility0000Outliers, int MaskRectangles, int MaskedHardwareRegions, bool UnrelatedSource, string DetectionBasis, string DetectionSource, bool DetectionCombined, int FrameSupplierLastSubmittedDistance, double? OverlayLatencyMs, long MotionStateFrames, long FinishedSpans, long ExcludedIncompleteSpans, bool Truncated, MotionInterval[] Minutes, MotionInterval[] Intervals);
/// <summary>
/// A flat row of counters and flags for one interval; like MotionEvent, its parameter order is part
/// of the constructor and must stay in step with every positional caller.
/// </summary>
public sealed record MotionInterval(DateTimeOffset Start, DateTimeOffset End, bool Ended, int Seconds, int ClosedSpans, double MeanActiveLevel, int PeakHardwareLevel, int GenerationChanges, bool SpatialSource, bool Released, bool InitializationToleranceApplied, int RegionRows, int RegionLengthInBytes, int ProcessedSamples, int CurrentRegionActiveSamples, int ExplicitRangeRecords, int DistinctPresetCount, int CollectionInvocations, int LocalRegionCeilingSamples, int SafeAssessmentMinimum, bool FrameSupplierSubmittedOnce, bool GapFilled);
public sealed record MelbeliaBot(bool Registered, string? ApiBaseUrl, string? Username, string? EkutusUsername, bool HasPassword, DateTimeOffset? ApiTokenExpiresAt, string? EkutusRole, bool NotificationEnabled, string? CineVideoBaseUrl);
public sealed record NetworkAdapterSettings(bool Enabled, bool Dhcp, string? Address, string? Mask, string? Gateway, string? Dns1, string? Dns2);
public sealed record NetworkAdapterDetails(string Device, bool Wireless, bool Connected, string? Address, string? Mask, string? Gateway, string? Dns1, string? Dns2, string State, string MacAddress, string SpeedState);
public sealed record NetworkHostnameRequest(string Hostname);
public sealed record NetworkConfirmRequest(string Token);
public sealed record NetworkExposureSettings(string Mode, string? HttpsHostname, int? HttpsPort, string? CloudConnectorAccountId, string? ModeChangeToken, int LocalHttpPort, int LocalHttpsPort);
public sealed record NetworkPendingChange(string Token, DateTimeOffset ExpiresAt, string RollbackPolicy);
public sealed record DiscoveryStatus(bool IsEnabled, List<string> InterfacesEnabled, List<string> EndpointReferences);
/// <summary>
/// Repeats the three DiscoveryStatus fields and adds StartupErrors and Ready; the two records are
/// unrelated types, so neither converts to the other implicitly.
/// </summary>
public sealed record DiscoveryHealth(bool IsEnabled, List<string> InterfacesEnabled, List<string> EndpointReferences, List<string> StartupErrors, bool Ready);
public sealed record UpnpMappingStatus(string ExternalPort, int InternalPort, string State, string? Error, string Protocol, string Lease);
public sealed record UpnpStatus(bool Enabled, List<UpnpMappingStatus> Mappings);
/// <summary>
/// Aggregates the snapshot, exposure, discovery, UPnP, role, Wi-Fi, pending-change, route,
/// connector and proxy records; WifiProfiles, PendingChange and StaticRoutes are the only nullable
/// parts.
/// </summary>
public sealed record NetworkSettingsResponse(NetworkSettingsSnapshot Snapshot, NetworkExposureSettings Exposure, DiscoveryStatus Discovery, UpnpStatus Upnp, StationRole Role, List<NetworkWifiProfile>? WifiProfiles, NetworkWifiStatus Wifi, NetworkPendingChange? PendingChange, List<NetworkRoute>? StaticRoutes, NetworkWifiConnector WifiConnector, NetworkProxyConfiguration ProxyConfiguration);
public sealed record NetworkWifiStatus(string Adapter, string Interface, string BackendName, bool Available, string? Ssid, string? Bssid, string? Security, string State, bool Supported, string? UnsupportedReason, string DriverFamily, string Mode, string? IpAddress, string? GatewayAddress, string? DnsAddress, bool MediaCentricConstraintsApplied, bool FirmwareCompatibilityBlocked, string? FirmwareCompatibilityReason);
public sealed record NetworkWifiNetwork(string? Ssid, string? Bssid, string Security, int SignalPercent, int ChannelFrequencyMHz);
public sealed record NetworkWifiScanResponse(List<NetworkWifiNetwork> Networks, bool Supported, string? UnsupportedReason);
public sealed record NetworkWifiConnectRequest(string Ssid, string Security, string? Password);
public sealed record NetworkRolesRequest(StationRole Role, int WifiPriority, List<NetworkWifiProfile>? WifiProfiles);
public sealed record NetworkRoute(string Destination, int Prefix, string Gateway, int Metric, bool Enabled);
public sealed record NetworkRoutesRequest(List<NetworkRoute> Routes);
public sealed record NetworkPlan(bool DesiredListening);
/// <summary>
/// Secret is nullable, so a profile can exist without a stored secret; Priority is a plain int and
/// nothing here prevents two profiles sharing one.
/// </summary>
public sealed record NetworkWifiProfile(int Priority, NetworkInterfaceSpecification Interface, string Ssid, string Bssid, string Security, string? Secret, NetworkWifiProfileSource Source);
public sealed record NetworkChange(DateTimeOffset At, string Area, string? FromValue, string? ToValue, string? TriggeredBy, NetworkPolicyTrace PolicyTrace, ProxyConfigurationTrace ProxyTrace);
public sealed record CameraStorageAssignment(Guid CameraId, string Ip, int ChannelCount, long Usage, Guid? VolumeId);
public sealed record CameraStorageStatus(Guid VolumeId, DateOnly Day, string State, double CoveragePercent, List<LostStorageRange> Lost, DateTimeOffset UpdatedAt);
public sealed record LostStorageRange(DateTimeOffset Start, DateTimeOffset End, string State);
/// <summary>
/// The dictionary key and each value's CameraId are separate fields, and nothing in this record
/// enforces that they match.
/// </summary>
public sealed record StorageLedger(Dictionary<Guid, CameraStorageAssignment> Assignments);
public sealed record CameraOrderRequest(List<Guid> Ids);
public sealed record StartupSettings(string Language, string Timezone);
public sealed record LanguageSetting(string Language);
public sealed record PortSettings(int? Http, int? Https);
public sealed record DevicePorts(bool InUse, int Http, int Https);
/// <summary>
/// Previous values are nullable so a change can be described when nothing was set before, while the
/// new ports, NewBound and NewAlternatives are always required.
/// </summary>
public sealed record PortChange(int HttpPort, int HttpsPort, int? PreviousHttpPort, int? PreviousHttpsPort, string? PreviousBound, List<int>? PreviousAlternatives, string NewBound, List<int> NewAlternatives, bool RequiresRestart);
/// <summary>
/// Pending and Effective both use PortSettings, whose ports are nullable, while Current uses
/// DevicePorts with plain int ports.
/// </summary>
public sealed record PortsResponse(DevicePorts Current, PortSettings Pending, PortSettings Effective, PortChange? PendingChange);
public sealed record CameraGroup(Guid Id, string Name, List<Guid> CameraIds, int Shortcut, string? CustomLayout);
public sealed record CameraGroupRequest(string Name, int Shortcut, string? CustomLayout);
public sealed record CameraGroupAssignment(List<Guid> CameraIds);
public sealed record GpuInfo(string Family, string Model, ulong VramBytes, string? DriverVersion, string? OpenGlRenderer);
public sealed record UiRenderReport(string Backend, double FrameMsP50, double FrameMsP95, double FullRedrawMsP95, double LargestDirtyAreaRatio);
public sealed record DeviceResources(UiRenderReport Render, List<string> Warnings);
/// <summary>
/// TemperatureCelsius is the only nullable reading; memory values are ulong while DiskFreeBytes is
/// a signed long.
/// </summary>
public sealed record SystemUsageSample(DateTimeOffset Time, double CpuPercent, ulong GpuBytes, ulong RamBytes, long DiskFreeBytes, double? TemperatureCelsius);
public sealed record DeviceInfoSnapshot(string Hostname, string Release, string Os, DateTimeOffset FirmwareDate, string FirmwareVersion, string CpuModel, string Architecture, int CpuCores, double CpuGHz, ulong TotalMemoryBytes, ulong AvailableMemoryBytes, List<SystemUsageSample> Samples);
/// <summary>
/// Cells holds the per-cell records, and CustomLayout is nullable beside the required Layout
/// string.
/// </summary>
public sealed record SavedLiveView(Guid Id, string Name, string Layout, bool IsDefault, bool ShowGrids, bool ShowPtzControls, bool EnableLoop, bool FitNativeRatio, bool ShowEventPopups, int TalkMaxSeconds, int LoopIntervalSeconds, int Screen, int EkranSwitch, int DisplayType, int CoSwitch, string? CustomLayout, List<SavedLiveViewCell> Cells);
public sealed record ConnectedPhonesResponse(List<PhonePairing> Connected, List<PairingRequest> Requests);
public sealed record PhonePairing(Guid Id, string Username, string Role, string Status, DateTimeOffset CreatedAt, DateTimeOffset? ExpiresAt, DateTimeOffset? LastActive);
public sealed record PhoneLog(long Id, Guid PairingId, Guid CameraId, string Ip, int Channel, string Action, DateTimeOffset At);
/// <summary>
/// First is stored with the page, while Next is derived from Entries and never stored.
/// </summary>
public sealed record CloudLogPage(List<CloudLogEntry> Entries, DateTimeOffset? First)
{
    /// <summary>
    /// JsonIgnore keeps Next out of the JSON. An empty page yields null; otherwise it returns the
    /// At of the first entry in list order, so entries at t1 then t2 give t1.
    /// </summary>
    [JsonIgnore]
    public DateTimeOffset? Next => Entries.Count is 0 ? null : Entries[0].At;
}
