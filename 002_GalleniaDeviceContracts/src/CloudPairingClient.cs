/*
 * Immutable records describe cloud state: owner sign-in, the subscription plan with per-camera
 * disk use, the upload queue with its spool entries, bandwidth-based retention recommendations,
 * and recording segments. Several records end in optional parameters with defaults, so callers can
 * build them from the leading arguments alone.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Only Authenticated is required; the other fields default to an unlinked owner with an empty
/// Method and no sign-in time.
/// </summary>
public sealed record CloudOwner(
    bool Authenticated,
    string? VenueSlug = null,
    bool Linked = false,
    string Method = "",
    DateTimeOffset? SignedInAt = null,
    bool Recovering = false);

public sealed record CloudAccountLoginRequest(string Email, string Password);

/// <summary>
/// RetentionCovered defaults to true, so a plan built without that argument reads as covering
/// retention.
/// </summary>
public sealed record CloudPlan(
    bool HasSubscription,
    string? Plan,
    long UsedBytes,
    long LimitBytes,
    IReadOnlyList<CloudCameraUsage> CameraDisk,
    bool ManualProvisioning,
    bool RetentionCovered = true,
    string? PlanSlug = null);

public sealed record CloudCameraUsage(
    Guid CameraId,
    string Name,
    int RetentionDays,
    int CloudRetentionDays,
    long UsedBytes,
    bool MelbeliaVideo,
    bool MelbeliaMotion,
    bool KindIsCloudManaged,
    decimal? UnmirroredFraction = null,
    long PendingBytes = 0,
    string? QueueHealth = null,
    string? DisplayStatus = null);

/// <summary>
/// The counts and byte totals sit beside Entries as given; nothing in the record keeps them
/// consistent with that list.
/// </summary>
public sealed record CloudQueueStatus(
    string OverallHealth,
    int BackoffSeconds,
    bool PolicyProblem,
    int PendingJobs,
    long PendingBytes,
    int FailedJobs,
    int OversizedJobs,
    DateTimeOffset? OldestPendingRecordedAt,
    DateTimeOffset? OldestOversizedRecordedAt,
    string? LastError,
    DateTimeOffset? LastErrorAt,
    IReadOnlyList<CloudSpoolEntry> Entries);

public sealed record CloudSpoolEntry(
    Guid Id,
    Guid CameraId,
    string CameraName,
    DateTimeOffset RecordedAt,
    DateTimeOffset EndedAt,
    long SizeBytes,
    string Health,
    int Attempts,
    DateTimeOffset? LastAttemptAt,
    DateTimeOffset? LastHeartbeatAt,
    string? LastError);

/// <summary>
/// With only Connected supplied, speeds and byte limits are zero, the middle tier is 72 hours, the
/// deepest tier is 0, and MbpsPerCamera is null.
/// </summary>
public sealed record CloudSpeedRecommendation(
    bool Connected,
    string Method = "",
    double NegotiatedDownMegabitsPerSecond = 0,
    double NegotiatedUpMegabitsPerSecond = 0,
    long DailyByteLimit = 0,
    long ConfiguredDailyByteLimit = 0,
    int RecommendedMiddleTierHours = 72,
    int RecommendedDeepestTierHours = 0,
    double? MbpsPerCamera = null);

public sealed record CloudRecordingSegment(
    DateTimeOffset From,
    DateTimeOffset To,
    bool Paused);
