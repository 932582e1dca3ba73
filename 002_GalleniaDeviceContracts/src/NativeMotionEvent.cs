namespace Gallenia.Device.Contracts;

public sealed record NativeMotionEvent(
    Guid Id,
    Guid CameraId,
    DateTimeOffset OccurredAt,
    string Kind,
    string? Reasons,
    int Score,
    Guid? ImageRef,
    Guid? ClipRef);
