/*
 * Draws one horizontal bar split into rounded pieces, one per segment with a positive value, each
 * as wide as its share of the width left after the 3-pixel gaps. With no positive total, the bar
 * is a single rounded track.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// A row's share as one bar: each segment its own piece, in the segments' order, with a small gap between pieces.
/// With nothing to show, the bar is the bare track.
/// </summary>
public sealed class ShareBar : Control
{
    public static readonly StyledProperty<IReadOnlyList<ChartSegment>?> SegmentsProperty =
        AvaloniaProperty.Register<ShareBar, IReadOnlyList<ChartSegment>?>(nameof(Segments));

    public static readonly StyledProperty<IBrush?> TrackBrushProperty =
        AvaloniaProperty.Register<ShareBar, IBrush?>(nameof(TrackBrush));

    public IReadOnlyList<ChartSegment>? Segments { get => GetValue(SegmentsProperty); set => SetValue(SegmentsProperty, value); }
    public IBrush? TrackBrush { get => GetValue(TrackBrushProperty); set => SetValue(TrackBrushProperty, value); }

    static ShareBar() => AffectsRender<ShareBar>(SegmentsProperty, TrackBrushProperty);

    public ShareBar() => IsHitTestVisible = false;

    public override void Render(DrawingContext context)
    {
        var width = Bounds.Width;
        var height = Bounds.Height;
        if (width < 4 || height < 2) return;
        var segments = (Segments ?? Array.Empty<ChartSegment>()).Where(s => s.Value > 0).ToArray();
        var total = segments.Sum(s => s.Value);
        if (total <= 0)
        {
            // A corner radius of half the height gives the empty track fully rounded ends.
            context.DrawRectangle(TrackBrush, null, new Rect(0, 0, width, height), height / 2, height / 2);
            return;
        }
        var count = segments.Length;
        // For example, width 200 with values 1, 1 and 2 leaves 194 after two gaps of 3, so the
        // pieces are 48.5, 48.5 and 97 wide.
        var gaps = 3.0 * (count - 1);
        var available = width - gaps;
        var x = 0.0;
        foreach (var segment in segments)
        {
            // A piece is at least 2 wide so a tiny share stays visible, and the drawn width is cut
            // to the space left after x.
            var pieceWidth = Math.Max(2, segment.Value / total * available);
            context.DrawRectangle(segment.Brush, null,
                new Rect(x, 0, Math.Min(pieceWidth, width - x), height), Math.Min(3, height / 2), Math.Min(3, height / 2));
            x += pieceWidth + 3;
        }
    }
}
