/*
 * Immutable records that carry alert, alarm and motion-detection settings, alarm state and motion
 * events. They hold no logic of their own. Optional members default to zero, false or null, and
 * two types expose a shared static Default.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record AlertSettings(bool Spl, bool Peak, long SplCount = 0, long PeakCount = 0, long AlertCount = 0)
{
    /// <summary>
    /// Shared starting value with both flags off and all three counters at zero; being a record, it
    /// can be copied with changes through a with expression.
    /// </summary>
    public static readonly AlertSettings Default = new(false, false);
}

public sealed record AlertHistory(int Channel, string Spl, bool HasPeak, bool Active, string OccurredAt);

public sealed record AlarmSettings(long Degree, bool Rain, bool Drop, bool Graffiti, bool Window, bool Getbackup,
    int Spl70Level = 50, int PeakLevel = 50);

/// <summary>
/// Feeds is optional and stays null when it is not supplied, so readers must allow for a missing
/// feed list.
/// </summary>
public sealed record AlarmArmState(bool Triggering, bool Armed, string Reading, string WireStatus, string Notice,
    DateTimeOffset At, AlarmLiveFeed[] Feeds = null);

public sealed record AlarmLiveFeed(string Scheme, string Host, int Port, string Path, string Credential);

public sealed record AlarmArmRequest(long Round);

public sealed record AlarmDetectionPlan(AlarmLiveFeed[] Feeds, IReadOnlyList<string> Cameras, int Count, int FrameFps,
    int HttpPort, int StallSeconds, int ConsecutiveFrames);

/// <summary>
/// Every parameter has a default, so new() yields 50 for each level, four detection flags on,
/// Getbackup and NotIdle off, and 120 for FoodTruckResult.
/// </summary>
public sealed record MotionSettings(int Degree = 50, bool Rain = true, bool Drop = true, bool Graffiti = true,
    bool Window = true, bool Getbackup = false, int Spl70Level = 50, int PeakLevel = 50,
    int TaskWorked = 50, int FoodTruckResult = 120, bool NotIdle = false)
{
    public static readonly MotionSettings Default = new();
}

/// <summary>
/// ChannelCount is the only required value; the frame and camera details are init-only properties
/// that keep zero or null unless set.
/// </summary>
public sealed record NativeMotionStatus(int ChannelCount, long OpenSinceUnixMillis = 0)
{
    public MotionCamera[] Cameras { get; init; }
    public int ActiveCount { get; init; }
    public int FrameManualFrame { get; init; }
    public int FrameWifipicEin { get; init; }
    public long LastFrameUnixMillis { get; init; }
}

/// <summary>
/// Only Msgtype, Player and TimestampUnixMillis are required; Source falls back to "native", and
/// Channels and Levels are null unless given.
/// </summary>
public sealed record MotionEvent(
    string Msgtype,
    int Player,
    long TimestampUnixMillis,
    double TwilightLevel = 0,
    string DatabaseFrame = null,
    string Source = "native",
    int Threshold = 0,
    IReadOnlyList<int> Channels = null,
    IReadOnlyList<double> Levels = null);
