using System;
using System.Linq;
using Avalonia;
using Avalonia.Media;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Windows;

internal static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        // Auto-connect is on unless the "--signed-out" argument is passed.
        UiPlatform.Current = new ViewerPlatform { AutoConnect = !args.Contains("--signed-out") };

        return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    /// <summary>
    /// Standard Avalonia builder with the Persian font family as default and Inter as fallback.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp()
    {
        var builder = AppBuilder.Configure<App>()

            .UsePlatformDetect()

            .WithInterFont()

            .With(new FontManagerOptions
            {
                DefaultFamilyName = "avares://gallenia-ui/Assets/Fonts#PeydaWeb(FaNum)",
                FontFallbacks = new[]
                {
                    new FontFallback { FontFamily = "avares://gallenia-ui/Assets/Fonts#PeydaWeb(FaNum)" },
                    new FontFallback { FontFamily = "fonts:Inter#Inter" }
                }
            })

            .With(SkiaCache())

            .LogToTrace();

        return builder;
    }

    /// <summary>
    /// Skia's GPU resource cache size. <c>GALLENIA_VIEWER_SKIA_MB</c> takes a megabyte count (16-2048) or
    /// "default" to keep Avalonia's own figure; anything else gives 256 MB.
    /// </summary>
    static Avalonia.SkiaOptions SkiaCache()
    {
        var skia = new Avalonia.SkiaOptions();

        var asked = Environment.GetEnvironmentVariable("GALLENIA_VIEWER_SKIA_MB");

        // Only the exact lowercase text "default" keeps Avalonia's figure.
        if (asked == "default") return skia;

        // Unset, non-numeric or out-of-range values give 256. For example, "16" gives 16, and
        // "4096" gives 256.
        var megabytes = long.TryParse(asked, out var n) && n is >= 16 and <= 2048 ? n : 256;

        // The product is a long, so 2048 MB (2,147,483,648 bytes) does not overflow.
        skia.MaxGpuResourceSizeBytes = megabytes * 1024 * 1024;

        return skia;
    }
}
