using System;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// The pre-sign-in window. It is borderless and transparent, sizes itself to its content, and
/// holds nothing but the shared connect view.
/// </summary>
internal sealed class LoginWindow : Window
{
    public LoginWindow(ConnectView content)
    {
        Title = "ZenvaZa";

        Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://ZenvaZa/Assets/viewer.ico")));

        // With no system decorations and a transparent background, only the content's own drawn
        // card is visible.
        SystemDecorations = SystemDecorations.None;

        ExtendClientAreaToDecorationsHint = true;

        ExtendClientAreaChromeHints = Avalonia.Platform.ExtendClientAreaChromeHints.NoChrome;
        TransparencyLevelHint = new[] { WindowTransparencyLevel.Transparent };
        Background = Brushes.Transparent;

        CanResize = false;
        // The window's size comes from the connect view alone and cannot be changed by the user.
        SizeToContent = SizeToContent.WidthAndHeight;

        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        ShowInTaskbar = true;

        Styles.Add(new Avalonia.Markup.Xaml.Styling.StyleInclude(new Uri("avares://ZenvaZa/")) { Source = new Uri("avares://ZenvaZa/Styles/Login.axaml") });
        Content = content;
    }
}
