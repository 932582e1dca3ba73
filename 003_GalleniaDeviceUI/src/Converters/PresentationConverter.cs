using Gallenia.Device.UI.Services;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Converters;

/// <summary>Display-only conversions for pixel-sensitive text, icons and numeral form.
/// Stored values and transport contracts remain invariantly English.</summary>
public static class PersianAwareText
{
    /// <summary>Identifies Arabic-script text without depending on locale-specific numeral digits.</summary>
    public static bool ContainsArabicText(string text) => text.Any(character =>
        character is >= '؀' and <= 'ۿ' // Arabic and Persian.
        or >= 'ݐ' and <= 'ݿ' // Arabic Supplement.
        or >= 'ࢠ' and <= 'ࣿ' // Arabic Extended-A.
        or >= 'ﭐ' and <= '﷿' // Presentation Forms-A.
        or >= 'ﹰ' and <= '﻿'); // Presentation Forms-B and BOM.

    /// <summary>Applies safe bidirectional presentation repair to human-facing strings.</summary>
    public static string ForDisplay(string text)
    {
        // English bullets can sit between Persian words in support messages. In RTL display
        // that interior bullet becomes adjacent to a Persian character and is automatically
        // resolved as RTL. A Persian separator keeps the neutral punctuation in its phrase.
        text = text.Replace('•', '،').Replace('·', '،');
        if (!ContainsArabicText(text)) return text; // exact, invariant English text remains untouched.

        // Some source strings carry an explicit outer LRM pair; it is dropped here and the
        // Latin fragments are wrapped individually below.
        if (text.Length >= 2 && text[0] == '‎' && text[^1] == '‎') text = text[1..^1];

        // An embedded invariant fragment that is already bounded by LRM marks is left as it is,
        // so mixed strings such as "ورود به دوربین Dahua" do not receive a second pair.
        return LatinFragment.Replace(text, match =>
        {
            int start = match.Index, end = start + match.Length;
            bool alreadyBounded = start > 0 && end < text.Length && text[start - 1] == '‎' && text[end] == '‎';
            return alreadyBounded ? match.Value : "‎" + match.Value + "‎";
        });
    }

    // Wrap only contiguous Latin device/service identifiers, including their inner
    // '.', '_', ':', '/', '\' and '-' separators.
    private static readonly System.Text.RegularExpressions.Regex LatinFragment = new(
        "[A-Za-z0-9]+(?:[._:/\\\\-][A-Za-z0-9]+)*",
        System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
}

/// <summary>Chooses the local direction for Latin error details in Persian UI.</summary>
public sealed class IsTechnicalTextConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string text && !PersianAwareText.ContainsArabicText(text);
    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>Bidirectional polish for human controls/audit while storage stays canonical.</summary>
public sealed class PersianAwareDisplayTextConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string text ? PersianAwareText.ForDisplay(text) : value ?? string.Empty;
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>Translates stable invariant domain codes at the presentation edge.
/// The owner language changes only how Persian/English labels, visual state and accessibility
/// names are shown; diagnostics, routing and stored state stay English.</summary>
public sealed class PresentationConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var state = value is CameraRowViewModel camera ? CameraState(camera) : value?.ToString() ?? "";
        var mode = parameter?.ToString();
        object? converted;
        if (mode is "initial")
            converted = StringInfo.GetNextTextElement(state.Trim().Length == 0 ? "؟" : state.Trim()).ToUpperInvariant();
        else if (mode is "zero")
            converted = value is int count && count == 0;
        else if (mode is "digits")
            converted = Localize(state);
        else if (mode is "warning")
            converted = state is "در حال اتصال" or "نامشخص" or "مهلت باقی‌مانده";
        else if (mode is "danger")
            converted = state.Contains("نادرست") || state.Contains("متوقف") || state.Contains("بررسی")
                || state == "معیوب";
        else if (mode is "success")
            converted = state is "سالم" or "فعال";
        else if (mode is "muted")
            converted = state.Contains("غیرفعال") || state.Contains("دسترس نیست")
                || state is "ضبط خاموش" or "خارج از برنامهٔ ضبط";
        else if (mode is "recording")
            converted = state == "در حال ضبط";
        else if (mode is "state-text")
            converted = string.IsNullOrWhiteSpace(state) ? "در انتظار تصویر" : state;
        else if (mode is "section-subtitle")
            converted = state switch
            {
                "playback" => "مرور تصاویر ضبط‌شده در خط زمان",
                "cameras" => "مدیریت کانال‌ها و اتصال دوربین‌ها",
                "storage" => "ظرفیت، سلامت و آرشیو تصاویر",
                "users" => "حساب‌ها، نقش‌ها و دسترسی دوربین‌ها",
                _ => "مشخصات دستگاه، مجوزها و امنیت",
            };
        else
            converted = Icon(state, parameter?.ToString());

        return converted;
    }

    private static string CameraState(CameraRowViewModel camera) => camera switch
    {
        { Licensed: true, Enabled: true } => PersianDisplay.CameraState(camera.State),
        { Licensed: true } => "غیرفعال",
        _ => "غیرفعال (لایسنس)",
    };

    private static object? Icon(string text, string? kind)
    {
        var key = kind switch
        {
            "section-icon" => text switch
            {
                "playback" => "Clock", "cameras" => "Camera", "storage" => "Storage",
                "users" => "Users", _ => "Server"
            },
            "step-icon" when text.Contains("خوش") => "Shield",
            "step-icon" when text.Contains("هارد") => "Hdd",
            "step-icon" when text.Contains("شبکه") => "Network",
            "step-icon" when text.Contains("لایسنس") => "Key",
            "step-icon" when text.Contains("حساب") => "Lock",
            "step-icon" => "Check",
            "layout-icon" => text switch { "1" => "Grid1", "9" => "Grid9", "16" => "Grid16", _ => "Grid" },
            "source-icon" when text.Contains("دانگل") => "Usb",
            "source-icon" when text.Contains("راه دور") => "Cloud",
            "source-icon" => "Key",
            "state-icon" when text.Contains("لایسنس") => "Lock",
            "state-icon" when text.Contains("نادرست") || text.Contains("بررسی") => "Warning",
            "state-icon" when text == "در حال اتصال" => "Refresh",
            "state-icon" when text == "در حال ضبط" => "Record",
            "state-icon" when text == "سالم" || text == "فعال" => "Check",
            "state-icon" => "CameraOff",
            _ => "Info",
        };
        return global::Avalonia.Application.Current?.TryFindResource("Icon" + key, out var resource) == true
            ? resource as global::Avalonia.Media.Geometry
            : null;
    }

    public static string Localize(string text)
    {
        if (Loc.Language == "en") return text.Replace("‎", "").Replace("‏", "");
        return LocalizePersian(text);
    }

    private static string LocalizePersian(string text)
    {
        return new string(text
            .Replace('•', '،').Replace('·', '،').Replace(',', '،')
            .Where(c => c is not '‎' and not '‏')
            // Latin digits are shown as Persian digits.
            .Select(c => c is >= '0' and <= '9' ? (char)('۰' + c - '0') : c).ToArray());
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>Highlights only the selected discrete layout button.</summary>
public sealed class LayoutSelectedConverter : IMultiValueConverter
{
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture) =>
        values.Count == 2 && values[0] is int columns && values[1] is int selected && columns == selected;
}
