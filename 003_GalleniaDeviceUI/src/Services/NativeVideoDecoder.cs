using System.IO.MemoryMappedFiles;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Gallenia.Device.UI.Services;

/// <summary>
/// Builds libVLC decoder options, orientation transforms and frame geometry
/// for video rendered into an Avalonia bitmap. The decode loop itself is
/// supplied through <see cref="RunAsync"/>.
/// </summary>
public static class NativeVideoDecoder
{
    public static string[] BuildOptions(string? hardware = null)
    {
        // An explicit argument overrides the GALLENIA_UI_HWDEC environment variable. Only "none", in
        // any letter case, turns hardware decoding off. Null or any other value requests "any".
        string value = hardware
            ?? Environment.GetEnvironmentVariable("GALLENIA_UI_HWDEC");
        return
        [
            "--no-video-title-show", "--no-osd", "--no-snapshot-preview", "--quiet",
            "--network-caching=1000", "--no-drop-late-frames",
            "--no-skip-frames",
            "--avcodec-skiploopfilter=all", "--avcodec-threads=1",
            string.Equals(value, "none", StringComparison.OrdinalIgnoreCase)
                ? "--avcodec-hw=none" : "--avcodec-hw=any"
        ];
    }

    public static string? Transform(Gallenia.Device.Contracts.CameraOrientation orientation)
    {
        int rotation = orientation.Rotation;
        bool mirror = orientation.Mirror;
        // Flip counts as a 180° turn plus a toggled mirror. For example, rotation 90 with flip and
        // no mirror becomes (270, true), which maps to "antitranspose".
        if (orientation.Flip) { rotation = (rotation + 180) % 360; mirror = !mirror; }
        // Any rotation other than 0, 90, 180 or 270 returns null, meaning no transform.
        return (rotation, mirror) switch
        {
            (0, false) => null,
            (0, true) => "hflip",
            (90, false) => "90",
            (90, true) => "transpose",
            (180, false) => "180",
            (180, true) => "vflip",
            (270, false) => "270",
            (270, true) => "antitranspose",
            _ => null
        };
    }

    /// <summary>
    /// Fit the camera's own aspect inside the measured terminal without
    /// changing its width-to-height ratio, keeping at least one pixel.
    /// </summary>
    public static PixelSize Fit(PixelSize source, PixelSize target, bool originalAspect)
    {
        if (!originalAspect) return target;
        // Math.Max(1, …) avoids dividing by a zero source size. For example, 1920x1080 into
        // 800x800 gives scale min(0.4167, 0.7407), so the result is 800x450.
        double scale = Math.Min(
            (double)target.Width / Math.Max(1, source.Width),
            (double)target.Height / Math.Max(1, source.Height));
        // The target must be at least 1x1, because Clamp rejects a maximum below its minimum of 1.
        return new(
            Math.Clamp((int)Math.Round(source.Width * scale), 1, target.Width),
            Math.Clamp((int)Math.Round(source.Height * scale), 1, target.Height));
    }

    // Replaceable decode boundary: runs a request and reports whether it succeeded.
    public static Func<
        Request, CancellationToken, Task<bool>>? RunAsync { get; set; }

    public sealed record Request(
        string Source, PixelSize Size, WriteableBitmap Bitmap,
        bool Playback, double Offset, double Speed,
        bool OriginalAspect,
        Gallenia.Device.Contracts.CameraOrientation Orientation,
        Action<bool> Live, Action Ended, Action<string> Failed, bool Reverse = false, bool Audio = false);
}
