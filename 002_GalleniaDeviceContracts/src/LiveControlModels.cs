namespace Gallenia.Device.Contracts;

/// <summary>RTSP roles exposed by the camera. SDP ordering is preserved because some
/// cameras put the low-power variant first; the UI renders labels, not "0".</summary>
public sealed record CameraStreamInfo(int Index, string Name, string Codec, string Size, int? Fps, bool Default);
/// <summary>
/// SetMessage is nullable; Streams is always expected.
/// </summary>
public sealed record CameraStreamsResponse(CameraStreamInfo[] Streams, string? SetMessage);

/// <summary>
/// The min/max pairs are nullable, so a camera can report PTZ support without known axis ranges.
/// </summary>
public sealed record CameraPtzInfo(bool Supported, bool Absolute, bool Continuous, bool Space2d,
    double? PanMin, double? PanMax, double? TiltMin, double? TiltMax, double? ZoomMin, double? ZoomMax);
public sealed record CameraPtzPreset(string Token, string Name);
public sealed record CameraAudioInfo(bool Supported);
