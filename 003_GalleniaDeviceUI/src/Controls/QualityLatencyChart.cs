/*
 * Draws a latency-over-time chart from three index-aligned series: latency per sample, where null
 * means no reply, jitter per sample and loss per sample. Render derives a shared vertical scale
 * from latency plus jitter, then draws the gridlines, the band and line for each unbroken run of
 * answered samples, a marker on the newest sample and the loss ticks. The pointer handlers keep
 * the hovered sample index in _hover, and Render reads it to draw a crosshair and a text tip.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// Latency over time - a smoothed line with a jitter band around it, gaps where no reply came,
/// loss ticks along the bottom and a tip for the sample under the pointer.
/// </summary>
public sealed class QualityLatencyChart : Control
{
    public static readonly StyledProperty<IReadOnlyList<double?>?> LatencyProperty =
        AvaloniaProperty.Register<QualityLatencyChart, IReadOnlyList<double?>?>(nameof(Latency));

    public static readonly StyledProperty<IReadOnlyList<double?>?> JitterProperty =
        AvaloniaProperty.Register<QualityLatencyChart, IReadOnlyList<double?>?>(nameof(Jitter));

    public static readonly StyledProperty<IReadOnlyList<double>?> LossProperty =
        AvaloniaProperty.Register<QualityLatencyChart, IReadOnlyList<double>?>(nameof(Loss));

    public static readonly StyledProperty<IBrush?> LineBrushProperty =
        AvaloniaProperty.Register<QualityLatencyChart, IBrush?>(nameof(LineBrush));

    public static readonly StyledProperty<IBrush?> BandBrushProperty =
        AvaloniaProperty.Register<QualityLatencyChart, IBrush?>(nameof(BandBrush));

    public static readonly StyledProperty<IBrush?> LossBrushProperty =
        AvaloniaProperty.Register<QualityLatencyChart, IBrush?>(nameof(LossBrush));

    public static readonly StyledProperty<IBrush?> GridBrushProperty =
        AvaloniaProperty.Register<QualityLatencyChart, IBrush?>(nameof(GridBrush));

    public static readonly StyledProperty<IBrush?> LabelBrushProperty =
        AvaloniaProperty.Register<QualityLatencyChart, IBrush?>(nameof(LabelBrush));

    public static readonly StyledProperty<IBrush?> TipBackgroundProperty =
        AvaloniaProperty.Register<QualityLatencyChart, IBrush?>(nameof(TipBackground));

    /// <summary>
    /// Maps a sample index to the heading line of the tip; a null function or an empty result
    /// leaves the heading out.
    /// </summary>
    public static readonly StyledProperty<Func<int, string>?> LabelOfProperty =
        AvaloniaProperty.Register<QualityLatencyChart, Func<int, string>?>(nameof(LabelOf));

    public IReadOnlyList<double?>? Latency { get => GetValue(LatencyProperty); set => SetValue(LatencyProperty, value); }
    public IReadOnlyList<double?>? Jitter { get => GetValue(JitterProperty); set => SetValue(JitterProperty, value); }
    public IReadOnlyList<double>? Loss { get => GetValue(LossProperty); set => SetValue(LossProperty, value); }
    public IBrush? LineBrush { get => GetValue(LineBrushProperty); set => SetValue(LineBrushProperty, value); }
    public IBrush? BandBrush { get => GetValue(BandBrushProperty); set => SetValue(BandBrushProperty, value); }
    public IBrush? LossBrush { get => GetValue(LossBrushProperty); set => SetValue(LossBrushProperty, value); }
    public IBrush? GridBrush { get => GetValue(GridBrushProperty); set => SetValue(GridBrushProperty, value); }
    public IBrush? LabelBrush { get => GetValue(LabelBrushProperty); set => SetValue(LabelBrushProperty, value); }
    public IBrush? TipBackground { get => GetValue(TipBackgroundProperty); set => SetValue(TipBackgroundProperty, value); }
    public Func<int, string>? LabelOf { get => GetValue(LabelOfProperty); set => SetValue(LabelOfProperty, value); }

    static QualityLatencyChart()
    {
        // Changing any of these properties repaints the chart.
        AffectsRender<QualityLatencyChart>(LatencyProperty, JitterProperty, LossProperty,
            LineBrushProperty, BandBrushProperty, LossBrushProperty, GridBrushProperty, LabelBrushProperty);
    }

    public QualityLatencyChart()
    {
        // Pinned to left-to-right - time runs left to right whatever the UI language.
        FlowDirection = FlowDirection.LeftToRight;
        // Keeps anything drawn past the edges, such as a tip pushed off one side, from spilling
        // outside the control.
        ClipToBounds = true;
    }

    /// <summary>
    /// Index of the sample nearest the pointer, or null when the pointer is outside; only Render
    /// reads it.
    /// </summary>
    int? _hover;

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        var n = Latency?.Count ?? 0;
        if (n < 2 || Bounds.Width <= 0)
            return;
        // Maps the pointer's share of the width onto the nearest index, matching how P spaces the
        // points. For example, width 300, 11 samples and pointer x 150 give 0.5 * 10 = index 5.
        var idx = (int)Math.Round(Math.Clamp(e.GetPosition(this).X / Bounds.Width, 0, 1) * (n - 1));
        // Repaints only when the index changes, not on every pixel of movement.
        if (idx != _hover)
        {
            _hover = idx;
            InvalidateVisual();
        }
    }

    protected override void OnPointerExited(PointerEventArgs e)
    {
        base.OnPointerExited(e);
        if (_hover != null)
        {
            _hover = null;
            InvalidateVisual();
        }
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);
        // Below 20 by 40 pixels there is no room for labels and the tick strip, so nothing is
        // drawn.
        if (Bounds.Width < 20 || Bounds.Height < 40)
            return;
        // A transparent fill gives the whole area hit-test content, so pointer moves over blank
        // parts still reach OnPointerMoved.
        context.FillRectangle(Brushes.Transparent, new Rect(Bounds.Size));

        var latency = Latency ?? Array.Empty<double?>();
        var jitter = Jitter ?? Array.Empty<double?>();
        var loss = Loss ?? Array.Empty<double>();
        var count = latency.Count;
        var w = Bounds.Width;
        var h = Bounds.Height;
        var axis = 26d; // loss ticks along the bottom
        // Reserves 26 pixels for loss ticks plus a 4 pixel margin. Values map from bottom, meaning
        // zero, up to y 14, meaning max, leaving room for the top label.
        var bottom = h - axis - 4;

        // The scale tops out above the tallest band so the lines never sit on the top edge.
        var peak = 0d;
        for (var i = 0; i < count; i++)
            if (latency[i] is { } v)
                peak = Math.Max(peak, v + (i < jitter.Count ? jitter[i] ?? 0 : 0));
        // For example, latency 80 with jitter 10 gives a peak of 90, and 90 * 1.12 = 100.8 is
        // passed to NiceMs. Math.Max keeps the scale at least 1 when there are no answered
        // samples, so the divisions below never divide by zero.
        var max = QualityText.NiceMs(Math.Max(1, peak * 1.12));

        var face = QualityText.Face(this);
        var label = LabelBrush ?? Brushes.Gray;
        var grid = GridBrush ?? Brushes.Gray;
        var tickPen = new Pen(grid, 1, new DashStyle(new[] { 3d, 4d }, 0));
        // Label text follows the UI language, even though the chart itself stays left-to-right.
        var flow = Loc.Language is "fa" or "ar" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

        // Two horizontal gridlines and their labels - enough to read an order of magnitude off, no more.
        foreach (var frac in new[] { 0.5, 1.0 })
        {
            // With height 200, bottom is 170, so frac 0.5 puts the line at y 92 and frac 1.0 at y
            // 14.
            var y = bottom - frac * (bottom - 14);
            context.DrawLine(tickPen, new Point(0, y), new Point(w, y));
            var t = new FormattedText(QualityText.Ms(max * frac), CultureInfo.CurrentUICulture,
                flow, face, 10.5, label);
            context.DrawText(t, new Point(4, y - 15));
        }
        context.DrawLine(new Pen(grid, 1), new Point(0, bottom), new Point(w, bottom));
        context.DrawLine(new Pen(grid, 1), new Point(0, h - 1), new Point(w, h - 1));

        // P divides by count - 1, so a series needs at least two samples; the axes are still drawn
        // for an empty chart.
        if (count < 2)
            return;

        // The first sample sits at x 0 and the last at x w. The y value is clamped, so values
        // above max stay on the top line.
        Point P(int i) => new(i * w / (count - 1), bottom - Math.Clamp(V(i) / max, 0, 1) * (bottom - 14));
        double V(int i) => latency[i] ?? 0;

        // Runs of answered samples - a gap is a sample with no reply. Never drawn through.
        var runs = new List<List<int>>();
        List<int>? cur = null;
        // Splits the indexes at nulls. For example, [5, null, 7, 8] gives the runs [0] and [2, 3],
        // so no line crosses a gap.
        for (var i = 0; i < count; i++)
        {
            if (latency[i] is null)
            {
                cur = null;
                continue;
            }
            if (cur == null)
                runs.Add(cur = new List<int>());
            cur.Add(i);
        }

        foreach (var run in runs)
        {
            // The jitter band, behind the line.
            if (BandBrush is { } band && run.Count > 1)
            {
                var geom = new StreamGeometry();
                using (var g = geom.Open())
                {
                    // Traces the upper edge, latency plus jitter, left to right, then the lower
                    // edge back right to left, forming one closed polygon. The lower edge is
                    // floored at zero, and a missing jitter value counts as 0.
                    var hi = run.Select(i => new Point(P(i).X,
                        bottom - Math.Clamp((latency[i]!.Value + (i < jitter.Count ? jitter[i] ?? 0 : 0)) / max, 0, 1) * (bottom - 14)))
                        .ToArray();
                    var lo = run.Select(i => new Point(P(i).X,
                        bottom - Math.Clamp(Math.Max(0, latency[i]!.Value - (i < jitter.Count ? jitter[i] ?? 0 : 0)) / max, 0, 1) * (bottom - 14)))
                        .Reverse()
                        .ToArray();
                    g.BeginFigure(hi[0], isFilled: true);
                    foreach (var p in hi.Skip(1))
                        g.LineTo(p);
                    foreach (var p in lo)
                        g.LineTo(p);
                    g.EndFigure(isClosed: true);
                }
                context.DrawGeometry(band, null, geom);
            }

            var pts = run.Select(i => P(i)).ToArray();
            if (pts.Length == 1)
            {
                // One sample between two gaps - a dot, so it does not vanish.
                context.DrawEllipse(LineBrush, null, pts[0], 2.5, 2.5);
                continue;
            }
            var line = new StreamGeometry();
            using (var g = line.Open())
            {
                ChartPaint.Smooth(g, pts);
                // The figure is left open so the line does not join its end back to its start.
                g.EndFigure(false);
            }
            context.DrawGeometry(null, new Pen(LineBrush ?? Brushes.DeepSkyBlue, 2,
                lineCap: PenLineCap.Round, lineJoin: PenLineJoin.Round), line);
        }

        // The most recent sample, on the live end.
        if (latency[count - 1] is { } last)
            context.DrawEllipse(LineBrush, new Pen(TipBackground ?? Brushes.Black, 2), new Point(P(count - 1).X,
                bottom - Math.Clamp(last / max, 0, 1) * (bottom - 14)), 4, 4);

        // Loss as a tick under the chart, taller for more.
        var gap = Math.Max(2, w / count - 2);
        for (var i = 0; i < Math.Min(count, loss.Count); i++)
        {
            if (loss[i] <= 0)
                continue;
            // The height scales linearly to 26 pixels at 10 or more, with a floor of 3. A loss of
            // 5 gives 13 pixels, and 0.05 gives 3.
            var t = Math.Max(3, Math.Min(1.0, loss[i] / 10) * 26);
            context.DrawRectangle(LossBrush ?? Brushes.IndianRed, null,
                new Rect(P(i).X - gap / 2, h - 1 - t, gap, t), 1.5, 1.5);
        }

        // The length check guards against a hover index left over from a longer series.
        if (_hover is { } hv && hv < count)
        {
            var x = P(hv).X;
            context.DrawLine(new Pen(label, 1, new DashStyle(new[] { 2d, 3d }, 0)),
                new Point(x, 14), new Point(x, h));

            var lines = new List<(string Text, IBrush Brush)>();
            // A null LabelOf or an empty string adds no heading.
            if (LabelOf?.Invoke(hv) is { Length: > 0 } lab)
                lines.Add((lab, label));
            // An unanswered sample shows a no-reply line instead of a value.
            lines.Add((latency[hv] is { } l ? Loc.T("تأخیر") + ": " + QualityText.Ms(l) : Loc.T("بدون پاسخ"),
                LineBrush ?? label));
            if (hv < jitter.Count && jitter[hv] is { } j)
                lines.Add((Loc.T("نوسان") + ": " + QualityText.Ms(j), label));
            if (hv < loss.Count && loss[hv] > 0)
                lines.Add((Loc.T("گم\u200Cشده") + ": " + Loc.Digits(
                    PersianDisplay.Digits(loss[hv].ToString("0.#", CultureInfo.InvariantCulture)) + "٪"), LossBrush ?? label));

            var texts = lines.Select(l => new FormattedText(l.Text, CultureInfo.CurrentUICulture, flow, face, 12, l.Brush)).ToArray();
            var tw = texts.Max(t => t.Width) + 20;
            var th = texts.Sum(t => t.Height) + 12;
            // The tip opens 12 pixels to the right of the crosshair, or flips to its left when it
            // would run past the right edge.
            var tx = x + 12 + tw > w ? x - 12 - tw : x + 12;
            context.DrawRectangle(TipBackground ?? Brushes.Black, new Pen(grid, 1), new Rect(tx, 14, tw, th), 8, 8);
            var ty = 20d;
            foreach (var t in texts)
            {
                // In right-to-left languages each line is aligned to the tip's right padding,
                // otherwise to its left padding.
                context.DrawText(t, new Point(flow == FlowDirection.RightToLeft ? tx + tw - 10 - t.Width : tx + 10, ty));
                ty += t.Height;
            }
            // Marks the hovered point on the line; an unanswered sample gets no dot.
            if (latency[hv] is { } dot)
                context.DrawEllipse(LineBrush, null, new Point(x, bottom - Math.Clamp(dot / max, 0, 1) * (bottom - 14)), 4, 4);
        }
    }
}
