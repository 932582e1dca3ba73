/*
 * Draws up to two numeric series as smoothed trend lines with faded fills. Both share one box and
 * one maximum, so they can be compared directly. Render picks that scale once, then the local
 * Series function turns each list into points and draws its fill and stroke through ChartPaint
 * helpers.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>全局共用最大值的双序列迷你趋势线；上下行叠在同一区域里比较。</summary>
public sealed class DualSparkline : Control
{
    public static readonly StyledProperty<IReadOnlyList<double>?> FirstProperty = AvaloniaProperty.Register<DualSparkline, IReadOnlyList<double>?>(nameof(First));

    public static readonly StyledProperty<IReadOnlyList<double>?> SecondProperty = AvaloniaProperty.Register<DualSparkline, IReadOnlyList<double>?>(nameof(Second));

    public static readonly StyledProperty<IBrush?> FirstBrushProperty = AvaloniaProperty.Register<DualSparkline, IBrush?>(nameof(FirstBrush));

    public static readonly StyledProperty<IBrush?> SecondBrushProperty = AvaloniaProperty.Register<DualSparkline, IBrush?>(nameof(SecondBrush));

    public static readonly StyledProperty<double> ThicknessProperty = AvaloniaProperty.Register<DualSparkline, double>(nameof(Thickness), 1.8);

    public IReadOnlyList<double>? First { get => GetValue(FirstProperty); set => SetValue(FirstProperty, value); }

    public IReadOnlyList<double>? Second { get => GetValue(SecondProperty); set => SetValue(SecondProperty, value); }

    public IBrush? FirstBrush { get => GetValue(FirstBrushProperty); set => SetValue(FirstBrushProperty, value); }

    public IBrush? SecondBrush { get => GetValue(SecondBrushProperty); set => SetValue(SecondBrushProperty, value); }

    public double Thickness { get => GetValue(ThicknessProperty); set => SetValue(ThicknessProperty, value); }

    static DualSparkline()
    {
        // Registering these properties makes a new list, brush or thickness trigger a repaint.
        AffectsRender<DualSparkline>(FirstProperty, SecondProperty, FirstBrushProperty, SecondBrushProperty, ThicknessProperty);
    }

    public DualSparkline()
    {
        FlowDirection = FlowDirection.LeftToRight;
        // Pointer input passes through to whatever lies beneath this control.
        IsHitTestVisible = false;
    }

    public override void Render(DrawingContext context)
    {
        var w = Bounds.Width;
        var h = Bounds.Height;
        var first = First ?? [];
        var second = Second ?? [];
        // Nothing is drawn when the box is under 4 px on a side or neither series has the two
        // points a line needs. A null list counts as empty.
        if (w < 4 || h < 4 || (first.Count < 2 && second.Count < 2))
        {
            return;
        }

        // 下限 250 KB/s：静默时迷你线也有微缩起伏，避免满格。
        var max = Math.Max(250_000d, Math.Max(first.Count > 0 ? first.Max() : 0, second.Count > 0 ? second.Max() : 0)) * 1.12;

        // Skips a series with fewer than two points or no brush, so one series can still be drawn
        // alone.
        void Series(IReadOnlyList<double> s, IBrush? brush, bool fill)
        {
            if (s.Count < 2 || brush is null)
            {
                return;
            }

            // X spreads the indices evenly over the full width, and Y is inverted so larger values
            // sit higher, with a 2 px margin top and bottom. With h = 40 and max = 280,000, a
            // value of 140,000 lands at 40 - 2 - 0.5 × 36 = 20. Values outside 0..max are clamped
            // to the edges.
            var pts = s.Select((v, i) => new Point(i * w / Math.Max(1, s.Count - 1), h - 2 - (Math.Clamp(v / max, 0, 1) * (h - 4)))).ToArray();
            if (fill)
            {
                var color = ChartPaint.ColorOf(brush);
                var area = new StreamGeometry();
                using (var ctx = area.Open())
                {
                    // The outline starts on the bottom edge under the first point, follows the
                    // curve, and drops back under the last point, closing a region below the line.
                    ctx.BeginFigure(new Point(pts[0].X, h), true);
                    ChartPaint.Smooth(ctx, pts, false, false);
                    ctx.LineTo(new Point(pts[^1].X, h));
                    ctx.EndFigure(true);
                }

                // Vertical gradient from the series colour at alpha 90 at the top to fully
                // transparent at the bottom.
                var fillBrush = new LinearGradientBrush { StartPoint = new RelativePoint(0, 0, RelativeUnit.Relative), EndPoint = new RelativePoint(0, 1, RelativeUnit.Relative) };
                fillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(90, color.R, color.G, color.B), 0));
                fillBrush.GradientStops.Add(new GradientStop(Color.FromArgb(0, color.R, color.G, color.B), 1));
                context.DrawGeometry(fillBrush, null, area);
            }

            var line = new StreamGeometry();
            using (var ctx = line.Open())
            {
                ChartPaint.Smooth(ctx, pts, true, false);
                ctx.EndFigure(false);
            }

            context.DrawGeometry(null, new Pen(brush, Thickness, null, PenLineCap.Round, PenLineJoin.Round), line);
        }

        // Second is drawn after First, so where they overlap its fill and line lie on top.
        Series(first, FirstBrush, fill: true);
        Series(second, SecondBrush, fill: true);
    }
}
