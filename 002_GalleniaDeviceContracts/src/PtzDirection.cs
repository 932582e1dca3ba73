namespace Gallenia.Device.Contracts;

/// <summary>
/// Written as a number from Up at 0 through Stop at 12. Inserting a direction in the middle shifts
/// every later value, including Stop.
/// </summary>
public enum PtzDirection
{
    Up,
    Down,
    Left,
    Right,
    UpLeft,
    UpRight,
    DownLeft,
    DownRight,
    ZoomIn,
    ZoomOut,
    FocusNear,
    FocusFar,
    Stop
}
