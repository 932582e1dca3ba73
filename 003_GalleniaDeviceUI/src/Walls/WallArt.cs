using System.Globalization;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Gallenia.Device.UI.Walls;

/// <summary>
/// The pictures a wall draws besides video: the still of a tile without a picture, name chips,
/// alarm banners and colours, and the centred badge and note. Premultiplied BGRA like the surfaces;
/// text is laid out by the UI's own text stack, so Persian is shaped and ordered. Drawn on the UI
/// thread, where the walls rebuild their scenes.
/// </summary>
public static class WallArt
{
    private static readonly object Gate = new();
    private static readonly Dictionary<string, PixelImage> Cache = [];

    /// <summary>Forgets drawn text, e.g. after a language change.</summary>
    public static void Reset()
    {
        lock (Gate) Cache.Clear();
    }

    public static PixelImage Still(int width, int height, string? title = null, string? state = null)
        => Cached($"still|{width}|{height}|{title}|{state}", () => Draw(width, height, Color.FromRgb(0x14, 0x16, 0x1a), context =>
        {
            var size = Math.Max(10, height / 14.0);
            if (title is not null) Text(context, title, width / 2.0, height / 2.0 - (state is null ? size / 2 : size), size, Colors.White);
            if (state is not null) Text(context, state, width / 2.0, height / 2.0 + size * 0.2, size * 0.8, Color.FromRgb(0xb0, 0xb4, 0xbc));
        }));

    public static PixelImage NameChip(string title, int width, int height)
    {
        var size = Math.Max(10, height / 22.0);
        var chipWidth = Math.Max(8, Math.Min(width - 8, (int)(Layout(title, size, Colors.White).Width + size * 1.4)));
        return Cached($"chip|{title}|{chipWidth}|{size}", () => Draw(chipWidth, (int)(size * 1.9), Color.FromArgb(150, 0, 0, 0),
            context => Text(context, title, chipWidth / 2.0, size * 0.3, size, Colors.White)));
    }

    public static PixelImage AlarmBanner(string text, string severity, int width, int height)
    {
        var size = Math.Max(10, height / 18.0);
        var bannerWidth = Math.Max(8, Math.Min(width - 8, (int)(Layout(text, size, Colors.White).Width + size * 2)));
        var color = Color.FromUInt32(AlarmColor(severity));
        return Cached($"banner|{text}|{severity}|{bannerWidth}|{size}", () => Draw(bannerWidth, (int)(size * 2), color,
            context => Text(context, text, bannerWidth / 2.0, size * 0.35, size, Colors.White)));
    }

    /// <summary>0xAARRGGBB: critical red, important amber, anything else blue.</summary>
    public static uint AlarmColor(string severity) => severity switch
    {
        "critical" => 0xFFE5484Du,
        "important" => 0xFFF5A524u,
        _ => 0xFF3E8BFFu,
    };

    public static PixelImage Badge(string title, string? detail, int height)
    {
        var size = Math.Max(14, height / 24.0);
        var width = (int)(Math.Max(Layout(title, size, Colors.White).Width,
            detail is null ? 0 : Layout(detail, size * 0.75, Colors.White).Width) + size * 3);
        var boxHeight = (int)(size * (detail is null ? 2.6 : 3.8));
        return Cached($"badge|{title}|{detail}|{height}", () => Draw(width, boxHeight, Color.FromArgb(190, 0, 0, 0), context =>
        {
            Text(context, title, width / 2.0, size * 0.6, size, Colors.White);
            if (detail is not null) Text(context, detail, width / 2.0, size * 2.1, size * 0.75, Color.FromRgb(0xd0, 0xd4, 0xdc));
        }));
    }

    public static PixelImage Note(string note, int height)
    {
        var size = Math.Max(12, height / 36.0);
        var width = (int)(Layout(note, size, Colors.White).Width + size * 2);
        return Cached($"note|{note}|{height}", () => Draw(width, (int)(size * 2.2), Color.FromArgb(160, 0, 0, 0),
            context => Text(context, note, width / 2.0, size * 0.45, size, Colors.White)));
    }

    private static PixelImage Cached(string key, Func<PixelImage> draw)
    {
        lock (Gate)
        {
            if (Cache.TryGetValue(key, out var image)) return image;
            if (Cache.Count > 512) Cache.Clear();
            return Cache[key] = draw();
        }
    }

    private static FormattedText Layout(string text, double size, Color color) =>
        new(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, Typeface.Default, size, new SolidColorBrush(color));

    /// <summary>One line centred on <paramref name="centerX"/>, its top at <paramref name="top"/>.</summary>
    private static void Text(DrawingContext context, string text, double centerX, double top, double size, Color color)
    {
        var layout = Layout(text, size, color);
        context.DrawText(layout, new Point(centerX - layout.Width / 2, top));
    }

    private static unsafe PixelImage Draw(int width, int height, Color background, Action<DrawingContext> paint)
    {
        width = Math.Max(1, width);
        height = Math.Max(1, height);
        using var target = new RenderTargetBitmap(new PixelSize(width, height), new Vector(96, 96));
        using (var context = target.CreateDrawingContext())
        {
            context.FillRectangle(new SolidColorBrush(background), new Rect(0, 0, width, height));
            paint(context);
        }
        var pixels = new byte[width * height * 4];
        fixed (byte* address = pixels)
            target.CopyPixels(new PixelRect(0, 0, width, height), (IntPtr)address, pixels.Length, width * 4);
        // The surfaces take BGRA; a bitmap kept as RGBA has red and blue swapped.
        if (target.Format == PixelFormat.Rgba8888)
            for (var i = 0; i < pixels.Length; i += 4) (pixels[i], pixels[i + 2]) = (pixels[i + 2], pixels[i]);
        return new PixelImage(width, height, pixels);
    }
}
