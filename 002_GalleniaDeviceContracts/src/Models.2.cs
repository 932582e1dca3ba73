/*
 * Defines the data shapes the device API sends and receives: requests, responses and status
 * snapshots for disk setup, network shares, cameras, users and recovery, recording storage, cloud
 * links, export, analytics, alarms, motion and network settings. The types are sealed classes or
 * records made of plain properties. The only computed member is DiskIdentity.Index. Property
 * initializers set what a fresh instance holds, so a consumer sees those values for anything not
 * assigned later. Composite types such as SystemInfo, CameraStorageStatus and
 * NetworkSettingsResponse nest the other types, and nullable members let a request tell "not
 * given" apart from false or zero.
 */
namespace Gallenia.Device.Contracts;

using System.Text.Json.Serialization;

/// <summary>
/// Request to prepare disks under a preset layout. Confirm is a plain bool that defaults to false,
/// so a request that omits it arrives unconfirmed. The admin and recovery credentials are optional
/// strings.
/// </summary>
public sealed class PrepareDisksRequest
{
    /// <summary>
    /// Nullable with no initializer, so null and an empty list are two different inputs, and
    /// consumers must handle both.
    /// </summary>
    public List<string>? Devices { get; set; }
    /// <summary>
    /// Defaults to the Eticaret preset constant, so a request without a preset carries that value
    /// rather than null. CompleteSetupRequest uses the same default.
    /// </summary>
    public string Preset { get; set; } = DiskSystemPresets.Eticaret;
    public bool Confirm { get; set; }
    public string? AdminUsername { get; set; }
    public string? AdminPassword { get; set; }
    public string? RecoveryPassword { get; set; }
}

/// <summary>
/// Describes one physical disk by serial, model, bus type and size, plus the list of indices under
/// which it appears.
/// </summary>
public sealed class DiskIdentity
{
    /// <summary>
    /// Computed on each read from the first list entry, or -1 when the list is empty. For
    /// DiskIndices [2, 7] it returns 2, and for [] it returns -1. There is no setter, and reading
    /// it requires DiskIndices to be non-null, because Count is read directly.
    /// </summary>
    public int Index => DiskIndices.Count > 0 ? DiskIndices[0] : -1;
    /// <summary>
    /// Starts as an empty list, so Index reads -1 until an entry is added. Order matters because
    /// only element 0 feeds Index.
    /// </summary>
    public List<int> DiskIndices { get; set; } = [];
    public string? Serial { get; set; }
    public string? Model { get; set; }
    public string? BusType { get; set; }
    public long SizeBytes { get; set; }
}

/// <summary>
/// Progress snapshot of a background disk job, with a state, the current step, a percentage and
/// optional message and error text.
/// </summary>
public sealed class DiskJobStatus
{
    /// <summary>
    /// Starts null despite its non-nullable type (null-forgiving initializer), so it must be
    /// assigned before the object is used or sent.
    /// </summary>
    public string Id { get; set; } = null!;
    /// <summary>
    /// Starts at the Queued job-state constant, so a freshly created job reports queued until a
    /// producer changes it.
    /// </summary>
    public string State { get; set; } = DiskJobStates.Queued;
    public string? Preset { get; set; }
    public string? Step { get; set; }
    /// <summary>
    /// Plain int with no range check here. It is 0 on a new instance, and nothing in this class
    /// limits it to 0–100.
    /// </summary>
    public int Percent { get; set; }
    public string? Message { get; set; }
    public string? Error { get; set; }
    /// <summary>
    /// Non-nullable, so an unset value is default(DateTimeOffset) rather than null. FinishedAt is
    /// nullable and can represent a missing finish time.
    /// </summary>
    public DateTimeOffset StartedAt { get; set; }
    public DateTimeOffset? FinishedAt { get; set; }
}

