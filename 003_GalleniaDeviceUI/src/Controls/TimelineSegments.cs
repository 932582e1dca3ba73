using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Controls;

/// <summary>Timeline shaping helpers: merge adjacent recording segments into continuous timeline
/// bars, and derive the timeline regions a lost range no longer covers. Pure functions — the seek
/// bar and the calendar day view render the same segments.</summary>
public static class TimelineSegments
{
    /// <summary>Consecutive segments within this gap belong to ONE continuous recording or read:
    /// matroska slices the device cuts every few seconds stitch into one bar, and a size-capped
    /// forensic pass (uniform small chunks with sub-second gaps between them) becomes one bar too
    /// rather than thousands of hairlines. A real recording stop/restart or unplug gap is far longer.</summary>
    public static readonly TimeSpan Tolerance = TimeSpan.FromSeconds(3);

    /// <summary>Merges the segments into the CONTIGUOUS timeline bars: same source, overlapping
    /// (within <paramref name="tolerance"/>), the network flag consistent. Bars are positioned
    /// ABSOLUTELY (Canvas.Left straight from their timestamps), so merging changes nothing
    /// visually — it only coalesces segments the renderer would otherwise draw one by one.</summary>
    public static IReadOnlyList<PlaybackSegment> Coalesce(
        IEnumerable<PlaybackSegment> segments, TimeSpan? tolerance = null)
    {
        TimeSpan tol = tolerance ?? Tolerance;
        var merged = new List<PlaybackSegment>();
        // Zero-length and inverted segments are dropped before grouping.
        foreach (var group in segments.Where(s => s.End > s.Start)
            .GroupBy(s => (s.Source, s.NetworkDisk)))
        {
            PlaybackSegment? current = null;
            foreach (var seg in group.OrderBy(s => s.Start))
            {
                // The tolerance bound is inclusive, so overlapping segments always join the open
                // bar.
                if (current is not null && seg.Start <= current.End + tol)
                {
                    // Extend the open bar; real data beats skipped seconds, so bytes add.
                    current = current with
                    {
                        End = seg.End > current.End ? seg.End : current.End,
                        Bytes = current.Bytes + seg.Bytes,
                    };
                }
                else
                {
                    if (current is not null) merged.Add(current);
                    current = seg;
                }
            }
            if (current is not null) merged.Add(current);
        }
        // The ordinal source tie-break keeps the order stable when bars share a start.
        return [.. merged.OrderBy(s => s.Start).ThenBy(s => s.Source, StringComparer.Ordinal)];
    }

    /// <summary>The parts of the lost ranges that NO coalesced recording segment covers — the
    /// forensic question: which times had a cut on the wire, then filled in by the pass? A
    /// bounded read covers a real bite if EITHER the device or a passing screen has recorded it.
    /// What remains is the pass still to do (a cluster the engine could not fill, or a step the
    /// pass has not reached yet).</summary>
    public static LostStorageRange[] Uncovered(
        IEnumerable<LostStorageRange> lost, IEnumerable<PlaybackSegment> recorded,
        TimeSpan? tolerance = null)
    {
        TimeSpan tol = tolerance ?? Tolerance;
        IReadOnlyList<PlaybackSegment> cover = Coalesce(
            recorded.Select(s => s with { Source = "x" }), tol);
        var open = new List<LostStorageRange>();
        foreach (LostStorageRange range in lost)
        {
            DateTimeOffset cursor = range.Start;
            foreach (PlaybackSegment seg in cover.Where(s =>
                s.End > range.Start && s.Start < range.End))
            {
                // Gaps no longer than the tolerance are not reported, which matches the merge
                // rule.
                if (seg.Start - cursor > tol) open.Add(range with { Start = cursor, End = seg.Start });
                // The cursor only moves forward, so an overlapping or nested cover bar never
                // reopens time that is already covered. This relies on cover being sorted by
                // start.
                if (seg.End > cursor) cursor = seg.End;
            }
            // The tail after the last cover bar stays open. For example, a range 10:00–10:10 with
            // cover 10:02–10:05 yields 10:00–10:02 and 10:05–10:10.
            if (range.End - cursor > tol) open.Add(range with { Start = cursor });
        }
        return [.. open.OrderBy(r => r.Start)];
    }
}
