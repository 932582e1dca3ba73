/*
 * Groups disk entries into one snapshot, serialized by BandwidthJson in camel case.
 */
namespace Gallenia.Device.Contracts;

public sealed class DiskMonitorSnapshot
{
    public DiskEntry[] Entries { get; init; } = [];
    public double HistorySeconds { get; init; }
    public ulong MeasuredAtMs { get; init; }
}
