/*
 * Plots a series of optional quality samples as a smoothed line that breaks wherever a sample is
 * null. Render spaces samples evenly across the width and scales them against the series maximum
 * plus headroom. Consecutive non-null points are grouped into segments, and each multi-point
 * segment goes to ChartPaint.Smooth, while an isolated point becomes a dot. Both properties
 * trigger a repaint, and the control always draws left to right.
 */
namespace Gallenia.Device.UI.Controls;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

/// Kalite trendi çizgisi: <c>null</c> örnekler çizginin kesildiği yerlerdir;
/// hiç veri yoksa ortada kesik bir çizgi çizilir.
public sealed class QualitySparkline : Control
{
    public static readonly StyledProperty<IReadOnlyList<double?>?> ValuesProperty =
        AvaloniaProperty.Register<QualitySparkline, IReadOnlyList<double?>?>(nameof(Values));

    public static readonly StyledProperty<IBrush?> LineBrushProperty =
        AvaloniaProperty.Register<QualitySparkline, IBrush?>(nameof(LineBrush));

    /// Kronolojik sıra, son örnek en sonda.
    public IReadOnlyList<double?>? Values
    {
        get => GetValue(ValuesProperty);
        set => SetValue(ValuesProperty, value);
    }

    public IBrush? LineBrush
    {
        get => GetValue(LineBrushProperty);
        set => SetValue(LineBrushProperty, value);
    }

    static QualitySparkline()
    {
        AffectsRender<QualitySparkline>(ValuesProperty, LineBrushProperty);
    }

    // Grafikler hep sola-sağa okunur (zaman ekseni ve içerikleri LTR olmalı): arayüz dil yönü sparkline görünümünü de çevirmesin.
    public QualitySparkline()
    {
        FlowDirection = Avalonia.Media.FlowDirection.LeftToRight;
        IsHitTestVisible = false;
    }

    public override void Render(DrawingContext context)
    {
        var width = Bounds.Width;
        var height = Bounds.Height;
        // A null list is handled as empty, which the all-null check below turns into the dashed
        // placeholder.
        var values = Values ?? Array.Empty<double?>();
        if (width < 4 || height < 4)
        {
            return;
        }

        var brush = LineBrush ?? Brushes.DeepSkyBlue;
        // All() is true for an empty list, so both no samples and all-null samples reach this
        // branch.
        if (values.All(v => v is null))
        {
            context.DrawLine(new Pen(brush, 1.4, new DashStyle([3, 3], 0)), new Point(0, height / 2), new Point(width, height / 2));
            return;
        }

        // The top of the scale is the largest sample, but at least 2, plus 15% headroom; samples
        // 0, 4, 1 give 4.6, and a series peaking at 1 still scales against 2.3.
        var max = Math.Max(values.Max(v => v ?? 0), 2) * 1.15;
        var n = values.Count;
        List<Point>? current = null;
        var segments = new List<List<Point>>();
        for (var i = 0; i < n; i++)
        {
            // A null sample closes the current segment, so the next value opens a new one.
            if (values[i] is not { } v)
            {
                current = null;
                continue;
            }

            if (current is null)
            {
                current = new List<Point>();
                segments.Add(current);
            }

            // With n samples, index i sits at i/(n-1) of the width, so the first and last samples
            // touch the edges; a lone sample is centred.
            var x = n == 1 ? width / 2 : i * width / (n - 1);
            // A 2-pixel margin is kept top and bottom, and y grows downward; with height 40 and
            // v/max 0.5, y = 38 - 0.5 × 36 = 20.
            var y = height - 2 - (Math.Clamp(v / max, 0, 1) * (height - 4));
            current.Add(new Point(x, y));
        }

        var pen = new Pen(brush, 1.6, lineCap: PenLineCap.Round, lineJoin: PenLineJoin.Round);
        foreach (var points in segments)
        {
            // A single point cannot form a line, so it is drawn as a small dot instead.
            if (points.Count == 1)
            {
                context.DrawEllipse(brush, null, points[0], 1.6, 1.6);
                continue;
            }

            var geometry = new StreamGeometry();
            using (var stream = geometry.Open())
            {
                ChartPaint.Smooth(stream, points, true, false);
                // The figure is left open, so the path is not joined back to its first point.
                stream.EndFigure(false);
            }

            context.DrawGeometry(null, pen, geometry);
        }
    }
}