/// <summary>
/// Parameters for reaching a network share: host and share name, optional credentials, an address
/// and a path field.
/// </summary>
public sealed class NetworkDiskRequest
{
    public string? Host { get; set; }
    public string? Share { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    public string? Address { get; set; }
    public string? MaxSharePath { get; set; }
}

/// <summary>
/// Outcome of testing a network share. Success and Writable are separate flags, so a share can be
/// reachable yet read-only. AuthMode starts at its default literal label until a tester sets it.
/// </summary>
public sealed class NetworkDiskTestResult
{
    public bool Success { get; set; }
    public bool Writable { get; set; }
    public string AuthMode { get; set; } = "kimliksiz";
    public string? Address { get; set; }
    /// <summary>
    /// Path and Message start empty rather than null, so consumers can use them without null
    /// checks.
    /// </summary>
    public string Path { get; set; } = "";
    public string Message { get; set; } = "";
}

/// <summary>
/// Details of a configured network share, including its stored credentials and its capacity
/// figures.
/// </summary>
public sealed class NetworkDiskInfo
{
    public string Address { get; set; } = "";
    public string Path { get; set; } = "";
    public string Host { get; set; } = "";
    public string Share { get; set; } = "";
    public string? Username { get; set; }
    public string? Password { get; set; }
    /// <summary>
    /// Both byte counts are longs defaulting to 0. Nothing here checks that FreeBytes stays at or
    /// below TotalBytes.
    /// </summary>
    public long TotalBytes { get; set; }
    public long FreeBytes { get; set; }
}

/// <summary>
/// Step-by-step result of probing a camera: connection, codec negotiation, frame acquisition,
/// decoding, and several ONVIF and authentication flags, each reported on its own.
/// </summary>
public sealed class CameraTestResult
{
    public bool Success { get; set; }
    public string? FrameUrl { get; set; }
    public string Message { get; set; } = "";
    public int Channel { get; set; }
    public string? Codec { get; set; }
    public bool CodecSupported { get; set; }
    /// <summary>
    /// Holds the offered codecs as one string rather than a list; its format is set by whoever
    /// fills it.
    /// </summary>
    public string? OfferedCodecs { get; set; }
    public bool Acquisition { get; set; }
    public bool Decode { get; set; }
    /// <summary>
    /// Defaults to the ConnectionFailed state constant, and Success defaults to false, so a result
    /// that is never updated reads as a failure.
    /// </summary>
    public string State { get; set; } = CameraTestStates.ConnectionFailed;
    public bool OnvifOpenPorts { get; set; }
    public bool IspApi { get; set; }
    public bool OnvifCredential { get; set; }
    public bool StreamAuth { get; set; }
}

/// <summary>
/// Range scan request. It carries one Password and also a Passwords list, so a scanner may receive
/// a single candidate, a list, or both.
/// </summary>
public sealed class CameraScanRequest
{
    public string? Range { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    public List<string>? Passwords { get; set; }
}

/// <summary>
/// Preview target from a scan. Port and RtspPort are separate ints that both default to 0 when not
/// supplied.
/// </summary>
public sealed class ScanPreviewRequest
{
    public string? Ip { get; set; }
    public int Port { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    public int RtspPort { get; set; }
}

/// <summary>
/// Log fetch result, with Content and Error as independent nullable strings.
/// </summary>
public sealed class SupportLogsResponse
{
    public string? Content { get; set; }
    public string? Error { get; set; }
}

/// <summary>
/// Graphics stack identification, with each string defaulting to empty rather than null.
/// </summary>
public sealed class GraphicsReport
{
    public string Renderer { get; set; } = "";
    public string Vendor { get; set; } = "";
    public string Version { get; set; } = "";
    public string GlslVersion { get; set; } = "";
}

/// <summary>
/// Live progress of a camera scan. Percent is stored, not derived: nothing in this class ties it to
/// Scanned and Total, so the producer must keep them consistent.
/// </summary>
public sealed class CameraScanStatus
{
    public bool Active { get; set; }
    public int Scanned { get; set; }
    public int Total { get; set; }
    public int Found { get; set; }
    public int Controlled { get; set; }
    public int Percent { get; set; }
    /// <summary>
    /// List of hosts found so far. It starts empty, and Found is a separate counter that is not
    /// tied to its length.
    /// </summary>
    public List<string> Hosts { get; set; } = [];
}

/// <summary>
/// License state as reported to clients. The defaults describe having no license: Valid false, Plan
/// set to its default literal, camera limits 0 and every feature flag false.
/// </summary>
public sealed class LicenseSummary
{
    public bool Valid { get; set; }
    public string Plan { get; set; } = "Bulunamadı";
    public int MaxCameras { get; set; }
    public int CurrentCameras { get; set; }
    public bool CloudUpload { get; set; }
    public bool RemoteAccess { get; set; }
    public bool MultiRole { get; set; }
    public string Message { get; set; } = "";
}

/// <summary>
/// Aggregate device snapshot that combines version and update data, license, disks, cameras,
/// storage, recording policy and usage.
/// </summary>
public sealed class SystemInfo
{
    public string Device { get; set; } = "";
    public string CurrentVersion { get; set; } = "";
    public string LastUpdateVersion { get; set; } = "";
    /// <summary>
    /// Update hashes and the completion time are held as strings. LastUpdateArtifactSha256 alone is
    /// nullable, so it can be absent while the others read empty.
    /// </summary>
    public string LastUpdateSha256 { get; set; } = "";
    public string? LastUpdateArtifactSha256 { get; set; }
    public string LastUpdateCompletedAt { get; set; } = "";
    public bool Rebooting { get; set; }
    public bool SetupComplete { get; set; }
    public string ServerUrl { get; set; } = "";
    /// <summary>
    /// The nested objects and lists are initialized, so a fresh SystemInfo never returns null for
    /// them unless null is assigned.
    /// </summary>
    public LicenseSummary License { get; set; } = new();
    public List<DiskInfo> Disks { get; set; } = [];
    public List<CameraInfo> Cameras { get; set; } = [];
    public StorageSummary Storage { get; set; } = new();
    public RecordingPolicy RecordingPolicy { get; set; } = new();
    public RecordingUsage Usage { get; set; } = new();
}

/// <summary>
/// Status of the software update process. State starts at the Idle update-state constant.
/// </summary>
public sealed class SystemUpdateStatus
{
    public string State { get; set; } = UpdateStates.Idle;
    public string Message { get; set; } = "";
    public string? CurrentVersion { get; set; }
    public string? AvailableVersion { get; set; }
    /// <summary>
    /// Sha256 and ArtifactSha256 describe the available update, and the Installed pair describes
    /// what is on the device. Comparing them tells whether the installed build matches the offered
    /// one.
    /// </summary>
    public string? Sha256 { get; set; }
    public string? ArtifactSha256 { get; set; }
    public string? InstalledSha256 { get; set; }
    public string? InstalledArtifactSha256 { get; set; }
    public String? Error { get; set; }
    /// <summary>
    /// CheckedAt is a string defaulting to empty, while the start, update and finish times are
    /// nullable DateTimeOffset values.
    /// </summary>
    public string CheckedAt { get; set; } = "";
    public DateTimeOffset? StartedAt { get; set; }
    public DateTimeOffset? UpdatedAt { get; set; }
    public DateTimeOffset? FinishedAt { get; set; }
    public bool RollbackAvailable { get; set; }
}

/// <summary>
/// Current clock settings: Mode starts as "manual", the IANA zone as Europe/Istanbul and the label
/// as "GMT+3".
/// </summary>
public sealed class SystemTimeStatus
{
    public string Mode { get; set; } = "manual";
    public string TimeZone { get; set; } = "Europe/Istanbul";
    /// <summary>
    /// OffsetLabel is stored apart from TimeZone. Changing one does not update the other, so a
    /// producer has to set both.
    /// </summary>
    public string OffsetLabel { get; set; } = "GMT+3";
    public DateTimeOffset Now { get; set; }
}

/// <summary>
/// Request to change time settings, with the same defaults as SystemTimeStatus. ManualDateTime is a
/// nullable string and stays null when no manual time is sent.
/// </summary>
public sealed class SystemTimeRequest
{
    public string TimeZone { get; set; } = "Europe/Istanbul";
    public string Mode { get; set; } = "manual";
    public string? ManualDateTime { get; set; }
}

/// <summary>
/// Single setup request that combines the admin and recovery credentials, the Confirm flag, the
/// disk preset and optional network settings.
/// </summary>
public sealed class CompleteSetupRequest
{
    public string? AdminUsername { get; set; }
    public string? AdminPassword { get; set; }
    public string? RecoveryPassword { get; set; }
    public bool Confirm { get; set; }
    public string Preset { get; set; } = DiskSystemPresets.Eticaret;

