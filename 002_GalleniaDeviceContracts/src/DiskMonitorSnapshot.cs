/*
 * Immutable record for one disk reading: current rates, history series, daily totals, peaks and
 * per-disk entries.
 */
using System;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Record equality compares the history and disk arrays by reference, not by contents.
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
