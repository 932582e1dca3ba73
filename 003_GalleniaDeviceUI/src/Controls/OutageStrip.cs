/*
 * Draws a rounded horizontal track and paints each outage span over it as a bar, placing each span
 * by fractions of the control's width. Changing the span list or either brush triggers a repaint
 * through the registered styled properties. The control ignores pointer input and always draws
 * left to right, so spans keep their positions under right-to-left UI languages.
 */
namespace Gallenia.Device.UI.Controls;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

/// Bant üzerindeki kesinti aralığı (0 = başlangıç, 1 = bitiş).
public sealed record OutageSpan(double Start, double End);

public sealed class OutageStrip : Control
{
    public static readonly StyledProperty<IReadOnlyList<OutageSpan>?> SpansProperty =
        AvaloniaProperty.Register<OutageStrip, IReadOnlyList<OutageSpan>?>(nameof(Spans));

    public static readonly StyledProperty<IBrush?> TrackBrushProperty =
        AvaloniaProperty.Register<OutageStrip, IBrush?>(nameof(TrackBrush));

    public static readonly StyledProperty<IBrush?> OutageBrushProperty =
        AvaloniaProperty.Register<OutageStrip, IBrush?>(nameof(OutageBrush));

    public IReadOnlyList<OutageSpan>? Spans
    {
        get => GetValue(SpansProperty);
        set => SetValue(SpansProperty, value);
    }

    public IBrush? TrackBrush
    {
        get => GetValue(TrackBrushProperty);
        set => SetValue(TrackBrushProperty, value);
    }

    public IBrush? OutageBrush
    {
        get => GetValue(OutageBrushProperty);
        set => SetValue(OutageBrushProperty, value);
    }

    static OutageStrip()
    {
        AffectsRender<OutageStrip>(SpansProperty, TrackBrushProperty, OutageBrushProperty);
    }

    // Grafikler hep sola-sağa okunur (zaman ekseni ve içerikleri LTR olmalı): arayüz dil yönü bant görünümünü de çevirmesin.
    public OutageStrip()
    {
        FlowDirection = Avalonia.Media.FlowDirection.LeftToRight;
        IsHitTestVisible = false;
    }

    public override void Render(DrawingContext context)
    {
        var width = Bounds.Width;
        var height = Bounds.Height;
        // Below 4×2 pixels nothing is drawn, not even the track.
        if (width < 4 || height < 2)
        {
            return;
        }

        context.DrawRectangle(TrackBrush ?? Brushes.SeaGreen, null, new Rect(0, 0, width, height), 6, 6);
        foreach (var span in Spans ?? Array.Empty<OutageSpan>())
        {
            // Fractions are clamped to 0..1 before scaling, so a span of (-0.2, 0.5) on a
            // 200-pixel strip covers 0 to 100.
            var from = Math.Clamp(span.Start, 0, 1) * width;
            var to = Math.Clamp(span.End, 0, 1) * width;
            // The bar is at least 3 pixels wide, so a zero-length span, or one whose End precedes
            // its Start, still shows as a 3-pixel mark at its start.
            context.DrawRectangle(OutageBrush ?? Brushes.IndianRed, null, new Rect(from, 0, Math.Max(3, to - from), height), 2, 2);
        }
    }
}
