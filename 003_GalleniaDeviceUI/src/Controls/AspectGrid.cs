using Avalonia;
using Avalonia.Controls;
using Gallenia.Device.UI.Walls;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// Lays tiles out as the wall does (BoardMath): 16:9 cells in Columns × Rows, optionally one
/// Big × Big tile first. Adaptive lets the cells take the whole space instead of keeping 16:9.
/// </summary>
public sealed class AspectGrid : Panel
{
    public static readonly StyledProperty<int> ColumnsProperty =
        AvaloniaProperty.Register<AspectGrid, int>(nameof(Columns), 2);
    public static readonly StyledProperty<int> RowsProperty =
        AvaloniaProperty.Register<AspectGrid, int>(nameof(Rows));
    public static readonly StyledProperty<int> BigProperty =
        AvaloniaProperty.Register<AspectGrid, int>(nameof(Big));
    public static readonly StyledProperty<bool> AdaptiveProperty =
        AvaloniaProperty.Register<AspectGrid, bool>(nameof(Adaptive));

    public int Columns { get => GetValue(ColumnsProperty); set => SetValue(ColumnsProperty, value); }
    public int Rows { get => GetValue(RowsProperty); set => SetValue(RowsProperty, value); }
    public int Big { get => GetValue(BigProperty); set => SetValue(BigProperty, value); }
    public bool Adaptive { get => GetValue(AdaptiveProperty); set => SetValue(AdaptiveProperty, value); }

    static AspectGrid() => AffectsMeasure<AspectGrid>(ColumnsProperty, RowsProperty, BigProperty, AdaptiveProperty);

    private (int X, int Y, int Width, int Height)[] Layout(Size size)
    {
        var columns = Math.Max(1, Columns);
        var count = Children.Count;
        var rows = Rows > 0 ? Rows : Math.Max(1, (count + columns - 1) / columns);
        var width = double.IsFinite(size.Width) ? (int)size.Width : 1920;
        var height = double.IsFinite(size.Height) ? (int)size.Height : width * 9 / 16;
        if (!Adaptive)
            return BoardMath.Rects(width, height, columns, rows, count, Big);
        // Adaptive: every cell takes an equal share of the space.
        var rects = new (int X, int Y, int Width, int Height)[count];
        var cellW = width / columns;
        var cellH = height / rows;
        for (var i = 0; i < count; i++)
        {
            rects[i] = (i % columns * cellW, i / columns * cellH, cellW, cellH);
        }
        return rects;
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        var rects = Layout(availableSize);
        for (var i = 0; i < Children.Count; i++)
            Children[i].Measure(new Size(rects[i].Width, rects[i].Height));
        return new Size(double.IsFinite(availableSize.Width) ? availableSize.Width : 0,
            double.IsFinite(availableSize.Height) ? availableSize.Height : 0);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        // Right-to-left is mirrored by Avalonia itself, so the rects stay left-to-right.
        var rects = Layout(finalSize);
        for (var i = 0; i < Children.Count; i++)
            Children[i].Arrange(new Rect(rects[i].X, rects[i].Y, rects[i].Width, rects[i].Height));
        return finalSize;
    }
}
