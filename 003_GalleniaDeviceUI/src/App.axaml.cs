/*
 * Startup for the device UI. Initialize seeds right-to-left layout defaults, optional lite
 * rendering resources, global styles and the theme and display services.
 * OnFrameworkInitializationCompleted then loads the saved language and applies its flow, alignment
 * and fonts. It either hands startup to the platform or builds a shell view model around an agent
 * client. That shell is shown in a host control whose MainView is rebuilt on each language change.
 * Finally it starts the wall manager and the shell.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.Controls.Primitives;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views;
using Gallenia.Device.UI.Walls;

namespace Gallenia.Device.UI;

/// <summary>Font families for the UI: the bundled Persian face everywhere, Inter with the
/// Persian face as fallback when the language is English.</summary>
public static class Fonts
{
    public const string Persian = "avares://gallenia-ui/Assets/Fonts#PeydaWeb(FaNum)";
    public const string Latin = "fonts:Inter#Inter";
    public const string English = "fonts:Inter#Inter, avares://gallenia-ui/Assets/Fonts#PeydaWeb(FaNum)";

    /// <summary>The family stack for the current UI language.</summary>
    public static string Ui => Loc.Language == "en" ? English : Persian;

    /// <summary>Languages other than English fall to Persian.</summary>
    public static string Default(string language) => language == "en" ? Latin : Persian;
}

public sealed class App : Application
{
    public override void Initialize()
    {
        // Right-to-left defaults are in place before the XAML loads;
        // OnFrameworkInitializationCompleted replaces them with the loaded language's values.
        Resources["LocFlow"] = FlowDirection.RightToLeft;
        Resources["LocTextAlign"] = TextAlignment.Right;
        AvaloniaXamlLoader.Load(this);
        // Set after the XAML load, so this default overrides any value defined there; the lite
        // path below lowers it to LowQuality.
        Resources["VideoInterpolation"] = BitmapInterpolationMode.Unspecified;
        if (DisplayRendering.IsSoftwareGl)
            ApplyLiteRenderingResources();
        // Progress bars pause their animation while hidden.
        Styles.Add(new Style(s => s.OfType<ProgressBar>())
        {
            Setters = { new Setter(ProgressActivity.PauseWhenHiddenProperty, true) }
        });
        // Every control follows the LiteMode resource for its lite visuals.
        Styles.Add(new Style(s => s.Is<Control>())
        {
            Setters = { new Setter(LiteVisuals.EnabledProperty, new DynamicResourceExtension("LiteMode")) }
        });
        ThemeService.Instance.Initialize();
        DisplayModeService.Instance.Initialize(this);
        PopupScrollGuard.Register();
    }

    /// <summary>
    /// Used only when GL renders in software: both theme variants get smaller, lighter shadow
    /// resources and video scaling drops to low quality.
    /// </summary>
    void ApplyLiteRenderingResources()
    {
        Resources.ThemeDictionaries[ThemeVariant.Dark] = new ResourceDictionary
        {
            ["ElevationCard"] = Avalonia.Media.BoxShadows.Parse("0 3 6 0 #30000000"),
            ["ElevationModal"] = Avalonia.Media.BoxShadows.Parse("0 6 12 0 #80000000"),
            ["ElevationKeyboard"] = Avalonia.Media.BoxShadows.Parse("0 -6 12 0 #66000000")
        };
        Resources.ThemeDictionaries[ThemeVariant.Light] = new ResourceDictionary
        {
            ["ElevationCard"] = Avalonia.Media.BoxShadows.Parse("0 3 6 0 #14718B94"),
            ["ElevationModal"] = Avalonia.Media.BoxShadows.Parse("0 6 12 0 #40607880"),
            ["ElevationKeyboard"] = Avalonia.Media.BoxShadows.Parse("0 -6 12 0 #30607880")
        };
        Resources["VideoInterpolation"] = BitmapInterpolationMode.LowQuality;
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // The language has to be loaded before Flow, TextAlign and the font stack are read below.
        Loc.Initialize(LanguageService.ReadLocal());
        Resources["LocFlow"] = Loc.Flow;
        Resources["LocTextAlign"] = Loc.TextAlign;
        // Removing the key in non-English languages lets the theme's own content font apply again
        // after switching back from English.
        void ApplyFonts()
        {
            var persianFamily = new Avalonia.Media.FontFamily(Fonts.Ui);
            Resources["FontPersian"] = persianFamily;
            // In English the theme's content font follows the same stack.
            if (Loc.Language == "en")
                Resources["ContentControlThemeFontFamily"] = persianFamily;
            else
                Resources.Remove("ContentControlThemeFontFamily");
        }
        ApplyFonts();
        // Each language switch reapplies flow, alignment and fonts to the app resources.
        Loc.LanguageChanged += () =>
        {
            Resources["LocFlow"] = Loc.Flow;
            Resources["LocTextAlign"] = Loc.TextAlign;
            ApplyFonts();
        };

        // When the platform starts the application itself, the default shell, host window and wall
        // manager are never created; base initialization still runs.
        if (Services.UiPlatform.Current.StartApplication(this))
        {
            base.OnFrameworkInitializationCompleted();
            return;
        }

        var client = Services.AgentClient.CreateDefault();
        var shell = new ShellViewModel(client);
        // Posting to the dispatcher runs the expiry handler on the UI thread, whichever thread
        // raises the event.
        client.SessionExpired += () => Dispatcher.UIThread.Post(shell.HandleSessionExpired);

        // The host stays the fixed root view, so a language change can swap its MainView without
        // touching the window or single-view lifetime.
        var host = new ContentControl
        {
            Content = new MainView { DataContext = shell },
            HorizontalContentAlignment = Avalonia.Layout.HorizontalAlignment.Stretch,
            VerticalContentAlignment = Avalonia.Layout.VerticalAlignment.Stretch,
            Padding = new Avalonia.Thickness(0)
        };
        // A fresh MainView bound to the same shell picks up the new language while the shell's
        // state carries over.
        Loc.LanguageChanged += () => Dispatcher.UIThread.Post(() =>
            MainView.Replace(host, new MainView { DataContext = shell }));
        // If the lifetime is neither single-view nor classic desktop, the host is never attached
        // to anything visible.
        switch (ApplicationLifetime)
        {
            case ISingleViewApplicationLifetime single:
                single.MainView = host;
                Services.UiPlatform.Current.AttachConsoleInput(host);
                break;
            case IClassicDesktopStyleApplicationLifetime classic:
                classic.MainWindow = new Window
                {
                    Title = "Gallenia", Width = 1280, Height = 800, Content = host,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                break;
        }

        // Base initialization completes before walls and the shell start; the StartAsync task is
        // discarded and not awaited.
        base.OnFrameworkInitializationCompleted();
        WallManager.Instance.Start(client);
        _ = shell.StartAsync();
    }
}
