/*
 * Defines the immutable positional records that make up the device's data contract: cameras and
 * NVR discovery and import, storage, recording policy and playback segments, cloud sync and plans,
 * exports and USB targets, port settings, camera groups, GPU and hardware reports, phone pairing,
 * and per-camera stream, PTZ, audio and device details. The records hold no logic and are composed
 * into larger records, as with MelbeliaSettings, PortsResponse and DeviceInfoSnapshot. As records,
 * they compare by value. The few JsonPropertyName attributes from System.Text.Json fix those wire
 * names whatever naming policy the serializer applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Full camera state as one flat record. MacAddress, CloudViewUrl, NvrSourcePath and StorageDiskId
/// are nullable, so consumers must handle their absence. Every other string here is declared
/// non-nullable.
/// </summary>
public sealed record CameraInfo(
    Guid Id,
    Guid CameraGroupId,
    string Name,
    string Ip,
    string? MacAddress,
    string DnsName,
    string Brand,
    string Type,
    string AccessMode,
    string? CloudViewUrl,
    string Username,
    string Password,
    int OnvifPort,
    int RtspPort,
    string StreamUri,
    string SubStreamUri,
    string RecordingMode,
    bool AudioRecording,
    bool MotionCleanup,
    string? NvrSourcePath,
    string? StorageDiskId,
    bool Online,
    bool Enabled,
    decimal Quality,
    bool MotionRecord,
    bool MotionDetect,
    bool MotionNotify,
    bool MotionAlarm,
    bool FaceAlarm,
    bool MaskAlarm,
    bool LineCrossingDetect,
    bool IntrusionDetect,
    bool Ptz);

/// <summary>
/// Every field is required, unlike NvrImportRequest, where the credentials are nullable.
/// </summary>
public sealed record NvrDiscoverRequest(string Ip, string Username, string Password, int OnvifPort);

/// <summary>
/// The counts travel alongside the Cameras array. Nothing in this record ties Total or Matched to
/// that array's length.
/// </summary>
public sealed record NvrDiscoverResponse(
    CameraInfo[] Cameras,
    int Total,
    int Recordings,
    int StreamFailures,
    int StreamWarnings,
    int Matched);

/// <summary>
/// Cameras is nullable, so an import request can carry no camera list at all. Username and Password
/// are also optional here.
/// </summary>
public sealed record NvrImportRequest(
    string Ip,
    string? Username,
    string? Password,
    int OnvifPort,
    int RtspPort,
    StartOnDeviceCamera[]? Cameras);

/// <summary>
/// Only Name and Ip are non-nullable. The stream URIs, credentials, ports and AccessMode may all be
/// null.
/// </summary>
public sealed record AddCameraRequest(
    string Name,
    string Ip,
    string? StreamUri,
    string? SubStreamUri,
    string? Username,
    string? Password,
    int? OnvifPort,
    int? RtspPort,
    string? AccessMode);

/// <summary>
/// Only the first nine parameters are required when the constructor is called. The rest take
/// defaults when omitted, so new UpdateCameraRequest(name, ip, null, null, null, null, null, null,
/// null) yields AudioRecording, MotionCleanup, Enabled and MotionRecord set to true, Quality set to
/// 0, and every detection and alarm flag plus Ptz set to false.
/// </summary>
public sealed record UpdateCameraRequest(
    string Name,
    string Ip,
    string? StreamUri,
    string? SubStreamUri,
    string? Username,
    string? Password,
    int? OnvifPort,
    int? RtspPort,
    string? RecordingMode,
    string? MacAddress = null,
    bool AudioRecording = true,
    bool MotionCleanup = true,
    string? NvrSourcePath = null,
    string? StorageDiskId = null,
    bool Enabled = true,
    string? AccessMode = null,
    string? CloudViewUrl = null,
    decimal Quality = 0,
    bool MotionRecord = true,
    bool MotionDetect = false,
    bool MotionNotify = false,
    bool MotionAlarm = false,
    bool FaceAlarm = false,
    bool MaskAlarm = false,
    bool LineCrossingDetect = false,
    bool IntrusionDetect = false,
    bool Ptz = false);

/// <summary>
/// Position defaults to false when not supplied.
/// </summary>
public sealed record BulkCameraRequest(Guid[] Ids, bool Position = false);

public sealed record CameraIpRequest(string Ip);

public sealed record StorageSummary(
    string DatabaseDirectory,
    string Drive,
    long AvailableBytes,
    long TotalBytes,
    RecordingDisk[] RecordingDisks);

/// <summary>
/// MaintenanceVersion and RetentionProfileVersion are unsigned, so they cannot hold negative
/// values.
/// </summary>
public sealed record RecordingPolicy(
    Guid Id,
    string ScheduleKind,
    int VideoRetentionDays,
    int PostMotionSeconds,
    bool DailyFullRecording,
    bool ContinuousRecording,
    string RecordingQuality,
    string MaxBitrate,
    string Codec,
    string KeyframeInterval,
    string? SubStreamProfile,
    bool MotionStreamEnabled,
    string PreMotionBuffer,
    uint MaintenanceVersion,
    uint RetentionProfileVersion);

/// <summary>
/// The extra AgentSchemaVersion property takes both its JSON name and its default value from the
/// AgentSchemaVersion type. Those references are qualified with global:: so they resolve to the
/// type rather than to the property of the same name. The property: target puts the attribute on
/// the generated property instead of on the constructor parameter.
/// </summary>
public sealed record PlaybackSegment(
    Guid Id,
    Guid CameraId,
    string Timeline,
    string RecordingStream,
    DateTime StartedAtUtc,
    DateTime EndedAtUtc,
    long SizeBytes,
    long EstimatedBitrateBps,
    string SegmentState,
    bool ImportantEvent,
    [property: JsonPropertyName(global::Gallenia.Device.Contracts.AgentSchemaVersion.Name)] int AgentSchemaVersion = global::Gallenia.Device.Contracts.AgentSchemaVersion.Current);

/// <summary>
/// StoragePlacement defaults to "both" and AgentToken is nullable. The other settings are required.
/// </summary>
public sealed record CloudConnectionSettings(string Endpoint, string? AgentToken, string LiveSpeedTier, string BackupSpeedTier, string StoragePlacement = "both");

public sealed record CloudSpeedRecommendation(string Recommended, string Message);

/// <summary>
/// OldestPendingAtUtc is nullable, so a queue status can be reported with no pending timestamp.
/// </summary>
public sealed record CloudQueueStatus(long PendingBytes, long MaxBytes, bool RecoveryMode, DateTime? OldestPendingAtUtc);

/// <summary>
/// RecordingStream is nullable, unlike the non-nullable RecordingStream on PlaybackSegment.
/// </summary>
public sealed record CloudSpoolEntry(Guid Id, Guid CameraId, DateTime StartedAtUtc, DateTime EndedAtUtc, long SizeBytes, string? RecordingStream);

public sealed record CloudStatus(bool Connected, string SyncMode, string Message);

public sealed record CloudNotice(string Code, string Title, string Message);

public sealed record CloudOwner(Guid Id, int PlanSlots);

public sealed record CloudAccountLoginRequest(string Email, string Password);

/// <summary>
/// CameraUsage holds one CloudCameraUsage entry per camera id. UsageCountersByKind is a nullable
/// dictionary, so readers must handle it being absent. Notices is exposed as a read-only list
/// rather than an array.
/// </summary>
public sealed record CloudPlan(
    string? Name,
    int SlotsPurchased,
    int MaxSlots,
    string CapPolicy,
    DateTime? HardCapStartsAtUtc,
    long AiFramesUsed,
    long AiFrameLimit,
    long DlbBytesUsed,
    long DlbBytesGranted,
    CloudCameraUsage[] CameraUsage,
    Dictionary<string, long>? UsageCountersByKind,
    IReadOnlyList<CloudNotice> Notices);

public sealed record CloudCameraUsage(Guid Id, long AiFramesUsed, long DlbBytesUsed);

public sealed record ExportRequest(Guid CameraId, DateTime StartedAtUtc, DateTime EndedAtUtc, Guid DestinationId);

public sealed record UsbEvent(string Id, string Action, DateTime DetectedAtUtc);

/// <summary>
/// Only the identity, range, destination, status and byte counters are non-nullable. Every
/// lifecycle timestamp, the requester fields, the paths and ErrorMessage may be null.
/// </summary>
public sealed record ExportJob(
    Guid Id,
    Guid CameraId,
    DateTime StartedAtUtc,
    DateTime EndedAtUtc,
    string DestinationPath,
    Guid DestinationId,
    string Status,
    string? BackupPath,
    string? ErrorMessage,
    long ProcessedBytes,
    long TotalBytes,
    int ProgressPercent,
    string? CurrentStage,
    DateTime? QueuedAtUtc,
    DateTime? StartedProcessingAtUtc,
    DateTime? FinishedAtUtc,
    Guid? RequestedByUserId,
    string? RequestedByUsername,
    string? FilePath,
    long FileSizeBytes,
    DateTime? ExpiresAtUtc);

/// <summary>
/// Sizes arrive pre-formatted as TotalText and FreeText, alongside the numeric FreePercent.
/// </summary>
public sealed record ExportDestination(
    Guid Id,
    string Name,
    string Path,
    string DriveId,
    string TotalText,
    string FreeText,
    int FreePercent,
    string UsageStatus,
    string Transport,
    bool Protected,
    bool BackupTarget);

public sealed record UsbPartition(string Id, string Name, string Path, string Transport);

/// <summary>
/// Groups three sub-records into one settings object.
/// </summary>
public sealed record MelbeliaSettings(
    StartupSettings Startup,
    PortSettings Ports,
    DiscoverySettings Discovery);

/// <summary>
/// Language is typed as LanguageValueSetting, which is a different record from LanguageSetting
/// declared below.
/// </summary>
public sealed record StartupSettings(LanguageValueSetting Language, bool AutoStart);

/// <summary>
/// Wraps a single string Value.
/// </summary>
public sealed record LanguageSetting(string Value);

/// <summary>
/// Carries three complete DevicePorts sets: Current, Pending and Recommended. ConfigError is
/// nullable and sits next to the ConfigPersisted flag.
/// </summary>
public sealed record PortSettings(
    DevicePorts Current,
    DevicePorts Pending,
    DevicePorts Recommended,
    bool RestartRequired,
    bool ConfigPersisted,
    string? ConfigError,
    int LivePort,
    int AvailablePort);

/// <summary>
/// Native is the only port here with no counterpart in PortChange, so a change request cannot set
/// it.
/// </summary>
public sealed record DevicePorts(
    int Api,
    int Web,
    int WebSocket,
    int Discovery,
    int Agent,
    int Native);

/// <summary>
/// ExpectedCurrentApi is the only required value. Every port left at its default of null is simply
/// absent from the change.
/// </summary>
public sealed record PortChange(
    int ExpectedCurrentApi,
    int? Api = null,
    int? Web = null,
    int? WebSocket = null,
    int? Discovery = null,
    int? Agent = null);

/// <summary>
/// NextAddress is always present, while AlternateAddress may be null.
/// </summary>
public sealed record PortsResponse(
    PortSettings Settings,
    Uri NextAddress,
    Uri? AlternateAddress,
    bool RestartScheduled);

/// <summary>
/// The property: target places the JsonPropertyName attribute on the generated property, which pins
/// the wire name to "customRecordingModeConfigured".
/// </summary>
public sealed record CameraGroup(
    Guid Id,
    string Name,
    Guid? ParentId,
    int SortOrder,
    string PolicyMode,
    [property: JsonPropertyName("customRecordingModeConfigured")] bool CustomRecordingModeConfigured,
    string RecordingMode,
    string RecordingQuality,
    int RetentionDays,
    int PostMotionSeconds,
    bool DailyFullRecording,
    bool ContinuousRecording,
    string MaxBitrate,
    string RecordingCodec,
    string KeyframeInterval,
    string SubStreamRecording,
    bool MotionStreamEnabled,
    string PreMotionBuffer,
    string SmartCleanup,
    DateTime CreatedAtUtc);

/// <summary>
/// PolicyMode defaults to "manual", and every policy field defaults to null. As a result, new
/// CameraGroupRequest("Lobby") is a valid request that carries only a name. The JSON name pin
/// matches the one on CameraGroup.
/// </summary>
public sealed record CameraGroupRequest(
    string Name,
    Guid? ParentId = null,
    string PolicyMode = "manual",
    [property: JsonPropertyName("customRecordingModeConfigured")] bool CustomRecordingModeConfigured = false,
    string? RecordingMode = null,
    string? RecordingQuality = null,
    int? RetentionDays = null,
    int? PostMotionSeconds = null,
    bool? DailyFullRecording = null,
    bool? ContinuousRecording = null,
    string? MaxBitrate = null,
    string? RecordingCodec = null,
    string? KeyframeInterval = null,
    string? SubStreamRecording = null,
    bool? MotionStreamEnabled = null,
    string? PreMotionBuffer = null,
    string? SmartCleanup = null);

/// <summary>
/// ApplyPolicy defaults to false when not supplied.
/// </summary>
public sealed record CameraGroupAssignment(Guid[] CameraIds, bool ApplyPolicy = false);

/// <summary>GPU adapter discovered by DXGI — vendor, VRAM, driver version.</summary>
public sealed record GpuAdapter(
    string Name,
    string Vendor,
    string Driver,
    long VramBytes,
    bool IsIntegrated,
    bool IsSoftware);

/// <summary>Melbelia UI rendering backend currently active (WebView2 or WebGPU).</summary>
public sealed record GpuRendering(
    bool AdapterAvailable,
    string Backend,
    string RendererString,
    GpuAdapter[] Adapters);

/// <summary>GPU-assisted video playback state (browser-layer, not server NVENC/VAAPI/QSV).</summary>
public sealed record GpuVideoDecode(
    string State,
    string? UnavailableReason);

/// <summary>
/// Adapters appears both here and inside Rendering. They are two separate arrays, and nothing in
/// the type keeps them in step.
/// </summary>
public sealed record GpuInfo(
    GpuAdapter[] Adapters,
    GpuRendering Rendering,
    GpuVideoDecode VideoDecode);

/// <summary>Minimal output capability reported by the native GPU probe.</summary>
public sealed record GpuOutput(
    string Kind,
    bool Available,
    string Backend,
    string[] SupportedCapabilities);

/// <summary>Authoritative preflight result from the executable that owns HTML rendering.</summary>
public sealed record UiRenderReport(
    string Status,
    string Browser,
    string[] BlockingFailures,
    string[] Warnings);

/// <summary>
/// Current is nullable, so a resource read can include GPU info without a usage sample.
/// </summary>
public sealed record DeviceResources(
    GpuInfo Gpu,
    SystemUsageSample? Current);

/// <summary>
/// GpuPercent is nullable, unlike the CPU, memory and disk figures.
/// </summary>
public sealed record SystemUsageSample(
    decimal CpuPercent,
    decimal MemoryPercent,
    decimal DiskIoRate,
    decimal? GpuPercent);

/// <summary>Complete read for the settings hardware page.</summary>
public sealed record DeviceInfoSnapshot(
    string DeviceName,
    string Os,
    string Cpu,
    long MemoryTotalBytes,
    GpuInfo Gpu,
    UiRenderReport UiRender,
    SystemUsageSample? Current);

/// <summary>
/// The layout is kept as an opaque JSON string. DefaultForUsername is nullable.
/// </summary>
public sealed record SavedLiveView(Guid Id, string Name, string? DefaultForUsername, string LayoutJson);

/// <summary>Su anda oturum acmis telefonlarin anlik listesi.</summary>
public sealed record ConnectedPhonesResponse(PhonePairing[] Phones);

/// <summary>Bir telefonun eslesme oturumu ozeti; token/IP/UA kasten dahil degil.</summary>
public sealed record PhonePairing(
    Guid Id,
    string Name,
    Guid UserId,
    DateTime CreatedAtUtc,
    DateTime? ExpiresAtUtc,
    DateTime? RevokedAtUtc,
    string Platform,
    string Role,
    DateTime? LastSeenAtUtc,
    string? LastSummary);

/// <summary>Sayfalanmis telefon oturum gecmisi; ham IP/UA kasten donmez.</summary>
public sealed record PhoneLog(
    int Id,
    Guid? PairingId,
    DateTime OccurredAtUtc,
    string EventType,
    bool Success,
    string? Method,
    string? Reason,
    Guid? UserId,
    string? Platform);

public sealed record SupportLogsResponse(string[] Lines);

public sealed record CameraOrientation(bool HorizontalFlip, bool VerticalFlip, int Rotation);

public sealed record CameraStreamInfo(
    int Id,
    string Name,
    string Resolution,
    string FrameRate,
    string Codec,
    int Width,
    int Height);

/// <summary>
/// PreferredId is nullable, so a response may name no preferred stream.
/// </summary>
public sealed record CameraStreamsResponse(CameraStreamInfo[] Streams, Guid? PreferredId);

/// <summary>
/// Sending null for PreferredId expresses no preference.
/// </summary>
public sealed record CameraStreamsRequest(Guid? PreferredId);

/// <summary>
/// Zoom and tilt limits are given as min/max pairs. Supported moves are given as plain strings.
/// </summary>
public sealed record CameraPtzInfo(
    string[] SupportedMoves,
    double MinZoom,
    double MaxZoom,
    double MinTilt,
    double MaxTilt);

/// <summary>
/// Carries direction, speed, a Continuous flag and a duration in milliseconds.
/// </summary>
public sealed record CameraPtzMove(
    string Direction,
    double Speed,
    bool Continuous,
    int DurationMilliseconds);

public sealed record CameraPtzPreset(string Token, string Name);

/// <summary>
/// PresetId is nullable.
/// </summary>
public sealed record CameraPtzPresetRequest(string? PresetId);

/// <summary>
/// AttributionUnavailableReason is nullable and sits next to the Available and Enabled flags.
/// </summary>
public sealed record CameraAudioInfo(
    bool Available,
    bool Enabled,
    double InputLevel,
    double OutputLevel,
    bool DuplexSupported,
    string? AttributionUnavailableReason);

/// <summary>
/// Only Manufacturer and ServiceUrl are non-nullable. Every other descriptive field may be null.
/// </summary>
public sealed record CameraDeviceInfo(
    string Manufacturer,
    string? Model,
    string? FirmwareVersion,
    string? SerialNumber,
    string? HardwareId,
    string ServiceUrl);
