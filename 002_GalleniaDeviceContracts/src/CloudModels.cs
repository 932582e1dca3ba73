/*
 * Declares the records for the cloud connection. They cover connection settings and a bandwidth
 * recommendation, the upload queue with its spool entries, overall cloud status with notices, the
 * owner, account login, plans and per-camera usage. AgentJson lists every one of these records,
 * directly or as an array, so their JSON field names are camelCase. CloudStatus nests a full
 * CloudConnectionSettings and a CloudNotice array, and CloudQueueStatus nests its CloudSpoolEntry
 * array. CloudOwner is also reused by both Ixvezo manifests.
 */
namespace Gallenia.Device.Contracts;

public sealed record CloudConnectionSettings(
    bool Enabled,
    string Provider,
    string CompanyName,
    string ServerUrl,
    int MaxBandwidthMbps,
    string Schedule,
    string[] ScheduleDays,
    string ScheduleStart,
    string ScheduleEnd,
    string AuthMode,
    int ApiKeyId,
    string DeviceAppId);

/// <summary>
/// MeasuredUpstreamMbps defaults to 0 when it is left out of the JSON or the constructor call, so
/// this record alone cannot tell a measured 0 from no measurement.
/// </summary>
public sealed record CloudSpeedRecommendation(
    int MaxBandwidthMbps,
    string Reason,
    string[] Warnings,
    int MeasuredUpstreamMbps = 0);

public sealed record CloudRecordingSegment(
    Guid Id,
    Guid CameraId,
    string CameraName,
    DateTimeOffset StartAt,
    DateTimeOffset EndAt,
    string Path,
    string State,
    string Reason,
    long SizeBytes);

/// <summary>
/// OldestPending is a non-nullable DateTimeOffset, like LastUploadedAt and LastSeen in CloudStatus,
/// so it still carries a value when nothing is pending. A default(DateTimeOffset) would serialize
/// as 0001-01-01T00:00:00+00:00.
/// </summary>
public sealed record CloudQueueStatus(
    bool Enabled,
    string State,
    string Reason,
    int PendingCount,
    int DeadCount,
    DateTimeOffset OldestPending,
    long SpoolBytes,
    CloudSpoolEntry[] Entries);

public sealed record CloudSpoolEntry(
    Guid Id,
    Guid CameraId,
    string CameraName,
    string Label,
    DateTimeOffset StartAt,
    DateTimeOffset EndAt,
    string State,
    string Reason,
    int Attempts,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt,
    long SizeBytes);

public sealed record CloudStatus(
    CloudConnectionSettings Settings,
    string State,
    string Reason,
    int UploadedCount,
    int PendingCount,
    int DeadCount,
    string CompanyName,
    int CameraCount,
    int MediaLogCount,
    int AlertCount,
    long CloudBytes,
    long SpoolBytes,
    DateTimeOffset LastUploadedAt,
    DateTimeOffset OldestPending,
    DateTimeOffset LastSeen,
    string IxvezoRole,
    string IxvezoDeviceName,
    string IxvezoVersion,
    int IxvezoOnlyCount,
    int DeviceOnlyCount,
    int MismatchCount,
    string BootstrapState,
    string BootstrapReason,
    string RelayState,
    string RelayReason,
    string SelectedUpload,
    string AccountUsername,
    bool AccountPaired,
    string[] AccountScopes,
    CloudNotice[] Notices);

public sealed record CloudNotice(
    string Kind,
    string Title,
    string Body,
    string Href,
    bool Unread);

public sealed record CloudOwner(
    string FullName,
    string Email,
    string PhoneCountryCode,
    string PhoneNumber);

public sealed record CloudAccountLoginRequest(
    string Username,
    string Password);

public sealed record CloudPlan(
    string Slug,
    string Name,
    int AnyCameraDays,
    int ProtectedCameraDays,
    long QuotaBytes,
    int CameraLimit,
    string UnlimitedReason,
    bool RetentionOverridden,
    bool FitsRecording,
    bool Recommended);

public sealed record CloudCameraUsage(
    Guid CameraId,
    string Name,
    long Bytes,
    bool HasRecording);
