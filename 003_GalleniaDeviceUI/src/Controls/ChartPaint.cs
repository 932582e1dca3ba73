using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// Drawing helpers shared by the chart controls: scale rounding, the Latin label face, brush colour and
/// the smoothed curve through the samples.
/// </summary>
internal static class ChartPaint
{
    /// <summary>
    /// Rounds a scale maximum up to 1, 2, 2.5 or 5 times a power of ten: 730 gives 1000, 1.7 gives 2.
    /// Zero and negative values give 1, so a chart with no traffic still has a scale.
    /// </summary>
    public static double NiceMax(double value)
    {
        if (!(value > 0) || double.IsInfinity(value)) return 1;
        var power = Math.Pow(10, Math.Floor(Math.Log10(value)));
        foreach (var step in new[] { 1, 2, 2.5, 5, 10 })
        {
            if (step * power >= value) return step * power;
        }
        return 10 * power;
    }

    /// <summary>The face for figures and axis labels: the theme's Latin family, else Inter.</summary>
    public static Typeface Latin(Control control) =>
        new(control.TryFindResource("FontLatin", out var o) && o is FontFamily family ? family : new FontFamily(Fonts.Latin));

    /// <summary>The colour of a solid brush; other brushes give grey.</summary>
    public static Color ColorOf(IBrush brush) => brush is ISolidColorBrush solid ? solid.Color : Colors.Gray;

    /// <summary>
    /// Adds a smooth curve through the points (Catmull-Rom as cubic Béziers). With begin the figure
    /// starts at the first point, otherwise the curve continues the open figure with a line to it.
    /// Control points stay within the two samples' heights, so the curve never dips below a baseline.
    /// </summary>
    public static void Smooth(StreamGeometryContext context, IReadOnlyList<Point> points, bool begin = true, bool filled = false)
    {
        if (points.Count == 0) return;
        if (begin) context.BeginFigure(points[0], filled);
        else context.LineTo(points[0]);
        for (var i = 0; i < points.Count - 1; i++)
        {
            var p0 = points[Math.Max(0, i - 1)];
            var p1 = points[i];
            var p2 = points[i + 1];
            var p3 = points[Math.Min(points.Count - 1, i + 2)];
            var low = Math.Min(p1.Y, p2.Y);
            var high = Math.Max(p1.Y, p2.Y);
            var c1 = new Point(p1.X + (p2.X - p0.X) / 6, Math.Clamp(p1.Y + (p2.Y - p0.Y) / 6, low, high));
            var c2 = new Point(p2.X - (p3.X - p1.X) / 6, Math.Clamp(p2.Y - (p3.Y - p1.Y) / 6, low, high));
            context.CubicBezierTo(c1, c2, p2);
        }
    }
}
