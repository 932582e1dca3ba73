using Avalonia.Media;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>
/// How a streaming service is marked on screen: a 24×24 icon, drawn filled or as an outline, in the
/// service's colour, over a light tint of it.
/// </summary>
public sealed record StreamBrand(string Id, Geometry Icon, IBrush Brush, IBrush Background, bool IsOutline);

/// <summary>The marks of the streaming services the page offers; any other id gets the custom mark.</summary>
public static class StreamBrands
{
    // A play button in a rounded frame, and a broadcast mark for a custom RTMP server.
    private const string Play = "M4,5 H20 A3,3 0 0 1 23,8 V16 A3,3 0 0 1 20,19 H4 A3,3 0 0 1 1,16 V8 A3,3 0 0 1 4,5 Z M10,9 V15 L15,12 Z";
    private const string Broadcast = "M12,10 A2,2 0 1 1 12,14 A2,2 0 1 1 12,10 M8,8 A6,6 0 0 0 8,16 M16,8 A6,6 0 0 1 16,16 M5,5 A10,10 0 0 0 5,19 M19,5 A10,10 0 0 1 19,19";

    private static readonly Dictionary<string, StreamBrand> Known = new()
    {
        ["aparat"] = Make("aparat", Play, "#ED145B", false),
        ["youtube"] = Make("youtube", Play, "#FF0033", false),
        ["facebook"] = Make("facebook", Play, "#1877F2", false),
        ["twitch"] = Make("twitch", Play, "#9146FF", false),
        ["custom"] = Make("custom", Broadcast, "#1FB8D3", true),
    };

    public static StreamBrand For(string? id) => Known.TryGetValue(id ?? "", out var brand) ? brand : Known["custom"];

    private static StreamBrand Make(string id, string icon, string hex, bool outline)
    {
        var color = Color.Parse(hex);
        return new StreamBrand(id, Geometry.Parse(icon), new SolidColorBrush(color),
            new SolidColorBrush(Color.FromArgb(0x26, color.R, color.G, color.B)), outline);
    }
}
