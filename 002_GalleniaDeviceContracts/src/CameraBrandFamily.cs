namespace Gallenia.Device.Contracts;

/// <summary>
/// Unknown is 0, so a CameraInfo whose JSON omits adapterFamily reads back as Unknown, and it has
/// to stay first.
/// </summary>
public enum CameraBrandFamily
{
    Unknown,
    OpenOnvif,
    OnvifOnly,
    CatalogOnly,
    Tapo,
    TapoKlap,
    Kasa,
    Hikvision,
    Dahua,
    Profile,
    SimpleRtsp,
    FixedWebOnly
}
