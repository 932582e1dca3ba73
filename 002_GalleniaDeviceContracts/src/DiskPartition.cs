namespace Gallenia.Device.Contracts;

/// <summary>
/// Mountpoint is null when the field is omitted. A null here cannot be told apart from a partition
/// that has no mountpoint.
/// </summary>
public sealed record DiskPartition(
	string Id,
	string Path,
	string FileSystemType,
	long TotalBytes,
	long AvailableBytes,
	string? Mountpoint = null);
