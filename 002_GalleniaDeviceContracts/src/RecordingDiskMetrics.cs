namespace Gallenia.Device.Contracts;

public sealed record RecordingDiskMetrics(long RecordingBytes, long PreviewBytes);
