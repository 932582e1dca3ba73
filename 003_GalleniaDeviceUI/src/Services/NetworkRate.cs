/*
 * Turns two byte-counter readings into a bit-per-second rate, and formats a rate as a short Kb/s,
 * Mb/s or Gb/s label.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Gallenia.Device.UI.Services;

/// <summary>
/// Shared bit/s conversion and compact display for real network usage cards.
/// </summary>
public static class NetworkRate
{
    /// <summary>
    /// Returns null when the earlier counter is negative, the counter went backwards, or the
    /// interval is not a positive finite number; for example, 1,000 to 126,000 bytes over 1 s gives
    /// 1,000,000 bit/s.
    /// </summary>
    public static double? BitsPerSecond(
        long previous, long current, double elapsedSeconds)
        => previous >= 0 && current >= previous && double.IsFinite(elapsedSeconds)
            && elapsedSeconds > 0
                ? (current - previous) * 8d / elapsedSeconds : null;

    /// <summary>
    /// Invariant culture keeps '.' as the separator: 1,000,000 gives "1.0 Mb/s", 150,000 gives "150
    /// Kb/s" and 50,000 gives "50.0 Kb/s".
    /// </summary>
    public static string Format(double bitsPerSecond)
        => !double.IsFinite(bitsPerSecond) || bitsPerSecond <= 0
            ? "0 Kb/s" : bitsPerSecond switch {
                >= 1_000_000_000 => (bitsPerSecond / 1_000_000_000)
                    .ToString("0.00",
                        System.Globalization.CultureInfo.InvariantCulture)
                    + " Gb/s",
                >= 1_000_000 => (bitsPerSecond / 1_000_000)
                    .ToString("0.0",
                        System.Globalization.CultureInfo.InvariantCulture)
                    + " Mb/s",
                _ => (bitsPerSecond / 1_000).ToString(
                        bitsPerSecond >= 100_000 ? "0" : "0.0",
                        System.Globalization.CultureInfo.InvariantCulture)
                    + " Kb/s"
            };
}
