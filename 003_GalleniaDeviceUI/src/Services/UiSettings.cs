using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.UI.Services;

internal static class UiSettings
{
    public static string DirectoryPath
    {
        get
        {
            // When GALLENIA_CONFIG_DIR is set it wins; otherwise ~/.config/gallenia under the user
            // profile is used.
            var configured = Environment.GetEnvironmentVariable("GALLENIA_CONFIG_DIR");
            return configured ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "gallenia");
        }
    }
}
