namespace Gallenia.Device.Contracts;

/// <summary>
/// Identity of a physical block device used by destructive disk jobs.
/// </summary>
public sealed record DiskIdentity(
    string Path,
    string Serial,
    string? Model,
    long SizeBytes);
