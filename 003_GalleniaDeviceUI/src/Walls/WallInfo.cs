/*
 * Describes one wall output and derives the display name and port label shown for it.
 */
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Walls;

public sealed record WallInfo(string Port, int Number, bool Connected, string? Monitor)
{
    public string Name => PersianDisplay.Digits($"دیوار {Number}");
    public string PortLabel => DisplayPort.Label(Port);
}
