using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// A line icon: the Icon* geometries are drawn on a 24-unit square, scaled to the control and
/// stroked with Stroke, or with the inherited foreground when no stroke is set.
/// </summary>
public sealed class Symbol : Control
{
    public static readonly StyledProperty<Geometry?> DataProperty =
        AvaloniaProperty.Register<Symbol, Geometry?>(nameof(Data));

    public static readonly StyledProperty<IBrush?> StrokeProperty =
        AvaloniaProperty.Register<Symbol, IBrush?>(nameof(Stroke));

    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<Symbol, double>(nameof(StrokeThickness), 1.8);

    /// <summary>Arrows and other icons that point along the reading direction mirror in right-to-left text.</summary>
    public static readonly StyledProperty<bool> DirectionalProperty =
        AvaloniaProperty.Register<Symbol, bool>(nameof(Directional));

    static Symbol()
    {
        AffectsRender<Symbol>(DataProperty, StrokeProperty, StrokeThicknessProperty, DirectionalProperty,
            TextElement.ForegroundProperty);
    }

    public Geometry? Data { get => GetValue(DataProperty); set => SetValue(DataProperty, value); }
    public IBrush? Stroke { get => GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
    public double StrokeThickness { get => GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    public bool Directional { get => GetValue(DirectionalProperty); set => SetValue(DirectionalProperty, value); }

    /// <summary>Avalonia would mirror every icon in right-to-left text; only Directional ones mirror (in Render).</summary>
    protected override bool BypassFlowDirectionPolicies => true;

    protected override Size MeasureOverride(Size availableSize) => new(20, 20);

    public override void Render(DrawingContext context)
    {
        if (Data is not { } data) return;
        var size = Math.Min(Bounds.Width, Bounds.Height);
        if (size <= 0) return;
        var scale = size / 24;
        var brush = Stroke ?? GetValue(TextElement.ForegroundProperty) ?? Brushes.White;
        var offsetX = (Bounds.Width - size) / 2;
        var offsetY = (Bounds.Height - size) / 2;
        var mirror = Directional && FlowDirection == FlowDirection.RightToLeft;
        var transform = Matrix.CreateScale(mirror ? -scale : scale, scale)
            * Matrix.CreateTranslation(mirror ? offsetX + size : offsetX, offsetY);
        using (context.PushTransform(transform))
            context.DrawGeometry(null, new Pen(brush, StrokeThickness * 1.2, lineCap: PenLineCap.Round, lineJoin: PenLineJoin.Round), data);
    }
}
