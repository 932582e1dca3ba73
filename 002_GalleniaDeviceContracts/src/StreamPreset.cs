namespace Gallenia.Device.Contracts;

/// <summary>One way the grid can be encoded. All are applied to every camera at once.</summary>
public sealed record StreamPreset(string Id, string Name, string Description, int Width, int Height, int Fps, int Kbps);

public static class StreamPresets
{
    public const string Low = "low";
    public const string Standard = "standard";
    public const string High = "high";
    /// <summary>Stream-copy a single H.264 camera. No re-encode at all.</summary>
    public const string Copy = "copy";

    /// <summary>
    /// Copy has zero size, rate and bitrate because it passes the camera's own stream through.
    /// </summary>
    public static IReadOnlyList<StreamPreset> All { get; } =
    [
        new(Low, "کیفیت کم\u200Cمصرف", "۴۸۰p، ۱٫۵ مگابیت؛ برای اینترنت ضعیف", 854, 480, 25, 1500),
        new(Standard, "کیفیت استاندارد", "۷۲۰p، ۳ مگابیت؛ پیشنهاد آپارات", 1280, 720, 30, 3000),
        new(High, "کیفیت بالا", "۱۰۸۰p، ۶ مگابیت؛ آپلود دست\u200Cکم ۹ مگابیت", 1920, 1080, 30, 6000),
        new(Copy, "بدون تبدیل", "تصویر خود دوربین (فقط یک دوربین H.264)", 0, 0, 0, 0),
    ];

    /// <summary>
    /// Returns null when no preset has the given id; the match is exact and case-sensitive.
    /// </summary>
    public static StreamPreset Find(string id) =>
        All.FirstOrDefault(p => p.Id == id);
}
