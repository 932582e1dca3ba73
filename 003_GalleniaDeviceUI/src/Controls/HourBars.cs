using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// Two series across the twenty-four hours: every hour up to the current one gets a pair of bars, and every hour past it
/// stays a dash on the axis.
///
/// A custom draw rather than a column of live controls.
/// </summary>
public sealed class HourBars : Control
{
    public static readonly StyledProperty<IReadOnlyList<long>?> FirstProperty =
        AvaloniaProperty.Register<HourBars, IReadOnlyList<long>?>(nameof(First));

    public static readonly StyledProperty<IReadOnlyList<long>?> SecondProperty =
        AvaloniaProperty.Register<HourBars, IReadOnlyList<long>?>(nameof(Second));

    /// <summary>
    /// The default 23 draws every hour as bars; a negative value turns every hour into a dash.
    /// </summary>
    public static readonly StyledProperty<int> CurrentProperty =
        AvaloniaProperty.Register<HourBars, int>(nameof(Current), 23);

    public static readonly StyledProperty<IBrush?> FirstBrushProperty =
        AvaloniaProperty.Register<HourBars, IBrush?>(nameof(FirstBrush));

    public static readonly StyledProperty<IBrush?> SecondBrushProperty =
        AvaloniaProperty.Register<HourBars, IBrush?>(nameof(SecondBrush));

    public static readonly StyledProperty<IBrush?> TrackBrushProperty =
        AvaloniaProperty.Register<HourBars, IBrush?>(nameof(TrackBrush));

    public IReadOnlyList<long>? First { get => GetValue(FirstProperty); set => SetValue(FirstProperty, value); }
    public IReadOnlyList<long>? Second { get => GetValue(SecondProperty); set => SetValue(SecondProperty, value); }
    public int Current { get => GetValue(CurrentProperty); set => SetValue(CurrentProperty, value); }
    public IBrush? FirstBrush { get => GetValue(FirstBrushProperty); set => SetValue(FirstBrushProperty, value); }
    public IBrush? SecondBrush { get => GetValue(SecondBrushProperty); set => SetValue(SecondBrushProperty, value); }
    public IBrush? TrackBrush { get => GetValue(TrackBrushProperty); set => SetValue(TrackBrushProperty, value); }

    static HourBars() => AffectsRender<HourBars>(
        FirstProperty, SecondProperty, CurrentProperty, FirstBrushProperty, SecondBrushProperty, TrackBrushProperty);

    public HourBars()
    {
        // Telemetry reads left to right even in a right-to-left layout: an hour column is a fact about the day,
        // not about the reader's script, so it must not mirror with it.
        FlowDirection = FlowDirection.LeftToRight;
        IsHitTestVisible = false;
    }

    public override void Render(DrawingContext context)
    {
        var width = Bounds.Width;
        var height = Bounds.Height;
        // Below 48 px there are under 2 px per hour.
        if (width < 48 || height < 8) return;
        var first = First ?? System.Array.Empty<long>();
        var second = Second ?? System.Array.Empty<long>();
        // Both series share one scale so their bars compare; the floor of 1 keeps all-zero or
        // empty data from dividing by zero.
        var max = System.Math.Max(1, System.Math.Max(
            first.Count > 0 ? first.Max() : 0,
            second.Count > 0 ? second.Max() : 0));
        // 240 px gives a 10 px slot and two 3.5 px bars.
        var slot = width / 24;
        var bar = System.Math.Max(1.5, (slot - 3) / 2); // one bar for each series
        for (var hour = 0; hour < 24; hour++)
        {
            // A 1 px inset, then bar, 1 px, bar: with 3.5 px bars that leaves 2 px between hour
            // pairs.
            var left = hour * slot + 1;
            if (hour > Current)
            {
                // An hour past the current one: a short stroke on the axis instead of a bar.
                context.DrawRectangle(TrackBrush, null, new Rect(left, height - 2, slot - 3, 2), 1, 1);
                continue;
            }
            Draw(first, FirstBrush, hour, left);
            Draw(second, SecondBrush, hour, left + bar + 1);
        }

        void Draw(IReadOnlyList<long> series, IBrush? brush, int hour, double left)
        {
            // A series shorter than 24 counts the missing hours as zero.
            var value = hour < series.Count ? series[hour] : 0;
            // Zero still gets a 2 px stub, and the top 2 px stay free so the tallest bar does not
            // touch the edge.
            var barHeight = System.Math.Max(2d, value / (double)max * (height - 2));
            context.DrawRectangle(brush, null,
                new Rect(left, height - barHeight, bar, barHeight), 1.5, 1.5);
        }
    }
}
