using Avalonia;
using Avalonia.Media;

namespace Gallenia.Device.UI;

internal static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        Gallenia.Stubs.Display.WindowDisplayHost.Install();
        return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    /// <summary>The bundled Persian face is the default family, Inter the fallback.</summary>
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UsePlatformDetect()
        .WithInterFont()
        .With(new FontManagerOptions
        {
            DefaultFamilyName = Fonts.Persian,
            FontFallbacks = [new FontFallback { FontFamily = Fonts.Persian }, new FontFallback { FontFamily = Fonts.Latin }]
        })
        .LogToTrace();
}
