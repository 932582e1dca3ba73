/*
 * Lists the licensable module feature keys, gives their Persian display labels, and decides
 * whether a license summary grants a feature.
 */
namespace Gallenia.Device.Contracts;

public static class ModuleFeatures
{
    public static IReadOnlyList<string> All { get; } = Array.AsReadOnly(new[]
    {
        "export", "cloud", "remote", "melbelia", "analytics", "stream", "netquality", "topology",
        "tamper", "alarm"
    });

    // Report-producing features (network quality, topology and tamper
    // reliability).
    public static IReadOnlyList<string> Reports { get; } = Array.AsReadOnly(new[]
    {
        "netquality", "topology", "tamper"
    });

    /// <summary>
    /// Unrecognised keys map to a fallback label instead of throwing.
    /// </summary>
    public static string Name(string feature) => feature switch
    {
        "export" => "خروجی",
        "cloud" => "فضای ابری",
        "remote" => "بازپخش از راه دور",
        "melbelia" => "ویسپا",
        "analytics" => "پردازش تصویر",
        "stream" => "پخش زنده اینترنتی",
        "netquality" => "گزارش کیفیت اتصال",
        "topology" => "گزارش نقشهٔ شبکه",
        "tamper" => "گزارش دستکاری دوربین",
        "alarm" => "هشداردهی",
        _ => "ناشناخته",
    };

    /// <summary>
    /// Unknown keys are never granted. A development license grants every listed key; otherwise the
    /// key must appear in Features with an exact, case-sensitive match, and null Features grants
    /// nothing.
    /// </summary>
    public static bool Has(LicenseSummary license, string feature)
        => All.Contains(feature) && (license.IsDevelopmentLicense
           || (license.Features ?? Array.Empty<string>()).Contains(feature, StringComparer.Ordinal));
}
