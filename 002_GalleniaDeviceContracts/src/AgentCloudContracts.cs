/*
 * Records for cloud connection settings, plans, usage, recording segments, upload queue and spool
 * state, notices, account owners and login. They hold data only. CloudConnectionSettings.Default
 * gives the starting configuration, and several reports use optional nullable members for values
 * that may be absent.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record CloudConnectionSettings(
    bool Enabled,
    string AccountEmail,
    string AccountName,
    string ServerUrl,
    bool PlayerFallbackAllowed,
    bool AnalyticsPairingAllowed,
    string Plan,
    string SessionExpiry,
    bool PairingMode,
    bool P2pEnabled,
    bool UpnpEnabled,
    bool AutoSeekEnabled)
{
    /// <summary>
    /// Positional values in order: enabled, empty account and server strings, player fallback
    /// allowed, analytics pairing off, empty plan and expiry, pairing mode off, and P2P, UPnP and
    /// auto-seek on.
    /// </summary>
    public static readonly CloudConnectionSettings Default = new(
        true,
        "",
        "",
        "",
        true,
        false,
        "",
        "",
        false,
        true,
        true,
        true);
}

/// <summary>
/// MinBytes and MaxBytes are nullable, so a missing bound is null rather than zero; Message is
/// optional too.
/// </summary>
public sealed record CloudSpeedRecommendation(
    double UploadMbps,
    int RecommendedStreamKbps,
    string RecommendedChannels,
    long? MinBytes = null,
    long? MaxBytes = null,
    string Message = null);

public sealed record CloudRecordingSegment(
    string Id,
    string CameraId,
    string Type,
    DateTimeOffset Start,
    DateTimeOffset End,
    long Bytes,
    bool Verified);

/// <summary>
/// BytesTransferred and TotalBytes together give progress, for example 250 of 1000 bytes for a
/// quarter done; Error is null unless set.
/// </summary>
public sealed record CloudQueueStatus(
    string Id,
    string Scope,
    string Status,
    long TotalBytes,
    long BytesTransferred,
    string Error = null);

public sealed record CloudSpoolEntry(
    int Segments,
    int Events,
    int Frames,
    long SegmentBytes,
    long EventBytes,
    long FrameBytes,
    bool TransmittingSegment);

/// <summary>
/// Spool and LastError default to null, so a status without spool details is still valid.
/// </summary>
public sealed record CloudStatus(
    bool Connected,
    string Plan,
    int CameraLimit,
    int SelectedCameraCount,
    long SelectedStorageBytes,
    long P2pBytes,
    long TurnBytes,
    CloudSpoolEntry Spool = null,
    string LastError = null);

public sealed record CloudNotice(
    string Id,
    string Title,
    string Body,
    DateTimeOffset CreatedAt);

/// <summary>
/// LockedUntil is nullable, which keeps 'no lock' distinct from any date; the creation and
/// last-login times are plain strings.
/// </summary>
public sealed record CloudOwner(
    string Id,
    string Email,
    string DisplayName,
    bool EmailConfirmed,
    DateTimeOffset? LockedUntil,
    string CreatedAt,
    string LastLoginAt);

public sealed record CloudAccountLoginRequest(string Email, string Password);

public sealed record CloudPlan(
    string Slug,
    string Name,
    int CameraLimit,
    long StorageGb,
    bool P2pAvailable);

public sealed record CloudCameraUsage(
    string CameraId,
    string DisplayName,
    bool Enabled,
    long StorageBytes);
