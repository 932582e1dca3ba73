using System.Globalization;

namespace Gallenia.Device.Contracts;

/// <summary>Merged detection interval.</summary>
public sealed record MotionInterval(
    DateTimeOffset Start,
    DateTimeOffset End);

public static class MotionTimeline
{
    /// <summary>Merge overlapping spans, drop empty ones and ones outside [from, to), clamp to that range.</summary>
    public static MotionInterval[] Merge(IEnumerable<MotionInterval> intervals, DateTimeOffset from, DateTimeOffset to)
    {
        var merged = new List<MotionInterval>();
        // Sorting by start is required, because each span is compared only with the last merged
        // one.
        foreach (var interval in intervals.Where(i => i.End > from && i.Start < to && i.End > i.Start).OrderBy(i => i.Start))
        {
            // Clamp to [from, to). With from at 10:00, a 09:50–10:05 span becomes 10:00–10:05.
            var span = new MotionInterval(interval.Start < from ? from : interval.Start, interval.End > to ? to : interval.End);
            // Using >= merges touching spans too, so 10:00–10:05 and 10:05–10:08 become
            // 10:00–10:08. The larger end is kept because a contained span can end earlier.
            if (merged.Count > 0 && merged[^1].End >= span.Start)
                merged[^1] = merged[^1] with { End = merged[^1].End > span.End ? merged[^1].End : span.End };
            else
                merged.Add(span);
        }

        return merged.ToArray();
    }

    /// <summary>`previous=false`: start of the first interval ending after `time`, or `time` itself when it lies inside that interval. `previous=true`: latest interval start more than 1 ms before `time`, so being AT a start selects the prior interval. Null when the requested direction has no further interval.</summary>
    public static DateTimeOffset? Seek(IEnumerable<MotionInterval> intervals, DateTimeOffset time, bool previous = false)
    {
        // Inside an interval this returns time itself. With no interval ending after time, the
        // result is null.
        if (!previous)
            return intervals
                .Where(i => i.End > time)
                .OrderBy(i => i.Start)
                .Select(i => (DateTimeOffset?)(i.Start > time ? i.Start : time))
                .FirstOrDefault();

        return intervals
            .Where(i => i.Start < time.AddMilliseconds(-1))
            .OrderByDescending(i => i.Start)
            .Select(i => (DateTimeOffset?)i.Start)
            .FirstOrDefault();
    }
}

/// <summary>Jalali formatting pinned to Asia/Tehran, with Persian digits.</summary>
public static class AlertClock
{
    /// <summary>
    /// Throws at type initialization if the host lacks this time-zone ID.
    /// </summary>
    public static readonly TimeZoneInfo Tehran = TimeZoneInfo.FindSystemTimeZoneById("Asia/Tehran");

    public static DateTimeOffset Local(DateTimeOffset time) => TimeZoneInfo.ConvertTime(time, Tehran);

    /// <summary>Latin digits → Persian digits (۰۱۲۳۴۵۶۷۸۹); all other characters stay.</summary>
    public static string Digits(string text) => new string(text.Select(c => c is >= '0' and <= '9' ? (char)('۰' + c - '0') : c).ToArray());

    public static string Date(DateTimeOffset time)
    {
        var localTime = Local(time).DateTime;
        var jalali = new PersianCalendar();
        return Digits($"{jalali.GetYear(localTime):0000}/{jalali.GetMonth(localTime):00}/{jalali.GetDayOfMonth(localTime):00}  {localTime:HH:mm:ss}");
    }
}

/// <summary>Native motion status message of one channel.</summary>
public sealed record NativeMotionStatus(
    int Channel,
    string Message);
