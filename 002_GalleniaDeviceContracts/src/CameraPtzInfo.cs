namespace Gallenia.Device.Contracts;

/// <summary>
/// PTZ capabilities of a camera.
/// </summary>
/// <param name="Supported">The camera has pan-tilt steering.</param>
/// <param name="Zoom">Optical zoom (vs. a digital zoom hint only).</param>
/// <param name="Home">A home position is stored and reachable.</param>
public sealed record CameraPtzInfo(bool Supported, bool Zoom, bool Home)
{
    /// <summary>Stored presets are supported.</summary>
    public bool Presets { get; init; }

    /// <summary><c>set_home</c> is supported (if not, use a "Home" preset).</summary>
    public bool SetHome { get; init; }
}

/// <summary>
/// One named PTZ preset of a camera.
/// </summary>
/// <param name="Token">Profile/preset reference used to target the camera.</param>
/// <param name="Name">Display name.</param>
public sealed record CameraPtzPreset(string Token, string Name);

/// <summary>
/// Request to save the camera's current pose as a named preset.
/// </summary>
/// <param name="Name">Display name for the new preset.</param>
public sealed record CameraPtzPresetRequest(string Name);

/// <summary>
/// Continuous PTZ move request (each axis in <c>-1.0..1.0</c>).
/// </summary>
/// <param name="Pan">Pan speed/direction.</param>
/// <param name="Tilt">Tilt speed/direction.</param>
/// <param name="Zoom">Zoom speed/direction.</param>
public sealed record CameraPtzMove(double Pan, double Tilt, double Zoom);
