using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

// /monitoring/bandwidth — per-camera throughput with short history for sparkline rendering.
// One row per camera the logged-in user can VIEW. InBps comes from DeviceConnection per-camera
// counters; OutBps is the paired episode counter folded into the same sample. Client keeps the
// previous-frame camera row so sparklines can extend without reshipping 30 samples per tick.
public sealed record BandwidthSnapshot(
    BandwidthCamera[] Cameras);

/// <summary>
/// Serialized inside BandwidthSnapshot through BandwidthJson, so each positional parameter becomes
/// a camel-case key (InBps becomes inBps, TodayOutBytes becomes todayOutBytes), and renaming one
/// changes the key the client reads. Rates are bytes, not bits: an InBps of 125000 is 1 Mbit/s.
/// Byte totals are long because an int tops out near 2.1 GB, which a day of video can pass.
/// </summary>
public sealed record BandwidthCamera(
    int Channel,
    Guid CameraId,
    string Name,
    string State,                 // Online|Connecting|Offline|Error|Disabled
    bool Recording,
    double InBps,                // bytes/sec from device → server
    double OutBps,               // bytes/sec from server → client (sum of episodes)
    double Fps,
    string? Codec,
    int Width,
    int Height,
    double[] InHistory,           // last N samples, left-to-right oldest→newest
    double[] OutHistory,
    long TodayInBytes,            // cumulative since midnight local — sampled ~every 30s
    long TodayOutBytes,
    long[] HourInBytes,           // last 24 buckets, oldest→newest; zero-filled where no data
    long[] HourOutBytes);

// /monitoring/bandwidth/sessions — one row per active viewer attachment. Kind distinguishes
// a per-camera viewer (stream subscribe) from a whole-recorder viewer (recorder/video/attach);
// both share the same attachment sink/id so the operator sees a real fan-out child.
public sealed record BandwidthSession(
    string Id,
    string Kind,                 // "stream" | "recorder"
    string Name,                  // what the viewer is nested under — camera or recorder name
    string? Detail,               // extra context: profile name, size hint, row count
    string? User,
    string Route,
    string Activity,              // "streaming" | "watching HH:MM" | "viewing HH:MM" | "attaching"
    int[] Channels,              // empty = device-wide (recorder view)
    string Stream,
    double Bps,                   // current outbound rate
    long Bytes,                   // cumulative since session start
    DateTimeOffset Since);

[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(BandwidthSnapshot))]
[JsonSerializable(typeof(DiskMonitorSnapshot))]
public sealed partial class BandwidthJson : JsonSerializerContext;