    /// <summary>
    /// Network preset, internet interface and routes are nullable, so setup can be sent without any
    /// network changes.
    /// </summary>
    public string? NetworkPreset { get; set; }
    public string? InternetIface { get; set; }
    public List<string>? Routes { get; set; }
}

/// <summary>
/// Login credentials. Both are nullable, so a body without them arrives with nulls.
/// </summary>
public sealed class LoginRequest
{
    public string? Username { get; set; }
    public string? Password { get; set; }
}

/// <summary>
/// Power action guard: only Confirm, which is false unless the caller sets it.
/// </summary>
public sealed class PowerRequest
{
    public bool Confirm { get; set; }
}

/// <summary>
/// Factory reset request that carries admin credentials and a Confirm flag defaulting to false.
/// </summary>
public sealed class FactoryResetRequest
{
    public string? AdminUsername { get; set; }
    public string? AdminPassword { get; set; }
    public bool Confirm { get; set; }
}

/// <summary>
/// Login result. Token, Role and Username start null via null-forgiving initializers and must be
/// filled before sending. Features is constructed, so it is never null on a new instance.
/// </summary>
public sealed class LoginResponse
{
    public string Token { get; set; } = null!;
    public string Role { get; set; } = null!;
    public string Username { get; set; } = null!;
    public UserFeatures Features { get; set; } = new();
}

public sealed class LogoutResponse
{
    public bool LoggedOut { get; set; }
}

/// <summary>
/// User record. Id is a Guid that defaults to Guid.Empty, and Enabled defaults to false.
/// </summary>
public sealed class UserInfo
{
    public Guid Id { get; set; }
    public string Username { get; set; } = null!;
    public string Role { get; set; } = null!;
    public UserFeatures Features { get; set; } = new();
    public bool Enabled { get; set; }
}

/// <summary>
/// Per-user feature switches. Live defaults to true and the rest to false, so a freshly made
/// instance has only Live set.
/// </summary>
public sealed class UserFeatures
{
    public bool Live { get; set; } = true;
    public bool Playback { get; set; }
    public bool Export { get; set; }
    public bool PanTilt { get; set; }
    public bool PanTiltMouse { get; set; }
    public bool PanTiltKeyboard { get; set; }
}

public sealed class CreateUserRequest
{
    public string? Username { get; set; }
    public string? Password { get; set; }
    /// <summary>
    /// Role defaults to the Viewer role constant. Features is nullable here, unlike LoginResponse
    /// and UserInfo, which always construct one.
    /// </summary>
    public string Role { get; set; } = UserRoles.Viewer;
    public UserFeatures? Features { get; set; }
}

/// <summary>
/// Partial user update. Every member is nullable, including bool? Enabled, so "not sent" can be
/// told apart from false.
/// </summary>
public sealed class UpdateUserRequest
{
    public string? Password { get; set; }
    public string? Role { get; set; }
    public UserFeatures? Features { get; set; }
    public bool? Enabled { get; set; }
}

/// <summary>
/// Password change that pairs the current password with the new one. Both are nullable strings.
/// </summary>
public sealed class ChangePasswordRequest
{
    public string? CurrentPassword { get; set; }
    public string? NewPassword { get; set; }
}

/// <summary>
/// Offline recovery challenge: a code that starts null and must be set, and an expiry as a
/// DateTimeOffset.
/// </summary>
public sealed class RecoveryChallengeResponse
{
    public string Code { get; set; } = null!;
    public DateTimeOffset ExpiresAt { get; set; }
}

/// <summary>
/// Completes offline recovery with the admin name, the new password and the challenge code.
/// </summary>
public sealed class RecoveryResetRequest
{
    public string? AdminUsername { get; set; }
    public string? NewPassword { get; set; }
    public string? Code { get; set; }
}

public sealed class OnlineRecoveryRequest
{
    public string? AdminUsername { get; set; }
}

/// <summary>
/// Cloud-side recovery request that carries the cloud URL, device id and recovery code token, in
/// addition to the admin name.
/// </summary>
public sealed class OnlineRecoveryCloudRequest
{
    public string? AdminUsername { get; set; }
    public string? CloudUrl { get; set; }
    public string? DeviceId { get; set; }
    public string? RecoveryCodeToken { get; set; }
}

/// <summary>
/// ExpiresAt is a long here, unlike the DateTimeOffset in RecoveryChallengeResponse. This class
/// does not fix its unit.
/// </summary>
public sealed class OnlineRecoveryCloudResponse
{
    public string? CloudUrl { get; set; }
    public string? DeviceId { get; set; }
    public string? RecoveryCodeToken { get; set; }
    public long ExpiresAt { get; set; }
}

/// <summary>
/// Recovery outcome. Method starts null and must be set, and the reset URL and detail are optional.
/// </summary>
public sealed class OnlineRecoveryResponse
{
    public string Method { get; set; } = null!;
    public string? PasswordResetUrl { get; set; }
    public string? Detail { get; set; }
}

/// <summary>
/// Generic response wrapper with a single message. Message starts null until it is assigned.
/// </summary>
public sealed class ApiMessage
{
    public string Message { get; set; } = null!;
}

// ===== Kameralar =====

public sealed class AddCameraRequest
{
    /// <summary>
    /// Every field of the add-camera request is optional: nullable strings plus int? and bool? for
    /// channel, recording flags and priority.
    /// </summary>
    public string? Host { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    public int? Channel { get; set; }
    public string? Codec { get; set; }
    public bool? RecordingEnabled { get; set; }
    public bool? FullPeriodEnabled { get; set; }
    public int? Priority { get; set; }
}

/// <summary>
/// Credentials and host used to probe a recorder for its cameras.
/// </summary>
public sealed class NvrDiscoverRequest
{
    public string? Host { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
}

/// <summary>
/// Probe result. Onvif, Channels and HasMore are nullable, so an unknown value stays null instead
/// of reading false or 0. Streams starts as an empty list.
/// </summary>
public sealed class NvrDiscoverResponse
{
    public string? Host { get; set; }
    public bool? Onvif { get; set; }
    public string? Brand { get; set; }
    public string? Codec { get; set; }
    public int? Channels { get; set; }
    public List<String> Streams { get; set; } = [];
    public bool? HasMore { get; set; }
    public string? Hint { get; set; }
}

/// <summary>
/// Same shape as the discover request, used to import from a recorder.
/// </summary>
public sealed class NvrImportRequest
{
    public string? Host { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
}

/// <summary>
/// Partial camera update. Every member is nullable, so any single setting can be sent alone and
/// null marks a field as not sent.
/// </summary>
public sealed class UpdateCameraRequest
{
    public bool? Enabled { get; set; }
    public string? Name { get; set; }
    public string? Host { get; set; }
    public int? Channel { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    public string? Codec { get; set; }
    public bool? RecordingEnabled { get; set; }
    public bool? FullPeriodEnabled { get; set; }
    public int? Priority { get; set; }
    /// <summary>
    /// Orientation overrides as nullable values. There is no range check on RotationDegrees here.
    /// </summary>
    public int? RotationDegrees { get; set; }
    public bool? Mirror { get; set; }
    public bool? FlipVertical { get; set; }
}

/// <summary>
/// Bulk operation over cameras. Action defaults to an empty string, and Ids is nullable, so a
/// missing list and an empty list are distinct.
/// </summary>
public sealed class BulkCameraRequest
{
    public string Action { get; set; } = "";
    public List<Guid>? Ids { get; set; }
}

public sealed class CameraIpRequest
{
    public string? CurrentIp { get; set; }
    public bool Dhcp { get; set; }
    public string? Address { get; set; }
    public int PrefixLength { get; set; }
    public string? Gateway { get; set; }
    public List<string>? Dns { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
}

// ===== Kayıt =====

public sealed class StorageSummary
{
    /// <summary>
    /// Overall storage state. Mode starts as "Normal", and the byte totals are longs defaulting to
    /// 0.
    /// </summary>
    public string Mode { get; set; } = "Normal";
    public string Message { get; set; } = "";
    public long UsedBytes { get; set; }
    public long FreeBytes { get; set; }
    public long TotalBytes { get; set; }
    public long CameraBytes { get; set; }
    /// <summary>
    /// Nullable bool, so "unknown" can be reported separately from true and false.
    /// </summary>
    public bool? UsageTrackingFeatureEnabled { get; set; }
    public DateTimeOffset? LocalUsageTrackingActiveSince { get; set; }
    public bool DataInterruptionObserved { get; set; }
    /// <summary>
    /// Cameras is a count, while Cameras_ holds the per-camera list. They are separate properties
    /// and nothing here keeps them equal.
    /// </summary>
    public int Cameras { get; set; }
    public long UnrecoveredStorageVictims { get; set; }
    public long UnrecoveredStorageVictimBytes { get; set; }
    public DateTimeOffset? LastBoundaryAdvanceTime { get; set; }
    public List<CameraStorageStatus> Cameras_ { get; set; } = [];
    /// <summary>
    /// Incident page fields. Incidents holds the returned items, IncidentsLimited flags a cut-off,
    /// and IncidentNextId and IncidentsReturned describe the page. Their consistency is up to the
    /// producer.
    /// </summary>
    public List<StorageIncident> Incidents { get; set; } = [];
    public bool IncidentsLimited { get; set; }
    public long IncidentNextId { get; set; }
    public long IncidentsReturned { get; set; }
    public long IncidentLedgerBytes { get; set; }
    /// <summary>
    /// Lost ranges and timeline gaps share the LostStorageRange shape and both start as empty
    /// lists.
    /// </summary>
    public List<LostStorageRange> LostStorageRanges { get; set; } = [];

    public List<LostStorageRange> TimelineGaps { get; set; } = [];

    public bool ReasonsTruncated { get; set; }

    public bool TrackingUnknown { get; set; }

    public bool? InsertedCovered { get; set; }

    public bool? OldPlaybackSectors { get; set; }
}

/// <summary>
/// Time range whose Start and End are strings that start null and must be set.
/// </summary>
public sealed class LostStorageRange
{
    public string Start { get; set; } = null!;
    public string End { get; set; } = null!;
}

/// <summary>
/// One recorded storage incident for a camera and channel, with the removed record id, byte totals
/// and an optional loss time.
/// </summary>
public sealed class StorageIncident
{
    public long Id { get; set; }
    public string Start { get; set; } = null!;
    public string End { get; set; } = null!;
    public Guid CameraId { get; set; }
    public int Channel { get; set; }
    public long RemovedRecordId { get; set; }

    /// <summary>
    /// Method is long? and can be null. PayloadSeconds and AggregateBytes are plain longs
    /// defaulting to 0.
    /// </summary>
    public long? Method { get; set; }
    public long PayloadSeconds { get; set; }
    public long AggregateBytes { get; set; }
    public DateTimeOffset? LostAt { get; set; }
    public string EventUlid { get; set; } = null!;
}

public sealed class StorageIncidentPage
{
}

/// <summary>
/// Detailed per-camera storage diagnostics. Mode and Reason both start as "Normal", and the many
/// nullable counters stay null when a value is not known.
/// </summary>
public sealed class CameraStorageStatus
{
    public Guid CameraId { get; set; }
    public string Mode { get; set; } = "Normal";
    public double LossSeconds { get; set; }

    /// <summary>
    /// Many quantities come as Sectors/Bytes pairs. Nothing in this class converts one into the
    /// other, so each pair is filled independently.
    /// </summary>
    public long? ExpectedPlaybackSectors { get; set; }
    public long? ExpectedPlaybackBytes { get; set; }

    public long? PublishedPlaybackBytes { get; set; }

    public long CoverGrowingUnpublishedSectors { get; set; }
    public long CoverGrowingUnpublishedBytes { get; set; }

