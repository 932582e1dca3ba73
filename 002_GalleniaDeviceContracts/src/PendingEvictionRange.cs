namespace Gallenia.Device.Contracts;

public sealed record PendingEvictionRange(Guid CameraId, DateTime From, DateTime To);
