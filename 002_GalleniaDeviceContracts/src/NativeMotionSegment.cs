namespace Gallenia.Device.Contracts;

/// <summary>
/// HasMotion is an int rather than a bool, so it serializes as a number.
/// </summary>
public sealed record NativeMotionSegment(
    Guid CameraId,
    DateTimeOffset StartedAt,
    DateTimeOffset EndedAt,
    int DurationSec,
    string Kind,
    int HasMotion,
    int EventCount,
    int FaceCount);
