/*
 * Says whether an event's video and audio can be played, with a separate state, asset id and time
 * window for each.
 */
namespace Gallenia.Device.Contracts;
/// <summary>
/// Callers that omit the last three arguments get "unknown", "missing" and "no-camera-asset".
/// </summary>
public sealed record AnalyticsEventPlayback(
    bool Available,
    Guid? CameraId,
    string VideoContainer,
    string VideoState,
    Guid? VideoAssetId,
    DateTimeOffset? VideoFrom,
    DateTimeOffset? VideoTo,
    string AudioContainer,
    string AudioState,
    Guid? AudioAssetId,
    DateTimeOffset? AudioFrom,
    DateTimeOffset? AudioTo,
    string Note,
    bool CameraRecording,
    string CameraAudioFile,
    bool OnvifAudio,
    bool AudioRequested,
    bool AudioAvailable,
    string VideoPreview = "unknown",
    string VideoDecoder = "missing",
    string VideoReason = "no-camera-asset");
