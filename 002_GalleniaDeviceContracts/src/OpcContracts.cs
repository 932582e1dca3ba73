/*
 * Shared records for system status, time and update state, camera scan jobs and previews, support
 * logs, licensing, recording statistics and the full camera description. CameraInfo is the central
 * read model. It carries the same settings as the add and update requests plus MAC identity and
 * many health flags, and it embeds CameraOrientation.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Space values are long byte counts, while Storage and StorageData are free-form strings.
/// </summary>
public sealed record SystemInfo(
    long AvailableSpaceBytes,
    long TotalSpaceBytes,
    long ReservedFreeBytes,
    long OptScreenReservedBytes,
    string Storage,
    string StorageData);

public sealed record SystemTimeStatus(
    bool PridaTecServerReachable,
    bool DeviceTimeIsWrong,
    string? BootTime,
    string? CurrentTime,
    string? Message);

public sealed record SystemUpdateStatus(
    bool HasUpdate,
    bool Busy,
    string Status,
    string Message,
    string? SelectedUri,
    string? LastError,
    string Channel,
    string Track,
    string? DeployedRevision,
    string? AvailableRevision,
    DateTimeOffset? LastCheckedAt);

/// <summary>
/// The date and time parts are separate ints with no checks. The record accepts an out-of-range
/// value such as Month 13 without complaint.
/// </summary>
public sealed record SystemTimeRequest(
    int Year,
    int Month,
    int Day,
    int Hour,
    int Minute,
    int Second);

public sealed record CameraScanRequest(
    Guid CameraId,
    string? RequestedBy = null);

public sealed record ScanPreviewRequest(
    int Channel,
    string? SessionToken = null,
    string? Secret = null);

public sealed record SupportLogsResponse(
    IReadOnlyList<string> Lines,
    DateTimeOffset Since,
    string Filter);

/// <summary>
/// Facts is a nullable JsonElement, so the report can carry arbitrary JSON with no fixed schema, or
/// none at all.
/// </summary>
public sealed record GraphicsReport(JsonElement? Facts, DateTimeOffset GeneratedAt);

public sealed record CameraScanStatus(
    Guid JobId,
    Guid CameraId,
    string State,
    int Progress,
    string Message,
    string? ReportPath,
    DateTimeOffset UpdatedAt
);

/// <summary>
/// ExpiresAt may be null and Expired is a separate bool, so the expiry state is stated explicitly
/// rather than derived from the date here.
/// </summary>
public sealed record LicenseSummary(
    string Customer,
    string UniqueCode,
    DateTimeOffset? ExpiresAt,
    bool Expired,
    int RenewalWindowDays,
    string? FingerprintSha256 = null
);

public sealed record CameraOrientation(
    int Mirror,
    int Rotate,
    int Pan,
    int Tilt
);

/// <summary>
/// InFlightStalenessSeconds defaults to 60.0 when omitted. Byte totals are longs, while the
/// per-minute figures are doubles.
/// </summary>
public sealed record CameraRecordingStats(
    Guid CameraId,
    double ActualSegmentMegabytesPerMinute,
    double SegmentMsPerMinuteRatio,
    long TotalBytes,
    long VstBytes,
    long AstBytes,
    double InFlightStalenessSeconds = 60.0
);

/// <summary>
/// Unlike the requests, Channel is a non-null int, Mac is required, and LocalRecording and
/// RecordLocally default to true. The trailing status bools default to false. ZeroIndexedChannel is
/// a nullable bool defaulting to null, giving three states. Username is present, but no password
/// member exists.
/// </summary>
public sealed record CameraInfo(
    Guid Id,
    string DisplayName,
    string IpAddress,
    int OnvifPort,
    int RtspPort,
    string Username,
    string Mac,
    bool Enabled,
    int Channel,
    string? Brand = null,
    string? Model = null,
    string? TransportType = null,
    string? ConnectionString = null,
    CameraOrientation? Orientation = null,
    bool DualStreamEnabled = false,
    int RecordingRetentionDays = 30,
    double LocalRetentionDays = 0,
    Guid? RecordingDiskId = null,
    Guid? LocalRecordingDiskId = null,
    Guid? CloudRecordingDiskId = null,
    string RecordingMode = "Continuous",
    Guid? RecordingServerId = null,
    Guid? RecordingGroupId = null,
    string? Notes = null,
    string? SpokenMessage = null,
    bool LocalRecording = true,
    bool RecordLocally = true,
    bool DriftAlert = false,
    bool AccelAlert = false,
    bool OnvifOffline = false,
    bool OnvifRepair = false,
    bool NoDrops = false,
    bool PreFacto = false,
    double PreFactoDays = 0,
    bool PtzSupported = false,
    bool RtspRepair = false,
    bool RtspIssue = false,
    bool OnvifLive = false,
    bool? ZeroIndexedChannel = null
);
