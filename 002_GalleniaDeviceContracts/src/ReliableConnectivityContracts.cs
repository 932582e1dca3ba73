namespace Gallenia.Device.Contracts;

/// <summary>
/// Profile is a string here but an int in CloudSpoolEntry. Code moving a segment between the two
/// needs an explicit mapping. SentAt and Error are nullable, while DurationSec and Bytes are always
/// present.
/// </summary>
public sealed record CloudRecordingSegment(Guid CameraId, DateTimeOffset StartedAt, DateTimeOffset EndedAt, int DurationSec, long Bytes,
    string Profile, string State, DateTimeOffset? SentAt, string? Error);

/// <summary>Authenticated speed-test result mapped into this brain's current recording rates and headroom.
///   Empty actions are never sent as null over the API; nullable means data/headroom is unknown.</summary>
public sealed record CloudSpeedRecommendation(IReadOnlyList<string> Actions, int? CurrentUploadKilobits,
    int? MaxUploadKilobits, long? ProjectedBytesPerSecond, long UploadBytesPerSecond, DateTimeOffset? MeasuredAt);

/// <summary>Upload progress is not secured: reserved, sent, deferred or expired segments remain local and recoverable.</summary>
public sealed record CloudQueueStatus(int Reserved, int Sent, int Deferred, int Expired, long OldestUnsentAgeSeconds, DateTimeOffset ObservedAt);

/// <summary>Formal operator warning stored beside the relay status.</summary>
public sealed record CloudNotice(string Kind, string Title, string Message, DateTimeOffset Timestamp, string RecommendedAction);

/// <summary>Neutral read model for the secured persistent relay.</summary>
public sealed record CloudStatus(
    bool? Connected,
    string State,
    string Message,
    DateTimeOffset? LastProofAt,
    CloudPlan Plan,
    CloudCameraUsage[] Cameras,
    long StorageUsedBytes,
    long UploadBytesPerSecond,
    CloudRecordingSegment[] Segments,
    CloudQueueStatus Queue,
    CloudSpeedRecommendation Recommendation,
    CloudNotice[] Notices,
    bool RelayRequired);
