using Avalonia.Media;

namespace Gallenia.Device.UI.Services;

/// <summary>The single ordered connection palette shared by server rows and monitoring action chrome.</summary>
public static class ServerPalette
{
    public static readonly string[] Colors = ["#2DD4BF", "#A78BFA", "#F472B6", "#FB923C", "#A3E635", "#818CF8"];
    public static IBrush Solid(int index) =>
        new SolidColorBrush(Color.Parse(Colors[(index % Colors.Length + Colors.Length) % Colors.Length]));
    /// The palette colour at low opacity.
    public static IBrush Soft(int index) =>
        new SolidColorBrush(Color.Parse(Colors[(index % Colors.Length + Colors.Length) % Colors.Length]), 0.16);
    /// The palette colour at half opacity, for borders.
    public static IBrush Edge(int index) =>
        new SolidColorBrush(Color.Parse(Colors[(index % Colors.Length + Colors.Length) % Colors.Length]), 0.50);
}
