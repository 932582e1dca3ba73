/*
 * Declares the sync side of the Ixvezo protocol: route constants, a manifest of plan, device,
 * owner, cameras and alerts, event postings, batch certification, heartbeat and reconcile. It
 * reuses IxvezoPlan and CloudDevice from the recording contracts and CloudOwner from the cloud
 * models. As with the recording records, AgentJson does not list these records.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// Sync routes, kept alongside the recording routes in IxvezoPaths under the same /api/ixvezo/
/// prefix.
/// </summary>
public static class IxvezoSync
{
    public const string Manifest = "/api/ixvezo/sync/manifest";
    public const string Events = "/api/ixvezo/sync/events";
    public const string Certification = "/api/ixvezo/sync/certification";
    public const string Heartbeat = "/api/ixvezo/sync/heartbeat";
    public const string Reconcile = "/api/ixvezo/sync/reconcile";
}

public sealed record IxvezoSyncManifest(
    IxvezoPlan Plan,
    IxvezoSyncDevice Device,
    CloudOwner Owner,
    IxvezoSyncCamera[] Cameras,
    IxvezoSyncAlert[] Alerts,
    DateTimeOffset GeneratedAt,
    string Signature);

/// <summary>
/// Identity holds a full CloudDevice, so Id and Name exist both here and inside Identity. The
/// namespace qualification names the same type that plain CloudDevice would.
/// </summary>
public sealed record IxvezoSyncDevice(
    Guid Id,
    string Name,
    Gallenia.Device.Contracts.CloudDevice Identity);

/// <summary>
/// This is IxvezoCamera without MainStream, so the sync manifest carries no stream address or
/// codec.
/// </summary>
public sealed record IxvezoSyncCamera(
    Guid Id,
    string Name,
    string Brand,
    string Model,
    string Address,
    bool Enabled,
    bool Protected,
    bool Favorite,
    int RetentionDays,
    long QuotaBytes,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt);

public sealed record IxvezoSyncAlert(
    Guid Id,
    string Type,
    string Severity,
    string Status,
    string Stream,
    int EventCount,
    DateTimeOffset EventStart,
    DateTimeOffset EventEnd,
    DateTimeOffset FirstSeen,
    DateTimeOffset LastSeen,
    DateTimeOffset CreatedAt,
    DateTimeOffset UpdatedAt);

/// <summary>
/// EventCount is nullable, so both a JSON null and an omitted count bind to null rather than 0.
/// </summary>
public sealed record IxvezoSyncPosting(
    string Kind,
    Guid Id,
    Guid CameraId,
    DateTimeOffset StartAt,
    DateTimeOffset EndAt,
    int? EventCount,
    DateTimeOffset UpdatedAt,
    string Fingerprint);

public sealed record IxvezoSyncCertification(
    Guid BatchId,
    DateTimeOffset CertifiedAt,
    string Signature);

/// <summary>
/// TargetIntervalSeconds is nullable, and it is the one field this heartbeat adds over
/// IxvezoRecordingHeartbeat.
/// </summary>
public sealed record IxvezoSyncHeartbeat(
    DateTimeOffset EmittedAt,
    int? TargetIntervalSeconds,
    string RoutineCommunicationKey,
    string Signature);

public sealed record IxvezoSyncReconcile(
    DateTimeOffset ObservedAt,
    string[] ObservedTokens,
    DateTimeOffset CertifiedAt,
    string Signature);
