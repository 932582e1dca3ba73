using System;
using System.Linq;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// The form a device serial takes for the field: letters, digits, '-' and '_', at most 64 characters.
/// Whitespace and zero-width non-joiners are dropped and case is folded; a bare 10- or 20-character hexadecimal
/// body gets the <c>PTK-</c> marker in front. Anything shorter than six characters is refused.
/// </summary>
internal static class DeviceSerial
{
    public static bool TryNormalize(string? text, out string serial)
    {
        // Whitespace and zero-width non-joiners are removed before upper-casing, so they never
        // count toward length or characters.
        serial = new string((text ?? "").Where(c => !char.IsWhiteSpace(c) && c != '\u200C').ToArray()).ToUpperInvariant();

        if (serial.Length is 0 or > 64 || !serial.All(c => char.IsAsciiLetterOrDigit(c) || c is '-' or '_')) return false;

        // For example, "ab12cd34ef" becomes "PTK-AB12CD34EF". A serial already starting with
        // "PTK-" is never prefixed again.
        if (!serial.StartsWith("PTK-", StringComparison.Ordinal) && serial.Length is 10 or 20 &&
            serial.All(char.IsAsciiHexDigit)) serial = "PTK-" + serial;

        // The length is checked after prefixing, so a 5-character body is refused.
        return serial.Length >= 6;
    }
}
