namespace Gallenia.Device.Contracts;

public sealed record MotionSnapshot(Guid CameraId, string State, long LastChangeUnixMilliseconds, string EventId, double? Level, string Reason);
