using System;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// An active session on a route: who holds it, what it is doing, the channels
/// it carries and its current rate and byte count.
/// </summary>
public sealed record BandwidthSession(
    string Id, string Kind, string Name, string? Detail, string? User,
    string Route, string Activity, int[] Channels, string Stream,
    double Bps, long Bytes, DateTimeOffset Since);

/// <summary>Per-camera throughput.</summary>
public sealed record BandwidthCamera(
    string Id, string Name, double RxBps, double TxBps);

/// <summary>
/// A point-in-time reading of network throughput: current rates, a rate history
/// over the chosen range, totals and peaks, per-camera rates and active sessions.
/// </summary>
public sealed record BandwidthSnapshot(
    DateTimeOffset At,
    double RxBps,
    double TxBps,
    string Range,
    int StepSeconds,
    double[] RxHistory,
    double[] TxHistory,
    long TodayRxBytes,
    long TodayTxBytes,
    double PeakRxBps,
    double PeakTxBps,
    DateTimeOffset CountingSince,
    BandwidthCamera[] Cameras,
    BandwidthSession[] Sessions);

[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(BandwidthSnapshot))]
[JsonSerializable(typeof(DiskMonitorSnapshot))]
public sealed partial class BandwidthJson : JsonSerializerContext;
