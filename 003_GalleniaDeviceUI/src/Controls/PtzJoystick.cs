using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// A round pad: dragging the knob away from the centre moves the camera that way, faster the
/// further it goes (scaled by Speed, 1–10); letting go stops it.
/// </summary>
public sealed class PtzJoystick : Control
{
    public static readonly StyledProperty<double> SpeedProperty =
        AvaloniaProperty.Register<PtzJoystick, double>(nameof(Speed), 5);

    public double Speed { get => GetValue(SpeedProperty); set => SetValue(SpeedProperty, value); }

    /// <summary>A continuous move, pan and tilt in -1..1.</summary>
    public event Action<CameraPtzMove>? Moved;

    public event Action? Released;

    private Point? _knob;

    public PtzJoystick()
    {
        Focusable = false;
        Cursor = new Cursor(StandardCursorType.Hand);
    }

    protected override Size MeasureOverride(Size availableSize)
        => new(double.IsNaN(Width) ? 96 : Width, double.IsNaN(Height) ? 96 : Height);

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed) return;
        e.Pointer.Capture(this);
        Drag(e.GetPosition(this));
        e.Handled = true;
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (_knob is null) return;
        Drag(e.GetPosition(this));
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        Release();
        e.Pointer.Capture(null);
    }

    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
    {
        base.OnPointerCaptureLost(e);
        Release();
    }

    private void Drag(Point point)
    {
        var radius = Math.Min(Bounds.Width, Bounds.Height) / 2;
        if (radius <= 0) return;
        var center = new Point(Bounds.Width / 2, Bounds.Height / 2);
        var x = (point.X - center.X) / radius;
        var y = (point.Y - center.Y) / radius;
        var length = Math.Sqrt(x * x + y * y);
        if (length > 1) { x /= length; y /= length; }
        _knob = new Point(center.X + x * radius, center.Y + y * radius);
        InvalidateVisual();
        // Screen y grows downwards; a tilt up is positive.
        var scale = Math.Clamp(Speed, 1, 10) / 10;
        Moved?.Invoke(new CameraPtzMove(Math.Round(x * scale, 2), Math.Round(-y * scale, 2), 0));
    }

    private void Release()
    {
        if (_knob is null) return;
        _knob = null;
        InvalidateVisual();
        Released?.Invoke();
    }

    public override void Render(DrawingContext context)
    {
        var radius = Math.Min(Bounds.Width, Bounds.Height) / 2;
        var center = new Point(Bounds.Width / 2, Bounds.Height / 2);
        context.DrawEllipse(new SolidColorBrush(Colors.Gray, 0.18), new Pen(new SolidColorBrush(Colors.Gray, 0.5), 1), center, radius - 1, radius - 1);
        var knob = _knob ?? center;
        context.DrawEllipse(new SolidColorBrush(Color.FromRgb(0x3E, 0x8B, 0xFF)), null, knob, radius / 3.2, radius / 3.2);
    }
}
