namespace Gallenia.Device.Contracts;

/// <summary>
/// The bounds are DateTime, so the ISO 8601 and Kind rules noted on PlaybackSegment apply. Reason
/// is written as a number, not a name.
/// </summary>
public sealed record LockedRange(Guid CameraId, DateTime From, DateTime To, RecordingReason Reason, string Owner);
