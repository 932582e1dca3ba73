namespace Gallenia.Device.Contracts;

/// <summary>
/// RecorderStats has no default, so C# callers must pass it, even as null. The members after it
/// default to null or empty and may be left out.
/// </summary>
public record CameraInfo(
    int Id,
    string Name,
    bool IsActive,
    string ConnectionUri,
    string StreamUri,
    string? SubStreamUri,
    string RecordingProfileToken,
    string? SubRecordingProfileToken,
    Guid? StorageDiskGroupId,
    Guid? StorageDiskId,
    // The target's own StorageOwners entries (storage.owners resolution, same as every
    // Core consumer): EncryptionEnabled true when coupling.lost.codecs has both, else false.
    IReadOnlyList<CameraRecordingStats>? RecorderStats,
    // Target busy or leftover: "Camera processing, please wait for the completion of prior job". The
    // field never appears otherwise; its arrival is the message, and the :7001 protocol stays untouched.
    string? DeleteError = null,
    // The one owner's encryption coupling outcome for this camera -
    // "Active"/"Absent"/"Off", or absent when the camera has no owner on the encrypted
    // group (plaintext). Title-bar lock per person-camera (operator-lock.json).
    string? EncryptionState = null,
    CameraDeviceInfo? DeviceInfo = null,
    string? PtzDriver = null,
    string SelectedStreamUri = "",
    CameraOrientation? Orientation = null,
    string? IpManagement = null,
    string? IpAddress = null,
    int? SubnetMask = null,
    string? Gateway = null,
    // The camera-specific data, not a camera catalog model id: backend.time_text.camera_id
    // matches it against the response's own channel id - see the OsdText on MediaCameraConfig.
    int? ChannelId = null);

/// <summary>
/// LazyConnect is true when the key is omitted here. UpdateCameraRequest carries it as bool?, where
/// omission reads as null.
/// </summary>
public record AddCameraRequest(
    string? Name,
    string ConnectionUri,
    Guid? StorageDiskGroupId,
    string? Username = null,
    string? Password = null,
    string? PtzDriver = null,
    string? SubStreamUri = null,
    bool LazyConnect = true,
    string? RecorderGapFill = null);

/// <summary>
/// Channels is one string in discovery, while NvrImportRequest takes a list of integer ids.
/// </summary>
public record NvrDiscoverRequest(
    string ConnectionUri,
    string? Username,
    string? Password,
    string? Channels);

public record NvrDiscoverResponse(
    int ChannelCount,
    IReadOnlyList<NvrDiscoveredChannel> Channels);

public record NvrImportRequest(
    string ConnectionUri,
    string? Username,
    string? Password,
    IReadOnlyList<int>? Channels);

/// <summary>
/// Every member is nullable with a null default, so a body may carry only the fields it changes.
/// After deserialization an omitted key and an explicit null look the same.
/// </summary>
public record UpdateCameraRequest(
    string? Name,
    string? ConnectionUri = null,
    string? StreamUri = null,
    string? SubStreamUri = null,
    string? RecordingProfileToken = null,
    string? SubRecordingProfileToken = null,
    Guid? StorageDiskGroupId = null,
    string? Username = null,
    string? Password = null,
    string? PtzDriver = null,
    bool? LazyConnect = null,
    string? RecorderGapFill = null);

public record BulkCameraRequest(
    IReadOnlyList<int> CameraIds,
    string Action,
    Guid? StorageDiskGroupId = null);

public record CameraIpRequest(
    string Mode,
    string? IpAddress,
    int? SubnetMask,
    string? Gateway);

public record StorageSummary(
    long TotalBytes,
    long FreeBytes,
    int RetentionDays,
    int CurrentRetentionDays,
    long RetentionDayMinimumSegmentBytes,
    double HighUsageThresholdPercent,
    long RetentionDaysHighThresholdUsedBytes);

