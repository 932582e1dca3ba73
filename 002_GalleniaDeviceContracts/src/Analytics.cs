/*
 * Immutable records for face enrollment and attendance: people with face samples, requests to
 * create a person or enroll a face from an event, and per-person attendance rows.
 */
using System;
using System.Collections.Generic;

namespace Gallenia.Device.Contracts
{
    // ── FACE ENROLLMENT / ATTENDANCE (Devam Takibi) ─────────────────────────

    public sealed record AnalyticsFaceSample(
        string Id,
        string SourceEventId);

    public sealed record AnalyticsPerson(
        string Id,
        string Name,
        string Group,
        string Code,
        DateTimeOffset CreatedAt,
        bool Enabled,
        IReadOnlyList<AnalyticsFaceSample> Samples);

    /// <summary>
    /// Omitting Code leaves it null, and omitting Enabled leaves it true.
    /// </summary>
    public sealed record AnalyticsPersonRequest(
        string Name,
        string Group,
        string? Code = null,
        bool Enabled = true);

    /// <summary>
    /// Enrollment carries only the event id to take the face from.
    /// </summary>
    public sealed record AnalyticsEnrollRequest(string EventId);

    /// <summary>
    /// The seen times, channel and crop event id are nullable, and are kept apart from the Present
    /// flag.
    /// </summary>
    public sealed record AttendanceRow(
        string PersonId,
        string Name,
        string Group,
        bool Present,
        DateTimeOffset? FirstSeen,
        DateTimeOffset? LastSeen,
        int? Channel,
        string? CropEventId);
}
