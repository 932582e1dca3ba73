namespace Gallenia.Device.Contracts;

/// <summary>
/// Positional order is the constructor signature, so insert new members only at the end, with
/// defaults. The default StorageIds.AutomaticTarget must remain a compile-time constant. The grid
/// defaults give GridBottom − GridTop = 1 and GridRight − GridLeft = 1.
/// </summary>
public sealed record CameraInfo(
    Guid Id,
    string Name,
    string Brand,
    string Model,
    string Address,
    string Username,
    string Password,
    int Port,
    bool Enabled,
    string Interface = "",
    string SourceFingerprint = "",
    int GroupIndex = 0,
    int ChannelIndex = 0,
    bool Favorite = false,
    bool Protected = false,
    int RetentionDays = 0,
    long AssignedQuotaBytes = 0,
    string RecordingTargetId = StorageIds.AutomaticTarget,
    int MotionThreshold = 2,
    int MotionSensitivity = 8,
    string MotionArea = "",
    string MotionLightingRegion = "",
    string MotionExclusions = "",
    int MotionMinimumSizePercent = 8,
    int MotionMinimumDurationSeconds = 2,
    int MotionCooldownSeconds = 10,
    string DetectionSettings = "",
    string MetadataFormat = "VideoTube5",
    string AnalyticsMode = "Off",
    string FaceProfiles = "",
    string ObjectProfiles = "",
    string ZoneProfiles = "",
    string RuleProfiles = "",
    string PrivacyMask = "",
    int GroupSlot = 0,
    int GridTop = 0,
    int GridLeft = 0,
    int GridBottom = 1,
    int GridRight = 1,
    bool GridColSpanExplicit = false,
    string CameraNameId = "",
    int SortIndex = 0,
    int UseSyncID = 0,
    int TimeOffset = 0,
    int MotionROIType = 0,
    int MotionStopTime = 0,
    int WindowTimeout = 0);

/// <summary>Signed, read-only inventory of a certified legacy VideoTube5 install.</summary>
public sealed record NvrDiscoverRequest(string ArchiveFileName);

/// <summary>
/// The lists are IReadOnlyList&lt;T&gt;, which System.Text.Json fills as List&lt;T&gt; when
/// reading.
/// </summary>
public sealed record NvrDiscoverResponse(
    string ArchiveSha256,
    string FormatVersion,
    string SourceFingerprint,
    string ConfigurationSha256,
    string RecordingPayloadSha256,
    IReadOnlyList<NvrDevice> Devices,
    IReadOnlyList<NvrChannel> Channels,
    IReadOnlyList<NvrRecordingDirectory> RecordingDirectories,
    IReadOnlyList<NvrRecordingFile> RecordingFiles);

/// <summary>
/// Optional, explicit reconstruction request. The payload must contain every
/// advertised recording (bounded to 16,384 files); partial recordings are rejected.
/// A future fingerprint is not guessed.
/// </summary>
public sealed record NvrImportRequest(
    string ArchiveFileName,
    string RecordingArchiveFileName);
/// <summary>
/// Every field is nullable and defaults to null, so a JSON body that omits a field binds the same
/// as one that sends null. UseSyncID, MotionROIType, MotionStopTime and WindowTimeout have
/// different types here than in CameraInfo (bool or string against int), so applying them needs a
/// conversion.
/// </summary>
public sealed record UpdateCameraRequest(
    string? Name = null,
    string? Address = null,
    string? Username = null,
    string? Password = null,
    int? Port = null,
    bool? Enabled = null,
    string? RecordingTargetId = null,
    int? MotionThreshold = null,
    int? MotionSensitivity = null,
    string? MotionArea = null,
    int? MotionMinimumSizePercent = null,
    int? MotionMinimumDurationSeconds = null,
    int? MotionCooldownSeconds = null,
    string? DetectionSettings = null,
    string? MotionLightingRegion = null,
    string? MotionExclusions = null,
    string? MotionROIType = null,
    string? MotionStopTime = null,
    bool? UseSyncID = null,
    int? TimeOffset = null,
    bool? Favorite = null,
    bool? Protected = null,
    int? RetentionDays = null,
    long? AssignedQuotaBytes = null,
    string? MetadataFormat = null,
    string? AnalyticsMode = null,
    string? FaceProfiles = null,
    string? ObjectProfiles = null,
    string? ZoneProfiles = null,
    string? RuleProfiles = null,
    string? PrivacyMask = null,
    int? GroupSlot = null,
    int? GridTop = null,
    int? GridLeft = null,
    int? GridBottom = null,
    int? GridRight = null,
    bool? GridColSpanExplicit = null,
    string? CameraNameId = null,
    int? SortIndex = null,
    string? WindowTimeout = null);

