namespace Gallenia.Device.Contracts;

public sealed class CompleteSetupRequest
{
    /// <summary>
    /// Username and Password are required members, so a body without either fails to deserialize.
    /// The recovery fields and DeviceTime may be omitted.
    /// </summary>
    public required string Username { get; init; }
    public required string Password { get; init; }
    public string? RecoveryKey { get; init; }
    public string? RecoveryAnswer { get; init; }
    public DateTimeOffset? DeviceTime { get; init; }
}

public sealed class LoginRequest
{
    public required string Username { get; init; }
    public required string Password { get; init; }
}

public sealed class PowerRequest
{
    public bool? Immediate { get; init; }
}

public sealed class FactoryResetRequest
{
    public required string Confirmation { get; init; }
}

/// <summary>Outcome of a login attempt; carries the bearer token on success.</summary>
public sealed class LoginResponse
{
    /// <summary>
    /// Success and Locked must always be present. Token, UserId and Username are nullable, and the
    /// summary ties Token to success.
    /// </summary>
    public required bool Success { get; init; }
    public required bool Locked { get; init; }
    public string? Token { get; init; }
    public Guid? UserId { get; init; }
    public string? Username { get; init; }
    public IReadOnlyList<string> Roles { get; init; } = [];
    /// <summary>
    /// Reads 0 when the field is not sent.
    /// </summary>
    public int RemainingAttempts { get; init; }
    public string Message { get; init; } = string.Empty;
}

/// <summary>Result of a logout request; clears the server-side session.</summary>
public sealed class LogoutResponse
{
    public required bool Success { get; init; }
}

/// <summary>A local user account as shown on the user-management screen.</summary>
public sealed class UserInfo
{
    public required Guid Id { get; init; }
    public required string Username { get; init; }
    public string? DisplayName { get; init; }
    public IReadOnlyList<string> Roles { get; init; } = [];
    public bool Enabled { get; init; }
    public bool BuiltIn { get; init; }
    public bool Admin { get; init; }
    public bool Locked { get; init; }
    /// <summary>
    /// Defaults to an instance with every permission false, so an account without explicit features
    /// is granted none of them.
    /// </summary>
    public UserFeatures Features { get; init; } = new();
}

public sealed class UserFeatures
{
    public bool CanAddCameras { get; init; }
    public bool CanChangeCameraSettings { get; init; }
    public bool CanChangeNetworkSettings { get; init; }
    public bool CanManageUsers { get; init; }
    public bool CanControlDeviceRestart { get; init; }
    public bool CanManageStorage { get; init; }
    public bool CanManageBackup { get; init; }
    public bool CanManageAlerts { get; init; }
    public bool CanViewAuditLogs { get; init; }
    public bool CanUpdateSoftware { get; init; }
    public bool CanFactoryReset { get; init; }
    public bool CanExportEvidence { get; init; }
    public bool EvidenceRequiresApproval { get; init; }
}

/// <summary>Request to create a new user account.</summary>
public sealed class CreateUserRequest
{
    public required string Username { get; init; }
    public required string Password { get; init; }
    public string? DisplayName { get; init; }
    /// <summary>
    /// Roles is required when creating a user. Features may be null.
    /// </summary>
    public required IReadOnlyList<string> Roles { get; init; }
    public UserFeatures? Features { get; init; }
}

/// <summary>Request to update an existing user account.</summary>
public sealed class UpdateUserRequest
{
    /// <summary>
    /// Every member is nullable, and an omitted field deserializes as null.
    /// </summary>
    public string? DisplayName { get; init; }
    public IReadOnlyList<string>? Roles { get; init; }
    public bool? Enabled { get; init; }
    public string? Password { get; init; }
    public UserFeatures? Features { get; init; }
}

/// <summary>Request to change the signed-in user's own password.</summary>
public sealed class ChangePasswordRequest
{
    public required string CurrentPassword { get; init; }
    public required string NewPassword { get; init; }
}

/// <summary>Recovery challenge (public key + question) for a locked-out local admin.</summary>
public sealed class RecoveryChallengeResponse
{
    public required string PublicKey { get; init; }
    public required string Question { get; init; }
}

/// <summary>Request to reset a local admin's password via the on-device recovery key.</summary>
public sealed class RecoveryResetRequest
{
    public required string Username { get; init; }
    public required string RecoveryAnswer { get; init; }
    public required string NewPassword { get; init; }
}

/// <summary>
/// Request to sign in with a Melbelia account (offline vouch) or an installer handoff code.
/// Exactly one of Proof/HandoffCode is used, decided by Type.
/// </summary>
public sealed class OnlineRecoveryRequest
{
    /// <summary>
    /// Type is required. Proof and HandoffCode are both optional here, so nothing in this contract
    /// itself forces exactly one of them.
    /// </summary>
    public required string Type { get; init; }
    public string? Username { get; init; }
    public string? Proof { get; init; }
    public string? HandoffCode { get; init; }
}

/// <summary>Request to sign in to this device with a confirmed Melbelia Cloud account.</summary>
public sealed class OnlineRecoveryCloudRequest
{
    public required string Username { get; init; }

    public required string Password { get; init; }
}

/// <summary>Outcome of a Melbelia Cloud sign-in.</summary>
public sealed class OnlineRecoveryCloudResponse
{
    public required bool Success { get; init; }

    public string Message { get; init; } = string.Empty;
}

/// <summary>Outcome of an online recovery attempt; may carry a session token on success.</summary>
public sealed class OnlineRecoveryResponse
{
    public required bool Success { get; init; }
    public string? Username { get; init; }
    public string Message { get; init; } = string.Empty;
    public string? Token { get; init; }
}

/// <summary>A generic API result: a human-readable message.</summary>
public sealed class ApiMessage
{
    public required string Message { get; init; }
}
