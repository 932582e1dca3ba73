/*
 * Defines the allowed live-view tile counts and the grid shape for a count. Counts holds 1, 4, 9
 * and 16, then multiples of 8 from 24 to 200; a count of 0 is also accepted as a layout.
 */
namespace Gallenia.Device.Contracts;

public static class LiveGridLayouts
{
    public static IReadOnlyList<int> Counts { get; } = Array.AsReadOnly(
        new[] { 1, 4, 9, 16 }.Concat(Enumerable.Range(3, 23).Select(rows => rows * 8)).ToArray());

    public static IReadOnlyList<int> QuickCounts { get; } = Array.AsReadOnly(new[] { 1, 4, 9, 16, 24 });

    public static IReadOnlyList<int> DenseCounts { get; } = Array.AsReadOnly(Counts.Where(count => count > 24).ToArray());

    public static bool IsPreset(int count) => Counts.Contains(count);

    public static bool IsSupportedLayout(int count) => count == 0 || IsPreset(count);

    public static (int Columns, int Rows) Shape(int count)
    {
        if (count <= 1) return (1, 1);
        // Near-square grid: 24 gives ceil(4.9)=5 columns and (24+4)/5=5 rows, while 0 and 1 give a
        // single cell.
        var columns = (int)Math.Ceiling(Math.Sqrt(count));
        return (columns, (count + columns - 1) / columns);
    }
}
