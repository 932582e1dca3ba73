/*
 * Per-channel recording totals, time span and stream format; Oldest, Newest, Codec, Resolution and
 * BitrateKbps may be null.
 */
namespace Gallenia.Device.Contracts;

public sealed record CameraRecordingStats(int Channel, long Bytes, double RecordedHours, int RecordedDays, DateTimeOffset? Oldest, DateTimeOffset? Newest, string? Codec, string? Resolution, double? BitrateKbps, bool Recording);
