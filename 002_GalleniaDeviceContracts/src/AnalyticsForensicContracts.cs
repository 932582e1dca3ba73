/*
 * Immutable records that carry forensic detail for an analytics event: a face box, captured-frame
 * evidence, camera and image links, and a playback window with segments.
 */
namespace Gallenia.Device.Contracts;

public sealed record AnalyticsFaceBox(double X, double Y, double Width, double Height);

/// <summary>
/// MatchConfidence is optional and stays null when no score is passed.
/// </summary>
public sealed record AnalyticsFrameEvidence(DateTimeOffset CapturedAt, AnalyticsFaceBox Box, double? MatchConfidence = null);

public sealed record AnalyticsEventDetail(AnalyticsEvent Event, string? CameraName, string? FrameUrl, string? CropUrl, AnalyticsFrameEvidence? Evidence);

public sealed record AnalyticsEventPlayback(int Channel, DateTimeOffset Time, DateTimeOffset From, DateTimeOffset To, bool AvailableAtEvent, IReadOnlyList<PlaybackSegment> Segments);
