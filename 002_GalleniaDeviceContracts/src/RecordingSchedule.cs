using System.Text.Json.Nodes;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Continuous / motion / weekly window retention policy, defined once for the camera and the
/// recorder. 168 slots per camera: index = (dayIndex*24 + hour), dayIndex 0 = Saturday;
/// '0' off, '1' continuous, '2' motion-only.
/// </summary>
public static class RecordingSchedule
{
    public const string Continuous = "continuous";
    public const string Motion = "motion";
    public const string Scheduled = "schedule";

    public const int Days = 7, Hours = 24, Length = Days * Hours;

    /// <summary>Padding applied before and after a motion window.</summary>
    public static readonly TimeSpan PreRoll = TimeSpan.FromSeconds(10), PostRoll = TimeSpan.FromSeconds(15);

    /// <summary>
    /// The policy is fail-open (continuous) whenever the schedule is missing or unparseable, so a
    /// schema mistake can never silently delete footage.
    /// </summary>
    public static readonly CameraRecordingPolicy Default = new(Continuous, null, null);

    /// <summary>Max retention window (days); out-of-range values are clamped by the reader.</summary>
    public const int MaxRetentionDays = 3650;

    public const int MotionSegmentSeconds = 60;

    /// <summary>
    /// Shifts DayOfWeek so Saturday is 0: Saturday (6) gives (6+1)%7 = 0, Sunday gives 1, Friday
    /// (5) gives 6.
    /// </summary>
    public static int DayIndex(DayOfWeek day) => ((int)day + 1) % Days;

    /// <summary>A full-week schedule with every slot set to the given slot.</summary>
    public static string Fill(RecordingSlot slot) => new(Code(slot), Length);

    /// <summary>
    /// Round-trips with Slot only while RecordingSlot's numeric values are 0, 1 and 2 for Off,
    /// Continuous and Motion.
    /// </summary>
    public static char Code(RecordingSlot slot) => (char)('0' + (int)slot);
    /// <summary>
    /// Any character other than '1' or '2' reads as Off.
    /// </summary>
    public static RecordingSlot Slot(char code) => code switch { '1' => RecordingSlot.Continuous, '2' => RecordingSlot.Motion, _ => RecordingSlot.Off };
    public static bool ValidSchedule(string schedule) => schedule is { Length: RecordingSchedule.Length } && schedule.All(static c => c is '0' or '1' or '2');
    /// <summary>
    /// A null policy, an unknown mode or an invalid schedule all fall back to Continuous. Example
    /// slot index: Monday 14:00 is 2*24+14 = 62.
    /// </summary>
    public static RecordingSlot SlotAt(CameraRecordingPolicy policy, DateTime local) => policy?.Mode switch
    {
        Motion => RecordingSlot.Motion,
        Scheduled when ValidSchedule(policy.Schedule) => Slot(policy.Schedule[DayIndex(local.DayOfWeek) * 24 + local.Hour]),
        _ => RecordingSlot.Continuous,
    };
    /// <summary>
    /// An invalid schedule counts as no motion use, matching SlotAt's continuous fallback.
    /// </summary>
    public static bool UsesMotion(CameraRecordingPolicy policy) => policy?.Mode switch
    {
        Motion => true,
        Scheduled when ValidSchedule(policy.Schedule) => policy.Schedule.Contains('2'),
        _ => false,
    };

    /// <summary>Validate and canonicalize a policy.</summary>
    public static CameraRecordingPolicy Normalize(CameraRecordingPolicy policy)
    {
        // Unlike Read, this accepts any case and surrounding spaces.
        var mode = (policy.Mode ?? Continuous).Trim().ToLowerInvariant();
        if (mode is not (Continuous or Motion or Scheduled))
            throw new ArgumentException("نوع سیاست ضبط معتبر نیست.");
        // An empty schedule counts as none. A valid schedule is kept even when the mode is not
        // Scheduled.
        var schedule = string.IsNullOrEmpty(policy.Schedule) ? null : policy.Schedule;
        if (schedule is not null && !ValidSchedule(schedule))
            throw new ArgumentException("جدول زمان\u200Cبندی ضبط معتبر نیست.");
        if (mode == Scheduled && schedule is null)
            throw new ArgumentException("برای ضبط زمان\u200Cبندی\u200Cشده جدول هفته را مشخص کنید.");
        // Zero or negative retention means unset. Above the maximum this throws, while Read clamps
        // instead.
        var retention = policy.RetentionDays is > 0 and var d ? d : (int?)null;
        if (retention is > MaxRetentionDays) throw new ArgumentException("مدت نگهداری حداکثر ۳۶۵۰ روز است.");
        return new CameraRecordingPolicy(mode, schedule, retention);
    }

