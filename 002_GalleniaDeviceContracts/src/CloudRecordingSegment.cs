/*
 * One cloud recording segment: sequence number, time span, size, duration in milliseconds and
 * integrity text.
 */
namespace Gallenia.Device.Contracts;

public sealed record CloudRecordingSegment(long Number, DateTimeOffset StartedAt, DateTimeOffset EndedAt, long Bytes, double DurationMs, string Integrity);
