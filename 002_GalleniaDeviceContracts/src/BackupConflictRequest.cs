namespace Gallenia.Device.Contracts;

/// <summary>
/// Replacement is the only member here that can be null. The others read "" when omitted.
/// </summary>
public sealed record BackupConflictRequest { public string VolumeId { get; init; } = ""; public string Conflict { get; init; } = ""; public string? Replacement { get; init; } }
