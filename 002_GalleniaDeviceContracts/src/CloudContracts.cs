/*
 * Plain data shapes for the device's cloud upload feature, removable-disk export and camera
 * catalog lookups. CloudStatus gathers owners, plans, the queue snapshot, the active spool entry,
 * recording segments, notices and the upload policy into one response, and CloudQueueStatus nests
 * a CloudSpeedRecommendation. Two of the types build or translate values. UsbEvent creates its
 * connect message from a UsbPartition and its disconnect message from a bare path.
 * CloudSpoolEntry.StateName turns a CloudSpoolState into its wire string. The remaining types hold
 * init-only properties, with defaults that give empty strings and empty lists instead of nulls
 * wherever a value is optional.
 */
namespace Gallenia.Device.Contracts;

/// <summary>Device-local cloud feature switch and publish queue snapshot for the API.</summary>
public sealed class CloudConnectionSettings
{
    /// <summary>
    /// Server has a fixed default, so a settings object built without one still names a host.
    /// Configured is its own flag and is not derived from Token here.
    /// </summary>
    public string Server { get; init; } = "cloud-server.example";

    public bool Enabled { get; init; }

    public bool Configured { get; init; }

    public string? Token { get; init; }

    /// <summary>
    /// Warnings holds an empty list rather than null when none are set, so readers can iterate
    /// without a null check.
    /// </summary>
    public IReadOnlyList<string> Warnings { get; init; } = [];
}

/// <summary>Recommendation for cloud upload pacing over the device's measured LAN uplink.</summary>
public sealed class CloudSpeedRecommendation
{
    /// <summary>
    /// Queue is a free-form string that defaults to "empty". The pacing counts default to 0, while
    /// BandwidthMbps and SafeCameraChannels stay null when no value is supplied.
    /// </summary>
    public string Queue { get; init; } = "empty";

    public int ConcurrentUploads { get; init; }

    public int GapMilliseconds { get; init; }

    public double? BandwidthMbps { get; init; }

    public int? SafeCameraChannels { get; init; }

    public string Message { get; init; } = string.Empty;
}

/// <summary>
/// Queue snapshot: Pending and Capacity are separate counts, Paused and Offline are independent
/// flags, and Phase is a string that defaults to "Idle".
/// </summary>
public sealed class CloudQueueStatus
{
    public int Pending { get; init; }
    public int Capacity { get; init; }
    public bool Paused { get; init; }
    public bool Offline { get; init; }
    public string Phase { get; init; } = "Idle";
    public double? ActiveMbps { get; init; }
    public CloudSpeedRecommendation? Recommendation { get; init; }
    /// <summary>
    /// BytesDone and BytesTotal are both nullable, so progress may be absent; a reader forming a
    /// ratio must check BytesTotal for null and for zero first.
    /// </summary>
    public long? BytesDone { get; init; }
    public long? BytesTotal { get; init; }
    /// <summary>
    /// The tunnel fields are nullable, so an omitted tunnel state reads as unknown rather than as
    /// false or 0.
    /// </summary>
    public bool? TunnelActive { get; init; }
    public int? TunnelSessions { get; init; }
}

/// <summary>
/// One queued upload file. Day is a calendar date held apart from the QueuedAt timestamp, and State
/// is stored as a string; StateName gives the text for an enum value.
/// </summary>
public sealed class CloudSpoolEntry
{
    public Guid Id { get; init; }
    public Guid? Endpoint { get; init; }
    public Guid CameraId { get; init; }
    public DateOnly Day { get; init; }
    public string Path { get; init; } = string.Empty;
    public long SizeBytes { get; init; }
    public CloudSpoolSource Source { get; init; }
    public string State { get; init; } = "Pending";
    public string? Phase { get; init; }
    public int Percent { get; init; }
    public int Attempts { get; init; }
    public string Trigger { get; init; } = CloudSpoolTriggers.Idle;
    public double? QueueBestMbps { get; init; }
    /// <summary>
    /// NextRetryAt is a string, unlike the DateTimeOffset fields below, so it holds whatever text
    /// the producer formats.
    /// </summary>
    public string? NextRetryAt { get; init; }
    public string? FailureReason { get; init; }
    /// <summary>
    /// SendingBytes and SendingTotalBytes describe the current send and are nullable; Percent above
    /// is a separate int and is not computed from them here.
    /// </summary>
    public long? SendingBytes { get; init; }
    public long? SendingTotalBytes { get; init; }
    public string? Rate { get; init; }
    public DateTimeOffset QueuedAt { get; init; }
    public DateTimeOffset? LastAttemptAt { get; init; }
    public DateTimeOffset? CompletedAt { get; init; }

