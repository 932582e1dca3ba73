namespace Gallenia.Device.Contracts;

public sealed record BackupConflictResult { public string VolumeId { get; init; } = ""; public string Volume { get; init; } = ""; public string Status { get; init; } = ""; public string Reason { get; init; } = ""; }
