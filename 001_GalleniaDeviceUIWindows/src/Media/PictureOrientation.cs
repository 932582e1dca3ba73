namespace Gallenia.Device.UI.Windows.Media;

/// <summary>Display mounting: how a frame is rotated or mirrored on its way to
/// the screen. Falls back to no mounting when the slice names none.</summary>
internal static class PictureOrientation
{
    /// <summary>The slice's <c>"Transform"</c> value, or <see cref="Mounting.None"/> when there is none.</summary>
    public static Mounting From(string transform) => transform switch
    {
        "90" => Mounting.Rotate90,
        "180" => Mounting.Rotate180,
        "270" => Mounting.Rotate270,
        "hflip" => Mounting.MirrorHorizontal,
        "vflip" => Mounting.MirrorVertical,
        "transpose" => Mounting.Transpose,
        "antitranspose" => Mounting.AntiTranspose,
        _ => Mounting.None,
    };

    /// <summary>True when displaying the frame swaps its width and height, which changes the surface it is drawn into.</summary>
    public static bool QuarterTurn(Mounting orientation) => orientation is Mounting.Rotate90 or Mounting.Rotate270
        or Mounting.Transpose or Mounting.AntiTranspose;

    /// <summary>The source pixel a display pixel takes its value from, with
    /// <c>w</c> and <c>h</c> the source's width and height.
    ///
    /// • rotate 90:          (y, h−1−x)
    /// • rotate 180:         (w−1−x, h−1−y)
    /// • rotate 270:         (w−1−y, x)
    /// • mirror horizontal:  (w−1−x, y)
    /// • mirror vertical:    (x, h−1−y)
    /// • transpose:          (y, x), the main diagonal
    /// • antitranspose:      (w−1−y, h−1−x), the anti-diagonal</summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static (int X, int Y) Source(Mounting orientation, int width, int height, int x, int y) => orientation switch
    {
        Mounting.Rotate90 => (y, height - 1 - x),
        Mounting.Rotate180 => (width - 1 - x, height - 1 - y),
        Mounting.Rotate270 => (width - 1 - y, x),
        Mounting.MirrorHorizontal => (width - 1 - x, y),
        Mounting.MirrorVertical => (x, height - 1 - y),
        Mounting.Transpose => (y, x),
        Mounting.AntiTranspose => (width - 1 - y, height - 1 - x),
        _ => (x, y),
    };
}