    /// <summary>
    /// Each listed CloudSpoolState maps to the CloudSpoolStates constant of the same name. Any
    /// value not listed, such as an undefined cast like (CloudSpoolState)99, falls to the discard
    /// arm and returns CloudSpoolStates.Pending, so the switch has no throwing case.
    /// </summary>
    public static string StateName(CloudSpoolState state) => state switch
    {
        CloudSpoolState.Preparing => CloudSpoolStates.Preparing,
        CloudSpoolState.Sending => CloudSpoolStates.Sending,
        CloudSpoolState.Waiting => CloudSpoolStates.Waiting,
        CloudSpoolState.Sent => CloudSpoolStates.Sent,
        CloudSpoolState.Failed => CloudSpoolStates.Failed,
        CloudSpoolState.Paused => CloudSpoolStates.Paused,
        CloudSpoolState.Offline => CloudSpoolStates.Offline,
        _ => CloudSpoolStates.Pending,
    };
}

/// <summary>
/// Id is a long and CreatedAt is a preformatted string. AcknowledgeCommand is null when no
/// acknowledge action is offered.
/// </summary>
public sealed class CloudNotice
{
    public long Id { get; init; }
    public string Severity { get; init; } = "info";
    public string Code { get; init; } = string.Empty;
    public string Message { get; init; } = string.Empty;
    public string CreatedAt { get; init; } = string.Empty;
    public bool Acknowledged { get; init; }
    public string? AcknowledgeCommand { get; init; }
}

/// <summary>
/// Lists default to empty and Queue to a fresh CloudQueueStatus, so these members are never null by
/// default; ActiveAccountOwner, Active and Policy stay null unless they are set.
/// </summary>
public sealed class CloudStatus
{
    public IReadOnlyList<CloudOwner> AccountOwners { get; init; } = [];

    public CloudOwner? ActiveAccountOwner { get; init; }

    public IReadOnlyList<CloudPlan> Plans { get; init; } = [];

    public CloudQueueStatus Queue { get; init; } = new();

    public CloudSpoolEntry? Active { get; init; }

    public IReadOnlyList<CloudRecordingSegment> RecordingSegments { get; init; } = [];

    public IReadOnlyList<CloudNotice> Notices { get; init; } = [];

    public UploadPolicy? Policy { get; init; }
}

public sealed partial class CloudOwner
{
    /// <summary>
    /// AccountKey starts at the CloudStatusOwnerUnset constant rather than at null or an empty
    /// string.
    /// </summary>
    public string AccountKey { get; init; } = CloudStatusOwnerUnset;

    public string? Email { get; init; }

    public IReadOnlyList<string> Warnings { get; init; } = [];
}

/// <summary>Account email and password for signing this device in to an owner.</summary>
public sealed class CloudAccountLoginRequest
{
    /// <summary>
    /// Both members are required, so an object initializer that omits either one does not compile.
    /// </summary>
    public required string Email { get; init; }
    public required string Password { get; init; }
}

/// <summary>A cloud subscription and the cameras it covers. <see cref="Protection"/> is empty
/// for a plan purchased before the owner was chosen, or one that has never been protected.</summary>
public sealed class CloudPlan
{
    /// <summary>
    /// EffectiveFrom and ExpiresOn are DateOnly values, and nothing here checks that one comes
    /// before the other. Cameras, Days and Bps are plain ints with no range enforced.
    /// </summary>
    public Guid Id { get; init; }

    public string Name { get; init; } = string.Empty;

    public DateOnly EffectiveFrom { get; init; }

    public DateOnly ExpiresOn { get; init; }

    public int Cameras { get; init; }

    public int Days { get; init; }

    public int Bps { get; init; }

