/*
 * Derives display state for one disk's health record: visibility and score flags, a percent text,
 * a level label with matching boolean flags, localized messages, a details line, and issue and
 * drop lists. Most members guard Info with null-conditional access, so a null record yields
 * dashes, empty strings or false. The static Fingerprint builds a pipe-joined string from a disk's
 * health fields so that two snapshots can be compared by string equality; it is empty when Health
 * is null.
 */
using System;
using System.Globalization;
using System.Linq;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// وضعیت سلامت یک دیسک.
/// </summary>
public sealed class DiskHealthViewModel
{
    public DiskHealthViewModel(DiskHealthInfo info) => Info = info;

    public DiskHealthInfo Info { get; }

    public bool Visible => Info is not null;

    /// <summary>
    /// A score exists only when Available is true and Percent is non-null; Unavailable covers a
    /// present record without one.
    /// </summary>
    public bool HasScore => Info is { Available: true, Percent: not null };

    public bool Unavailable => Info is not null && !HasScore;

    /// <summary>
    /// A missing percent reads as 0 here while PercentText shows a dash.
    /// </summary>
    public double Percent => Info?.Percent ?? 0;

    /// <summary>
    /// Invariant culture keeps the decimal point fixed before digits are converted.
    /// </summary>
    public string PercentText => Info?.Percent is { } p ? PersianDisplay.Digits(p.ToString(CultureInfo.InvariantCulture) + "٪") : "—";

    /// <summary>
    /// A null or unknown level gives the unknown label, and Good, Warning and Bad are then all
    /// false.
    /// </summary>
    public string LevelText => Info?.Level switch
    {
        "good" => "سالم",
        "warning" => "نیاز به توجه",
        "bad" => "در خطر",
        _ => "نامشخص",
    };

    public bool Good => Info?.Level == "good";

    public bool Warning => Info?.Level == "warning";

    public bool Bad => Info?.Level == "bad";

    public string Message => Loc.T(Info?.Message ?? "");

    public bool HasMessage => !string.IsNullOrEmpty(Info?.Message);

    public string Details
    {
        get
        {
            const string sep = "   ";
            // Each part is null when its source value is missing, and OfType drops the nulls so
            // separators fall only between present parts. Power-on hours of 48 or more are shown
            // in days, e.g. 72 hours shows as 3 days.
            string?[] parts =
            {
                Info?.TemperatureC is { } t ? Loc.T(PersianDisplay.Digits($"دما {t} درجه")) : null,
                Info?.PowerOnHours is { } h ? Loc.T(PersianDisplay.Digits(
                    h >= 48 ? $"کارکرد {h / 24} روز" : $"کارکرد {h} ساعت")) : null,
                Info?.CheckedAt is { } c ? Loc.T("بررسی: ") + PersianDisplay.Date(c, true, false) : null,
            };
            return string.Join(sep, parts.OfType<string>());
        }
    }

    public string Issues => string.Join("\n", (Info?.Issues ?? Array.Empty<string>())
        .Select(Loc.T));

    public bool HasIssues => Info?.Issues is { Length: > 0 };

    /// <summary>آخرین کاهش ناگهانی سلامت و علت‌های ثبت‌شده برای آن.</summary>
    public string DropTitle =>
        Info is { LastDropAt: { } at, LastDropFrom: { } from, LastDropTo: { } to }
            ? Loc.T(PersianDisplay.Digits($"آخرین کاهش سلامت: از {from}٪ به {to}٪"))
                    + " – " + PersianDisplay.Date(at, true, false)
            : "";

    /// <summary>
    /// True only when LastDropAt, LastDropFrom and LastDropTo are all present.
    /// </summary>
    public bool HasDrop => DropTitle.Length > 0;

    public string DropCauses => string.Join("\n",
        (Info?.LastDropCauses ?? Array.Empty<string>()).Select(Loc.T));

    public static string Fingerprint(DiskInfo disk)
    {
        var health = disk.Health;
        // Timestamps enter as UtcTicks, so the same instant recorded with different offsets gives
        // the same fingerprint.
        return health is null ? ""
            : string.Join("|",
                health.Key,
                health.Available,
                health.Percent,
                health.Level,
                health.TemperatureC,
                health.PowerOnHours,
                health.CheckedAt?.UtcTicks,
                health.Asleep,
                health.LastDropAt?.UtcTicks,
                health.Message);
    }
}
