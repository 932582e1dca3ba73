using System.ComponentModel;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Persisted cloud uplink preferences.
/// </summary>
public sealed record CloudConnectionSettings(
    [property: DefaultValue(true)]
    bool Enabled = true,

    /// <summary>Store-and-forward spool budget in bytes.</summary>
    [property: DefaultValue(2147483648L)]
    long SpoolBytes = 2147483648L,

    /// <summary>
    /// Observed/auto-tested upload Mbps. 0 until a test has run.
    /// </summary>
    [property: DefaultValue(0.0)]
    double UploadMbps = 0.0
);

/// <summary>Per-camera upload bandwidth.</summary>
public sealed record CloudCameraBandwidth(
    Guid CameraId,
    int Channel,
    string Name,
    [property: DefaultValue(0.0)] double Mbps,
    [property: DefaultValue(0.0)] double Fps,
    double? SubMbps = null,
    double? SubFps = null
);

/// <summary>
/// Upload-speed based cloud recommendation and estimated cloud storage need
/// for selected cameras and retention days.
/// </summary>
public sealed record CloudSpeedRecommendation(
    [property: DefaultValue(0.0)] double UploadMbps,
    [property: DefaultValue(0.0)] double LatencyMs,
    [property: DefaultValue(0.0)] double UsableMbps,
    [property: DefaultValue(0.0)] double RequiredMbps,
    [property: DefaultValue(0)] int RecommendedCameras,
    [property: DefaultValue(0.0)] double DayGB,
    [property: DefaultValue(0.0)] double WeekGB,
    [property: DefaultValue(0.0)] double MonthGB,
    string? Message,
    CloudCameraBandwidth[] Cameras
);
