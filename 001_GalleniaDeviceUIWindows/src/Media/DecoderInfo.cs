using System;

namespace Gallenia.Device.UI.Windows.Media;

/// <summary>What the two HUD lines (G-002) say: proof that decoding is done by the
/// GPU rather than the processor. Kept apart from the page so the three languages
/// and the two names of each (<c>d3d11va</c> / <c>dxva2</c>) are one table to read.</summary>
internal static class DecoderInfo
{
    /// <summary>The video accelerator behind a VLC <c>avcodec-hw</c> value.
    /// <c>null</c> when VLC is software — falling back silently is then observable.</summary>
    public static string? Accelerator(string chroma)
    {
        // Ordinal prefix tests, so case matters. Any other chroma, an empty one included, gives
        // null, and the HUD then reports software decoding.
        if (chroma.StartsWith("DX1", StringComparison.Ordinal)) return "D3D11VA";
        if (chroma.StartsWith("DXA", StringComparison.Ordinal)) return "DXVA2";
        return null;
    }

    /// <summary>The codec family the slice names, spelled the way a viewer would
    /// type it into a search box.</summary>
    public static string Codec(string track, string ticket) =>
        track == "h264" || ticket.StartsWith("avc", StringComparison.Ordinal) ? "H.264"
        : track == "hevc" || track == "h265" || ticket.StartsWith("hvc", StringComparison.Ordinal)
            || ticket.StartsWith("hev", StringComparison.Ordinal) ? "H.265"
        : track.Length > 0 ? track.ToUpperInvariant() : "?";

    /// <summary>The second HUD line: GPU plus accelerator and
    /// codec, or software and the codec.</summary>
    public static string Label(string? accelerator, string codec) =>
        accelerator is null ? $"Software · {codec}" : $"GPU · {accelerator} · {codec}";

    /// <summary>The HUD's two lines (G-002): decoding speaks, plainly, in the
    /// three languages of the design rather than in accelerator enums.</summary>
    public static string Text(string language, string? accelerator, string codec, string size, bool converted)
    {
        // Only "en" and "ar" are matched. Every other code, unknown or empty included, gets the
        // last row.
        var (title, gpu, cpu, conv) = language switch
        {
            "en" => ("Video decoding", "graphics card", "processor (software)", "converted on the device"),
            "ar" => ("فك ترميز الفيديو", "بطاقة الرسومات", "المعالج (برمجي)", "محوَّل على الجهاز"),
            _ => ("رمزگشایی تصویر", "کارت گرافیک", "پردازنده (نرم\u200cافزاری)", "تبدیل\u200cشده روی دستگاه"),
        };
        // A null accelerator is what selects the processor wording.
        var where = accelerator is null ? cpu : $"{gpu} ({accelerator})";
        // The newline splits the two HUD lines. The conversion note is appended only when
        // converted is true.
        return $"{title}: {where}\n{codec} · {size}" + (converted ? " · " + conv : "");
    }
}
