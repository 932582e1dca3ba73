namespace Gallenia.Device.Contracts;

/// <summary>
/// Audio-capability snapshot of a camera, attributed to the profile it was derived from.
/// </summary>
/// <param name="HasAudio">The camera is believed to provide an audio track.</param>
/// <param name="Codec">Codec hint (e.g. "PCMU", "AAC"); may be empty.</param>
/// <param name="Main">The snapshot was derived from the main (primary) profile.</param>
public sealed record CameraAudioInfo(bool HasAudio, string Codec, bool Main = false);
