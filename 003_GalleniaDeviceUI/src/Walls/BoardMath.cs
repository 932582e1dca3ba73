using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Walls;

/// <summary>The slot arithmetic behind a board's grid: shape, pages, rectangles. Static and
/// pure — everything the wall renders is derived from these.</summary>
public static class BoardMath
{
    /// <summary>The largest grid side an operator's own size may take.</summary>
    public const int MaxSide = 16;

    /// <summary>Shape resolution order: the saved view's own size, then the board's recorded sizes
    /// (the split/merge that CreateCustomSplit made), then the layout preset, then an automatic
    /// near-square. Returns (columns, rows, maximum tiles per page).</summary>
    public static (int Columns, int Rows, int Max) Shape(WallBoard board, int cameraCount)
    {
        // A saved view is what the operator laid out: its own counts decide the grid, not a
        // square of whatever preset was picked before.
        if (board.Named is { } named)
        {
            // A saved view's per-page count is its maximum even if the preset shape holds more
            // cells.
            var (named_columns, named_rows) = LiveGridLayouts.Shape(named.TilesPerPage);
            return (named_columns, named_rows, named.TilesPerPage);
        }
        // The Split-N merges resized the grid the operator asked for; the sidecar kept the sizes,
        // so relaunching into the same board brings the same shape back. A big tile inside the
        // sizes takes its cells out of circulation.
        if (board.Columns > 0 && board.Rows > 0)
        {
            // The per-page maximum counts the big tile as one. For example, 4×4 with big 2 gives
            // 16 − 4 + 1 = 13 tiles.
            return (board.Columns, board.Rows, TileCount(board.Columns, board.Rows, board.Big));
        }

        if (board.Layout > 0)
        {
            var (columns, rows) = LiveGridLayouts.Shape(board.Layout);
            return (columns, rows, board.Layout);
        }

        // No saved view, recorded size or preset: 1 camera or none gives 1×1, 2–4 give 2×2, 5–9
        // give 3×3, and anything more gives 4×4, so 20 cameras page at 16.
        var side = cameraCount is <= 1 ? 1 : cameraCount <= 4 ? 2 : cameraCount <= 9 ? 3 : 4;
        return (side, side, side * side);
    }

    /// <summary>The saved view's fixed membership in its own order: recorder order is
    /// the config's edit window, not the view's shape, so a view's grid must not depend on it.
    /// Views without one keep the live order.</summary>
    public static IReadOnlyList<Guid> Ordered(
        WallBoard board,
        IReadOnlyList<Guid> camerasByChannel,
        IReadOnlySet<Guid>? known = null)
    {
        if (board.Named is not { } named)
        {
            return camerasByChannel;
        }

        // A caller's known set is reused, so repeated page calls need not rebuild it.
        known ??= camerasByChannel.ToHashSet();
        // Keeps the view's own order and drops ids the recorder no longer lists, so removed
        // cameras leave no gap.
        return [.. named.CameraIds.Where(known.Contains)];
    }

    /// <summary>How many grid slots the board defines: at least the camera count, and beyond it
    /// through the highest non-empty assigned slot — on every page, so a camera moved to slot 12
    /// of an 8-page lands on page 2 instead of being clamped onto page 1. The unplaced cameras
    /// append after this range; an explicit empty slot stays empty.</summary>
    public static int SlotCount(WallBoard board, IReadOnlyList<Guid> ordered)
        => Math.Max(ordered.Count, board.Slots
            .Where(slot => slot.Value != Guid.Empty)
            .Select(slot => slot.Key + 1)
            .DefaultIfEmpty(0)
            .Max());

    /// <summary>The camera a slot displays. An assigned slot wins even if its own camera is
    /// offline; positions without an assignment take the live arrangement in order, without
    /// taking a camera another slot explicitly owns. <c>null</c> = the slot is empty.</summary>
    public static Guid? SlotCamera(WallBoard board, IReadOnlyList<Guid> ordered, IReadOnlySet<Guid> known, int index)
    {
        if (board.Slots.TryGetValue(index, out var assigned))
        {
            // An assigned camera missing from the known set leaves the slot empty; it never falls
            // back to the live order.
            return known.Contains(assigned) ? assigned : null;
        }

        if (index < 0 || index >= ordered.Count)
        {
            return null;
        }

        var camera = ordered[index];
        // A camera owned by another slot, or hidden, leaves this position empty. Later cameras do
        // not shift up to fill it.
        return !board.Slots.ContainsValue(camera) && !board.Hidden.Contains(camera)
            ? camera
            : null;
    }

    /// <summary>Page count from the arrangement the wall will show: at least one.</summary>
    public static int PageCount(WallBoard board, IReadOnlyList<Guid> camerasByChannel, IReadOnlySet<Guid>? known = null)
    {
        var pages = Ordered(board, camerasByChannel, known);
        // Ceiling division: 13 slots at 9 per page gives (13 + 8) / 9 = 2 pages. No slots still
        // gives one page.
        return Math.Max(1, (SlotCount(board, pages) + Shape(board, camerasByChannel.Count).Max - 1) / Shape(board, camerasByChannel.Count).Max);
    }

