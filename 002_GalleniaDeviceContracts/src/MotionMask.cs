namespace Gallenia.Device.Contracts;

/// <summary>
/// An ignored rectangle for one camera’s motion detection.
/// </summary>
public sealed record MotionMask(double X, double Y, double Width, double Height);
