/*
 * Records for the cloud link: stored connection settings, pairing results, status and notices,
 * recording segments, the spool and queue, account login, plan, owner and alert settings. Several
 * nest one another. CloudStatus embeds CloudQueueStatus, CloudSpeedRecommendation (which in turn
 * embeds RecordingPolicy), CloudNotice, CloudOwner and CloudPlan. AlertSettings appears in both
 * CloudConnectionSettings and CloudPairingResponse.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// LastError and LastVerifiedAt may be null. EnvOverride, CloudAlertSettings and
/// CloudSettingsSyncedAt are optional trailing parameters defaulting to false and null.
/// </summary>
public sealed record CloudConnectionSettings(
    string ConnectionString,
    string DeviceId,
    string DeviceSecret,
    int MqttPort,
    bool Enabled,
    string VerificationStatus,
    string? LastError,
    DateTimeOffset? LastVerifiedAt,
    bool EnvOverride = false,
    AlertSettings? CloudAlertSettings = null,
    DateTimeOffset? CloudSettingsSyncedAt = null
);

/// <summary>
/// The available down and up rates and RequiredBytesPerSecond are doubles in bytes per second.
/// Headroom is a string, and the verdict is a bool with a textual Reason.
/// </summary>
public sealed record CloudSpeedRecommendation(
    RecordingPolicy RecordingPolicy,
    double DownBytesPerSecond,
    double UpBytesPerSecond,
    double RequiredBytesPerSecond,
    string Headroom,
    bool Recommended,
    string Reason
);

/// <summary>
/// Times are doubles in milliseconds. EndMs alone is nullable, whereas CloudSpoolEntry requires an
/// EndMs.
/// </summary>
public sealed record CloudRecordingSegment(
    Guid CameraId,
    string CameraName,
    string EventKind,
    double StartMs,
    double? EndMs,
    IReadOnlyList<string>? Rows,
    double PreMs,
    double PostMs,
    bool NeedsReencode
);

/// <summary>
/// OldestQueuedAt defaults to null, so new CloudQueueStatus(0) describes an empty queue with no
/// timestamp.
/// </summary>
public sealed record CloudQueueStatus(
    int PendingSegments,
    DateTimeOffset? OldestQueuedAt = null
);

public sealed record CloudSpoolEntry(
    Guid CameraId,
    double StartMs,
    double EndMs,
    string Path,
    bool NeedsReencode
);

/// <summary>
/// Notices is a required list, while CloudOwner, Plan and CloudConfigReconciled are optional
/// trailing members defaulting to null, null and false.
/// </summary>
public sealed record CloudStatus(
    bool Enabled,
    bool Claimed,
    bool ConnectionStringConfigured,
    string DeviceId,
    string? CloudProjectId,
    DateTimeOffset? LastConnectedAt,
    DateTimeOffset? LastCloudActivityAt,
    int UsedChannels,
    bool CapacityExceeded,
    CloudQueueStatus Queue,
    CloudSpeedRecommendation? SpeedRecommendation,
    IReadOnlyList<CloudNotice> Notices,
    CloudOwner? CloudOwner = null,
    CloudPlan? Plan = null,
    bool CloudConfigReconciled = false
);

public sealed record CloudNotice(
    string Id,
    string Severity,
    string Title,
    string Message,
    string? Action,
    string? ActionRoute,
    string? ActionLabel
);

public sealed record CloudOwner(
    string Username,
    DateTimeOffset? ClaimedAt,
    string? CloudProjectId,
    bool IsOwner,
    bool HasCloudSession
);

/// <summary>
/// Every field is nullable, so any subset of credentials and two-factor values can be sent in one
/// shape.
/// </summary>
public sealed record CloudAccountLoginRequest(
    string? Username,
    string? Password,
    string? TwoFactorCode,
    string? TwoFactorToken
);

public sealed record CloudPlan(
    int CameraLimit,
    decimal IntervalPrice,
    string? IntervalPhrase,
    string? Timezone,
    string? TerminationDate
);

/// <summary>
/// MqttPort is nullable here but a plain int in CloudConnectionSettings, so turning a pairing
/// response into settings needs a value supplied when it is missing.
/// </summary>
public sealed record CloudPairingResponse(
    string DeviceId,
    string DeviceSecret,
    string DeviceCertificate,
    string? VecsCertDownloadKey,
    string DpsEndpoint,
    string DpsFingerprint,
    string DpsPath,
    int? MqttPort,
    AlertSettings? CloudAlertSettings = null,
    CloudOwner? CloudOwner = null,
    CloudPlan? Plan = null
);

public sealed record AlertSettings(
    bool DeviceOffline,
    bool MotionStopped,
    bool FaceStopped,
    bool StorageGap,
    bool AudioStopped,
    bool MotionSpike,
    bool FaceSpike,
    bool AudioSpike,
    DateTimeOffset? UpdatedAt
);

public sealed record AlertHistory(
    string Id,
    string Type,
    string? CameraId,
    string Title,
    string Message,
    DateTimeOffset? FirstSeenAt,
    DateTimeOffset? LastSeenAt,
    bool MelbeliaSynced,
    bool Acknowledged,
    string? AcknowledgedBy,
    DateTimeOffset? AcknowledgedAt
);
