namespace Gallenia.Device.Contracts;

/// <summary>Wait for the physical button or create a code for an offline kiosk.</summary>
public sealed record RecoveryResetRequest(string? AdminUsername, string? Password);

/// <summary>The mandatory first account created after a factory USB request or offline local reset.</summary>
public sealed record OnlineRecoveryRequest(string Challenge, string Email, string Password);

/// <summary>
/// It has the same values as OnlineRecoveryRequest in a different positional order. JSON binds by
/// name, but positional callers must not swap them.
/// </summary>
public sealed record OnlineRecoveryCloudRequest(string Email, string Password, string Challenge);
public sealed record OnlineRecoveryCloudResponse(string ExistingOwnerId);
public sealed record OnlineRecoveryResponse(string Username, string SetupOwnerId, string RestoreOwnerId, bool? Restored);
