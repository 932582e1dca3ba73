/*
 * Describes one video channel's motion settings as an immutable record; init-only properties add
 * options beyond the constructor, each with a default.
 */
namespace Gallenia.Device.Contracts;

/// <summary>Motion settings of one video channel. Sensitivity: low, medium or high.</summary>
public sealed record MotionCamera(
    int Channel,
    bool Enabled = false,
    string Sensitivity = "medium",
    MotionMask[]? Masks = null)
{
    public bool PreferCameraEvents { get; init; } = true;
    public bool FenceEnabled { get; init; }
    /// <summary>
    /// Starts as a one-element array holding "any", while the object lists below start empty.
    /// </summary>
    public string[] FenceSubjects { get; init; } = { "any" };
    public Guid CameraId { get; init; }
    public bool AlarmMotion { get; init; }
    public string[] ObjectSubjects { get; init; } = Array.Empty<string>();
    public MotionMask[] ObjectRegions { get; init; } = Array.Empty<MotionMask>();
}
