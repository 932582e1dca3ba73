using System;
using Avalonia;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Rendering;

public static class GpuVideoGeometry
{
    /// <summary>
    /// Picture pixels into the tile: native size, orientation, then the zoom rect as a 0..1 window
    /// over the tile. By default the frame fills the tile on both axes; with the original aspect it is
    /// fitted by whichever of width and height runs out first and centered.
    /// </summary>
    public static Matrix PictureToTile(
        int width, int height, Size tile, Rect? zoom, CameraOrientation orientation,
        bool originalAspect)
    {
        // A quarter turn swaps the shown sides: 1920x1080 at 90 degrees displays as 1080x1920.
        var quarter = orientation.Rotation is 90 or 270;
        var displayWidth = quarter ? height : width;
        var displayHeight = quarter ? width : height;
        var scaleX = tile.Width;
        var scaleY = tile.Height;
        if (originalAspect)
        {
            // Both scales take the smaller one, and the frame sits centered on the tile.
            var fit = Math.Min(tile.Width / displayWidth, tile.Height / displayHeight);
            scaleY = displayHeight * fit;
            scaleX = displayWidth * fit;
        }
        // The order matters: center the picture on the origin, rotate about its middle, scale with
        // the mirror and flip signs on the shown axes, then move to the tile center.
        var matrix =
            Matrix.CreateTranslation(-width / 2d, -height / 2d) *
            Matrix.CreateRotation(orientation.Rotation * Math.PI / 180d) *
            Matrix.CreateScale(
                scaleX / displayWidth * (orientation.Mirror ? -1 : 1),
                scaleY / displayHeight * (orientation.Flip ? -1 : 1)) *
            Matrix.CreateTranslation(tile.Width / 2d, tile.Height / 2d);
        // The zoom works in tile space after everything else: a window at (0.25, 0.25) sized 0.5
        // shifts a quarter tile and doubles the scale. A window with zero or negative size is
        // ignored.
        if (zoom is { Width: > 0, Height: > 0 } window)
            matrix = matrix *
                Matrix.CreateTranslation(-window.X * tile.Width, -window.Y * tile.Height) *
                Matrix.CreateScale(1 / window.Width, 1 / window.Height);
        return matrix;
    }
}
