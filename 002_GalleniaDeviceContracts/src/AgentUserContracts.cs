/*
 * Records for login, power, factory reset, users and features, password change and recovery. They
 * hold only data.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// The field is named as a SHA-256 value, so callers send that string, not the plain password.
/// </summary>
public sealed record LoginRequest(string PasswordSha256);
public sealed record PowerRequest(string Action);
/// <summary>
/// Scope, deletion flags, a key destruction time in minutes and a confirmation string travel
/// together in one request.
/// </summary>
public sealed record FactoryResetRequest(string Scope, bool DeleteRecordings, bool DestroyEncryptionKeys, int KeyDestructionMinutes, string Confirmation);
public sealed record LoginResponse(string Token, string ExpiresAtUtc);
public sealed record LogoutResponse(bool Success);

/// <summary>
/// All features default on except CreateViews.
/// </summary>
public sealed record UserFeatures(
    bool Playback = true,
    bool Audio = true,
    bool CreateViews = false,
    bool Cloud = true,
    bool P2p = true);

/// <summary>
/// Features defaults to null, not UserFeatures defaults; Enabled defaults to true.
/// </summary>
public sealed record UserInfo(string Username, string Role, IReadOnlyList<int> ChannelNumbers, bool Enabled = true, UserFeatures Features = null);
public sealed record CreateUserRequest(string Username, string Role, IReadOnlyList<int> ChannelNumbers, bool Enabled = true, UserFeatures Features = null);
/// <summary>
/// There is no Username here, and Enabled has no default.
/// </summary>
public sealed record UpdateUserRequest(string Role, IReadOnlyList<int> ChannelNumbers, bool Enabled, UserFeatures Features = null);
public sealed record ChangePasswordRequest(string NewPasswordSha256);
public sealed record RecoveryChallengeResponse(string Phrase);
public sealed record RecoveryResetRequest(string Phrase);
public sealed record OnlineRecoveryRequest(string Phrase, string Passphrase);
public sealed record OnlineRecoveryCloudRequest(string Passphrase);
public sealed record OnlineRecoveryCloudResponse(string RecoveryId, string RecoveryCode, bool Success);
public sealed record OnlineRecoveryResponse(bool Success, string Version, string Disposition);
public sealed record ApiMessage(string Message);
