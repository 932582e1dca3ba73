/*
 * Renders two rate series as a mirrored area chart around a horizontal zero line, with Up plotted
 * above and Down below, plus a tooltip for the sample under the pointer. The pointer handlers only
 * map the cursor to a sample index in _hover and request a redraw. Render then draws the dashed
 * grid, scale labels, both halves through Draw, and the readout if an index is set. Both halves
 * share one maximum from ChartPaint.NiceMax, so equal values reach equal heights on either side.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Controls;

/// <summary>专业镜像流量图：上行向上、下行向下，主轴与 0 值基线都平滑，鼠标任意滑动显示对应时间点的峰谷值。</summary>
public sealed class MirrorTrafficChart : Control
{
    public static readonly StyledProperty<IReadOnlyList<double>?> UpProperty = AvaloniaProperty.Register<MirrorTrafficChart, IReadOnlyList<double>?>(nameof(Up));

    public static readonly StyledProperty<IReadOnlyList<double>?> DownProperty =
        AvaloniaProperty.Register<MirrorTrafficChart, IReadOnlyList<double>?>(nameof(Down));

    public static readonly StyledProperty<IBrush?> UpBrushProperty = AvaloniaProperty.Register<MirrorTrafficChart, IBrush?>(nameof(UpBrush));

    public static readonly StyledProperty<IBrush?> DownBrushProperty = AvaloniaProperty.Register<MirrorTrafficChart, IBrush?>(nameof(DownBrush));

    public static readonly StyledProperty<IBrush?> GridBrushProperty = AvaloniaProperty.Register<MirrorTrafficChart, IBrush?>(nameof(GridBrush));

    public static readonly StyledProperty<IBrush?> LabelBrushProperty = AvaloniaProperty.Register<MirrorTrafficChart, IBrush?>(nameof(LabelBrush));

    public static readonly StyledProperty<IBrush?> TipBackgroundProperty = AvaloniaProperty.Register<MirrorTrafficChart, IBrush?>(nameof(TipBackground));

    /// <summary>
    /// Given a sample index, returns its caption. A null delegate or empty result just leaves that
    /// line out of the tooltip.
    /// </summary>
    public static readonly StyledProperty<Func<int, string>?> LabelOfProperty = AvaloniaProperty.Register<MirrorTrafficChart, Func<int, string>?>(nameof(LabelOf));

    public IReadOnlyList<double>? Up { get => GetValue(UpProperty); set => SetValue(UpProperty, value); }

    public IReadOnlyList<double>? Down { get => GetValue(DownProperty); set => SetValue(DownProperty, value); }

    public IBrush? UpBrush { get => GetValue(UpBrushProperty); set => SetValue(UpBrushProperty, value); }

    public IBrush? DownBrush { get => GetValue(DownBrushProperty); set => SetValue(DownBrushProperty, value); }

    public IBrush? GridBrush { get => GetValue(GridBrushProperty); set => SetValue(GridBrushProperty, value); }

    public IBrush? LabelBrush { get => GetValue(LabelBrushProperty); set => SetValue(LabelBrushProperty, value); }

    public IBrush? TipBackground { get => GetValue(TipBackgroundProperty); set => SetValue(TipBackgroundProperty, value); }

    /// <summary>悬停时显示的时间点标签（按索引给出时间）。</summary>
    public Func<int, string>? LabelOf { get => GetValue(LabelOfProperty); set => SetValue(LabelOfProperty, value); }

    /// <summary>
    /// Hovered sample index, or null when the pointer is outside. It is written by the pointer
    /// handlers and read by Render.
    /// </summary>
    private int? _hover;

    static MirrorTrafficChart()
    {
        AffectsRender<MirrorTrafficChart>(UpProperty, DownProperty, UpBrushProperty, DownBrushProperty, GridBrushProperty, LabelBrushProperty);
    }

    public MirrorTrafficChart()
    {
        FlowDirection = FlowDirection.LeftToRight;
        ClipToBounds = true;
    }

    /// <summary>
    /// Maps the pointer's x to the nearest index over the longer series. With width 200, 11 samples
    /// and the pointer at x = 47, 47 / 200 × 10 = 2.35 rounds to index 2. A redraw is requested
    /// only when the index changes.
    /// </summary>
    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        var count = Math.Max(Up?.Count ?? 0, Down?.Count ?? 0);
        if (count < 2 || Bounds.Width <= 0)
        {
            return;
        }

        var x = Math.Clamp(e.GetPosition(this).X / Bounds.Width, 0, 1);
        var index = (int)Math.Round(x * (count - 1));
        if (_hover != index)
        {
            _hover = index;
            InvalidateVisual();
        }
    }

    protected override void OnPointerExited(PointerEventArgs e)
    {
        base.OnPointerExited(e);
        if (_hover is not null)
        {
            _hover = null;
            InvalidateVisual();
        }
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);
        var w = Bounds.Width;
        var h = Bounds.Height;
        if (w < 10 || h < 20)
        {
            return;
        }

        // A transparent fill over the whole area lets its empty parts receive pointer events,
        // which the hover readout depends on.
        context.FillRectangle(Brushes.Transparent, new Rect(Bounds.Size));

        var up = Up ?? [];
        var down = Down ?? [];
        var count = Math.Max(up.Count, down.Count);
        const double vmargin = 16;
        var mid = h / 2;
        // Each half spans from the centre line to a 16 px margin: with h = 100, mid = 50 and amp =
        // 34.
        var amp = mid - vmargin;
        // The larger peak of both series, padded by 8 percent and passed through NiceMax, is full
        // scale for both halves and the value printed in the axis labels.
        var max = ChartPaint.NiceMax(Math.Max(up.Count > 0 ? up.Max() : 0, down.Count > 0 ? down.Max() : 0) * 1.08);

        // 背景刻度线（半满度与满度）
        var grid = new Pen(GridBrush ?? Brushes.Gray, 1, new DashStyle([3, 4], 0));
        foreach (var f in new[] { 0.5, 1 })
        {
            context.DrawLine(grid, new Point(0, mid - (f * amp)), new Point(w, mid - (f * amp)));
            context.DrawLine(grid, new Point(0, mid + (f * amp)), new Point(w, mid + (f * amp)));
        }

        // 0 值基线
        context.DrawLine(new Pen(GridBrush ?? Brushes.Gray, 1), new Point(0, mid), new Point(w, mid));

        var typeface = ChartPaint.Latin(this);
        var labelBrush = LabelBrush ?? Brushes.Gray;
        // The full-scale labels sit just above the top outer line and just below the bottom one.
        context.DrawText(new FormattedText($"↓ {NetworkRate.Format(max)}", CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, 10.5, labelBrush), new Point(4, mid - amp - 15));
        context.DrawText(new FormattedText($"↑ {NetworkRate.Format(max)}", CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, 10.5, labelBrush), new Point(4, mid + amp + 1));

        // With fewer than two samples, only the grid and labels are shown.
        if (count < 2)
        {
            return;
        }

        // Maps a value at index i to a point. A sign of 1 places it above the centre and -1 places
        // it below; values past full scale are clamped to the outer line.
        Point Point(double v, int i, int sign) => new(i * w / (count - 1), mid - (sign * Math.Clamp(v / max, 0, 1) * amp));

        Draw(context, up.Select((v, i) => Point(v, i, 1)).ToArray(), UpBrush, mid, above: true);
        Draw(context, down.Select((v, i) => Point(v, i, -1)).ToArray(), DownBrush, mid, above: false);

        // 悬停读数
        if (_hover is { } hovered && hovered < count)
        {
            // The crosshair uses the same x spacing as the plotted points. The check against count
            // drops an index left over from longer data.
            var id = hovered * w / (count - 1);
            context.DrawLine(new Pen(LabelBrush ?? Brushes.Gray, 1, new DashStyle([2, 3], 0)), new Point(id, vmargin), new Point(id, h - vmargin));
            var lines = new List<(string Text, IBrush Brush)>();
            var when = LabelOf?.Invoke(hovered);
            if (!string.IsNullOrEmpty(when))
            {
                lines.Add((when, labelBrush));
            }

            // Each series adds a line only if it has a value at this index, since Up and Down may
            // differ in length.
            if (hovered < up.Count)
            {
                lines.Add(($"↓ {NetworkRate.Format(up[hovered])}", UpBrush ?? labelBrush));
            }

            if (hovered < down.Count)
            {
                lines.Add(($"↑ {NetworkRate.Format(down[hovered])}", DownBrush ?? labelBrush));
            }

            var texts = lines.Select(l => new FormattedText(l.Text, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, 12, l.Brush)).ToArray();
            // The box fits the widest text plus 10 px on each side, and the stacked text heights
            // plus 6 px above and below.
            var boxW = texts.Max(t => t.Width) + 20;
            var boxH = texts.Sum(t => t.Height) + 12;
            // The tooltip sits 12 px right of the crosshair, or flips to 12 px left when it would
            // overflow the right edge.
            var tipX = id + 12 + boxW > w ? id - 12 - boxW : id + 12;
            context.DrawRectangle(TipBackground ?? Brushes.Black, new Pen(GridBrush ?? Brushes.Gray), new Rect(tipX, vmargin, boxW, boxH), 8, 8);
            var cy = vmargin + 6;
            foreach (var t in texts)
            {
                context.DrawText(t, new Point(tipX + 10, cy));
                cy += t.Height;
            }

            if (hovered < up.Count)
            {
                context.DrawEllipse(UpBrush, null, Point(up[hovered], hovered, 1), 4, 4);
            }

            if (hovered < down.Count)
            {
                context.DrawEllipse(DownBrush, null, Point(down[hovered], hovered, -1), 4, 4);
            }
        }
    }

    /// <summary>
    /// Draws one half: a gradient area between the curve and the centre line, the smoothed stroke,
    /// and a dot on the last point. With fewer than two points or a null brush, nothing is drawn.
    /// </summary>
    private static void Draw(DrawingContext context, Point[] points, IBrush? brush, double mid, bool above)
    {
        if (points.Length < 2 || brush is null)
        {
            return;
        }

        var color = ChartPaint.ColorOf(brush);
        var area = new StreamGeometry();
        using (var ctx = area.Open())
        {
            // The area begins and ends on the centre line, so it closes against the zero baseline
            // rather than the control's edge.
            ctx.BeginFigure(new Point(points[0].X, mid), true);
            ChartPaint.Smooth(ctx, points, false, false);
            ctx.LineTo(new Point(points[^1].X, mid));
            ctx.EndFigure(true);
        }

        // The gradient runs top-down for the upper half and bottom-up for the lower. In both,
        // colour is strongest (alpha 120) on the outer side and fades to alpha 8 toward the
        // centre.
        var fill = new LinearGradientBrush { StartPoint = new RelativePoint(0, above ? 0 : 1, RelativeUnit.Relative), EndPoint = new RelativePoint(0, above ? 1 : 0, RelativeUnit.Relative) };
        fill.GradientStops.Add(new GradientStop(Color.FromArgb(120, color.R, color.G, color.B), 0));
        fill.GradientStops.Add(new GradientStop(Color.FromArgb(8, color.R, color.G, color.B), 1));
        context.DrawGeometry(fill, null, area);

        var line = new StreamGeometry();
        using (var ctx = line.Open())
        {
            ChartPaint.Smooth(ctx, points, true, false);
            ctx.EndFigure(false);
        }

        context.DrawGeometry(null, new Pen(brush, 2.2, null, PenLineCap.Round, PenLineJoin.Round), line);
        context.DrawEllipse(brush, null, points[^1], 3.5, 3.5);
    }
}
