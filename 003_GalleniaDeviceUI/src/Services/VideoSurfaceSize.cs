/*
 * Turns a logical size and pixel ratio into an even pixel size of at least 2 by 2 that fits within
 * 3840 by 2160.
 */
using Avalonia;

namespace Gallenia.Device.UI.Services;

public static class VideoSurfaceSize
{
    public static PixelSize Calculate(double width, double height, double pixelRatio)
    {
        if (!double.IsFinite(pixelRatio) || pixelRatio <= 0) pixelRatio = 1;
        if (!double.IsFinite(width) || !double.IsFinite(height) || width <= 0 || height <= 0)
            return new PixelSize(2, 2);
        // For example, 1920x1080 at ratio 3 scales by 2, which gives 3840x2160.
        var scale = Math.Min(pixelRatio, Math.Min(3840.0 / width, 2160.0 / height));
        return new PixelSize(
            Math.Max(2, (int)(width * scale) & ~1),
            Math.Max(2, (int)(height * scale) & ~1));
    }
}
