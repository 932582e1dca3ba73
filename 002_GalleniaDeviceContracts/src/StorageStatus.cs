namespace Gallenia.Device.Contracts;

public sealed record StorageStatus(
    bool Available,
    string Path,
    string Message,
    long AvailableBytes,
    long TotalBytes);