    /// <summary>The cameras on one page, slot by slot — <c>null</c> entries are empty slots.</summary>
    public static Guid?[] Page(WallBoard board, IReadOnlyList<Guid> camerasByChannel, int page, IReadOnlySet<Guid>? known = null)
    {
        known ??= camerasByChannel.ToHashSet();
        var pages = Ordered(board, camerasByChannel, known);
        var shape = Shape(board, camerasByChannel.Count);
        var capacity = shape.Max;
        var tiles = new Guid?[capacity];
        for (var i = 0; i < capacity; i++)
        {
            // A page past the last one comes back as all empty slots.
            tiles[i] = SlotCamera(board, pages, known, page * capacity + i);
        }

        return tiles;
    }

    /// <summary>
    /// Tile rects for one page: the grid's 16:9 cells, or — with a big tile — one big tile
    /// first, then every cell it doesn't cover, in order.
    /// </summary>
    public static (int X, int Y, int Width, int Height)[] Rects(int width, int height, int columns, int rows, int count, int big = 0, bool rightToLeft = false)
    {
        // A big tile that fails BigFits silently falls back to the uniform grid.
        var rects = big > 0 && BigFits(columns, rows, big)
            ? BigRects(width, height, columns, rows, count, big)
            : UniformRects(width, height, columns, rows, count);

        // The body is an LTR canvas that inherited RTL from the shell, so rect x is
        // measured from the screen's right. The vertical axis is untouched.
        if (rightToLeft)
        {
            for (var i = 0; i < rects.Length; i++)
            {
                // Mirrored per rect. On 1920 px, a tile at X 0 with width 480 moves to X 1440.
                rects[i].X = width - rects[i].X - rects[i].Width;
            }
        }

        return rects;
    }

    /// <summary>A big tile has to leave room for other cells: at least two cells a side, within
    /// the grid, and smaller than the whole grid. Past that bound the board reverts to uniform.</summary>
    public static bool BigFits(int columns, int rows, int big)
        => big >= 2 && big <= columns && big <= rows && big * big < columns * rows;

    /// <summary>Tiles a grid shows with one big tile: every cell outside the big square, plus
    /// the big tile itself.</summary>
    public static int TileCount(int columns, int rows, int big)
        => BigFits(columns, rows, big) ? columns * rows - big * big + 1 : columns * rows;

    /// <summary>One big tile first, at the top-left, covering big × big cells — then every cell
    /// it doesn't cover, in order. Sized in even pixels like the uniform grid.</summary>
    private static (int X, int Y, int Width, int Height)[] BigRects(int width, int height, int columns, int rows, int count, int big)
    {
        // The cell is the smaller of column width and row height converted to 16:9. On 1920×1080
        // at 4×4, both give 480, so the tile is 480×270.
        var cellW = (int)Math.Min(width / (double)columns, height / (double)rows * 16d / 9d);
        var tileW = Math.Max(2, cellW & ~1);
        var tileH = Math.Max(2, (int)(tileW * 9d / 16d) & ~1);
        // The whole grid is centered, and the big tile shares its top-left origin.
        var left = (width - tileW * columns) / 2;
        var top = (height - tileH * rows) / 2;
        var rects = new (int X, int Y, int Width, int Height)[count];
        if (count > 0)
        {
            rects[0] = (left, top, tileW * big, tileH * big);
        }

        // Output index starts at 1 because index 0 is the big tile. Cells inside the top-left
        // big×big square are skipped. A count above TileCount leaves the extra rects at zero.
        for (int shown = 1, row = 0; row < rows && shown < count; row++)
        {
            for (var column = 0; column < columns && shown < count; column++)
            {
                if (row < big && column < big)
                {
                    continue;
                }

                rects[shown++] = (left + column * tileW, top + row * tileH, tileW, tileH);
            }
        }

        return rects;
    }

    /// <summary>
    /// Rectangles for a uniform grid over (width, height). 16:9 inside whatever space exists —
    /// cameras are 16:9 and stretching them is wrong; even dimensions for the decoder. A short
    /// last row is centered.
    /// </summary>
    private static (int X, int Y, int Width, int Height)[] UniformRects(int width, int height, int columns, int rows, int count)
    {
        // Guards the divisions below against a zero or negative grid side.
        columns = Math.Max(1, columns);
        rows = Math.Max(1, rows);
        var gridW = (int)Math.Min(width / (double)columns, height / (double)rows * 16d / 9d);
        var tileW = Math.Max(2, gridW & ~1);
        var tileH = Math.Max(2, (int)(tileW * 9d / 16d) & ~1);
        var top = (height - tileH * rows) / 2;
        var rects = new (int X, int Y, int Width, int Height)[count];
        for (var i = 0; i < count; i++)
        {
            var row = i / columns;
            // Only the last row can be short. With 4 columns and 6 tiles, row 1 shows 2 tiles,
            // centered at (width − 2·tileW) / 2.
            var shown = Math.Min(columns, count - (row * columns));
            var left = (width - shown * tileW) / 2;
            rects[i] = (left + (i % columns * tileW), top + (row * tileH), tileW, tileH);
        }

        return rects;
    }
}
