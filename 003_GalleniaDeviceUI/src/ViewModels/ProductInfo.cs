using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Gallenia.Device.UI.ViewModels;

// Product shown in the launcher, with its logo loaded from the bundled assets.
public sealed record ProductInfo(
    string Name, string LatinName, string Description, string FileName,
    bool IsThisDevice = false)
{
    /// <summary>
    /// Loaded once at construction, so a missing asset throws when the record is created.
    /// </summary>
    public Bitmap Logo { get; } = LoadLogo(FileName);

    private static Bitmap LoadLogo(string fileName)
    {
        using var stream = AssetLoader.Open(new Uri($"avares://gallenia-ui/Assets/products/{fileName}"));
        return new Bitmap(stream);
    }
}

// Generic key/value origin or technical fact shown on the screen that is
// fitted for that device.
public sealed record DeviceFact(string Label, string Value)
{
    /// <summary>
    /// Technical means no character falls in the Arabic block U+0600–U+06FF; an empty string counts
    /// as technical.
    /// </summary>
    public bool Technical => !Value.Any(ch => ch is >= '\u0600' and <= '\u06FF');
    public bool TechnicalLabel => !Label.Any(ch => ch is >= '\u0600' and <= '\u06FF');
}
public sealed record AdapterFacts(string Name, IReadOnlyList<DeviceFact> Facts);
