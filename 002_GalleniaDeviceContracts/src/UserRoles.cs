namespace Gallenia.Device.Contracts;

/// <summary>
/// Operator role. Viewer sees live/playback and cannot manage accounts.
/// </summary>
public static class UserRoles
{
    /// <summary>
    /// Sent and compared as these exact lowercase strings; camel-case naming does not alter values.
    /// </summary>
    public const string Operator = "operator";
    public const string Viewer = "viewer";
}
