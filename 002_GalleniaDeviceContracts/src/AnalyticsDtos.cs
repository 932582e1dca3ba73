/*
 * Immutable records carry analytics data: support and channel status, detected events with
 * optional frame snapshots and playback clips, enrolled people with face samples, and enrollment
 * and channel requests. They also carry daily attendance rows, hold no behaviour, and gain value
 * equality from being positional records.
 */
using System;
using System.Collections.Generic;

namespace Gallenia.Device.Contracts;

public sealed record AnalyticsStatus(
    bool Supported,
    bool Enabled,
    string State,
    string Message,
    int LicensedChannels,
    IReadOnlyList<int> ActiveChannels,
    IReadOnlyList<int> EnabledChannels,
    int EventCount);

public sealed record AnalyticsFrameEvidence(
    DateTimeOffset FrameTime,
    string ContentType,
    byte[] Bytes);

/// <summary>
/// Snapshot and Error are both nullable and nothing links them, so a consumer must check each one
/// separately.
/// </summary>
public sealed record AnalyticsEventDetail(
    AnalyticsEvent Event,
    AnalyticsFrameEvidence? Snapshot,
    string? Error);

public sealed record AnalyticsEventPlayback(
    int Index,
    string Url,
    DateTimeOffset StartedAt,
    DateTimeOffset EndedAt);

public sealed record AnalyticsFaceSample(
    Guid? Id,
    string? Path,
    DateTimeOffset CapturedAt,
    string ContentType);

/// <summary>
/// FaceCount is a plain int while Faces is nullable, so the count can be present even when the
/// sample list is left out.
/// </summary>
public sealed record AnalyticsPerson(
    string Id,
    string Name,
    string Group,
    string? EmployeeCode,
    bool Enabled,
    int FaceCount,
    IReadOnlyList<AnalyticsFaceSample>? Faces,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt);

/// <summary>
/// Only Name and Group are required; an omitted Code is null and Enabled defaults to true.
/// </summary>
public sealed record AnalyticsPersonRequest(
    string Name,
    string Group,
    string? Code = null,
    bool Enabled = true);

public sealed record AnalyticsEnrollRequest(
    string PersonId,
    int Channel);

public sealed record AttendanceRow(
    DateOnly Date,
    string BranchId,
    string BranchName,
    string PersonName,
    string PersonGroup,
    string? EmployeeCode,
    string? TimeIn,
    string? TimeOut,
    int Sightings,
    string WorkHours);

public sealed record AnalyticsChannelsRequest(IReadOnlyList<int>? Channels);