    public long? MinimumRequiredFrontierSectors { get; set; }
    public long? MinimumRequiredFrontierBytes { get; set; }
    public bool TheoreticalSaturated { get; set; }

    public long? ConservativeSectorTotal { get; set; }
    public long? ConservativeBytesUpperBound { get; set; }

    public bool ArchiveFullEnd { get; set; }
    public long? ArchivedInitialPageContinuation { get; set; }
    public long? ReadFailedEvidenceIncomplete { get; set; }
    public bool UnresolvedEvidence { get; set; }
    public long? GrowingPlaybackSectors { get; set; }

    public long? HighestVersionAction { get; set; }
    public long? ExtremeSectors { get; set; }
    public long? ExtremeBytes { get; set; }
    public long? UnpublishedSectors { get; set; }
    public long? UnpublishedBytes { get; set; }
    public long? EndLostSectors { get; set; }
    public long? EndLostBytes { get; set; }
    public bool CameraMismatch { get; set; }
    public long? MinimumLostSectors { get; set; }
    public long? MinimumLostBytes { get; set; }
    public long? OrphanIndicesPublished { get; set; }
    public bool HasOldPlaybackSectors { get; set; }
    public bool InsertedRecovery { get; set; }
    public bool Stuck { get; set; }
    /// <summary>
    /// CanRepair, RepairDeferred and the optional reason are independent flags. A deferred repair
    /// can still report CanRepair true.
    /// </summary>
    public bool CanRepair { get; set; }
    public string? AdoptionSafety { get; set; }
    public string RecommendedAction { get; set; } = "";
    public bool RepairDeferred { get; set; }
    public string? RepairDeferredReason { get; set; }
    public long? BlockedBytes { get; set; }
    public bool OtherWritesBlocked { get; set; }
    public bool OtherWritersBlocked { get; set; }
    public bool RetentionBlocked { get; set; }
    public long? BoundaryQueued { get; set; }
    public bool DeceptivePointerColumn { get; set; }
    public bool FalseRestartConflict { get; set; }
    public bool CacheHazard { get; set; }
    public bool JetStreamState { get; set; }
    public bool Journal { get; set; }
    public bool JournalNotRepairable { get; set; }
    public bool Os { get; set; }
    public long? Overflow { get; set; }

    public string? DetectionCompleteness { get; set; }
    public string Progress { get; set; } = "";

    public long? EvidenceNeeded { get; set; }

    public long? PointerReaders { get; set; }

    /// <summary>
    /// TimelineGaps is a nullable bool here, while StorageSummary.TimelineGaps is a list of ranges.
    /// The same name carries different types.
    /// </summary>
    public bool? TimelineGaps { get; set; }

    public string Reason { get; set; } = "Normal";
    public string? ReasonCode { get; set; }

