namespace Gallenia.Device.UI.Controls;

using Avalonia;
using Avalonia.Controls;

/// <summary>
/// Lays its children out as equal-width tiles: as many columns as fit at least
/// <see cref="MinTileWidth"/>, at most <see cref="MaxColumns"/>; each row is as tall as its tallest tile.
/// </summary>
public sealed class TileGrid : Panel
{
    public static readonly StyledProperty<double> MinTileWidthProperty =
        AvaloniaProperty.Register<TileGrid, double>(nameof(MinTileWidth), 220d);

    public static readonly StyledProperty<int> MaxColumnsProperty =
        AvaloniaProperty.Register<TileGrid, int>(nameof(MaxColumns), 4);

    public static readonly StyledProperty<double> SpacingProperty =
        AvaloniaProperty.Register<TileGrid, double>(nameof(Spacing), 12d);

    static TileGrid()
    {
        AffectsMeasure<TileGrid>(MinTileWidthProperty, MaxColumnsProperty, SpacingProperty);
    }

    public double MinTileWidth
    {
        get => GetValue(MinTileWidthProperty);
        set => SetValue(MinTileWidthProperty, value);
    }

    public int MaxColumns
    {
        get => GetValue(MaxColumnsProperty);
        set => SetValue(MaxColumnsProperty, value);
    }

    public double Spacing
    {
        get => GetValue(SpacingProperty);
        set => SetValue(SpacingProperty, value);
    }

    private int Columns(double width) =>
        double.IsInfinity(width) ? Math.Max(1, MaxColumns)
            : Math.Clamp((int)((width + Spacing) / (MinTileWidth + Spacing)), 1, Math.Max(1, MaxColumns));

    private double TileWidth(double width, int columns) =>
        double.IsInfinity(width) ? MinTileWidth : Math.Max(0, (width - Spacing * (columns - 1)) / columns);

    protected override Size MeasureOverride(Size availableSize)
    {
        int columns = Columns(availableSize.Width);
        double tile = TileWidth(availableSize.Width, columns), height = 0, row = 0;
        int index = 0;
        foreach (var child in Children)
        {
            if (!child.IsVisible) continue;
            child.Measure(new Size(tile, double.PositiveInfinity));
            row = Math.Max(row, child.DesiredSize.Height);
            if (++index % columns == 0) { height += row + Spacing; row = 0; }
        }
        if (index % columns != 0) height += row; else if (index > 0) height -= Spacing;
        int used = Math.Min(index, columns);
        return new Size(used == 0 ? 0 : tile * used + Spacing * (used - 1), height);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        int columns = Columns(finalSize.Width);
        double tile = TileWidth(finalSize.Width, columns), y = 0;
        var visible = Children.Where(c => c.IsVisible).ToList();
        for (int start = 0; start < visible.Count; start += columns)
        {
            var line = visible.Skip(start).Take(columns).ToList();
            double row = line.Max(c => c.DesiredSize.Height);
            for (int i = 0; i < line.Count; i++)
                line[i].Arrange(new Rect(i * (tile + Spacing), y, tile, row));
            y += row + Spacing;
        }
        return finalSize;
    }
}
