namespace Gallenia.Device.Contracts;

/// <summary>
/// Recording statistics for one channel: how much disk is consumed (Bytes), the recorded span
/// (oldest → newest), the stream's codec, resolution and bitrate, and whether the channel is recording.
/// </summary>
public sealed record CameraRecordingStats(
    int Channel,
    long Bytes,
    double RecordedHours,
    int RecordedDays,
    DateTimeOffset? Oldest,
    DateTimeOffset? Newest,
    string? Codec,
    string? Resolution,
    double? BitrateKbps,
    bool Recording);

/// <summary>Analytics service state: whether the license is present, whether the host is running, the configured channels and the cap.</summary>
public sealed record AnalyticsStatus(
    bool Licensed,
    bool Running,
    string State,
    string Message,
    int MaxChannels,
    IReadOnlyList<int> EnabledChannels,
    IReadOnlyList<int>? AttendanceChannels = null,
    int RetentionDays = 0);

/// <summary>
/// The single Enabled flag applies to every channel in Channels. AttendanceChannels is optional and
/// stays null when the caller omits it.
/// </summary>
public sealed record AnalyticsChannelsRequest(IReadOnlyList<int> Channels, bool Enabled, IReadOnlyList<int>? AttendanceChannels = null);

/// <summary>
/// Retention is 0 when unlimited; otherwise a positive day count (capped at 100 years).
/// </summary>
public static class AnalyticsRetention
{
    /// <summary>100 years — generous, but bounds the retention cutoff.</summary>
    public const int MaxDays = 36500;

    /// <summary>
    /// Upper bound for an events query window, in hours (100 years) — counterpart of <see cref="MaxDays"/>.
    /// </summary>
    public const int MaxQueryHours = 876_000; // 36500 * 24

    /// <summary>
    /// days ≤ 0 → 0 (unlimited); otherwise the value capped at <see cref="MaxDays"/>. null is likewise
    /// treated as unlimited.
    /// </summary>
    public static int Normalize(int? days) =>
        days is null or <= 0 ? 0 : Math.Min(days.Value, MaxDays);
}

/// <summary>
/// One event from the analytics ledger, enriched with the recognised person (null for anonymous)
/// and the camera it came from.
/// </summary>
public sealed record AnalyticsEvent(
    string Id,
    int Channel,
    string Kind,
    DateTimeOffset Time,
    double Confidence,
    string Text,
    string? PersonId = null,
    string? PersonName = null)
{
    /// <summary>
    /// Declared outside the positional parameters, so the constructor and Deconstruct do not carry
    /// it; set it with an object initializer or a with-expression, or it stays default(Guid).
    /// Record equality still compares it.
    /// </summary>
    public Guid CameraId { get; init; }
}
