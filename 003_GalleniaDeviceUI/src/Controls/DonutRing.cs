/*
 * Draws a ring chart from a list of segments: a full circle in the track brush, then one clockwise
 * arc per segment with a positive value, each sweeping its share of the total. The three styled
 * properties feed a single Render pass, and any change to them repaints the control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// Event-mix donut: one arc per segment, drawn over a neutral track.
/// </summary>
public sealed class DonutRing : Control
{
    public static readonly StyledProperty<IReadOnlyList<ChartSegment>?> SegmentsProperty =
        AvaloniaProperty.Register<DonutRing, IReadOnlyList<ChartSegment>?>(nameof(Segments));

    public static readonly StyledProperty<IBrush?> TrackBrushProperty =
        AvaloniaProperty.Register<DonutRing, IBrush?>(nameof(TrackBrush));

    public static readonly StyledProperty<double> RingThicknessProperty =
        AvaloniaProperty.Register<DonutRing, double>(nameof(RingThickness), 18);

    public IReadOnlyList<ChartSegment>? Segments { get => GetValue(SegmentsProperty); set => SetValue(SegmentsProperty, value); }
    public IBrush? TrackBrush { get => GetValue(TrackBrushProperty); set => SetValue(TrackBrushProperty, value); }
    public double RingThickness { get => GetValue(RingThicknessProperty); set => SetValue(RingThicknessProperty, value); }

    /// <summary>
    /// A change to any of these three properties invalidates the visual, so Render runs again with
    /// the new values.
    /// </summary>
    static DonutRing() => AffectsRender<DonutRing>(SegmentsProperty, TrackBrushProperty, RingThicknessProperty);

    public DonutRing()
    {
        // The chart reads left to right even in a right-to-left layout.
        FlowDirection = FlowDirection.LeftToRight;
        IsHitTestVisible = false;
    }

    public override void Render(DrawingContext context)
    {
        var side = Math.Min(Bounds.Width, Bounds.Height);
        if (side < 10) return;
        // Thickness is capped at a quarter of the side so the ring never fills into a disc. The
        // radius is pulled in by half the stroke so the stroke stays inside the bounds: side 60
        // with the default 18 gives thickness 15 and radius 22.5.
        var thickness = Math.Min(RingThickness, side / 4);
        var radius = side / 2 - thickness / 2;
        var center = new Point(Bounds.Width / 2, Bounds.Height / 2);
        context.DrawEllipse(null, new Pen(TrackBrush ?? Brushes.Gray, thickness), center, radius, radius);

        // Zero and negative values are dropped here, so they neither take a gap nor count toward
        // the total.
        var visible = (Segments ?? Array.Empty<ChartSegment>()).Where(s => s.Value > 0).ToArray();
        var total = visible.Sum(s => s.Value);
        if (total <= 0) return;
        // The gap is in radians and is split evenly between the two ends of each arc.
        var gap = visible.Length > 1 ? 0.06 : 0d; // a little white space between arcs, so two close values stay two segments
        var angle = -Math.PI / 2;                 // the ring starts at the top, like a clock
        foreach (var segment in visible)
        {
            var sweep = segment.Value / total * Math.PI * 2;
            var from = angle + gap / 2;
            var to = angle + sweep - gap / 2;
            // The angle advances by the full sweep before the skip below, so an arc too small to
            // outlast its gap still keeps its place on the ring.
            angle += sweep;
            if (to <= from) continue;
            // A lone segment has no gap and sweeps a full turn, and an arc from a point back to
            // itself would draw nothing, so a full circle is drawn instead.
            if (to - from >= Math.PI * 2 - 1e-3)
            {
                context.DrawEllipse(null, new Pen(segment.Brush, thickness), center, radius, radius);
                continue;
            }
            var geometry = new StreamGeometry();
            using (var stream = geometry.Open())
            {
                stream.BeginFigure(new Point(center.X + radius * Math.Cos(from), center.Y + radius * Math.Sin(from)), false);
                stream.ArcTo(
                    new Point(center.X + radius * Math.Cos(to), center.Y + radius * Math.Sin(to)),
                    new Size(radius, radius), 0, to - from > Math.PI, SweepDirection.Clockwise);
                stream.EndFigure(false);
            }
            context.DrawGeometry(null, new Pen(segment.Brush, thickness), geometry);
        }
    }
}
