using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// An arrow drawn in the top level's overlay layer that follows the pointer, for screens where
/// the platform draws no cursor of its own.
/// </summary>
public static class SoftwareCursor
{
    static readonly Dictionary<TopLevel, Avalonia.Controls.Shapes.Path> Cursors = [];

    public static void Attach(TopLevel top, bool visible)
    {
        if (Cursors.TryGetValue(top, out var existing)) { existing.IsVisible = visible; return; }
        if (OverlayLayer.GetOverlayLayer(top) is not { } layer) return;
        var arrow = new Avalonia.Controls.Shapes.Path
        {
            Data = Geometry.Parse("M0,0 L0,17 L4.5,13 L8,20 L10.5,19 L7,12 L12.5,12 Z"),
            Fill = Brushes.White,
            Stroke = Brushes.Black,
            StrokeThickness = 1,
            IsHitTestVisible = false,
            IsVisible = visible,
        };
        layer.Children.Add(arrow);
        Cursors[top] = arrow;
        top.AddHandler(InputElement.PointerMovedEvent, (_, e) =>
        {
            var point = e.GetPosition(layer);
            Canvas.SetLeft(arrow, point.X);
            Canvas.SetTop(arrow, point.Y);
        }, RoutingStrategies.Tunnel, handledEventsToo: true);
        top.Closed += (_, _) => Cursors.Remove(top);
    }
}
