/*
 * Wraps connected-phone and phone-log contract records in display rows that turn raw values into
 * Persian UI text. PhoneRow passes the phone fields through, shortens long install ids, appends a
 * Persian-digit local time to the last-seen date, and joins each activity into channel-and-kind
 * text using its static Kind mapping. PhoneLogRow maps event codes to labels, shows a dash when
 * there is no channel, and concatenates its display fields into one search string.
 */
using System.Linq;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>فیلتر پویای فهرست گوشی‌ها؛ کلید پایدار، برچسب قابل‌ترجمه/بومی‌سازی.</summary>
public sealed record PhoneFilter(string Key, string Label);

public sealed record PhoneRow(ConnectedPhone Info)
{
    public string Name => Info.Name;

    public string Model => Info.Model;

    public string Identifier => Info.Id;

    public string InstallIdentifier
    {
        get
        {
            // Ids of up to 16 characters are shown whole; a longer one keeps its first 8 and last
            // 6 characters around an ellipsis, so a 32-character id shows as 15 characters.
            if (Info.InstallId.Length <= 16) return Info.InstallId;
            return Info.InstallId[..8] + "…" + Info.InstallId[^6..];
        }
    }

    public string Status => !Info.Online ? "آفلاین" : "آنلاین";

    public bool Online => Info.Online;

    /// <summary>
    /// The clock part is added only when LastSeen has a value, converted to local time and
    /// formatted as 24-hour HH:mm:ss.
    /// </summary>
    public string LastSeen =>
        "آخرین ارتباط: " + PersianDisplay.Date(Info.LastSeen)
        + " " + (Info.LastSeen is { } seen ? PersianDisplay.Digits(seen.ToLocalTime().ToString("HH:mm:ss")) : "");

    /// <summary>
    /// An empty activity array gives the not-watching text; otherwise each entry becomes channel
    /// plus kind label, joined with a Persian comma.
    /// </summary>
    public string Activity => Info.Activity.Length == 0
        ? "در حال تماشا نیست"
        : string.Join("، ", Info.Activity.Select(a => PersianDisplay.Digits(
            $"کانال {a.Channel}، {Kind(a.Kind)}")));

    /// <summary>
    /// Any kind other than the three known codes falls back to the generic connection label.
    /// </summary>
    public static string Kind(string kind) => kind switch
    {
        "live" => "زنده",
        "playback" => "بازپخش",
        "export" => "دریافت کلیپ",
        _ => "ارتباط",
    };
}

public sealed record PhoneLogRow(PhoneLog Info)
{
    public string Time => AlertClock.Date(Info.At);

    /// <summary>
    /// Unrecognized event codes fall back to a generic connection-event label.
    /// </summary>
    public string Event => Info.Event switch
    {
        "paired" => "اتصال گوشی",
        "unpaired" => "حذف اتصال",
        "login" => "ورود",
        "login-failed" => "ورود ناموفق",
        "live-start" => "شروع نمای زنده",
        "live-stop" => "پایان نمای زنده",
        "live-failed" => "نمای زنده ناموفق",
        "playback-start" => "شروع بازپخش",
        "playback-stop" => "پایان بازپخش",
        "playback-failed" => "بازپخش ناموفق",
        "export" => "دریافت کلیپ",
        "export-failed" => "دریافت ناموفق",
        _ => "رویداد ارتباط",
    };

    public string Channel => Info.Channel is { } ch ? PersianDisplay.Digits($"کانال {ch}") : "—";

    public string Detail => Info.Detail;

    /// <summary>متن یکپارچه برای جستجوی آگاه از پسوند فارسی.</summary>
    public string Search => Event + " " + Channel + " " + Detail + " " + Time;
}
