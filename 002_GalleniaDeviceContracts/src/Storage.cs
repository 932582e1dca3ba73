/*
 * Immutable records for per-volume storage details, a summary of the volume list with overall
 * totals, and the recording policy.
 */
using System;
using System.Collections.Generic;

namespace Gallenia.Device.Contracts;

public sealed record StorageVolumeInfo(string VolumeId, string DiskPath, string? Model, long Total, long Used, long Free, IReadOnlyList<int> RecordingChannels, DateTimeOffset? OldestRecording, DateTimeOffset? NewestRecording);

public sealed record StorageSummary(IReadOnlyList<StorageVolumeInfo> Volumes, long Total, long Used, long Free, double? EstimatedRetentionDays);

/// <summary>
/// MaxDays defaults to null when no day limit is given.
/// </summary>
public sealed record RecordingPolicy(string WhenFull, int? MaxDays = null);
