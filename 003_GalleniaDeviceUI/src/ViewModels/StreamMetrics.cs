/*
 * Turns a stream's frame rate, bitrate and connection state into Persian display text, grouped per
 * camera channel.
 */
using System;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed record StreamMetric(
    int Channel,
    string Name,
    string Profile,
    double? Fps,
    double? Kbps,
    bool Connected)
{
    public string FrameRate => Fps is > 0
        ? Format($"{Fps:0.#} فریم/ثانیه")
        : "فریم نامشخص";

    /// <summary>
    /// Kbps is divided by 1000 to give Mbps, so 2500 shows as 2.5; a null, zero or negative value
    /// shows the unknown text instead.
    /// </summary>
    public string Bitrate => Kbps is > 0
        ? Format($"{Kbps / 1000:0.##} Mbps")
        : "نرخ نامشخص";

    public string State => Connected ? "متصل" : "اندازه\u200Cگیری نشده";

    private static string Format(FormattableString text)
    {
        // Invariant formatting fixes the decimal point before PersianDisplay.Digits processes the
        // text.
        return PersianDisplay.Digits(FormattableString.Invariant(text));
    }
}

public sealed record CameraStreamMetrics(
    int Channel,
    string Name,
    StreamMetric[] Streams)
{
    /// <summary>
    /// A blank name falls back to the channel number.
    /// </summary>
    public string Title => string.IsNullOrWhiteSpace(Name)
        ? "کانال " + PersianDisplay.Digits(Channel.ToString())
        : Name;
}
