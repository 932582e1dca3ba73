/*
 * Request and response records for account setup, login, logout, power and factory-reset requests,
 * and the local and online password recovery flows. Each is a sealed positional record, so two
 * instances with equal fields compare equal.
 */
namespace Gallenia.Device.Contracts;

public sealed record CompleteSetupRequest(
    string Username,
    string Password,
    string ConfirmPassword);

public sealed record LoginRequest(
    string Username,
    string Password);

public sealed record PowerRequest(string Mode);

public sealed record FactoryResetRequest(string ConfirmationText);

public sealed record LoginResponse(
    string Token,
    DateTimeOffset ExpiresAt);

public sealed record LogoutResponse(bool Success);

/// <summary>
/// Features is an optional trailing parameter defaulting to null, so positional construction may
/// omit it. Channels is a read-only list of ints.
/// </summary>
public sealed record UserInfo(
    string Username,
    string Role,
    IReadOnlyList<int> Channels,
    bool Enabled,
    UserFeatures? Features = null);

public sealed record RecoveryChallengeResponse(string Challenge);

/// <summary>
/// The new password is carried twice here and in the setup and online recovery requests. The record
/// itself checks nothing, so comparing NewPassword with ConfirmPassword falls to whoever handles
/// the request.
/// </summary>
public sealed record RecoveryResetRequest(
    string Challenge,
    string Code,
    string NewPassword,
    string ConfirmPassword);

public sealed record OnlineRecoveryRequest(
    string Username,
    string NewPassword,
    string ConfirmPassword);

public sealed record OnlineRecoveryCloudRequest(
    string DeviceId,
    string Nonce,
    string Signature);

public sealed record OnlineRecoveryCloudResponse(string Code);

public sealed record OnlineRecoveryResponse(string Username);
