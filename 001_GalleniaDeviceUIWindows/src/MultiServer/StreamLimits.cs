using System;
using System.Globalization;

namespace Gallenia.Device.UI.Windows.MultiServer;

// Total simultaneous remote streams, chosen in Settings. The stored preference is
// read once and cached; Set updates both the cache and the preference.
internal static class StreamLimits
{
    public const int Default = 32;
    public const int Min = 16;
    public const int Max = 64;
    public static readonly int[] Choices = { 16, 24, 32, 48, 64 };

    private static int? _total;
    public static int Total
    {
        get
        {
            if (_total is null)
            {
                // Stored out-of-range numbers are clamped, e.g. "100" reads as 64; a missing or
                // unparseable value falls back to 32.
                _total = int.TryParse(ViewerStore.ReadPreference("streamLimit"),
                        NumberStyles.Integer, CultureInfo.InvariantCulture, out var n)
                    ? Math.Clamp(n, Min, Max) : Default;
            }
            return _total.Value;
        }
    }

    public static void Set(int value)
    {
        // Values between Choices pass through, e.g. 20 stays 20.
        _total = Math.Clamp(value, Min, Max);
        ViewerStore.WritePreference("streamLimit", _total.Value.ToString(CultureInfo.InvariantCulture));
    }
}