    /// <summary>Extract a policy from a camera row JSON node. Defaults for missing or invalid fields.</summary>
    public static CameraRecordingPolicy Read(JsonNode row)
    {
        static string Str(JsonNode n, string k) => n?[k] is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;
        var mode = Str(row, "recordingMode") switch { Motion => Motion, Scheduled => Scheduled, _ => Continuous };
        var schedule = Str(row, "recordingSchedule") is { } s2 && ValidSchedule(s2) ? s2 : null;
        if (mode == Scheduled && schedule is null) mode = Continuous; // incomplete schedule falls back to continuous
        // Clamps, so 5000 becomes 3650. A non-integer or a value of 0 or below becomes null.
        var retention = row?["retentionDays"] as JsonValue is { } rd && rd.TryGetValue<int>(out var ri) && ri > 0 ? Math.Min(ri, MaxRetentionDays) : (int?)null;
        return new CameraRecordingPolicy(mode, schedule, retention);
    }

    /// <summary>Merge a policy into a camera row JSON node. Continuous = remove the keys (lean file shape).</summary>
    public static void Apply(System.Text.Json.Nodes.JsonObject row, CameraRecordingPolicy policy)
    {
        // An absent key reads back as Continuous in Read.
        if (policy.Mode == Continuous) row.Remove("recordingMode");
        else row["recordingMode"] = policy.Mode;
        if (policy.Schedule is { } s) row["recordingSchedule"] = s;
        if (policy.RetentionDays is { } d) row["retentionDays"] = d;
        else row.Remove("retentionDays");
    }

    /// <summary>Does a motion window cover this event interval (with pre/post-roll padding)?</summary>
    public static bool KeepForMotion(DateTimeOffset start, DateTimeOffset end, IEnumerable<MotionInterval> motion) =>
        motion.Any(m => m.Start - PreRoll < end && m.End + PostRoll > start);

    /// <summary>Evidence window around an event, for overlapping with motion windows.</summary>
    public static (DateTimeOffset Start, DateTimeOffset End) EvidenceWindow(DateTimeOffset start, DateTimeOffset end) =>
        (start - PostRoll, end + PreRoll);

    /// <summary>
    /// True when the merged recorded coverage spans [from, to] without gaps.
    /// </summary>
    public static bool Covers(IEnumerable<(DateTimeOffset Start, DateTimeOffset End)> coverage, DateTimeOffset from, DateTimeOffset to)
    {
        // Example: [0,5] and [4,10] over [0,10] move the cursor to 5, then to 10, so the span is
        // covered. Empty coverage is covered only when from >= to.
        var cursor = from;
        foreach (var (start, end) in coverage.OrderBy(static c => c.Start))
        {
            // Ranges are sorted by start, so once one starts past the cursor no later one can
            // close the gap. A range starting exactly at the cursor counts as contiguous.
            if (start > cursor) break; // gap before cursor -> not covered past this point
            if (end > cursor) cursor = end;
            if (cursor >= to) return true;
        }
        return cursor >= to;
    }
}

/// <summary>Volume assignment for a camera's recordings.</summary>
public sealed record CameraStorageAssignment(string? VolumeId = null, string[]? FallbackVolumeIds = null)
{
    public Guid? ExpectedCameraId { get; init; }
    public string Target { get; init; } = "local";
    public bool KeepOnDisk { get; init; } = true;
}

/// <summary>One disk in the recording storage inventory.</summary>
public sealed record RecordingDisk(string VolumeId, string Model, string Serial, long Size, long Free, bool Healthy, string? Reason = null)
{
    public string? DeviceSerial { get; init; }
}

/// <summary>A recorded time range for one camera.</summary>
public sealed record StorageRange(Guid CameraId, DateTimeOffset Start, DateTimeOffset End);

/// <summary>
/// Move of a camera's recordings from one volume to another.
/// </summary>
public sealed record StorageMove(Guid CameraId, string FromVolumeId, string ToVolumeId, DateTimeOffset At, DateTimeOffset? ResumedAt = null)
{
    public RecordingDisk? ToDisk { get; init; }
    public DateTimeOffset? EndedAt { get; init; }
}
