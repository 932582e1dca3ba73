/*
 * Immutable records forming a tamper report that holds a time, an interval in seconds, and arrays
 * of camera snapshots and events.
 */
using System;

namespace Gallenia.Device.Contracts;

public sealed record TamperReport(
    DateTimeOffset At,
    int IntervalSeconds,
    TamperCamera[] Cameras,
    TamperEvent[] Events);

/// <summary>
/// The three measurements and both timestamps are nullable here, unlike in TamperEvent.
/// </summary>
public sealed record TamperCamera(
    int Channel,
    Guid CameraId,
    string Name,
    string State,
    bool Enabled,
    double? Sharpness,
    double? Match,
    double? Brightness,
    bool Night,
    DateTimeOffset? CheckedAt,
    DateTimeOffset? ReferenceAt,
    bool HasPicture);

/// <summary>
/// EndedAt is nullable, while the measurements and ReferenceAt are always set.
/// </summary>
public sealed record TamperEvent(
    string Id,
    int Channel,
    Guid CameraId,
    string Name,
    string Kind,
    string State,
    DateTimeOffset Time,
    DateTimeOffset? EndedAt,
    double Sharpness,
    double Match,
    double Brightness,
    bool Night,
    bool Notified,
    DateTimeOffset ReferenceAt);
