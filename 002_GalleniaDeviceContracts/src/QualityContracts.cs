namespace Gallenia.Device.Contracts;

/// <summary>
/// Fleet network-quality report for the monitor grid chips and popover: for every
/// camera, the per-bucket worst/avg latency + jitter, loss, down-seconds and availability
/// sampled from the web probe. Scoped to <c>CountingSince</c> so it matches /system/status.
/// <c>StepSeconds</c> is exposed so the client can draw a "no data" band when a whole
/// bucket was missed.
/// </summary>
public sealed record QualityReport(
    DateTimeOffset At,
    string Range,
    DateTimeOffset From,
    DateTimeOffset To,
    int StepSeconds,
    DateTimeOffset CountingSince,
    QualityCamera[] Cameras);

/// <summary>
/// One camera's live quality summary for the fleet grid. Latency/Jitter/Max are N/A
/// (null) when the camera was offline for the whole window (nothing to measure).
/// </summary>
public sealed record QualityCamera(
    int Channel,
    Guid CameraId,
    string Name,
    string? Host,
    string Grade,
    bool Online,
    double? LatencyMs,
    double? JitterMs,
    double? MaxLatencyMs,
    double LossPercent,
    int Disconnects,
    double DownSeconds,
    double AvailabilityPercent,
    long Samples,
    double?[] Trend);

/// <summary>
/// One camera's per-bucket quality series for the detail chart: avg latency, jitter,
/// loss %, down-seconds and the real offline windows (for the red OFFLINE band).
/// </summary>
public sealed record QualityDetail(
    QualityCamera Camera,
    string Range,
    DateTimeOffset From,
    DateTimeOffset To,
    int StepSeconds,
    double?[] Latency,
    double?[] Jitter,
    double[] Loss,
    double[] DownSeconds,
    QualityOutage[] Outages);
