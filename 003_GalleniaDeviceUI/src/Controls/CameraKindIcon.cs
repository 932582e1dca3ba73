using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>A small drawing of a camera body by kind: bullet, dome, ptz, turret or fisheye.</summary>
public sealed class CameraKindIcon : Control
{
    public static readonly StyledProperty<string?> KindProperty = AvaloniaProperty.Register<CameraKindIcon, string?>(nameof(Kind));
    public static readonly StyledProperty<IBrush?> StrokeProperty = AvaloniaProperty.Register<CameraKindIcon, IBrush?>(nameof(Stroke));

    public string? Kind { get => GetValue(KindProperty); set => SetValue(KindProperty, value); }
    public IBrush? Stroke { get => GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }

    static CameraKindIcon() => AffectsRender<CameraKindIcon>(KindProperty, StrokeProperty);

    // Shapes in a 24×24 box.
    private static readonly Dictionary<string, Geometry> Shapes = new()
    {
        ["bullet"] = Geometry.Parse("M3,8 H17 L21,6 V14 L17,12 H3 Z M8,12 V18 M5,18 H11"),
        ["dome"] = Geometry.Parse("M3,9 H21 M5,9 A7,7 0 0 0 19,9 M12,13 A1.5,1.5 0 1 0 12,16"),
        ["ptz"] = Geometry.Parse("M4,4 H20 M12,4 V7 M6,12 A6,6 0 0 0 18,12 V7 H6 Z M12,12 A1.5,1.5 0 1 0 12,15"),
        ["turret"] = Geometry.Parse("M4,18 H20 M12,18 A6,6 0 1 1 12,6 A6,6 0 1 1 12,18 M12,10 A2,2 0 1 0 12,14"),
        ["fisheye"] = Geometry.Parse("M3,12 A9,4 0 1 0 21,12 A9,4 0 1 0 3,12 M12,10 A2,2 0 1 0 12,14"),
    };

    public override void Render(DrawingContext context)
    {
        var shape = Shapes.TryGetValue(Kind ?? "", out var g) ? g : Shapes["bullet"];
        var side = Math.Min(Bounds.Width, Bounds.Height);
        if (side <= 0) return;
        using var scale = context.PushTransform(Matrix.CreateScale(side / 24, side / 24));
        context.DrawGeometry(null, new Pen(Stroke ?? Brushes.Gray, 1.6, lineCap: PenLineCap.Round, lineJoin: PenLineJoin.Round), shape);
    }
}
