namespace Gallenia.Device.Contracts;

/// <summary>System-wide alarm phase. Armed means audio IS listened to — plans follow.</summary>
public sealed record AlarmSettings(bool Armed, DateTimeOffset? ArmedAt, DateTimeOffset? ArmedUntil = null, string? ModeId = null);

/// <summary>
/// Active has no default; clients must send the array.
/// </summary>
public sealed record AlarmArmState(bool Armed, DateTimeOffset? ArmedAt, DateTimeOffset? ArmedUntil, string[] Active);

/// <summary>
/// Url is a System.Uri, so it travels as a JSON string, and a value that does not parse as a URI
/// fails deserialization.
/// </summary>
public sealed record AlarmLiveFeed(Uri Url, string Mode, string StreamRole, string Codec);

/// <summary>Arm for an optional duration; Ttl null = until someone disarms. A named mode
/// also switches the whole picture/motion/alert plan in one transaction.</summary>
public sealed record AlarmArmRequest(int? Ttl, string? ModeId = null);

/// <summary>Resolved per-camera "should listen" — the front computes it from the
/// assignment and the armed state; agents obey (design phase comes first).</summary>
public sealed record AlarmDetectionPlan(Guid[] CameraIds);

/// <summary>
/// CameraIds and Reasons are single strings, not arrays. Sent defaults to false; SentAt, Channels
/// and Error default to null.
/// </summary>
public sealed record AlertHistory(
    DateTimeOffset At,
    string Kind,
    string Reasons,
    int Score,
    string CameraIds,
    Guid? ImageRef,
    Guid? ClipRef,
    bool Sent = false,
    DateTimeOffset? SentAt = null,
    string? Channels = null,
    string? Error = null);

/// <summary>
/// Every member is a required constructor value. JSON binds by camel-case name, but C# callers
/// constructing this positionally depend on the parameter order.
/// </summary>
public sealed record AlertSettings(
    bool AudioEnabled,
    double AudioThreshold,
    int AudioCooldownSeconds,
    string AudioClasses,
    string BlockedClasses,
    string AudioAccept, // clips -> ALERT
    string AudioReview, // heard, thin -> REVIEW
    string AudioReject, // clearly other sound -> IGNORE
    string ScoringRule, // named scoring rule in editable formula form
    string ScoreSource, // audio | video | audio+video
    int ScoreThreshold, // 0-100 — recorded alerts gate
    string? ClassFamilies,
    int MinResidentSeconds,
    int ChickenPresenceFrames,
    int ConditionCooldownSeconds, // per camera:kind re-record floor — recording's own clock, can be left 0
    bool NotificationsEnabled,
    int NotificationCooldownSeconds); // PER KIND between reminders — nobody is "alerted" again by a reboot

/// <summary>Per-camera recording policy as the front reads it back: the detection plan
///   joined with that camera's stored face whitelist. Off by default.</summary>
public sealed record MotionSettings(
    bool Enabled,
    int MotionScorePercent,
    int MotionSensitivity,
    int MotionCooldown,
    int ChickenScorePercent,
    int BabyScorePercent,
    int WhitelistScorePercent);

/// <summary>The agent's inline motion DETECTOR (ffmpeg-free, zero-idle): a fixed luma
/// grid read via snap.jpg, diffed on /api/motion. Decoupled from disk recording.</summary>
public sealed record MotionEvent(
    Guid CameraId,
    DateTimeOffset OccurredAt,
    string? Reason,
    int Score,
    int CellsChanged,
    Guid? ImageRef,
    string? Zone,
    float? CenterX,
    float? CenterY,
    int? ObjectWidth,
    int? ObjectHeight);

public sealed record MotionInterval(
    long Start,
    long End,
    DateTimeOffset StartTime,
    DateTimeOffset EndTime,
    bool PartialStart,
    bool PartialEnd);

/// <summary>
/// Only this record is listed in AgentJson. The camera, segment and event records get their
/// metadata through its properties, so they must stay reachable from here.
/// </summary>
public sealed record NativeMotionStatus(
    NativeMotionCamera? PrimaryCamera,
    NativeMotionSegment[] Segments,
    NativeMotionEvent[] Events,
    DateTimeOffset FirstAvailable,
    DateTimeOffset Now,
    int SegmentDurationSec);

