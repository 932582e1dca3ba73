using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Walls;

/// <summary>
/// A camera as a wall sees it: which stream each rendition reads, and the state that decides
/// whether a tile shows pixels or a message. The stream names are the ones recorder and
/// restreamer own — nobody hand-builds an RTSP URL here.
/// <paramref name="Channel"/> is the recorder's 1-based NVR position: the address the agent's
/// live-control endpoints take.
/// </summary>
public sealed record WallCamera(Guid Id, int Channel, string Name, string State, string? Live, string? Main)
{
    /// <summary>
    /// Any of these states makes a tile show a message, not pixels. The unlicensed state is
    /// included here as well.
    /// </summary>
    public bool Unavailable => State is "offline" or "unreachable" or "auth-required" or "credentials-rejected" or "no-stream" or "disabled-license";

    public bool Licensed => State != WallCameraFeed.Unlicensed;
    /// <summary>
    /// A null or empty name falls back to the channel title.
    /// </summary>
    public string Title => Name is { Length: > 0 } ? Name : Loc.T(PersianDisplay.Digits($"کانال {Channel}"));
}
