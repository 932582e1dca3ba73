/*
 * Two small records: per-second offsets into Opus and AAC playback files, and per-camera projected
 * cloud usage set against daily download capacity.
 */
namespace Gallenia.Device.Contracts;

public sealed record PlaybackSegment(
    uint Second,
    uint OpusAt,
    uint AacAt,
    string? OpusFile,
    string? AacFile
);

/// <summary>
/// LinkSpeedMbps is nullable, while the projected and capacity figures are required doubles.
/// </summary>
public sealed record CloudCameraUsage(
    Guid CameraId,
    double ProjectedGbPerDay,
    double DailyDownloadCapacityGb,
    double? LinkSpeedMbps,
    bool SubDownloadCapacity
);
