using Avalonia.Controls;
using Avalonia.Media;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Controls;

/// <summary>Scale and label text of the stream-quality latency chart, in the UI language.</summary>
internal static class QualityText
{
    /// <summary>The scale top in milliseconds, rounded up like the other charts' scales.</summary>
    public static double NiceMs(double value) => ChartPaint.NiceMax(value);

    /// <summary>The UI face, so Persian labels and digits draw with the bundled font.</summary>
    public static Typeface Face(Control control) =>
        new(control.TryFindResource("FontPersian", out var o) && o is FontFamily family ? family : new FontFamily(Fonts.Ui));

    /// <summary>A latency in milliseconds, as the report writes it.</summary>
    public static string Ms(double value) => Loc.Digits(QualityReportViewModel.Number(value)) + " " + Loc.T("میلی‌ثانیه");
}
