using Avalonia;
using Avalonia.Headless;
using Avalonia.Media;

[assembly: AvaloniaTestApplication(typeof(Gallenia.Tests.TestApp))]

namespace Gallenia.Tests;

/// <summary>The device UI's App on Avalonia's headless platform, drawn by Skia so the bundled fonts load,
/// for the view tests of every area.</summary>
public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<Gallenia.Device.UI.App>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
        .WithInterFont()
        .With(new FontManagerOptions { DefaultFamilyName = Gallenia.Device.UI.Fonts.Persian });

    /// <summary>Plain tests whose code reaches Dispatcher.UIThread from their own thread (the viewer's sessions and
    /// tours, the wizard) run alone, after the others: a dispatcher first reached off the headless session has no run
    /// loop, and a headless test starting in that moment failed in PushFrame.</summary>
    public const string OffTheSession = "off the headless session";

    [CollectionDefinition(OffTheSession, DisableParallelization = true)]
    public sealed class OffTheSessionTests;
}
