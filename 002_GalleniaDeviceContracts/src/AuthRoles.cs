namespace Gallenia.Device.Contracts;

public static class AuthRoles
{
    public const string Administrator = "administrator";
    public const string Operator = "operator";
    public const string Viewer = "viewer";

    /// <summary>
    /// The match is exact and case-sensitive: "Administrator" or " viewer" gives false, and so does
    /// null.
    /// </summary>
    public static bool IsKnown(string value) =>
        value is Administrator or Operator or Viewer;
}
