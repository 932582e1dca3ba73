/*
 * Carries one motion detection from a channel as an immutable record, with init-only details whose
 * defaults apply when a sender leaves them unset.
 */
using System.Runtime.InteropServices;

namespace Gallenia.Device.Contracts;

/// <summary>Motion detection event of one channel.</summary>
public sealed record MotionEvent(
    string Id,
    int Channel,
    DateTimeOffset Time,
    double Score)
{
    public string Kind { get; init; } = "motion";
    /// <summary>
    /// Defaults to a 16:9 ratio, about 1.778.
    /// </summary>
    public double SourceAspect { get; init; } = 16d / 9;
    public bool ClientOutline { get; init; }
    public string Sensitivity { get; init; } = "medium";
    public MotionMask[] Boxes { get; init; } = Array.Empty<MotionMask>();
    public Guid CameraId { get; init; }
    public string[] Labels { get; init; } = Array.Empty<string>();
}
