using SkiaSharp;

namespace Gallenia.Device.UI.Walls;

/// <summary>
/// The pictures a wall draws besides video: the still of a tile without a picture, name chips,
/// alarm banners and colours, and the centred badge and note. Premultiplied BGRA like the surfaces.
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
        => Cached($"still|{width}|{height}|{title}|{state}", () => Draw(width, height, new SKColor(0x14, 0x16, 0x1a), canvas =>
        {
            var size = Math.Max(10, height / 14f);
            if (title is not null) Text(canvas, title, width / 2f, height / 2f - (state is null ? -size / 3 : size / 3), size, SKColors.White);
            if (state is not null) Text(canvas, state, width / 2f, height / 2f + size, size * 0.8f, new SKColor(0xb0, 0xb4, 0xbc));
        }));

    public static PixelImage NameChip(string title, int width, int height)
    {
        var size = Math.Max(10, height / 22f);
        var chipWidth = Math.Min(width - 8, (int)(Measure(title, size) + size * 1.4f));
        return Cached($"chip|{title}|{chipWidth}|{size}", () => Draw(Math.Max(8, chipWidth), (int)(size * 1.9f), new SKColor(0, 0, 0, 150),
            canvas => Text(canvas, title, Math.Max(8, chipWidth) / 2f, size * 1.3f, size, SKColors.White)));
    }

    public static PixelImage AlarmBanner(string text, string severity, int width, int height)
    {
        var size = Math.Max(10, height / 18f);
        var bannerWidth = Math.Min(width - 8, (int)(Measure(text, size) + size * 2));
        var color = new SKColor(AlarmColor(severity));
        return Cached($"banner|{text}|{severity}|{bannerWidth}|{size}", () => Draw(Math.Max(8, bannerWidth), (int)(size * 2), color,
            canvas => Text(canvas, text, Math.Max(8, bannerWidth) / 2f, size * 1.35f, size, SKColors.White)));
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
        var size = Math.Max(14, height / 24f);
        var width = (int)(Math.Max(Measure(title, size), detail is null ? 0 : Measure(detail, size * 0.75f)) + size * 3);
        var boxHeight = (int)(size * (detail is null ? 2.6f : 3.8f));
        return Cached($"badge|{title}|{detail}|{height}", () => Draw(width, boxHeight, new SKColor(0, 0, 0, 190), canvas =>
        {
            Text(canvas, title, width / 2f, size * 1.7f, size, SKColors.White);
            if (detail is not null) Text(canvas, detail, width / 2f, size * 3f, size * 0.75f, new SKColor(0xd0, 0xd4, 0xdc));
        }));
    }

    public static PixelImage Note(string note, int height)
    {
        var size = Math.Max(12, height / 36f);
        var width = (int)(Measure(note, size) + size * 2);
        return Cached($"note|{note}|{height}", () => Draw(width, (int)(size * 2.2f), new SKColor(0, 0, 0, 160),
            canvas => Text(canvas, note, width / 2f, size * 1.45f, size, SKColors.White)));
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

    private static SKPaint Paint(float size, SKColor color) => new()
    {
        Typeface = SKTypeface.FromFamilyName("DejaVu Sans") ?? SKTypeface.Default,
        TextSize = size,
        TextAlign = SKTextAlign.Center,
        Color = color,
        IsAntialias = true,
    };

    private static float Measure(string text, float size)
    {
        using var paint = Paint(size, SKColors.White);
        return paint.MeasureText(text);
    }

    private static void Text(SKCanvas canvas, string text, float centerX, float baseline, float size, SKColor color)
    {
        using var paint = Paint(size, color);
        canvas.DrawText(text, centerX, baseline, paint);
    }

    private static PixelImage Draw(int width, int height, SKColor background, Action<SKCanvas> paint)
    {
        width = Math.Max(1, width);
        height = Math.Max(1, height);
        using var bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul));
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(background);
            paint(canvas);
        }
        return new PixelImage(width, height, bitmap.Bytes);
    }
}
