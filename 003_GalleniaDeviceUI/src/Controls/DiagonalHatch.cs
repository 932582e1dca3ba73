using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// Thin diagonal stripes across the control, every 9 pixels, clipped to its bounds.
/// </summary>
public sealed class DiagonalHatch : Control
{
    /// <summary>
    /// One pen shared by every hatch, with a low alpha so the stripes stay faint.
    /// </summary>
    private static readonly Pen Stripe = new(
        new SolidColorBrush(Color.FromArgb(0x23, 0x7f, 0x8c, 0x94)), 1);

    public override void Render(DrawingContext context)
    {
        using var clip = context.PushClip(new Rect(Bounds.Size));
        // Starting one height to the left lets the first 45-degree stripe reach the bottom-left
        // corner; the clip trims what runs past the edges.
        for (var origin = -Bounds.Height; origin < Bounds.Width; origin += 9)
            context.DrawLine(Stripe,
                new Point(origin, Bounds.Height),
                new Point(origin + Bounds.Height, 0));
    }
}
