using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// One entry in DiskMonitorSnapshot.Disks. It is serialized through BandwidthJson's camel-case
/// policy, so its properties appear in JSON as "number", "name" and "bps".
/// </summary>
public sealed record DiskEntry(int Number, string Name, double Bps);

/// <summary>
/// Snapshot of disk read/write throughput, its history, daily totals and peaks.
/// </summary>
public sealed record DiskMonitorSnapshot(
	DateTimeOffset At,
	double ReadBps,
	double WriteBps,
	string Range,
	int StepSeconds,
	double[] ReadHistory,
	double[] WriteHistory,
	long TodayReadBytes,
	long TodayWriteBytes,
	double PeakReadBps,
	double PeakWriteBps,
	DateTimeOffset CountingSince,
	DiskEntry[] Disks);

/// <summary>Source-generated JSON context for the bandwidth and disk monitor snapshots.</summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(BandwidthSnapshot))]
[JsonSerializable(typeof(DiskMonitorSnapshot))]
public sealed partial class BandwidthJson : JsonSerializerContext;