/// <summary>
/// No member has a default, so an omitted key deserializes as false, 0 or null.
/// </summary>
public record RecordingPolicy(
    bool RecordingModeEnabled,
    bool RecordingAudioEnabled,
    int SeekbackSeconds,
    int ChunkSeconds,
    bool StorageOptimalizationEnabled,
    bool MotionRecordingEnabled,
    int QuietRecordingFps,
    string OffRecordingSegmentExcludeDays);

/// <summary>
/// Enabled is true when the key is omitted, and DeviceToken is null.
/// </summary>
public record CloudConnectionSettings(
    string CloudServerUrl,
    string? DeviceToken = null,
    bool Enabled = true);

public record CloudSpeedRecommendation(
    double MegabitsPerSecond,
    double RequiredMegabitsPerSecond,
    double RecommendedMegabitsPerSecond,
    long ProjectedDailyBytes,
    string Profile,
    IReadOnlyList<int> SafeLiveChannels);

public record CloudRecordingSegment(
    string TimestampUtc,
    long Bytes);

public record CloudQueueStatus(
    string CameraKey,
    string LocalUrl,
    CloudRecordingSegment[] PendingRecords);

public record CloudSpoolEntry(
    string FileName,
    long Bytes,
    string CreatedAtUtc);

/// <summary>
/// QueueLimitBytes 5368709120 is 5 × 1024³ (5 GiB) and QueueTargetBytes 4831838208 is 4.5 × 1024³,
/// exactly 90% of the limit. Changing one default alone changes that ratio.
/// </summary>
public record CloudStatus(
    string CloudServerUrl,
    string DeviceToken,
    bool Enabled,
    string Status,
    string? ServerDeviceToken,
    string? TokenMessage,
    string? LastError,
    string? LastRegisterAt,
    string? LastActivityAt,
    int ActiveLiveChannels,
    string Profile,
    string? RecommendationMessage,
    string? UploadMessage,
    CloudQueueStatus[]? Queues = null,
    long QueueBytes = 0,
    long QueueLimitBytes = 5368709120,
    long QueueTargetBytes = 4831838208,
    CloudSpoolEntry[]? SpoolEntries = null,
    long SpoolBytes = 0,
    long SpoolConfiguredBytes = 0,
    int SpoolDays = 0,
    bool SpoolRead = false,
    string? StorageMessage = null,
    string? VpsSyncStatus = null,
    string? VpsSyncMessage = null,
    bool VpsSyncRequired = false,
    int AutomaticUploadCameras = 0,
    CloudNotice[]? Notices = null,
    CloudOwner? Owner = null,
    string? Note = null,
    CloudPlan? Plan = null,
    long DailyUploadTotalBytes = 0,
    CloudCameraUsage[]? DailyCameraUsage = null);

/// <summary>
/// Source, Gap and UpdatedAt default to empty strings, so an omitted key gives "" rather than null.
/// </summary>
public record CloudNotice(
    string Id,
    string Severity,
    string Title,
    string Message,
    string? Detail,
    string Scope,
    string Action,
    bool Dismissible,
    // The cache-first agent contract: whether an observation failed and whether the notice was
    // computed from a snapshot persisted by a previous run - see the Cloud service's NoticeEngine.
    string Source = "",
    string Gap = "",
    string UpdatedAt = "",
    bool Stale = false);

public record CloudOwner(Guid? Id, string Email, string? DisplayName, string? Phone);

// loginUrl is the served Cloud login page. Read the whole contract in
// Gallenia.Device.Cloud's AccountAuth.cs: Loopback-only, any stored token is verified and
// returned before any credential is needed, the password never leaves this device, and the
// durable device token is never part of any response.
public record CloudAccountLoginRequest(
    string Email,
    string? Password,
    string? RecoveryCode,
    bool ResetDevice,
    string LoginUrl = "");

/// <summary>
/// DailyUploadGb is in gigabytes while CloudStatus.DailyUploadTotalBytes is in bytes, so convert
/// before comparing them.
/// </summary>
public record CloudPlan(
    string Tier,
    int Cameras,
    long DailyUploadGb,
    string ExpiresAt,
    bool Suspended);

public record CloudCameraUsage(
    int Camera,
    long Bytes);
