namespace Gallenia.Device.Media;

/// <summary>
/// A control request the camera relay forwards to <paramref name="Target"/>
/// and relays back without interpreting it.
/// </summary>
public sealed record CameraControlRequest(
    string Method,
    Uri Target,
    string? ContentType,
    byte[]? Body);

/// <summary>
/// The reply to <see cref="CameraControlRequest"/>.
/// </summary>
public sealed record CameraControlReply(
    int Status,
    string? ContentType,
    byte[] Body);

/// <summary>
/// A request for the camera relay to open a camera's TCP port.
/// </summary>
public sealed record CameraPortRequest(string Host, int Port);
