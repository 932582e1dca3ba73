/*
 * Camera recording settings: a mode defaulting to continuous, plus an optional schedule and
 * retention days.
 */
namespace Gallenia.Device.Contracts;

public sealed record CameraRecordingPolicy(string Mode = "continuous", string? Schedule = null, int? RetentionDays = null);
