/*
 * Lays out camera feeds as a 16:9 grid on a canvas: Shape picks columns and rows, and Cells sizes
 * even-valued cells and centres the grid.
 */
namespace Gallenia.Device.Contracts;

/// <summary>One camera's place in the grid.</summary>
public readonly record struct StreamCell(int X, int Y, int Width, int Height);

public static class StreamLayout
{
    public const int MaxCameras = 9;

    /// <summary>The grid's columns and rows.</summary>
    public static (int Columns, int Rows) Shape(int count, int columns)
    {
        if (count <= 1) return (1, 1);
        var model = (int)Math.Ceiling(Math.Sqrt(count));
        // A requested 1 to 4 columns is kept only if rows stay at most four; otherwise the
        // near-square count applies, e.g. 5 cameras give 3 columns, 2 rows.
        columns = columns >= 1 && columns <= 4 && (count + columns - 1) / columns <= 4 ? columns : model;
        return (columns, (count + columns - 1) / columns);
    }

    /// <summary>Every cell, in input order, each 16:9 and centred on a canvas of the given size.</summary>
    public static StreamCell[] Cells(int count, int columns, int width, int height)
    {
        var (cols, rows) = Shape(count, columns);
        var cellWidth = width / cols;
        var cellHeight = cellWidth * 9 / 16;
        // If the width-led cells would overflow the canvas height, height leads instead.
        if (cellHeight * rows > height)
        {
            cellHeight = height / rows;
            cellWidth = cellHeight * 16 / 9;
        }

        // Clearing the low bit rounds sizes and origins down to even values.
        cellWidth &= ~1;
        cellHeight &= ~1;
        var originX = (width - cellWidth * cols) / 2 & ~1;
        var originY = (height - cellHeight * rows) / 2 & ~1;

        var cells = new StreamCell[count];
        for (var i = 0; i < count; i++)
        {
            var row = i / cols;
            var inRow = Math.Min(cols, count - row * cols);
            // A short last row is centred: 5 cells 640 wide in 3 columns start the second row 320
            // further right.
            var offset = (cols - inRow) * cellWidth / 2 & ~1;
            cells[i] = new StreamCell(originX + offset + i % cols * cellWidth, originY + row * cellHeight, cellWidth, cellHeight);
        }

        return cells;
    }
}
