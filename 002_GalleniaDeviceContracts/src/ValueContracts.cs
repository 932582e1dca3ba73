/*
 * Storage, recording policy, analytics and audio value records. StorageSummary is a flat snapshot
 * with a default for every member. The analytics records nest from event detail to playback, frame
 * evidence and per-face samples. AnalyticsPerson and its request describe identities, and
 * AttendanceRow summarises one subject for one day.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// Every parameter has a default, so new StorageSummary() yields null device strings, zero counts,
/// sizes and rates, and false flags. A producer can fill in only the members it has values for.
/// Sizes are long bytes, while the recording and export rate members are doubles.
/// </summary>
public sealed record StorageSummary(
    string? Device = null,
    string? DeviceBlockDevice = null,
    string? DeviceMountPoint = null,
    long DeviceFreeBytes = 0,
    long DeviceTotalBytes = 0,
    int ConnectedDiskSlotLimit = 0,
    int PoolReserveSlots = 0,
    long PartitionReserveBytes = 0,
    int ReserveRecordingHours = 0,
    int WindowHours = 0,
    int WindowAllocationSafetyPercent = 0,
    int RollingAllocationSafetyPercent = 0,
    long TotalPartitionCapacityBytes = 0,
    int PublishingDisks = 0,
    int WritableDisks = 0,
    int DiskSlots = 0,
    int AssignableSlots = 0,
    int ReserveSlots = 0,
    int PlannedAssignedSlots = 0,
    long AssignedBytesPerSlot = 0,
    long PlannedAssignedCapacityBytes = 0,
    long SystemReservedCapacityBytes = 0,
    int AssignedCameras = 0,
    int RecordableCameras = 0,
    long RecordableSpaceBytes = 0,
    double ProjectedRecordingMBph = 0,
    double ActualRecordingMBph = 0,
    double AggregateProjectedExportMBpm = 0,
    long AggregateProjectedExportBytes = 0,
    bool ExportEstimateExact = false,
    int ExportEstimateBasisCamerasMeasured = 0,
    int ExportEstimateBasisCamerasFallback = 0,
    bool ExportEstimateBasisUnmeasured = false,
    bool RecordingPolicyChanged = false,
    bool NeedsUpdateAllocation = false,
    bool NeedsRestoreRecovery = false,
    bool AnyMeasuredCamera = false,
    int CamerasMeasuredThisSnapshot = 0,
    string? RecordingTransition = null,
    bool StorageGapDetected = false
);

/// <summary>
/// Only the two flags are required. SegmentLengthSafetyPercent defaults to 95,
/// GarbageCollectionPercent and MinimumAgeHours default to 0, and MaxStorageBytes defaults to null.
/// </summary>
public sealed record RecordingPolicy(
    bool RollingAllocationEnabled,
    bool AutomaticHourlyExport,
    int SegmentLengthSafetyPercent = 95,
    int GarbageCollectionPercent = 0,
    int MinimumAgeHours = 0,
    long? MaxStorageBytes = null
);

/// <summary>
/// DisabledCameraIds and DegradedCameraIds are arrays of camera ids, and Runtime defaults to true
/// when omitted.
/// </summary>
public sealed record AnalyticsStatus(
    bool ModelsPresent,
    bool Recording,
    int ChannelsRunning,
    int ChannelsTotal,
    int SamplesPerCameraPerHour,
    Guid[] DisabledCameraIds,
    Guid[] DegradedCameraIds,
    bool Runtime = true);

/// <summary>
/// TotalFaces is its own int, not derived from the FaceSamples array. FrameWidth and FrameHeight
/// are the only size information carried alongside the samples.
/// </summary>
public sealed record AnalyticsFrameEvidence(
    Guid CameraId,
    long AnalyticsRunId,
    string EventKind,
    double LeadMs,
    DateTimeOffset FrameAt,
    AnalyticsFaceSample[] FaceSamples,
    int TotalFaces,
    int FrameWidth,
    int FrameHeight);

/// <summary>
/// A Playback record is always required, while FrameEvidence and QualityComponentsJson default to
/// null. MetadataJson and QualityComponentsJson are plain strings.
/// </summary>
public sealed record AnalyticsEventDetail(
    long Id,
    Guid CameraId,
    string EventKind,
    DateTimeOffset EventAt,
    int? CreatedSubjectId,
    int? PublicPersonId,
    bool MergeLog,
    bool Flags,
    bool Badges,
    double? QualityScore,
    double? Confidence,
    int? PeopleCount,
    double? Threshold,
    string? Decision,
    string? OpenVinoDevice,
    int? InferenceMs,
    string? MetadataJson,
    AnalyticsEventPlayback Playback,
    AnalyticsFrameEvidence? FrameEvidence = null,
    string? QualityComponentsJson = null);

/// <summary>
/// OffsetMs is nullable, while PrerollMs and PostrollMs are required doubles. GapsMs is an array of
/// AnalyticsRecordingCoverageGap.
/// </summary>
public sealed record AnalyticsEventPlayback(
    Guid CameraId,
    string EventKind,
    DateTimeOffset EventAt,
    bool Available,
    string Status,
    string Message,
    double? OffsetMs,
    double PrerollMs,
    double PostrollMs,
    AnalyticsRecordingCoverageGap[] GapsMs,
    string Source);

/// <summary>
/// The four coordinates, Confidence and PersonClusterId are positional. Every blur, quality, area
/// and pose member after them is optional and defaults to null.
/// </summary>
public sealed record AnalyticsFaceSample(
    double X1,
    double Y1,
    double X2,
    double Y2,
    double Confidence,
    int? PersonClusterId,
    double? BlurScore = null,
    double? SampleQualityScore = null,
    string? SampleType = null,
    int? FaceAreaPx = null,
    double? FaceSharmScore = null,
    double? YawDegrees = null,
    double? PitchDegrees = null,
    double? RollDegrees = null);

public sealed record AnalyticsPerson(
    Guid PersonId,
    Guid? CameraId,
    int? AnalyticsSubjectId,
    string DisplayName,
    string? Notes,
    string Disposition,
    string Domain,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt);

/// <summary>
/// Every member is nullable, so the same request shape serves with or without a PersonId.
/// Disposition and BirthSegment default to null.
/// </summary>
public sealed record AnalyticsPersonRequest(
    Guid? PersonId,
    Guid? CameraId,
    int? AnalyticsSubjectId,
    string? DisplayName,
    string? Notes,
    string? Disposition = null,
    string? BirthSegment = null);

public sealed record AnalyticsEnrollRequest(
    Guid CameraId,
    int SubjectId,
    string? DisplayName);

/// <summary>
/// DayUtc is a DateTime while the other times are DateTimeOffset. FaceSamples is a double, and
/// SecondsAbsent defaults to null.
/// </summary>
public sealed record AttendanceRow(
    int SubjectId,
    string Name,
    DateTime DayUtc,
    double FaceSamples,
    DateTimeOffset ArrivedAt,
    DateTimeOffset LastSeenAt,
    DateTimeOffset LastClockInAt,
    string LastClockInCameraName,
    bool LastActionClockIn,
    bool PresentNow,
    int PunchCount,
    double? SecondsAbsent = null);

/// <summary>
/// Both arrays are nullable, so a request can list only disabled cameras, only enabled ones, or
/// both.
/// </summary>
public sealed record AnalyticsChannelsRequest(Guid[]? Disabled, Guid[]? Enabled);

public sealed record AnalyticsEvent(
    long ObservedObjectId,
    Guid CameraId,
    string EventKind,
    DateTimeOffset EventAt,
    int? CreatedSubjectId,
    int? PublicPersonId,
    string? Disposition,
    double? QualityScore,
    double? Confidence,
    bool MergeLog,
    bool Flags,
    bool Badges,
    string? SegmentPath,
    double? OffsetMs
);

/// <summary>
/// Enabled defaults to false and DesiredBitrateKbps to 64 when omitted. DetailsJson is a nullable
/// string.
/// </summary>
public sealed record CameraAudioInfo(
    Guid CameraId,
    bool Available,
    int SampleRate,
    int Channels,
    string? CodecName,
    string? ProfileName,
    bool HasMicrophone,
    bool HasSpeaker,
    string? DetailsJson,
    bool Enabled = false,
    int DesiredBitrateKbps = 64
);
