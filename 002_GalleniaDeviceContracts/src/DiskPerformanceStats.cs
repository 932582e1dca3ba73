namespace Gallenia.Device.Contracts;

public sealed record DiskPerformanceStats(
    Guid DiskId,
    ulong ReadsPerMinute,
    ulong WritesPerMinute,
    ulong BytesPerMinute,
    double AverageQueueDepth,
    double PeakQueueDepth,
    double AverageBusyPercent,
    double PeakBusyPercent,
    bool QueueUntracked = false);
