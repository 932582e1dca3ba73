namespace Gallenia.Device.Contracts;

/// <summary>Per-channel motion-recording configuration.</summary>
public sealed record MotionSettings(
    MotionCamera[] Cameras);
