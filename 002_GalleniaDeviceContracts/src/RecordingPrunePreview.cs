namespace Gallenia.Device.Contracts;

public sealed record RecordingPrunePreview(DateTime RestoreFrom, ulong FreedBytes, int FileCount, int LockedRangeCount, int SkippedLockerCount);
