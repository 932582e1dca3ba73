/*
 * Draws a small grid icon by splitting the control's bounds into Columns x Rows filled cells with
 * fixed gaps between them, optionally merging the top-left Big x Big cells into one square. Any
 * change to the counts, to Big or to the inherited foreground brush triggers a redraw.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Media;
namespace Gallenia.Device.UI.Controls;

// A miniature grid glyph: an optional big cell plus small cells filling a Columns x Rows array, everything left-to-right.
public sealed class GridGlyph : Control
{

public static readonly StyledProperty<int> ColumnsProperty =
 AvaloniaProperty.Register<GridGlyph, int>(nameof(Columns), 2);

public static readonly StyledProperty<int> RowsProperty =
 AvaloniaProperty.Register<GridGlyph, int>(nameof(Rows), 2);

public static readonly StyledProperty<int> BigProperty =
 AvaloniaProperty.Register<GridGlyph, int>(nameof(Big));

public int Columns
{
 get => GetValue(ColumnsProperty);
 set => SetValue(ColumnsProperty, value);
}

public int Rows
{
 get => GetValue(RowsProperty);
 set => SetValue(RowsProperty, value);
}

// >= 2 draws one Big x Big cell in the top-left corner when it fits the grid; 0 keeps every cell uniform.
public int Big
{
 get => GetValue(BigProperty);
 set => SetValue(BigProperty, value);
}

static GridGlyph()
{
 AffectsRender<GridGlyph>(ColumnsProperty, RowsProperty, BigProperty, TextElement.ForegroundProperty);
}

public GridGlyph()
{
 // Fixed left-to-right so that a right-to-left parent does not mirror the glyph.
 FlowDirection = FlowDirection.LeftToRight;
 IsHitTestVisible = false;
}

protected override Size MeasureOverride(Size availableSize)
 => new(double.IsNaN(Width) ? 26 : Width, double.IsNaN(Height) ? 16 : Height);

public override void Render(DrawingContext context)
{
 // Counts below 1 are clamped to 1, so the cell-size divisions never use zero or a negative count.
 var columns = Math.Max(1, Columns);
 var rows = Math.Max(1, Rows);
 var brush = TextElement.GetForeground(this) ?? Brushes.Gray;
 var gap = 1.5;
 // Example: a width of 26 with 2 columns gives (26 - 1.5) / 2 = 12.25 per cell.
 var cellWidth = (Bounds.Width - gap * (columns - 1)) / columns;
 var cellHeight = (Bounds.Height - gap * (rows - 1)) / rows;
 // When the bounds are too small to hold the gaps, nothing is drawn.
 if (cellWidth <= 0 || cellHeight <= 0)
 {
  return;
 }
 // Big is used only if it is between 2 and the smaller of the two counts. For example, Big 3 on a
 // 2 x 2 grid becomes 0 and every cell stays uniform.
 var big = Big is >= 2 and var size && size <= columns && size <= rows ? size : 0;
 if (big > 0)
 {
  // The merged square spans big cells plus the big - 1 gaps inside them. With 12.25-wide cells and
  // big 2, it is 2 * 12.25 + 1.5 = 26 wide.
  context.FillRectangle(brush, new Rect(0, 0, big * cellWidth + (big - 1) * gap, big * cellHeight + (big - 1) * gap));
 }
 for (var row = 0; row < rows; row++)
 {
  for (var column = 0; column < columns; column++)
  {
   // This skips the cells the merged square already covers. When big is 0, the test is always
   // true.
   if (row >= big || column >= big)
   {
    context.FillRectangle(brush, new Rect(column * (cellWidth + gap), row * (cellHeight + gap), cellWidth, cellHeight));
   }
  }
 }
}
}
