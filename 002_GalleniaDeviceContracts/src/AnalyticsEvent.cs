/*
 * One detection event, optionally tied to a camera, with face boxes, a playback description and
 * sound and speech fields.
 */
namespace Gallenia.Device.Contracts;
/// <summary>
/// FrameWidth and FrameHeight are strings that default to empty, not numbers.
/// </summary>
public sealed record AnalyticsEvent(
    Guid Id,
    Guid? CameraId,
    DateTimeOffset OccurredAt,
    string Type,
    string? Actor,
    string Description,
    double Confidence,
    string FrameWidth = "",
    string FrameHeight = "",
    AnalyticsFaceSample[]? Faces = null,
    AnalyticsEventPlayback? VideoPlayback = null,
    double SoundLevel = 0.0,
    string Speech = "",
    string AudioType = "");
