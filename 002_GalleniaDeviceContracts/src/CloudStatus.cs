/*
 * Cloud connection status built from queue and bandwidth sub-records, with optional owner, plan,
 * usage, warnings and settings.
 */
namespace Gallenia.Device.Contracts;
public sealed record CloudSpeedRecommendation(bool SpeedFirst, bool EnoughBandwidth, bool EstimateAvailable, string? Reason);
/// <summary>
/// Entries is a non-nullable array, so an empty queue is carried as an empty array.
/// </summary>
public sealed record CloudQueueStatus(int Pending, long Bytes, DateTimeOffset? OldestPendingAt, string State, CloudSpoolEntry[] Entries);
/// <summary>
/// Queue and Speed are required, while every parameter from Owner onward defaults to null.
/// </summary>
public sealed record CloudStatus(bool Enabled, bool Linked, string ConnectionState, string? Endpoint, DateTimeOffset? LastSuccess, string Today, string? LastError, CloudQueueStatus Queue, CloudSpeedRecommendation Speed, CloudOwner? Owner = null, CloudPlan? Plan = null, CloudCameraUsage[]? Usage = null, CloudNotice[]? Warnings = null, string? OwnerMismatchReason = null, CloudConnectionSettings? Settings = null);