/// <summary>
/// One Changes value applies to every id. Ids is a plain array, so duplicates and an empty list
/// reach the handler as sent.
/// </summary>
public sealed record BulkCameraRequest(Guid[] Ids, UpdateCameraRequest Changes);

/// <summary>
/// Address is nullable, and an omitted address binds the same as null.
/// </summary>
public sealed record CameraIpRequest(string? Address);

/// <summary>
/// Disk usage for recording. The device keeps recording by deleting the oldest
/// segments once the configured quota is reached, so used space stays flat.
/// </summary>
public sealed record StorageSummary(
    string RecordingMode,
    long QuotaBytes,
    long QuotaUsedBytes,
    double QuotaPercent,
    int CameraCount,
    int SegmentCount,
    DateTimeOffset? OldestSegmentAt,
    DateTimeOffset? NewestSegmentAt,
    string State);

/// <summary>
/// A recorded time span for a camera, merged across consecutive segments. If a
/// span exists, that second was recorded. The device records every second a
/// camera is enabled (footage is kept until the quota forces it out), so a
/// missing span means no camera was recording then, not a failure.
/// </summary>
public sealed record PlaybackSegment(
    Guid CameraId,
    string CameraName,
    DateTimeOffset StartAt,
    DateTimeOffset EndAt);

/// <summary>The quota a recording setup settled on, with what it works out to in time.</summary>
public sealed record CameraStorageAssignment(
    Guid CameraId,
    long QuotaBytes,
    long DailyBytes,
    TimeSpan Retention);

/// <summary>An allocatable recording place, with no order or policy decisions.</summary>
public sealed record RecordingDisk(
    string Id,
    string Name,
    string Serial,
    string Transport,
    long Bytes,
    long FreeBytes,
    bool Ready,
    string Reason);

/// <summary>
/// ClearedAt is null until a clear time is recorded, while StartedAt always has a value.
/// FullSegmentRetention serializes as a TimeSpan string.
/// </summary>
public sealed record StorageIncident(
    string Rule,
    long RequestedBytes,
    long AvailableBytes,
    TimeSpan FullSegmentRetention,
    DateTimeOffset StartedAt,
    DateTimeOffset? ClearedAt,
    string State,
    string Detail);

/// <summary>
/// One page of incidents. If Total counts all incidents, Total 45 with PageSize 20 makes 3 pages,
/// the last holding 5. A PageSize of 0 gives no page count.
/// </summary>
public sealed record StorageIncidentPage(
    StorageIncident[] Incidents,
    int Page,
    int PageSize,
    int Total);

