namespace Gallenia.Device.Contracts;

/// <summary>Kullanıcı rol kuralları: admin her şeyi, operator kamera ekleyebilir ama kanal alanından geçemez, viewer salt-okunur.</summary>
public static class UserAccess
{
    /// <summary>
    /// Roles match exactly and case-sensitively, so "Admin" is not a valid role.
    /// </summary>
    public static bool IsValidRole(string role) => role is "admin" or "operator" or "viewer";

    /// <summary>
    /// Viewer and any unknown role get false.
    /// </summary>
    public static bool CanManageCameras(string role) => role is "admin" or "operator";

    /// <summary>Boş kanal alanı = tümüne erişim; admin her zaman tüm kanallara girer.</summary>
    public static bool CanAccessChannel(string role, IReadOnlyCollection<int> channels, int channel) =>
        role == "admin" || channels.Count == 0 || channels.Contains(channel);
}
