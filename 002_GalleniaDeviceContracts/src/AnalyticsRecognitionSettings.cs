namespace Gallenia.Device.Contracts;

/// <summary>
/// FAR becomes "far" on the wire. Every tuning value is nullable, so an omitted one stays null and
/// is distinguishable from an explicit 0.
/// </summary>
public sealed record AnalyticsRecognitionSettings(
    bool Enabled,
    int? CooldownMs = null,
    int? MaxFaceArea = null,
    int? FAR = null,
    int? MotionFps = null,
    int? StreamIdleMs = null,
    int? FaceMatchThreshold = null,
    int? FaceLightThreshold = null,
    int? FaceMinMinBox = null,
    int? MaxFaceLogs = null,
    int? FaceMissExitFrames = null);
