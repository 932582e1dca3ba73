using Avalonia;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Windows.Media;

/// <summary>What <see cref="TourPreload"/> asks of its host: which channels can be reached, the stream limits, what plays
/// now and at what size, and how to open a stream to hold.</summary>
internal interface IPreloadHost
{
    bool Online(int channel);
    int TotalLimit { get; }
    int MainLimit { get; }
    int ServerLimit(int channel);
    string RouteOf(int channel);
    IReadOnlyList<(string Source, int Channel)> Playing();
    PixelSize? GridSize();
    CameraOrientation OrientationOf(int channel);
    IHeldStream Open(string source, int channel, PixelSize size, bool originalAspect, CameraOrientation orientation);
}