    public List<string> Reasons { get; set; } = [];
    /// <summary>
    /// CloudQueue is constructed and CloudQueueEntries starts empty, so neither is null on a fresh
    /// instance.
    /// </summary>
    public CloudQueueStatus CloudQueue { get; set; } = new();
    public List<CloudSpoolEntry> CloudQueueEntries { get; set; } = [];
    public long LostArchive { get; set; }
}

/// <summary>
/// Retention policy defaults: a 30-day ring and an alert at 90 percent full.
/// </summary>
public sealed class RecordingPolicy
{
    public int RingDays { get; set; } = 30;
    public int NearFullAlertPercent { get; set; } = 90;
}

// ===== PlaybackSegment =====

public sealed class PlaybackSegment
{
    /// <summary>
    /// Playback query and result fields: Start and End strings that start null, a source id,
    /// optional date bounds, and a Limit that is 0 unless set.
    /// </summary>
    public string Start { get; set; } = null!;
    public string End { get; set; } = null!;
    public int SourceId { get; set; }
    public DateOnly? From { get; set; }
    public DateOnly? To { get; set; }
    public int Limit { get; set; }
}

/// <summary>
/// Cloud connection settings. ConnectionLimit defaults to 4 and Enabled to false, and the
/// identifiers start as empty strings.
/// </summary>
public sealed class CloudConnectionSettings
{
    public string Url { get; set; } = "";
    public string DeviceId { get; set; } = "";
    public string ConnectionToken { get; set; } = "";
    public bool Enabled { get; set; }
    public int ConnectionLimit { get; set; } = 4;
    public long RecordBacklogBytes { get; set; }
    public string RecordBacklogUpdatedAt { get; set; } = "";
}

/// <summary>
/// Result of a bandwidth check: measured speeds, the camera counts and plans allowed, and the
/// backlog in bytes and days.
/// </summary>
public sealed class CloudSpeedRecommendation
{
    public bool Ok { get; set; }
    public int DownloadMbps { get; set; }
    public int UploadMbps { get; set; }
    public int MaxCameras { get; set; }
    public List<int> AllowedCameraPlans { get; set; } = [];
    public string RequestedPlan { get; set; } = "";
    public bool PlanAllowed { get; set; }
    public long BacklogBytes { get; set; }
    public double BacklogDays { get; set; }
    public string Message { get; set; } = "";
}

/// <summary>
/// One recorded span that is available for cloud upload, with a byte size and an optional kind.
/// </summary>
public sealed class CloudRecordingSegment
{
    public Guid CameraId { get; set; }
    public string Start { get; set; } = "";
    public string End { get; set; } = "";
    public long Bytes { get; set; }
    public bool Recording { get; set; }
    public string? RecordingKind { get; set; }
}

/// <summary>
/// Upload queue figures. SpeedBytesPerSecond and SpeedMbps are stored separately and nothing here
/// derives one from the other. Using decimal megabits, 1,250,000 bytes per second corresponds to 10
/// Mbps.
/// </summary>
public sealed class CloudQueueStatus
{
    public long TotalBytes { get; set; }
    public long TotalSeconds { get; set; }
    public long SpeedBytesPerSecond { get; set; }
    public double SpeedMbps { get; set; }
    public string Algorithm { get; set; } = "";
    public double EstimatedSeconds { get; set; }
    public string Message { get; set; } = "";
    public double DailyBillableGb { get; set; }
    public double TodayBillableGb { get; set; }
    public double MonthlyBillableGb { get; set; }
}

/// <summary>
/// One spooled cloud request, with its path, size, part count, attempt count and reason.
/// </summary>
public sealed class CloudSpoolEntry
{
    public string ConnectionId { get; set; } = "";
    public string Method { get; set; } = "";
    public string Path { get; set; } = "";
    public long Bytes { get; set; }
    public int Parts { get; set; }
    public int Attempts { get; set; }
    public string CreatedAt { get; set; } = "";
    public string Reason { get; set; } = "";
}

/// <summary>
/// Cloud link status. ConnectionToken is nullable here but a non-null string in
/// CloudConnectionSettings, and ConnectionLimit again defaults to 4.
/// </summary>
public sealed class CloudStatus
{
    public bool Enabled { get; set; }
    public bool Connected { get; set; }
    public string Url { get; set; } = "";
    public string DeviceId { get; set; } = "";
    public string? ConnectionToken { get; set; }
    public int ConnectionLimit { get; set; } = 4;
    public string Message { get; set; } = "";
    public string? Notice { get; set; }
    public string LastConnectedAt { get; set; } = "";
    public string LastDisconnectedAt { get; set; } = "";
    /// <summary>
    /// Typed as object with an empty-string default, so any value type can be stored. A serializer
    /// writes whatever runtime type is assigned.
    /// </summary>
    public object LastPing { get; set; } = "";
    public object LastPong { get; set; } = "";
    public bool CloudImportPaused { get; set; }
    public CloudNotice[] Notices { get; set; } = [];
    /// <summary>
    /// Owner, Plan and License are nullable. HasOwner is a separate bool that is not kept in step
    /// with Owner here.
    /// </summary>
    public CloudOwner? Owner { get; set; }
    public bool HasOwner { get; set; }
    public CloudPlan? Plan { get; set; }
    public LicenseSummary? License { get; set; }
    public CloudCameraUsage[] CloudCameraUsage { get; set; } = [];
}

public sealed class CloudNotice
{
    public string Kind { get; set; } = "";
    public string Message { get; set; } = "";
}

/// <summary>
/// Cloud account owner, with optional country and phone and the verification and consent flags.
/// </summary>
public sealed class CloudOwner
{
    public string Email { get; set; } = "";
    public string? Country { get; set; }
    public string? PhoneNumber { get; set; }
    public bool EmailVerified { get; set; }
    public bool PhoneVerified { get; set; }
    public bool KvkkConsent { get; set; }
    public string CreatedAt { get; set; } = "";
}

/// <summary>
/// Cloud login request. RememberMe is bool? and can be omitted, while KvkkConsent is a plain bool
/// defaulting to false.
/// </summary>
public sealed class CloudAccountLoginRequest
{
    public string? CloudUrl { get; set; }
    public string? Email { get; set; }
    public string? Country { get; set; }
    public string? PhoneNumber { get; set; }
    public string? Password { get; set; }
    public bool? RememberMe { get; set; }
    public bool KvkkConsent { get; set; }
}

/// <summary>
/// Cloud plan, with Name defaulting to "FREE" and Currency to "TL". The numeric limits and price
/// are 0 unless set.
/// </summary>
public sealed class CloudPlan
{
    public string Name { get; set; } = "FREE";
    public long DailyBytes { get; set; }
    public int CameraLimit { get; set; }
    public int Price { get; set; }
    public string Currency { get; set; } = "TL";
    public int RetentionDays { get; set; }
    public int DailyUploadHours { get; set; }
}

public sealed class CloudCameraUsage
{
    public Guid CameraId { get; set; }
    public long UsageBytes { get; set; }
}

/// <summary>
/// Export request. Start, End and Format are nullable, Quality starts at its default literal, and
/// RetentionHours is 0 unless set.
/// </summary>
public sealed class ExportRequest
{
    public Guid CameraId { get; set; }
    public string? Start { get; set; }
    public string? End { get; set; }
    public string? Format { get; set; }
    public string Quality { get; set; } = "Eşdeğer";
    public string DestinationPath { get; set; } = "";
    public int RetentionHours { get; set; }
}

/// <summary>
/// USB attach/detach event, with partition and filesystem details and a counter field.
/// </summary>
public sealed class UsbEvent
{
    public string Type { get; set; } = "";
    public DateTimeOffset Time { get; set; }
    public string Partition { get; set; } = "";
    public string Drive { get; set; } = "";
    public string Uuid { get; set; } = "";
    public string FileSystem { get; set; } = "";
    public string Label { get; set; } = "";
    public int GpuHealthReruns { get; set; }
}

/// <summary>
/// Export job progress. BytesCopied and BytesTotal are tracked beside a separate Progress string,
/// and nothing here ties the two together.
/// </summary>
public sealed class ExportJob
{
    public string Id { get; set; } = "";
    public string CameraId { get; set; } = "";
    public string CameraName { get; set; } = "";
    public string Drive { get; set; } = "";
    public string Partition { get; set; } = "";
    public string VolumeLabel { get; set; } = "";
    public string Start { get; set; } = "";
    public string End { get; set; } = "";
    public string Quality { get; set; } = "";
    public string Status { get; set; } = "";
    public string Message { get; set; } = "";
    public string? DestinationPath { get; set; }
    public string? Progress { get; set; }
    public DateTimeOffset? LastRetryAt { get; set; }
    public long BytesCopied { get; set; }
    public long BytesTotal { get; set; }
    public double SpeedMbps { get; set; }
}

/// <summary>
/// Candidate export target, described by path, drive, partition, filesystem and label.
/// </summary>
public sealed class ExportDestination
{
    public string Id { get; set; } = "";
    public string Path { get; set; } = "";
    public string Drive { get; set; } = "";
    public string Partition { get; set; } = "";
    public string Filesystem { get; set; } = "";
    public string VolumeLabel { get; set; } = "";
}

/// <summary>
/// Settings with RangeMeters defaulting to 50 and Enabled to false.
/// </summary>
public sealed class MelbeliaSettings
{
    public bool Enabled { get; set; }
    public int RangeMeters { get; set; } = 50;
}

/// <summary>
/// Per-camera recording figures. UsagePercent and the day estimates are stored values, not computed
/// from the byte counts in this class.
/// </summary>
public sealed class CameraRecordingStats
{
    public long RecordedBytes { get; set; }
    public long TotalBytes { get; set; }
    public double UsagePercent { get; set; }
    public double ProtectedDays { get; set; }
    public double NearFullDays { get; set; }
    public int Recordings { get; set; }
}

public sealed class CameraDeviceInfo
{
    public string Vendor { get; set; }="";
    public string Model { get; set; } = "";
    public string Firmware { get; set; } = "";
}

public sealed class CatalogBrand
{
    public string Name { get; set; } = "";
    public bool Generic { get; set; }
}

/// <summary>
/// Catalog entry. Channel is a string here, not an int as in the camera requests, and Default marks
/// the preselected entry.
/// </summary>
public sealed class CatalogModel
{
    public string Vendor { get; set; } = "";
    public string Model { get; set; } = "";
    public string Codec { get; set; } = "";
    public string Channel { get; set; } = "";
    public string Path { get; set; } = "";
    public string ProfileToken { get; set; } = "";
    public string ProfileName { get; set; } = "";
    public string Description { get; set; } = "";
    public bool Default { get; set; }
}

/// <summary>
/// Non-nullable orientation: 0 degrees with no mirror or flip unless set. It has the same three
/// fields that UpdateCameraRequest carries as nullables.
/// </summary>
public sealed class CameraOrientation
{
    public int RotationDegrees { get; set; }
    public bool Mirror { get; set; }
    public bool FlipVertical { get; set; }
}

/// <summary>
/// One stream profile with resolution, bitrate, frame rate and URL. Score, Recommended and Reason
/// let a producer rank the profiles.
/// </summary>
public sealed class CameraStreamInfo
{
    public string ProfileToken { get; set; } = "";
    public string ProfileName { get; set; } = "";
    public string Codec { get; set; } = "";
    public int Width { get; set; }
    public int Height { get; set; }
    public int BitrateKbps { get; set; }
    public int FrameRate { get; set; }
    public string RtspUrl { get; set; } = "";
    public bool Recommended { get; set; }
    public string Source { get; set; } = "";
    public bool Main { get; set; }
    public bool Sub { get; set; }
    public int Score { get; set; }
    public string Reason { get; set; } = "";
}

/// <summary>
/// Streams offered for a channel, with the selected codec. Streams starts as an empty array.
/// </summary>
public sealed class CameraStreamsResponse
{
    public bool Onvif { get; set; }
    public bool Dynamic { get; set; }
    public int Channel { get; set; }
    public string SelectedCodec { get; set; } = "";
    public CameraStreamInfo[] Streams { get; set; } = [];
}

public sealed class CameraStreamsRequest
{
    public string? Codec { get; set; }
}

/// <summary>
/// Pan/tilt/zoom capabilities as independent flags, plus a preset count. Every flag defaults to
/// false.
/// </summary>
public sealed class CameraPtzInfo
{
    public bool Supported { get; set; }
    public bool Active { get; set; }
    public int PresetCount { get; set; }
    public bool CanPan { get; set; }
    public bool CanTilt { get; set; }
    public bool CanZoom { get; set; }
    public bool SpaceFan { get; set; }
    public bool SpaceTilt { get; set; }
    public bool SpaceZoom { get; set; }
    public bool SpaceFanSpeed { get; set; }
    public bool SpaceTiltSpeed { get; set; }
    public bool SpaceZoomSpeed { get; set; }
    public bool HomeSupported { get; set; }
    public bool AuxiliarySupported { get; set; }
    public bool PresetTour { get; set; }
}

/// <summary>
/// Movement vector with three doubles. This class sets no range on them.
/// </summary>
public sealed class CameraPtzMove
{
    public double Pan { get; set; }
    public double Tilt { get; set; }
    public double Zoom { get; set; }
}

public sealed class CameraPtzPreset
{
    public string Token { get; set; } = "";
    public string Name { get; set; } = "";
}

public sealed class CameraPtzPresetRequest
{
    public string? Name { get; set; }
    public string? Token { get; set; }
}

/// <summary>
/// Audio capabilities and state. Codec defaults to the G.711 μ-law label, and every flag defaults
/// to false.
/// </summary>
public sealed class CameraAudioInfo
{
    public bool Supported { get; set; }
    public bool Active { get; set; }
    public bool Disabled { get; set; }
    public int InputChannels { get; set; }
    public int OutputChannels { get; set; }
    public int BackchannelChannels { get; set; }
    public int DecoderChannels { get; set; }
    public int InputTracks { get; set; }
    public int RequestedTracks { get; set; }
    public int ActiveSegments { get; set; }
    public string Codec { get; set; } = "G.711 μ-law";
    public string Status { get; set; } = "";
    public bool Outputs { get; set; }
    public bool BackchannelSupported { get; set; }
    public bool GateSupported { get; set; }
    public bool AudioCaptureCapable { get; set; }
    public bool BackchannelCaptureCapable { get; set; }
    public string BackchannelCodec { get; set; } = "";
    public bool AudioDecodeCapable { get; set; }
    public bool GateOpen { get; set; }
    public bool Available { get; set; }
}

/// <summary>
/// Analytics engine counters. FramesAnalyzed is an int while the other counters are longs, and
/// Cameras starts as an empty list.
/// </summary>
public sealed class AnalyticsStatus
{
    public bool Active { get; set; }
    public string Engine { get; set; } = "";
    public string Model { get; set; } = "";
    public int FramesAnalyzed { get; set; }
    public long EventsGenerated { get; set; }
    public long FramesSkipped { get; set; }
    public long AnalysisFailures { get; set; }
    public int Queued { get; set; }
    public string LastRun { get; set; } = "";
    public string LastError { get; set; } = "";
    public List<CameraRecordingStats> Cameras { get; set; } = [];
}

public sealed class AnalyticsFrameEvidence
{
    public string ImagePath { get; set; } = "";
    public long ImageBytes { get; set; }
    public string Start { get; set; } = "";
    public string Time { get; set; } = "";
    public string End { get; set; } = "";
}

/// <summary>
/// Extends AnalyticsEvent with a recording id and an Evidence object that is always constructed on
/// a new instance.
/// </summary>
public sealed class AnalyticsEventDetail : AnalyticsEvent
{
    public Guid RecordingId { get; set; }
    public AnalyticsFrameEvidence Evidence { get; set; } = new();
}

/// <summary>
/// Playback window around an event. Date is optional, and EventTime sits between Start and End as a
/// string.
/// </summary>
public sealed class AnalyticsEventPlayback
{
    public string Start { get; set; } = "";
    public string End { get; set; } = "";
    public string EventTime { get; set; } = "";
    public int SourceId { get; set; }
    public DateOnly? Date { get; set; }
}

public sealed class AnalyticsFaceSample
{
    public string Id { get; set; } = "";
    public string PersonId { get; set; } = "";
    public string ImagePath { get; set; } = "";
    public long ImageBytes { get; set; }
    public string CreatedAt { get; set; } = "";
}

/// <summary>
/// Known person record. SampleCount is stored separately from the Faces array, so the two can
/// differ.
/// </summary>
public sealed class AnalyticsPerson
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public int SampleCount { get; set; }
    public string LastSeen { get; set; } = "";
    public AnalyticsFaceSample[] Faces { get; set; } = [];
}

public sealed class AnalyticsPersonRequest
{
    public string? Name { get; set; }
}

/// <summary>
/// Face enrollment from an event frame. X, Y, Width and Height are doubles whose unit is not fixed
/// here. PersonId or Name may be given.
/// </summary>
public sealed class AnalyticsEnrollRequest
{
    public Guid CameraId { get; set; }
    public string? EventTime { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public string? PersonId { get; set; }
    public string? Name { get; set; }
}

/// <summary>
/// Attendance line. PersonId defaults to "?" so an unmatched row still has a non-empty id.
/// </summary>
public sealed class AttendanceRow
{
    public string Name { get; set; } = "";
    public string PersonId { get; set; } = "?";
    public int FirstSeen { get; set; }
    public int LastSeen { get; set; }
    public int Events { get; set; }
    public int SceneId { get; set; }
}

/// <summary>
/// Channel selection that accepts a single Channel or arrays of channels and of enabled and
/// disabled channels, all nullable.
/// </summary>
public sealed class AnalyticsChannelsRequest
{
    public int? Channel { get; set; }
    public int[]? Channels { get; set; }
    public int[]? Enabled { get; set; }
    public int[]? Disabled { get; set; }
}

/// <summary>
/// Pairing response with a signature, a status, and an ExpiresAt stored as a long.
/// </summary>
public sealed class CloudPairingResponse
{
    public string Url { get; set; } = "";
    public string DeviceId { get; set; } = "";
    public string? ConnectionToken { get; set; }
    public long ExpiresAt { get; set; }
    public string Signature { get; set; } = "";
    public string Status { get; set; } = "";
    public string Message { get; set; } = "";
}

/// <summary>
/// Alert switches, each defaulting to true. StorageLowPercent defaults to 90, and
/// DiskHealthCooldownMinutes to 360, which is six hours.
/// </summary>
public sealed class AlertSettings
{
    public bool Enabled { get; set; } = true;
    public bool RaidEnabled { get; set; } = true;
    public bool CameraConflictEnabled { get; set; } = true;
    public bool StorageDegradedEnabled { get; set; } = true;
    public bool FileSystemEnabled { get; set; } = true;
    public bool SpindleNoiseEnabled { get; set; } = true;
    public bool GpuTimeoutEnabled { get; set; } = true;
    public bool RecordingEnabled { get; set; } = true;
    public bool StorageLowEnabled { get; set; } = true;
    public bool DiskHealthEnabled { get; set; } = true;
    public bool NetworkPortEnabled { get; set; } = true;
    public bool BackupEnabled { get; set; } = true;
    public bool ExportEnabled { get; set; } = true;
    public bool CloudEnabled { get; set; } = true;
    public int StorageLowPercent { get; set; } = 90;
    public int DiskHealthCooldownMinutes { get; set; } = 360;
}

/// <summary>
/// Stored alert entry. Level defaults to "info", and Time is a string.
/// </summary>
public sealed class AlertHistory
{
    public long Id { get; set; }
    public string Level { get; set; } = "info";
    public string Title { get; set; } = "";
    public string Detail { get; set; } = "";
    public string Time { get; set; } = "";
    public string Key { get; set; } = "";
}

/// <summary>
/// Alarm settings. Enabled and Armed default to false while MotionEnabled defaults to true.
/// Sensitivity starts at 60, MinDurationMs at 1200 (1.2 seconds) and CooldownSeconds at 30.
/// </summary>
public sealed class AlarmSettings
{
    public bool Enabled { get; set; }
    public bool Armed { get; set; }
    public bool ScheduleEnabled { get; set; }
    public bool MotionEnabled { get; set; } = true;
    public bool HumanEnabled { get; set; }
    public bool VehicleEnabled { get; set; }
    public bool OtherEnabled { get; set; }
    public int Sensitivity { get; set; } = 60;
    public int MinDurationMs { get; set; } = 1200;
    public int CooldownSeconds { get; set; } = 30;
    /// <summary>
    /// CameraId is an int here, while most camera ids in this file are Guid or string.
    /// </summary>
    public int CameraId { get; set; }
    public string RecipientEmail { get; set; } = "";
    public string TelegramChatId { get; set; } = "";
    public bool TelegramEnabled { get; set; }
}

/// <summary>
/// Arm state. ArmedUntil is a nullable string, so an unset end time stays null.
/// </summary>
public sealed class AlarmArmState
{
    public bool Armed { get; set; }
    public string? ArmedUntil { get; set; }
}

public sealed class AlarmLiveFeed
{
    public bool Open { get; set; }
    public int Severity { get; set; }
    public string Id { get; set; } = "";
    public string CameraId { get; set; } = "";
    public string Time { get; set; } = "";
    public string Title { get; set; } = "";
    public string Category { get; set; } = "info";
}

/// <summary>
/// Arm request. Confirm defaults to false and Minutes to 0, since plain value types are used.
/// </summary>
public sealed class AlarmArmRequest
{
    public bool Confirm { get; set; }
    public int Minutes { get; set; }
}

/// <summary>
/// Diagnostic snapshot of alarm and motion detection, made of flags and counters.
/// AlarmMotionCoordinatesChanged and AlarmMotionZoneChanged alone default to true, and
/// MotionMinObjects starts at 1.
/// </summary>
public sealed class AlarmDetectionPlan
{
    public bool AlarmRunning { get; set; }
    public bool AlarmArmNow { get; set; }
    public bool AlarmAutoArmMode { get; set; }
    public bool AlarmBlind { get; set; }
    public bool AlarmEnabled { get; set; }
    public bool AlarmReady { get; set; }
    public bool AlarmScheduleActive { get; set; }
    public bool AlarmTokenPresent { get; set; }
    public int AlarmCameraId { get; set; }
    public int AlarmCooldownSeconds { get; set; }
    public long AlarmCounter { get; set; }
    public long AlarmErrors { get; set; }
    public long AlarmModelSwitches { get; set; }

