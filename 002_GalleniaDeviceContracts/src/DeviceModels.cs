namespace Gallenia.Device.Contracts;

/// <summary>
/// Self-service password change. The current password must be re-presented
/// so a hijacked token alone can't take over the account.
/// </summary>
public sealed record ChangePasswordRequest(string CurrentPassword, string NewPassword);


/// <summary>Successful login: bearer token plus what the client needs to render
/// its UI. <see cref="Channels"/> is kept for compatibility; <see cref="CameraIds"/>
/// is the camera-based scope, and <see cref="Features"/> is the capability flags
/// (see <see cref="UserFeatures"/>).</summary>
public sealed record LoginResponse(
    string Token,
    string Username,
    string Role,
    IReadOnlyList<int> Channels)
{
    public IReadOnlyList<Guid>? CameraIds { get; init; }

    /// <summary>
    /// Null resolves via UserFeatures.Effective to the defaults: playback, audio, cloud and P2P on,
    /// view creation off. Role "admin" ignores this value and gets every flag.
    /// </summary>
    public UserFeatures? Features { get; init; }
}

public sealed record LogoutResponse(bool LoggedOut);

/// <summary>
/// Per-user capability flags. <c>null</c> on <see cref="LoginResponse.Features"/>
/// means legacy: the default capabilities apply.
/// </summary>
public sealed record UserFeatures(
    bool Playback = true,
    bool Audio = true,
    bool CreateViews = false,
    bool Cloud = true,
    bool P2p = true)
{
    /// <summary>Admins always get everything.</summary>
    public static UserFeatures Effective(string role, UserFeatures? features) =>
        role == "admin" ? new UserFeatures(CreateViews: true) : (features ?? new UserFeatures());
}

/// <summary>
/// Effective matches the role "admin" exactly and case-sensitively; any other spelling uses the
/// stored flags.
/// </summary>
public sealed record UserInfo(
    string Username,
    string Role,
    IReadOnlyList<int> Channels,
    bool Enabled,
    UserFeatures? Features = null);

public sealed record CreateUserRequest(
    string Username,
    string Password,
    string Role,
    IReadOnlyList<int>? Channels = null,
    UserFeatures? Features = null);

/// <summary>
/// Role, channels and enabled are required on every update; omitted Features is null, which
/// Effective treats as the defaults.
/// </summary>
public sealed record UpdateUserRequest(
    string Role,
    IReadOnlyList<int> Channels,
    bool Enabled,
    UserFeatures? Features = null);
