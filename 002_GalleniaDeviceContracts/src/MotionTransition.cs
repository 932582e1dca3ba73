namespace Gallenia.Device.Contracts;

public sealed record MotionTransition(Guid CameraId, string State, long UnixMilliseconds, string EventId, double? Level, string Reason);