    public bool AlarmRecorderAlign { get; set; }
    public string? AlarmResultHash { get; set; }
    public string? AlarmSection { get; set; }

    public bool AlarmMotionSupported { get; set; }
    public bool AlarmFtsSkip { get; set; }
    public bool AlarmMotionBlind { get; set; }
    public bool AlarmMotionBasisChanged { get; set; }
    public bool AlarmMotionCoordinatesChanged { get; set; } = true;
    public bool AlarmMotionZoneChanged { get; set; } = true;
    public bool MotionReset { get; set; }
    public bool MotionCurrentPlaneReset { get; set; }
    public bool MotionCounterStarted { get; set; }
    public bool MotionPartial { get; set; }
    public bool MotionIncomplete { get; set; }
    public bool AlarmMotionCurrentPlaneStored { get; set; }
    public bool AlarmMotionEnabled { get; set; }
    public bool AlarmMotionEntryActive { get; set; }
    public bool AlarmMotionPrepared { get; set; }
    public bool AlarmMotionReady { get; set; }
    public bool AlarmMotionSourceChanged { get; set; }
    public bool AlarmMotionSourceKnown { get; set; }
    public bool AlarmMotionSourceProbeSupported { get; set; }
    public bool AlarmMotionSourceReady { get; set; }
    public bool AlarmMotionSourceStable { get; set; }
    public bool AlarmMotionVisualChanged { get; set; }
    public bool AlarmMotionVisualReady { get; set; }
    public int AlarmMotionBlindScenes { get; set; }
    public long MotionBrokenReports { get; set; }
    public long MotionCancels { get; set; }
    public int MotionCurrentEvaluationHistoryCount { get; set; }
    public long MotionCurrentEvaluations { get; set; }
    public long MotionCurrentPlaneRequested { get; set; }
    public long MotionDecodeFailures { get; set; }
    public int MotionEvaluationHistoryCount { get; set; }
    public long MotionEvaluations { get; set; }
    public long MotionFts { get; set; }
    public long MotionFtsSkips { get; set; }
    public long MotionInvalidSampleJobs { get; set; }
    public long MotionInvalidSamples { get; set; }
    public int MotionLastCounterMotion { get; set; }
    public long MotionLastCounterObjects { get; set; }
    public long MotionLastCounterScene { get; set; }
    public long MotionLastCurrentPlaneMotion { get; set; }
    public long MotionLastCurrentPlaneScene { get; set; }
    public long MotionLastNetstringFail { get; set; }
    public long MotionLastNetstringTotal { get; set; }
    public int MotionLastObjects { get; set; }
    public long MotionLastRecognition { get; set; }
    public long MotionLastScene { get; set; }
    public long MotionLastSupplement { get; set; }
    public long MotionLastSupplementScene { get; set; }
    public long MotionLastTime { get; set; }
    public int MotionMinObjects { get; set; } = 1;
    public long MotionMinSpanMs { get; set; }
    public int MotionReadyMs { get; set; }
    public double MotionRecognitionPercent { get; set; }
    public double MotionSensitivity { get; set; }
}

/// <summary>
/// Motion settings, with defaults of sensitivity 60, MinDurationMs 1000 and CooldownSeconds 2.
/// These are shorter than the AlarmSettings defaults of 1200 ms and 30 s.
/// </summary>
public sealed class MotionSettings
{
    public bool Enabled { get; set; }
    public int Sensitivity { get; set; } = 60;
    public int MinDurationMs { get; set; } = 1000;
    public int CooldownSeconds { get; set; } = 2;
    public int CameraId { get; set; }
}

/// <summary>
/// Running flag, a checked counter and the monitored cameras, which start as an empty list.
/// </summary>
public sealed class NativeMotionStatus
{
    public bool Running { get; set; }
    public int Checked { get; set; }
    public List<MotionCamera> Cameras { get; set; } = [];
}

public sealed class MotionCamera
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
    public int Channel { get; set; }
}

/// <summary>
/// Positional record, so instances compare by value. Boxes and Labels are arrays, and record
/// equality compares them by reference, not by content. The extra members are init-only.
/// </summary>
public sealed record MotionEvent(string Id, int Channel, DateTimeOffset Time, double Score)
{
    public string Kind { get; init; } = "motion";
    public double SourceAspect { get; init; }
    public bool ClientOutline { get; init; }
    public string Sensitivity { get; init; } = "medium";
    public MotionMask[] Boxes { get; init; } = [];
    public Guid CameraId { get; init; }
    public string[] Labels { get; init; } = [];
}

/// <summary>
/// Record of a time span. Nothing here enforces that Start is at or before End.
/// </summary>
public sealed record MotionInterval(DateTimeOffset Start, DateTimeOffset End);

/// <summary>
/// Bot status, with a subscriber count stored apart from any subscriber list.
/// </summary>
public sealed class MelbeliaBot
{
    public bool Enabled { get; set; }
    public bool Online { get; set; }
    public string Status { get; set; } = "";
    public int SubscriberCount { get; set; }
}

/// <summary>
/// Per-subscriber state, with counters, timestamps held as longs, and block and push flags.
/// </summary>
public sealed class MelbeliaSubscriber
{
    public string Did { get; set; } = "";
    public string Status { get; set; } = "";
    public string Relay { get; set; } = "";
    public long DailyCount { get; set; }
    public string LastMessage { get; set; } = "";
    public long LastEventSeq { get; set; }
    public bool Push { get; set; }
    public string DeviceFingerprint { get; set; } = "";
    public bool Active { get; set; }
    public long WindowCount { get; set; }
    public long LastEnvelopeAt { get; set; }
    public long LastMessageAt { get; set; }
    public bool Blocked { get; set; }
    public bool InitialSent { get; set; }
}

public sealed class NetworkAdapterSettings
{
    public string InterfaceName { get; set; } = "";
    public bool Dhcp { get; set; }
    public string Address { get; set; } = "";
    public string SubnetMask { get; set; } = "";
    public string Gateway { get; set; } = "";
    public string[] Dns { get; set; } = [];
}

/// <summary>
/// Full adapter report. Metric and PrefixLength are ints defaulting to 0, and DnsSource is
/// nullable.
/// </summary>
public sealed class NetworkAdapterDetails
{
    public int InterfaceIndex { get; set; }
    public string InterfaceName { get; set; } = "";
    public string MacAddress { get; set; } = "";
    public string Status { get; set; } = "";
    public string Configuration { get; set; } = "";
    public string Type { get; set; } = "";
    public string Driver { get; set; } = "";
    public long SpeedMbit { get; set; }
    public string Address { get; set; } = "";
    public int PrefixLength { get; set; }
    public string Gateway { get; set; } = "";
    public string[] Dns { get; set; } = [];
    public int Metric { get; set; }

