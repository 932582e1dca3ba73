using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>The round brand mark of the info sheet, drawn at Size × Size.</summary>
public sealed class EvvetoLogoSpinner : Control
{
    public static readonly StyledProperty<double> SizeProperty =
        AvaloniaProperty.Register<EvvetoLogoSpinner, double>(nameof(Size), 40);

    static EvvetoLogoSpinner() => AffectsMeasure<EvvetoLogoSpinner>(SizeProperty);

    public double Size { get => GetValue(SizeProperty); set => SetValue(SizeProperty, value); }

    protected override Size MeasureOverride(Size availableSize) => new(Size, Size);

    public override void Render(DrawingContext context)
    {
        var brush = this.TryFindResource("GalleniaTealBrush", ActualThemeVariant, out var value) && value is IBrush teal ? teal : Brushes.Teal;
        var radius = Size / 2;
        var center = new Point(radius, radius);
        context.DrawEllipse(null, new Pen(brush, Math.Max(2, Size / 12)), center, radius * 0.8, radius * 0.8);
        context.DrawEllipse(brush, null, center, radius * 0.3, radius * 0.3);
    }
}
