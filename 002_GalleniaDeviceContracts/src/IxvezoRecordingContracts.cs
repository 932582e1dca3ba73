/*
 * Declares the recording side of the Ixvezo protocol: route constants, plus message records whose
 * names match those routes. The manifest is built from IxvezoPlan, CloudOwner, CloudDevice and
 * IxvezoCamera entries, and the other messages are per-segment postings, heartbeats, a status
 * snapshot and a reconcile. Each top-level message carries its own Signature string, and postings
 * and heartbeats also carry a RoutineCommunicationKey. None of these records appears in
 * AgentJson's list.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// All five routes share the /api/ixvezo/recording/ prefix, while IxvezoSync keeps the sync routes
/// under /api/ixvezo/sync/.
/// </summary>
public static class IxvezoPaths
{
    public const string RecordingManifest = "/api/ixvezo/recording/manifest";
    public const string RecordingPosting = "/api/ixvezo/recording/postings";
    public const string RecordingHeartbeat = "/api/ixvezo/recording/heartbeat";
    public const string RecordingStatus = "/api/ixvezo/recording/status";
    public const string RecordingReconcile = "/api/ixvezo/recording/reconcile";
}

public sealed record CloudDeviceManifest(
    IxvezoPlan Plan,
    CloudOwner Owner,
    CloudDevice Device,
    IxvezoCamera[] Cameras,
    DateTimeOffset GeneratedAt,
    string Signature);

public sealed record CloudDevice(
    Guid Id,
    string Name,
    string Model,
    string Serial,
    string Version,
    string PublicKey);

/// <summary>
/// Same fields as IxvezoSyncCamera plus MainStream. Keep the shared fields aligned when editing
/// either record.
/// </summary>
public sealed record IxvezoCamera(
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
    DateTimeOffset UpdatedAt,
    IxvezoMainStream MainStream);

/// <summary>
/// Id here is a string, unlike the Guid ids of cameras and segments. Fps is a double, so fractional
/// rates fit.
/// </summary>
public sealed record IxvezoMainStream(
    string Id,
    string RtspUrl,
    int Width,
    int Height,
    int BitrateKbps,
    double Fps,
    string Codec);

public sealed record IxvezoPlan(
    string Slug,
    int AnyCameraDays,
    int ProtectedCameraDays,
    long QuotaBytes,
    int CameraCount,
    int MaxBandwidthMbps);

public sealed record IxvezoRecordingPosting(
    Guid SegmentId,
    Guid CameraId,
    DateTimeOffset StartAt,
    DateTimeOffset EndAt,
    string Sha256,
    string Status,
    string Reason,
    string RoutineCommunicationKey,
    string Signature);

public sealed record IxvezoRecordingHeartbeat(
    DateTimeOffset EmittedAt,
    string RoutineCommunicationKey,
    string Signature);

/// <summary>
/// Segments reuses the posting record, so each entry keeps its own Signature and
/// RoutineCommunicationKey alongside the snapshot's Signature.
/// </summary>
public sealed record IxvezoRecordingStatus(
    IxvezoRecordingPosting[] Segments,
    DateTimeOffset UpdatedAt,
    string Signature);

/// <summary>
/// Same shape as IxvezoSyncReconcile. The two are separate types, so a change to one does not
/// carry over to the other.
/// </summary>
public sealed record IxvezoRecordingReconcile(
    DateTimeOffset ObservedAt,
    string[] ObservedTokens,
    DateTimeOffset CertifiedAt,
    string Signature);
