/*
 * Immutable, value-compared records for password recovery: challenge issuance with expiry,
 * challenge-plus-code resets, and online recovery requests and replies.
 */
namespace Gallenia.Device.Contracts;

public sealed record RecoveryChallengeResponse(string DeviceSerial, string Challenge, DateTimeOffset ExpiresAt);

public sealed record RecoveryResetRequest(string Username, string Challenge, string Code, string NewPassword);

public sealed record OnlineRecoveryRequest(string Username);

public sealed record OnlineRecoveryCloudRequest(string DeviceSerial, string Challenge, string Username);

/// <summary>
/// Message may be omitted, defaulting to null, unlike the required Message in
/// OnlineRecoveryResponse.
/// </summary>
public sealed record OnlineRecoveryCloudResponse(bool Delivered, string? Message = null);

public sealed record OnlineRecoveryResponse(string Challenge, bool Delivered, string Message);

public sealed record ApiMessage(string Message);
