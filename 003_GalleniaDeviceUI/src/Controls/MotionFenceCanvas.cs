namespace Gallenia.Device.UI.Controls;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Gallenia.Device.Contracts;

/// <summary>
/// A camera frame with the fence boxes drawn over it. Dragging draws a box, a right click removes
/// the box under the pointer; at most <see cref="MaxRegions"/> boxes. Boxes are kept as fractions of
/// the frame (0..1), so they do not depend on the size the frame is shown at.
/// </summary>
public sealed class MotionFenceCanvas : Control
{
    public const int MaxRegions = 16;

    public static readonly StyledProperty<Bitmap?> FrameProperty =
        AvaloniaProperty.Register<MotionFenceCanvas, Bitmap?>(nameof(Frame));

    public static readonly StyledProperty<MotionMask[]> RegionsProperty =
        AvaloniaProperty.Register<MotionFenceCanvas, MotionMask[]>(nameof(Regions), [],
            defaultBindingMode: BindingMode.TwoWay);

    private Point? _start;
    private Point _current;

    static MotionFenceCanvas()
    {
        AffectsRender<MotionFenceCanvas>(FrameProperty, RegionsProperty);
        FocusableProperty.OverrideDefaultValue<MotionFenceCanvas>(true);
    }

    public Bitmap? Frame
    {
        get => GetValue(FrameProperty);
        set => SetValue(FrameProperty, value);
    }

    public MotionMask[] Regions
    {
        get => GetValue(RegionsProperty);
        set => SetValue(RegionsProperty, value);
    }

    /// <summary>Where the frame is shown: uniform inside the control, 16:9 while there is no frame.</summary>
    private Rect Picture()
    {
        var size = Frame?.Size ?? new Size(16, 9);
        double scale = Math.Min(Bounds.Width / size.Width, Bounds.Height / size.Height);
        if (!(scale > 0)) return default;
        var shown = size * scale;
        return new Rect((Bounds.Width - shown.Width) / 2, (Bounds.Height - shown.Height) / 2, shown.Width, shown.Height);
    }

    private static double Clamp01(double v) => Math.Clamp(v, 0, 1);

    protected override Size MeasureOverride(Size availableSize) =>
        new(double.IsInfinity(availableSize.Width) ? 640 : availableSize.Width,
            double.IsInfinity(availableSize.Height) ? 360 : availableSize.Height);

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var picture = Picture();
        var p = e.GetPosition(this);
        if (picture.Width <= 0 || !picture.Contains(p)) return;
        var point = e.GetCurrentPoint(this).Properties;
        if (point.IsRightButtonPressed)
        {
            double x = (p.X - picture.X) / picture.Width, y = (p.Y - picture.Y) / picture.Height;
            // The box drawn last is on top, so it is the one removed.
            var hit = Regions.LastOrDefault(r => x >= r.X && x <= r.X + r.Width && y >= r.Y && y <= r.Y + r.Height);
            if (hit is not null) Regions = Regions.Where(r => !ReferenceEquals(r, hit)).ToArray();
            e.Handled = true;
        }
        else if (point.IsLeftButtonPressed && Regions.Length < MaxRegions)
        {
            _start = _current = p;
            e.Pointer.Capture(this);
            e.Handled = true;
        }
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (_start is null) return;
        _current = e.GetPosition(this);
        InvalidateVisual();
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        if (_start is not { } start) return;
        _start = null;
        e.Pointer.Capture(null);
        var picture = Picture();
        double x1 = Clamp01((Math.Min(start.X, _current.X) - picture.X) / picture.Width),
               y1 = Clamp01((Math.Min(start.Y, _current.Y) - picture.Y) / picture.Height),
               x2 = Clamp01((Math.Max(start.X, _current.X) - picture.X) / picture.Width),
               y2 = Clamp01((Math.Max(start.Y, _current.Y) - picture.Y) / picture.Height);
        // A click without a drag draws nothing.
        if (x2 - x1 >= 0.01 && y2 - y1 >= 0.01)
            Regions = [.. Regions, new MotionMask(x1, y1, x2 - x1, y2 - y1)];
        InvalidateVisual();
    }

    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
    {
        base.OnPointerCaptureLost(e);
        _start = null;
        InvalidateVisual();
    }

    public override void Render(DrawingContext context)
    {
        var picture = Picture();
        if (picture.Width <= 0) return;
        context.FillRectangle(Brushes.Black, picture);
        if (Frame is { } frame)
            context.DrawImage(frame, new Rect(frame.Size), picture);
        var fill = new SolidColorBrush(Color.FromArgb(0x55, 0xE5, 0x39, 0x35));
        var pen = new Pen(new SolidColorBrush(Color.FromRgb(0xE5, 0x39, 0x35)), 2);
        foreach (var r in Regions)
            context.DrawRectangle(fill, pen, new Rect(picture.X + r.X * picture.Width, picture.Y + r.Y * picture.Height,
                r.Width * picture.Width, r.Height * picture.Height));
        if (_start is { } start)
            context.DrawRectangle(null, new Pen(Brushes.White, 1, DashStyle.Dash), new Rect(start, _current));
    }
}