    public CloudCameraUsage[] Protection { get; init; } = [];
}

/// <summary>A cloud camera slot protected by a plan.</summary>
public sealed class CloudCameraUsage
{
    public Guid Id { get; init; }

    public string Name { get; init; } = string.Empty;
}

/// <summary>
/// EventType and Reason are strings; the two factories below set "usbConnected" or
/// "usbDisconnected" and, for removal, "removed".
/// </summary>
public sealed class UsbEvent
{
    public required string EventType { get; init; }
    public required string DevicePath { get; init; }
    public string? VolumeId { get; init; }
    public string? Label { get; init; }
    public string? FileSystem { get; init; }
    public long CapacityBytes { get; init; }
    public long FreeBytes { get; init; }
    public bool Removable { get; init; }
    public bool Ready { get; init; }
    public string Reason { get; init; } = string.Empty;

    /// <summary>
    /// Each field is copied from the partition with null-safe access. Given null, DevicePath
    /// becomes empty, both sizes become 0, Removable is false and Ready is false. Given any
    /// partition, Removable is true, and Ready is true only when Writable is true; Reason stays
    /// empty.
    /// </summary>
    public static UsbEvent Connected(UsbPartition? partition) => new()
    {
        EventType = "usbConnected",
        DevicePath = partition?.DevicePath ?? string.Empty,
        VolumeId = partition?.VolumeId,
        Label = partition?.Label,
        FileSystem = partition?.FileSystem,
        CapacityBytes = partition?.CapacityBytes ?? 0,
        FreeBytes = partition?.FreeBytes ?? 0,
        Removable = partition is not null,
        Ready = partition?.Writable == true,
    };

    /// <summary>
    /// Only the path, the volume id and Reason "removed" are set. The sizes stay 0 and Removable
    /// and Ready stay false.
    /// </summary>
    public static UsbEvent Disconnected(string devicePath, string? volumeId) => new()
    {
        EventType = "usbDisconnected",
        DevicePath = devicePath,
        VolumeId = volumeId,
        Reason = "removed",
    };
}

/// <summary>
/// TargetVolumeId is required. The other members have defaults, so a minimal request asks for "mp4"
/// output, "replace" overwriting and "never" creating a folder.
/// </summary>
public sealed class ExportRequest
{
    public required string TargetVolumeId { get; init; }
    public Guid CameraId { get; init; }
    public byte Channel { get; init; }
    public DateOnly Day { get; init; }
    /// <summary>
    /// StartAt and EndAt carry offsets while Day is a DateOnly. Nothing here checks that the range
    /// falls on Day or that EndAt comes after StartAt.
    /// </summary>
    public DateTimeOffset StartAt { get; init; }
    public DateTimeOffset EndAt { get; init; }
    public string Output { get; init; } = "mp4";
    /// <summary>
    /// IncludeAudio is an int that defaults to -1, not a bool, so it can express more than two
    /// choices.
    /// </summary>
    public int IncludeAudio { get; init; } = -1;
    public string Overwrite { get; init; } = "replace";
    public string CreateFolder { get; init; } = "never";

    /// <summary>Operator-named discrete cameras (multi-channel mode passes the full
    /// visible list; single-channel mode leaves it unset/empty).</summary>
    public IReadOnlyList<ExportCameraTarget>? Cameras { get; init; }

    /// <summary>mp4, mkv, or ts. Mp4 remains the default and preserves every existing request.</summary>
    public string Container { get; init; } = "mp4";

    /// <summary>Own segment-boundary timestamps with -copyts/-reset_timestamps 0 instead of the absolute-file normalization.</summary>
    public bool PreserveTimestamps { get; init; }

    /// <summary>Create the owned root and all requested camera folders before work reaches the worker.</summary>
    public bool PreflightDirectories { get; init; }
}

