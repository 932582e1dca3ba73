/*
 * Immutable record types for cloud account data: a login or registration request, a device owner
 * with optional claim and warranty times, a storage plan with quotas and usage, and per-channel
 * recording usage.
 */
namespace Gallenia.Device.Contracts;

public sealed record CloudAccountLoginRequest(
    string Phone,
    string Password,
    bool Register = false,
    string? Name = null,
    string? Email = null);

public sealed record CloudOwner(
    string Name,
    string Phone,
    DateTimeOffset? ClaimedAt = null,
    DateTimeOffset? WarrantyUntil = null);

/// <summary>
/// Recording quota and usage are kept apart from the general quota; by default recording is off,
/// with seven retention days.
/// </summary>
public sealed record CloudPlan(
    string Name,
    long QuotaBytes,
    long UsedBytes,
    int MaxFiles,
    int UsedFiles,
    int RetentionDays,
    int? MaxClipMinutes = null,
    bool CloudRecording = false,
    int RecordingCameras = 0,
    int RecordingRetentionDays = 7,
    long RecordingQuotaBytes = 0,
    long RecordingUsedBytes = 0,
    CloudCameraUsage[]? Cameras = null);

public sealed record CloudCameraUsage(
    int Channel,
    string Name,
    long RecordingBytes,
    long RecordingSegments);
