/*
 * Immutable record describing one camera time span: its byte length, an optional local stream URL
 * and a cloud-fallback flag.
 */
namespace Gallenia.Device.Contracts;

public sealed record PlaybackSegment(
    string CameraName,
    DateTimeOffset StartTime,
    DateTimeOffset EndTime,
    long ByteLength,
    string? LocalStreamUrl,
    bool CloudFallbackAvailable
);
