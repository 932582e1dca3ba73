namespace Gallenia.Device.Contracts;

/// <summary>
/// The throughput figures are in MiB per second. BlockSizeKiB defaults to 1024, which is a 1 MiB
/// block, and payloads that omit it get that value.
/// </summary>
public sealed record DiskBenchmark(double SequentialReadMibPerSecond, double SequentialWriteMibPerSecond, double RandomReadMibPerSecond, double RandomWriteMibPerSecond, int QueueDepth, int Threads, int BlockSizeKiB = 1024);
