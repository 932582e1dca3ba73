/*
 * Models one row of a storage estimate: a group of cameras with a count, frame rate, optional
 * bitrate hint and choices of resolution, codec and scene that each carry a multiplier. TotalMbps
 * combines these into the group's bitrate, reading the text fields through
 * StorageCalculatorViewModel.Parse.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// Key is set only for resolution options, where it holds the megapixel count; codec and scene
/// options leave it at 0.
/// </summary>
public sealed record StorageEstimateOption(string Label, double Factor, int Key = 0);

/// <summary>One camera/channel row: its own resolution, codec and scene profile.</summary>
public sealed partial class StorageEstimateRow : ObservableObject
{
    public string Name { get; }
    public StorageEstimateOption[] Resolutions { get; } =
    [
        new("۱ مگاپیکسل", 0.6, 1),
        new("۲ مگاپیکسل", 1.0, 2),
        new("۳ مگاپیکسل", 1.3, 3),
        new("۴ مگاپیکسل", 1.6, 4),
        new("۵ مگاپیکسل", 2.0, 5),
        new("۶ مگاپیکسل", 2.4, 6),
        new("۸ مگاپیکسل", 3.2, 8)
    ];
    public StorageEstimateOption[] Codecs { get; } = [new("H.265", 1.0), new("H.264", 1.7), new("H.265+", 0.6), new("MJPEG", 6.0)];
    public StorageEstimateOption[] Scenes { get; } = [new("کم‌تحرک", 0.7), new("معمولی", 1.0), new("پرتحرک", 1.5)];

    [ObservableProperty] private string _count = "1";
    [ObservableProperty] private string _fps = "25";
    /// <summary>Per-channel bitrate hint in Mb/s (e.g. "2"); when set it overrides the
    /// resolution/codec/scene-derived estimate for this channel.</summary>
    [ObservableProperty] private string _bitrate = "";
    [ObservableProperty] private StorageEstimateOption _resolution;
    [ObservableProperty] private StorageEstimateOption _codec;
    [ObservableProperty] private StorageEstimateOption _scene;

    public StorageEstimateRow(string name)
    {
        Name = name;
        // The defaults are 2 MP, H.265 and the normal scene, each with factor 1.0, so a new row
        // starts at 1 Mb/s per camera at 25 fps.
        _resolution = Resolutions[1];
        _codec = Codecs[0];
        _scene = Scenes[1];
    }

    public double TotalMbps
    {
        get
        {
            double hint = StorageCalculatorViewModel.Parse(Bitrate);
            double fps = StorageCalculatorViewModel.Parse(Fps);
            // An fps outside (0, 240] falls back to 25, and the curve grows slower than linear. At
            // 12.5 fps the factor is 0.5^0.6 ≈ 0.66. At 1 fps it is 0.04^0.6 ≈ 0.145, which is
            // raised to the 0.35 floor.
            double fpsFactor = Math.Max(0.35, Math.Pow((fps > 0 && fps <= 240 ? fps : 25) / 25.0, 0.6));
            // A missing choice counts as factor 1.
            double perCamera = (Resolution?.Factor ?? 1) * (Codec?.Factor ?? 1) * (Scene?.Factor ?? 1) * fpsFactor;
            double count = StorageCalculatorViewModel.Parse(Count);
            // A count outside 1–4096 makes the whole row 0.
            if (count is not (>= 1 and <= 4096)) return 0;
            // A fractional count is truncated, so 3.7 becomes 3, and a hint in (0, 10000] replaces
            // the derived per-camera value. For example, 4 cameras at 4 MP with H.264 and a busy
            // scene at 25 fps give 1.6×1.7×1.5 = 4.08 each, or 16.32 Mb/s in total.
            return Math.Floor(count) * (hint > 0 && hint <= 10000 ? hint : perCamera);
        }
    }
}
