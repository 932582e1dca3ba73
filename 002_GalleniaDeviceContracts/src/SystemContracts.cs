namespace Gallenia.Device.Contracts;

/// <summary>
/// The serializer context sets no ignore condition, so these null defaults are written as explicit
/// JSON nulls rather than dropped from the object.
/// </summary>
public record SystemInfo(
    string ProductName,
    string Version,
    string DeviceName,
    string DeviceId,
    bool IsSetupRequired,
    bool IsLicenseValid,
    string UpdateStatus,
    DateTimeOffset? LastUpdateCheckTime,
    DateTimeOffset? ExpiresAt,
    int MaxCameras,
    int DeviceStorageRetentionDays,
    string HardwareModel,
    string SoftwareEdition,
    // Broad platform order, e.g. [ "Intel", "Custom" ].
    IReadOnlyList<string>? Platforms = null,
    // Exact vendor, e.g. "Custom Device Inc.". Display only; platform is the int
    // identity. Absent before an authorized license carried the vendor.
    string? VendorName = null,
    // Codec path, e.g. "QSV", "AMF", "NVENC", or "Software". Absent before an
    // authorized license carried acceleration and the media engine opened with it.
    string? HardwareAcceleration = null,
    // Hardened .NET health snapshot: each poll to GET /api/v1/system/info
    // summarizes the latest heartbeat sample during its flow. Absent before the
    // service has taken its first sample.
    DeviceInfoSnapshot? DeviceInfo = null);

/// <summary>
/// CurrentTime is a preformatted string, not a DateTimeOffset, so serialization does no offset
/// handling for it.
/// </summary>
public record SystemTimeStatus(
    bool IsAdmin,
    bool IsNtpEnabled,
    string CurrentTime);

public record SystemUpdateStatus(
    string CurrentVersion,
    string NewVersion,
    string Message);

/// <summary>
/// Both values are plain strings and Timezone may be null, so the JSON reader does no date or zone
/// parsing here.
/// </summary>
public record SystemTimeRequest(
    string DateTime,
    string? Timezone);

public record CompleteSetupRequest(
    string DeviceName,
    string Password);

public record LoginRequest(
    string Username,
    string Password);

public record PowerRequest(string Action);

public record FactoryResetRequest(string ConfirmationWord);

/// <summary>
/// Role is a free string here, as in UserInfo and CreateUserRequest, so no enum constrains its
/// values during deserialization.
/// </summary>
public record LoginResponse(
    string Token,
    string Username,
    string Role);

public record LogoutResponse(string Status);

// Features is absent when the signed license carries no features section (backwards
// compatible with tokens issued before per-operator features existed) - everything unlocked.
public record UserInfo(
    Guid Id,
    string Username,
    string Role,
    DateTimeOffset CreatedAt,
    UserFeatures? Features = null);

// Per-operator feature whitelist. Booleans are explicit allow/deny. RecordingRetentionDays
// (0..365) is only consulted for operators - a value above the effective global answers
// "Cannot set the retention of recordings above global setting".
// AudioCodec: "AAC", "PCM8" - both audio AND video encoders (ALAW/MULAW carry no video
// codecs, so choosing one forces a codec-less service). Audio fidelity has no legitimate
// third option. Must be one of the audio codecs this hardware can encode, else "Bad Request".
public record UserFeatures(
    bool Gps,
    bool Ptz,
    bool FourCoreDecoding,
    bool LiveView,
    bool Playback,
    bool Alerts,
    bool Analytics,
    int RecordingRetentionDays,
    string AudioCodec,
    // AddCameras/AssignCameras gates - default ABSENT from an explicit policy means ALLOWED,
    // so policies that never wrote these keys keep working unchanged.
    bool AddCameras = true,
    bool AssignCameras = true);

/// <summary>
/// Features is optional. An omitted key arrives as null, which is distinct from a UserFeatures with
/// every flag false.
/// </summary>
public record CreateUserRequest(
    string Username,
    string Password,
    string Role,
    UserFeatures? Features = null);

// Features is a full REPLACE when supplied (every field), not a partial merge.
public record UpdateUserRequest(string? Username, string? Role, UserFeatures? Features = null);

public record ChangePasswordRequest(string NewPassword);

public record RecoveryChallengeResponse(
    string Token,
    string Challenge);

public record RecoveryResetRequest(
    string Code,
    string NewPassword);

public record OnlineRecoveryRequest(string DeviceMajor);

/// <summary>
/// DeviceId and DeviceMajor are both required strings; the local OnlineRecoveryRequest carries only
/// DeviceMajor.
/// </summary>
public record OnlineRecoveryCloudRequest(string DeviceId, string DeviceMajor);

public record OnlineRecoveryCloudResponse(bool Found, string? DeviceName, string? SoftwareEdition);

public record OnlineRecoveryResponse(string Token);

public record ApiMessage(string Message);
