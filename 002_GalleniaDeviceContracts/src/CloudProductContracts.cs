namespace Gallenia.Device.Contracts;

/// <summary>
/// CameraId is a string here, not the Guid used by CameraRecordingStats.
/// </summary>
public sealed record CloudSpoolEntry(DateTimeOffset ObservedAt, string CameraId, string CameraName,
    DateTimeOffset SegmentStart, DateTimeOffset SegmentEnd, long Bytes, string Etag, int Profile,
    string SpoolPath, string LockType, string LockPath, int RetryCount, string? Error);

// --- The account owner (write-once; the source of the Local data key) --------

public sealed record CloudOwner(string AccountId, string AppFingerprint, string DataKeyToken,
    DateTimeOffset CreatedAt);

/// <summary>The owner's chosen cloud identity — the server assigns the opaque
/// client_id, the brain never invents one. In LAN-only cloud mode a Local account
/// needs only this email; in cloud mode it is the account's email and password.</summary>
public sealed record CloudAccountLoginRequest(string? Email, string? Password);

/// <summary>Backup data captured before erase is an encrypted form owned by the
/// brain, not a plaintext path in settings. For Local accounts, decryption needs
/// the separately exported recovery key shown once at setup.</summary>
public sealed record CloudPlan(bool? Active, string? PlanId, string? Name, DateTimeOffset? ExpiresAt,
    int? CameraLimit, long? StorageLimitBytes, long? UploadLimitBytes, int? RetentionDays, string? Status);
/// <summary>
/// LastChangeAt is the only optional value; all others are required.
/// </summary>
public sealed record CloudCameraUsage(string CameraId, string Name, string State, string Message, long Bytes,
    long UploadBytes, int RetentionDays, DateTimeOffset? LastChangeAt);