    public string? DnsSource { get; set; }
}

/// <summary>
/// Hostname change. Name defaults to empty, and OldName is optional.
/// </summary>
public sealed class NetworkHostnameRequest
{
    public string Name { get; set; } = "";
    public string? OldName { get; set; }
}

public sealed class NetworkConfirmRequest
{
    public bool Confirm { get; set; }
}

/// <summary>
/// Exposure settings. Profile defaults to "localNetwork", UPnP is off, Mappings starts empty and
/// Status is constructed.
/// </summary>
public sealed class NetworkExposureSettings
{
    public string Profile { get; set; } = "localNetwork";
    public bool Upnp { get; set; }
    public UpnpMappingStatus[] Mappings { get; set; } = [];
    public UpnpStatus Status { get; set; } = new();
}

public sealed class NetworkPendingChange
{
    public bool Pending { get; set; }
}

public sealed class DiscoveryStatus
{
    public bool Supported { get; set; }
    public bool Enabled { get; set; }
    public bool Running { get; set; }
}

public sealed class DiscoveryHealth
{
}

/// <summary>
/// One port mapping. Protocol defaults to "TCP".
/// </summary>
public sealed class UpnpMappingStatus
{
    public string Service { get; set; } = "";
    public int Port { get; set; }
    public string Protocol { get; set; } = "TCP";
    public string Status { get; set; } = "";
}

public sealed class UpnpStatus
{
    public bool Active { get; set; }
    public int Settings { get; set; }
    public int ActiveGenerations { get; set; }
    public int DevicesFound { get; set; }
    public int RouterMappingsPresent { get; set; }
}

/// <summary>
/// Network settings bundle. Adapters starts as an empty array, and every other section is nullable
/// and can be left out.
/// </summary>
public sealed class NetworkSettingsResponse
{
    public NetworkAdapterDetails[] Adapters { get; set; } = [];
    public NetworkHostnameRequest? Hostname { get; set; }
    public NetworkConfirmRequest? Confirm { get; set; }
    public NetworkExposureSettings? Exposure { get; set; }
    public NetworkPendingChange? Pending { get; set; }
    public DiscoveryStatus? Discovery { get; set; }
    public DiscoveryHealth? Health { get; set; }
    public UpnpStatus? Upnp { get; set; }
}

/// <summary>
/// Wi-Fi status. CurrentSettings and NewSettings are of this same type, so instances nest, and
/// their own nested settings are usually left null.
/// </summary>
public sealed class NetworkWifiStatus
{
    public bool Supported { get; set; }
    public bool Enabled { get; set; }
    public bool HardwareEnabled { get; set; }
    public string Interface { get; set; } = "";
    public string Ssid { get; set; } = "";
    public string Security { get; set; } = "";
    public int Signal { get; set; }
    public string Message { get; set; } = "";
    public NetworkWifiStatus? CurrentSettings { get; set; }
    public NetworkWifiStatus? NewSettings { get; set; }
}

/// <summary>
/// Visible network. Encrypted, Saved and Connected are independent flags, and Channel is an
/// optional string.
/// </summary>
public sealed class NetworkWifiNetwork
{
    public string Ssid { get; set; } = "";
    public int Signal { get; set; }
    public string Security { get; set; } = "";
    public bool Encrypted { get; set; }
    public bool Saved { get; set; }
    public bool Connected { get; set; }
    public string? Channel { get; set; }

