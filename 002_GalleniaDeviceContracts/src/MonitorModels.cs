/*
 * Immutable records describing bandwidth use, with device-wide rates, histories, daily totals and
 * peaks nesting per-camera entries.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// Record equality compares the array members by reference, not by their contents.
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

/// <summary>
/// Holds per-camera rates, stream format and daily and hourly byte counts.
/// </summary>
public sealed record BandwidthCamera(
    int Channel,
    Guid CameraId,
    string Name,
    string State,
    bool Recording,
    double InBps,
    double OutBps,
    double Fps,
    string Codec,
    int Width,
    int Height,
    double[] InHistory,
    double[] OutHistory,
    long TodayInBytes,
    long TodayOutBytes,
    long[] HourInBytes,
    long[] HourOutBytes);