/// <summary>
/// Progress of one export. StartTicks and EndTicks are raw longs, Status starts at
/// ExportJobStates.Queued, and Rate defaults to the text "-".
/// </summary>
public sealed class ExportJob
{
    public Guid JobId { get; init; }
    public string TargetVolumeId { get; init; } = string.Empty;
    public string OutputPath { get; init; } = string.Empty;
    public string Status { get; init; } = ExportJobStates.Queued;
    public string Overwrite { get; init; } = "replace";
    public string CreateFolder { get; init; } = "never";
    public long StartTicks { get; init; }
    public long EndTicks { get; init; }
    /// <summary>
    /// Percent, the byte counts and the speed are independent fields. None of them is computed from
    /// the others here, so a producer must keep them consistent.
    /// </summary>
    public int Percent { get; init; }
    public long BytesDone { get; init; }
    public long TotalBytes { get; init; }
    public long SpeedBytesPerSecond { get; init; }
    public string Rate { get; init; } = "-";
    /// <summary>
    /// SegmentIndex and SegmentCount are separate ints; a reader showing "segment n of m" should
    /// guard against a count of 0.
    /// </summary>
    public int SegmentIndex { get; init; }
    public int SegmentCount { get; init; }
    public string? Phase { get; init; }
}

/// <summary>Operator-visible storage destination. ReadOnly means the live mount is not writable.</summary>
public sealed class ExportDestination
{
    /// <summary>
    /// VolumeId and Kind are required. FreeBytes and TotalBytes are null when unknown, and
    /// Writable, SystemDisk and Connection default to false.
    /// </summary>
    public required string VolumeId { get; init; }
    public required string Kind { get; init; }
    public string DisplayName { get; init; } = string.Empty;
    public string? Subtitle { get; init; }
    public string? MountPath { get; init; }
    public long? FreeBytes { get; init; }
    public long? TotalBytes { get; init; }
    public bool Writable { get; init; }
    public bool SystemDisk { get; init; }
    public bool Connection { get; init; }
    public string? Status { get; init; }
}

/// <summary>A mounted, mount-allowed removable-disk partition eligible for export.</summary>
public sealed class UsbPartition
{
    /// <summary>
    /// VolumeId, DevicePath and MountPath are required. Writable is the value UsbEvent.Connected
    /// copies into Ready.
    /// </summary>
    public required string VolumeId { get; init; }
    public required string DevicePath { get; init; }
    public string? Label { get; init; }
    public string? FileSystem { get; init; }
    public required string MountPath { get; init; }
    public long CapacityBytes { get; init; }
    public long FreeBytes { get; init; }
    public bool Writable { get; init; }
}

/// <summary>Persisted device preferences that are not secrets.</summary>
public sealed class MelbeliaSettings
{
    /// <summary>
    /// Both values are nullable, so an unset display name or token duration is null, not an empty
    /// string or zero span.
    /// </summary>
    public string? DeviceDisplayName { get; init; }

    public TimeSpan? AccessTokenDuration { get; init; }
}

/// <summary>Per-camera recording metadata for the Melbelia Beam in-picture overlay.</summary>
public sealed class CameraRecordingStats
{
    /// <summary>
    /// BytesToday and SegmentsToday are totals for the day; Disks and AssignedFrom default to empty
    /// lists.
    /// </summary>
    public Guid CameraId { get; init; }

    public long BytesToday { get; init; }

    public int SegmentsToday { get; init; }

    public IReadOnlyList<string> Disks { get; init; } = [];

    public IReadOnlyList<Guid> AssignedFrom { get; init; } = [];
}

/// <summary>
/// Every field is nullable, so any attribute the camera does not report is simply left null.
/// </summary>
public sealed class CameraDeviceInfo
{
    public string? BrandName { get; init; }
    public string? ModelName { get; init; }
    public string? Firmware { get; init; }
    public string? SerialNumber { get; init; }
    public string? Source { get; init; }
}

/// <summary>
/// DefaultModel is a nullable name; AdvancedSupport defaults to false.
/// </summary>
public sealed class CatalogBrand
{
    public string? Name { get; init; }
    public string? DefaultModel { get; init; }
    public bool AdvancedSupport { get; init; }
}

public sealed class CatalogModel
{
    /// <summary>
    /// The default Name matches the "MELBELIA_N41" model default used by CameraInfo and
    /// AddCameraRequest.
    /// </summary>
    public string Name { get; init; } = "MELBELIA_N41";

    public string? DefaultBrand { get; init; }

    public bool IsDefault { get; init; }
}
