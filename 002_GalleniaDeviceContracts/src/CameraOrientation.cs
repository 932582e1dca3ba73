namespace Gallenia.Device.Contracts;

/// <summary>
/// Image orientation of a camera.
/// </summary>
/// <param name="Rotation">Rotation in degrees (0/90/180/270).</param>
/// <param name="Mirror">Horizontally mirrored.</param>
/// <param name="Flip">Vertically flipped.</param>
public sealed record CameraOrientation(int Rotation = 0, bool Mirror = false, bool Flip = false);
