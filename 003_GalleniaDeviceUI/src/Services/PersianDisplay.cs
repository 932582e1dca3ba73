/*
 * Formats dates, byte sizes and camera state codes for display. The calendar is Persian or
 * Gregorian depending on Loc.Language, while size and state texts are in Persian, and the output
 * passes through the digit localizers.
 */
using System.Globalization;
using Gallenia.Device.UI.Converters;

namespace Gallenia.Device.UI.Services;

/// <summary>Persian-calendar and Persian-digit view formatting.</summary>
internal static class PersianDisplay
{
    public static string Digits(string value)
        => PresentationConverter.Localize(value);

    public static string Date(DateTimeOffset? value, bool includeTime = false,
        bool useSourceOffset = false)
    {
        if (value is null) return "—";
        // useSourceOffset keeps the wall-clock time in the value's own offset instead of
        // converting it to the machine's local zone.
        var moment = useSourceOffset ? value.Value.DateTime : value.Value.LocalDateTime;
        var calendar = Loc.Language == "fa" ? (Calendar)new PersianCalendar()
            : new GregorianCalendar();
        // Year, month and day come from the chosen calendar, zero-padded as yyyy/MM/dd, and the
        // time is appended in 24-hour invariant form.
        var result = FormattableString.Invariant($"{calendar.GetYear(moment):0000}/{calendar.GetMonth(moment):00}/{calendar.GetDayOfMonth(moment):00}");
        if (includeTime) result += moment.ToString(" HH:mm:ss", CultureInfo.InvariantCulture);
        return Loc.Language == "fa" ? Digits(result) : Loc.Digits(result);
    }

    /// <summary>
    /// From 1e12 bytes upward, terabytes are shown with one optional decimal; smaller values use
    /// gigabytes with up to two, and negatives are clamped to 0, so 1,500,000,000 bytes gives 1.5.
    /// </summary>
    public static string Size(long bytes) => Digits(bytes >= 1_000_000_000_000L
        ? FormattableString.Invariant($"{bytes / 1e12:0.#} ترابایت")
        : FormattableString.Invariant($"{Math.Max(0, bytes) / 1e9:0.##} گیگابایت"));

    /// <summary>
    /// Any code not listed falls back to the connecting text.
    /// </summary>
    public static string CameraState(string state) => state switch
    {
        "recording" => "در حال ضبط",
        "auth-failed" => "رمز دوربین نادرست است",
        "auth-required" => "نیاز به نام کاربری و رمز",
        "unreachable" or "offline" => "دوربین در دسترس نیست",
        // Reachable but no decodable stream: distinct from "offline" (which
        // implies the device is down) and from the generic "connecting".
        "no-stream" => "تصویری از دوربین دریافت نشد",
        "no-healthy-storage" => "بدون هارد سالم",
        "no-storage" => "هارد ذخیره\u200Cسازی در دسترس نیست",
        "storage-full" => "هارد پر است؛ ضبط متوقف شد",
        "recording-off" => "ضبط خاموش",
        "schedule-off" => "خارج از برنامهٔ ضبط",
        "disabled-license" => "غیرفعال (لایسنس)",
        _ => "در حال اتصال"
    };
}