    public string? NetworksPropertyWithInvalidNamePassword { get; set; }
}

public sealed class NetworkWifiScanResponse
{
    public bool Operational { get; set; }
}

/// <summary>
/// Connect request. AutoConnect is bool?, so leaving it out differs from sending false.
/// </summary>
public sealed class NetworkWifiConnectRequest
{
    public string Ssid { get; set; } = "";
    public string Password { get; set; } = "";
    public bool? AutoConnect { get; set; }
}

/// <summary>
/// Interface role assignment. Each role is nullable and can be sent alone.
/// </summary>
public sealed class NetworkRolesRequest
{
    public string? Internet { get; set; }
    public string? Camera { get; set; }
    public string? WifiInterface { get; set; }
    public string? MirroredPhysicalInterface { get; set; }
}

/// <summary>
/// Route entry, with Metric defaulting to 0 and Persistent to false.
/// </summary>
public sealed class NetworkRoute
{
    public string Destination { get; set; } = "";
    public string Gateway { get; set; } = "";
    public string Interface { get; set; } = "";
    public int Metric { get; set; }
    public bool Persistent { get; set; }
}

public sealed class NetworkRoutesRequest
{
    public bool DefaultOnly { get; set; }
}

/// <summary>
/// Planned network change set. Changed and NetworkRoles start as empty arrays, and Eligible and
/// Enabled default to false.
/// </summary>
public sealed class NetworkPlan
{
    public bool Eligible { get; set; }
    public bool Enabled { get; set; }
    public string Reason { get; set; } = "";
    public string ReasonCode { get; set; } = "";
    public NetworkChange[] Changed { get; set; } = [];
    public int IgnoredDefaultRouteCount { get; set; }
    public NetworkRole[] NetworkRoles { get; set; } = [];
}

/// <summary>
/// Saved Wi-Fi profile. Signal is a nullable string here, while NetworkWifiNetwork.Signal is an
/// int.
/// </summary>
public sealed class NetworkWifiProfile
{
    public string Ssid { get; set; } = "";
    public string Security { get; set; } = "";
    public string? Signal { get; set; }
    public bool Persistent { get; set; }
    public bool Enabled { get; set; }
    public bool Configured { get; set; }
    public int Priority { get; set; }

    public string? NetworksPropertyWithInvalidNamePasswordNoResetKeyField { get; set; }
}

/// <summary>
/// One planned change. Kind, Name and Status are always strings, and the other fields are nullable
/// and filled only when they apply to that change.
/// </summary>
public sealed class NetworkChange
{
    public string Kind { get; set; } = "";
    public string Name { get; set; } = "";
    public string Status { get; set; } = "";
    public string? Ssid { get; set; }
    public string? Security { get; set; }
    public string? Destination { get; set; }
    public string? Gateway { get; set; }
    public string? Interface { get; set; }
    public int? Metric { get; set; }
    public string? MacAddress { get; set; }
    public string? PreviousName { get; set; }
    public string? NewName { get; set; }
    public bool? DefaultOnly { get; set; }
    public bool? Persistent { get; set; }
}

/// <summary>
/// Mount points assigned to a camera. AssignmentStatus defaults to "complete".
/// </summary>
public sealed class CameraStorageAssignment
{
    public string PrimaryMount { get; set; } = "";
    public string BackupMount { get; set; } = "";
    public string BatchMount { get; set; } = "";

    public string AssignmentStatus { get; set; } = "complete";
}

/// <summary>
/// Recording disk entry, with a byte size and state and demand strings.
/// </summary>
public sealed class RecordingDisk
{
    public string Id { get; set; } = "";
    public string Mount { get; set; } = "";
    public string Model { get; set; } = "";
    public string Device { get; set; } = "";
    public long Bytes { get; set; }
    public string Family { get; set; } = "";

    public string State { get; set; } = "";
    public string Demand { get; set; } = "";
}

/// <summary>
/// USB monitor state. Last is constructed, so it is never null on a new instance.
/// </summary>
public sealed class UsbEventStatus
{
    public bool Active { get; set; }
    public UsbEvent Last { get; set; } = new();
}

/// <summary>
/// Resource snapshot using unsigned types, so negative values cannot be stored. If
/// ThermalCelsiusTenths holds tenths of a degree, 452 reads as 45.2 °C. Gpu and Gpu2 are both
/// constructed.
/// </summary>
public sealed class DeviceResources
{
    public GpuInfo Gpu { get; set; } = new();
    public uint ActiveCameras { get; set; }
    public uint RecordingCameras { get; set; }
    public ulong RingCapacityBytes { get; set; }
    public double RingDays { get; set; }
    public ulong BackupStores { get; set; }
    public int NearFullAlertPercent { get; set; }
    public double ProtectedDays { get; set; }
    public uint CpuUsagePercent { get; set; }
    public ulong MemoryTotalBytes { get; set; }
    public ulong MemoryAvailableBytes { get; set; }
    public ushort ThermalCelsiusTenths { get; set; }
    public GpuHealthReport Gpu2 { get; set; } = new();
}

