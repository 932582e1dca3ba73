namespace Gallenia.Device.Contracts;

/// <summary>
/// Access rights carried by every signed token. Admin implies
/// every capability; viewers should lack management features.
/// </summary>
public sealed record UserFeatures(
    bool Admin,
    bool SeeLive,
    bool Playback,
    bool Export,
    bool Cameras);

/// <summary>
/// Exactly one account is the ordinary operator created during setup.
/// </summary>
public sealed record CreateUserRequest(
    string Username,
    string Password,
    string? DisplayName,
    string? Role);

/// <summary>
/// Both fields are nullable, so an omitted one binds null.
/// </summary>
public sealed record UpdateUserRequest(
    string? DisplayName,
    string? Role);

/// <summary>
/// Both passwords are non-nullable strings in a single request body.
/// </summary>
public sealed record ChangePasswordRequest(
    string CurrentPassword,
    string NewPassword);

/// <summary>
/// Recovery-bundle code. Reading the TOML is the device-owner's only proof of possession.
/// If the file is lost, recovery is impossible even with the cloud line required and consumed on submit.
/// </summary>
public sealed record RecoveryChallengeResponse(string ChallengeId, string Password);

/// <summary>
/// Only ChallengeId is non-nullable; Proof, Password and NewPassword may be null.
/// </summary>
public sealed record RecoveryResetRequest(
    string ChallengeId,
    string? Proof,
    string? Password,
    string? NewPassword);
public sealed record OnlineRecoveryRequest(string CloudCode, string NewPassword);
/// <summary>
/// DeviceKey and UserId may be null; AccessToken is non-nullable.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(string? DeviceKey, string? UserId, string AccessToken);
public sealed record OnlineRecoveryCloudResponse(bool Verified, string? RecoveryCode, string Status);
public sealed record OnlineRecoveryResponse(string Recovery, Guid[] Repaired, string Status);

/// <summary>
/// Uniform API error/success message envelope.
/// </summary>
public sealed record ApiMessage(string Code, string Message);
