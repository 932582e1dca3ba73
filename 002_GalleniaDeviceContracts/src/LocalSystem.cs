namespace Gallenia.Device.Contracts;

/// <summary>Identifying device information for the System workbench.</summary>
public sealed record SystemInfo(string Operating, string MachineClass, string Version, string Architecture, string MachineName, string LastRebootAt, System.Text.Json.JsonElement Identity);
/// <summary>Local device clock. Displayed timestamps are the device's own clock.</summary>
public sealed record SystemTimeStatus(string SystemTime, string Timezone, bool SystemTimeIsLocal, bool AutomaticTimeAvailable);
/// <summary>Device-owned transactional update state and history.</summary>
public sealed record SystemUpdateStatus(
    string State,
    string CurrentVersion,
    string? LastVersion,
    int LastResult,
    string LastDetail,
    string? StagedVersion,
    string? RequestedAt);

/// <summary>Changes the device operating-system clock. Unix requires a numeric timestamp in seconds.</summary>
public sealed record SystemTimeRequest(string Value, string UiLanguage = "en-US");

/// <summary>Finishes first-run setup and creates an ordinary operator account.</summary>
public sealed record CompleteSetupRequest(
    string Username,
    string Password,
    string? DisplayName,
    string UiLanguage = "en-US");

/// <summary>Created operator account. Role is contextual (operator vs viewer).</summary>
public sealed record UserInfo(
    Guid Id,
    string Username,
    string DisplayName,
    string Role);

/// <summary>
/// Both fields are non-nullable strings, but an omitted one still deserializes as null unless
/// nullable annotations are enforced.
/// </summary>
public sealed record LoginRequest(
    string Username,
    string Password);

/// <summary>
/// Action is a free string; this record does not fix which values are accepted.
/// </summary>
public sealed record PowerRequest(
    string Action);

/// <summary>
/// Two separate acknowledgements; either one deserializes as false when omitted from the JSON.
/// </summary>
public sealed record FactoryResetRequest(
    bool Confirmed,
    bool CustomerDataPurgeAcknowledged);

/// <summary>Bearer token envelope used by every signed MelbeLia operation.</summary>
public sealed record LoginResponse(
    string Token,
    DateTimeOffset ExpiresAt,
    UserInfo User,
    UserFeatures Features);

/// <summary>Logout result.</summary>
public sealed record LogoutResponse(bool LoggedOut);
