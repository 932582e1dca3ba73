/*
 * Finds the user's Downloads folder by asking the Windows shell for its known-folder path, which
 * reflects any redirection the user has set. If that call fails, throws, or returns an empty
 * string, it falls back to a Downloads folder under the user profile.
 */
using System.Runtime.InteropServices;

namespace Gallenia.Device.UI.Windows;

/// <summary>Resolves the real Downloads folder, honouring user redirection.</summary>
internal static class KnownFolders
{
    private static readonly Guid DownloadsId = new("374DE290-123F-4565-9164-39C4925E467B");

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern int SHGetKnownFolderPath(
        in Guid id, uint flags, nint token, out nint path);

    /// <summary>
    /// Returns the user's Downloads folder.
    /// </summary>
    public static string Downloads()
    {
        try
        {
            // A zero HRESULT means success. The shell allocates the returned string with the COM
            // task allocator, so the finally releases it whether or not the text turned out
            // usable.
            if (SHGetKnownFolderPath(DownloadsId, 0, 0, out var path) == 0)
            {
                try
                {
                    var value = Marshal.PtrToStringUni(path);
                    if (!string.IsNullOrEmpty(value)) return value;
                }
                finally
                {
                    Marshal.FreeCoTaskMem(path);
                }
            }
        }
        catch (Exception)
        {
            // Fall through to the legacy location.
        }

        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            "Downloads");
    }
}