/// <summary>
/// The decided setup plus what has actually been done: how much of the target
/// each disk has committed so far. Preparing advances this; recording keeps it.
/// The camera and which disk is its primary are appointed once, when its
/// recording stops, and only from that moment does it carry a disk identity.
/// Every byte that can ever be lost is accounted to one of those two events.
/// </summary>
public sealed record CameraStorageStatus(
    Guid CameraId,
    string CameraName,
    bool Recording,
    bool Attainable,
    bool OnARecordingDisk,
    long QuotaBytes,
    long DailyBytes,
    TimeSpan Retention,
    string Safeguard,
    int CrossDiskSegments,
    int BackupCopies,
    int SwapCandidates,
    string Disks,
    long DurabilityShortfallBytes = 0,
    long CopiesShortfallBytes = 0,
    long RetentionShortfallBytes = 0,
    long RepairCommittedBytes = 0,
    long RepairCommittedDays = 0,
    long RepairCommittedSeconds = 0,
    long RepairRemainingBytes = 0,
    double PhysicalPrepPercent = 0,
    double WorkPercent = 0,
    TimeSpan RetentionRemaining = default,
    string Issue = "");

/// <summary>
/// Why footage was overwritten, per disk, accounted by relative version. The two
/// streams partition exactly: every overwritten byte was a primary of its own
/// stream or a backup of the other one (firsts had not yet made a swap). It is
/// current, not cumulative.
///
/// Losses concentrated at either end of an interval are one event, but a rule can
/// sit in the middle of another: while the system is stopped, presence is
/// unknowable rather than false, so the start of Stop is cut while its end is kept.
/// </summary>
public sealed record LostStorageRange(
    string Kind,
    string DiskSerial,
    long Bytes,
    TimeSpan SpanTime,
    DateTimeOffset At)
{
    /// <summary>Lost while storing unprotected primaries.</summary>
    public const string FromPrimaries = "primaries";

    /// <summary>Lost while rewriting backups for primaries.</summary>
    public const string FromBackups = "backups";

    /// <summary>Lost while rewriting stop protection copies.</summary>
    public const string FromStopCopies = "stop-copies";
}

public sealed record StorageLedger(long PrimaryBytes, long BackupBytes, long StopCopyBytes);

/// <summary>
/// The order recording uses disks in, as camera ids. Cameras not listed
/// yet follow in their configured order, and ids that name no camera are
/// ignored, so a saved order survives cameras coming and going.
/// </summary>
public sealed record CameraOrderRequest(Guid[] CameraIds);

/// <summary>What starts up with the machine, and whether it starts at all foregrounded.</summary>
public sealed record StartupSettings(bool Autostart, bool Foreground);

public sealed record LanguageSetting(string Code);

/// <summary>
/// PortsJson is a JSON document held as a string. It is written as one escaped string value, not a
/// nested object, and this record does not validate it.
/// </summary>
public sealed record PortSettings(string PortsJson, bool Apply);

public sealed record DevicePorts(int Web, int Rtsp);

public sealed record PortChange(string[] Changed, string[] Restarted, string[] Kept);

/// <summary>
/// Change is nullable and serializes as null when unset.
/// </summary>
public sealed record PortsResponse(PortSettings Settings, DevicePorts Active, PortChange? Change);

public sealed record CameraGroup(
    int Slot,
    int Columns,
    int Rows,
    int Spacing,
    string Background,
    int Quality,
    string Ratio,
    string SortMode,
    int AspectRatio,
    int Quality2,
    int FrameRate,
    int RefreshInterval,
    int VideoCodec,
    bool Battery,
    int AlarmDetectionPeriodPlan);

/// <summary>
/// Same binding rule as UpdateCameraRequest: an omitted field and an explicit null arrive
/// identical.
/// </summary>
public sealed record CameraGroupRequest(
    int? Columns = null,
    int? Rows = null,
    int? Spacing = null,
    string? Background = null,
    int? Quality = null,
    string? Ratio = null,
    string? SortMode = null,
    int? AspectRatio = null,
    int? Quality2 = null,
    int? FrameRate = null,
    int? RefreshInterval = null,
    int? VideoCodec = null,
    bool? Battery = null,
    int? AlarmDetectionPeriodPlan = null);

/// <summary>
/// Grid bounds mirror the GridTop, GridLeft, GridBottom and GridRight fields of CameraInfo, for one
/// camera in one group slot.
/// </summary>
public sealed record CameraGroupAssignment(int Slot, Guid CameraId, int GridTop, int GridLeft, int GridBottom, int GridRight);

