namespace Gallenia.Device.Contracts;

public sealed record NativeMotionCamera(
    Guid Id,
    string Name,
    string Ip,
    string Brand,
    string? Model,
    string RecordingMode,
    string State,
    string? LastError,
    long BytesWritten,
    long SegmentsCompleted,
    DateTimeOffset? LastSegmentAt,
    DateTimeOffset? LastMotionAt,
    DateTimeOffset? OldestRecordingAt,
    int EventCount,
    int StartupGraceSec);
