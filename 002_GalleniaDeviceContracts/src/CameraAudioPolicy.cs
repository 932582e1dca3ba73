namespace Gallenia.Device.Contracts;

/// <summary>
/// Per-camera audio policy helpers.
/// </summary>
public static class CameraAudioPolicy
{
}