/// <summary>
/// GPU renderer state. Windows Graphics Capture and DXGI both identify GPUs by
/// LUID rather than list index, so a user selection survives adding or removing
/// an adapter.
/// </summary>
public sealed record GpuInfo(
    string Luid,
    int Index,
    string Name,
    string DriverVersion,
    string Category,
    string DirectXLevel,
    bool Capture,
    bool Selected,
    bool Primary,
    bool MetadataMocCapable = false);

/// <summary>Measured GUI and WebGL presentation state, including recovery events.</summary>
public sealed record UiRenderReport(
    string Renderer,
    double Fps,
    int FrameTimeP95Millis,
    long GpuMemoryBytes,
    int MemoryPressurePercent,
    bool Foreground,
    int ViewportWidth,
    int ViewportHeight,
    double ScaleFactor,
    int DecoderRestarts,
    int RendererRestarts,
    bool PresentationFallbackActive,
    string PresentationFallbackReason,
    bool AppDihSupported,
    bool AppDihActive,
    string AppDihReason,
    bool AppDihNeedsRestart,
    DateTimeOffset ReportedAt);

/// <summary>Conservative limits enforced by the device-local recovery supervisor.</summary>
public sealed record DeviceResources(
    int MaximumStreamsPerWorker,
    int MaximumDecoderRestartsPerHour,
    int MaximumRendererRestartsPerHour,
    int TransientRetryBufferMegabytes,
    int PreImportantSeconds,
    int PostImportantSeconds,
    string[] Guarantees)
{
    /// <summary>
    /// Static preset created once and shared by all readers. Its Guarantees array is shared too,
    /// and arrays stay writable even though the property is init-only. Derive a copy rather than
    /// editing it.
    /// </summary>
    public static DeviceResources Raspberry4 { get; } = new(
        MaximumStreamsPerWorker: 16,
        MaximumDecoderRestartsPerHour: 8,
        MaximumRendererRestartsPerHour: 4,
        TransientRetryBufferMegabytes: 128,
        PreImportantSeconds: 30,
        PostImportantSeconds: 30,
        Guarantees:
        [
            "never copies decoded video in Lua",
            "measures before widening existing capabilities",
            "enforces live operations with the same scope handlers"
        ]);
}

/// <summary>
/// TemperatureCelsius is nullable and serializes as null when absent, while CpuPercent always holds
/// a value.
/// </summary>
public sealed record SystemUsageSample(
    DateTimeOffset At,
    double CpuPercent,
    ResourceUsage Memory,
    ResourceUsage Disk,
    double? TemperatureCelsius,
    RecordingUsage Recording);

/// <summary>
/// Each nullable reading sits beside a threshold that always holds a value, so a missing reading
/// still comes with its threshold.
/// </summary>
public sealed record DeviceInfoSnapshot(
    SystemInfo System,
    string BatteryStatus,
    ResourceUsage Memory,
    ResourceUsage Disk,
    double? CpuPercent,
    double CpuThreshold,
    double? CpuFanPercent,
    double CpuFanThreshold,
    double? CpuTemperatureCelsius,
    double CpuTemperatureThreshold,
    double? BoardTemperatureCelsius,
    double BoardTemperatureThreshold,
    RecordingUsage Recording,
    DateTimeOffset At);

/// <summary>
/// CameraIds is an array, so its order is kept through serialization.
/// </summary>
public sealed record SavedLiveView(
    Guid Id,
    string Name,
    Guid[] CameraIds);

public sealed record ConnectedPhonesResponse(PhonePairing[] Phones, PhoneLog[] Logs);

public sealed record PhonePairing(Guid Id, string Name, string BoundIp, bool Active, DateTimeOffset PairedAt);

public sealed record PhoneLog(
    Guid Id, string Name, string Address, string Protocol,
    string Environment, DateTimeOffset At);
