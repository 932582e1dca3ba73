using System.Text.Json;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Services;

/// <summary>
/// Links the two selectors with no server-side session: the UI language is kept in the device
/// config and mirrored locally (localStorage in a browser, a settings file otherwise). When the
/// saved choice differs from the page's, the page loads it in place, so the next page continues
/// in the same language.
/// </summary>
public static class LanguageService
{
    private static string SettingsPath => Path.Combine(UiSettings.DirectoryPath, "ui.json");

    /// <summary>The language last used locally; the source of the next page's first paint.</summary>
    public static string ReadLocal()
    {
        try
        {
            if (UiPlatform.IsBrowser)
                return Loc.Normalize(UiPlatform.Current.ReadPreference("language"));
            // A missing or unreadable settings file falls back to "fa".
            return File.Exists(SettingsPath)
                ? Loc.Normalize(JsonNode.Parse(File.ReadAllText(SettingsPath))?["language"]?.GetValue<string>())
                : "fa";
        }
        catch (Exception) { return "fa"; }
    }

    private static void WriteLocal(string language)
    {
        try
        {
            if (UiPlatform.IsBrowser)
            {
                UiPlatform.Current.WritePreference("language", language);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
            // A root that is not a JSON object is replaced; other keys of an object are kept.
            var root = File.Exists(SettingsPath) ? JsonNode.Parse(File.ReadAllText(SettingsPath)) as JsonObject : null;
            root ??= new JsonObject();
            root["language"] = language;
            // Atomic rewrite: the file holds other settings too, which a truncated write would lose.
            string temp = SettingsPath + ".tmp";
            File.WriteAllText(temp, root.ToJsonString());
            File.Move(temp, SettingsPath, overwrite: true);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Applies a language choice. A viewer switches only its own page and never writes the
    /// device's configuration.
    /// </summary>
    public static async Task<bool> SetAsync(string language, AgentClient agent)
    {
        language = Loc.Normalize(language);
        // Written before ReloadInto, which reloads only if this value reads back from local
        // storage; otherwise the page switches in place.
        WriteLocal(language);
        if (UiPlatform.IsViewer)
        {
            Loc.Set(language);
            return true;
        }
        if (ReloadInto(language))
        {
            // The device is updated before the reload; a failure is reported, and the next sync
            // corrects it.
            bool stored = true;
            // Awaited before Reload, since the reload ends this page.
            try { await agent.SetLanguageAsync(language); }
            catch (Exception) { stored = false; }
            UiPlatform.Current.Reload();
            return stored;
        }
        Loc.Set(language);
        try { await agent.SetLanguageAsync(language); return true; }
        catch (Exception) { return false; }
    }

    /// <summary>
    /// True only in a browser, for a language other than the page's, and once the stored preference
    /// reads back as that language.
    /// </summary>
    private static bool ReloadInto(string language)
        => UiPlatform.IsBrowser && language != Loc.Language && ReadLocal() == language;

    /// <summary>Pulls the device's language and applies it, for when the other page changed it.</summary>
    public static async Task SyncFromDeviceAsync(AgentClient agent)
    {
        if (UiPlatform.IsViewer) return;
        try
        {
            var answer = Loc.Normalize(await agent.GetLanguageAsync());
            // Same language: only the local mirror is refreshed.
            if (answer == Loc.Language)
                WriteLocal(answer);
            else
            {
                // Stored first so the reloaded page paints in the device's language.
                WriteLocal(answer);
                if (ReloadInto(answer))
                    UiPlatform.Current.Reload();
                else
                    Loc.Set(answer);
            }
        }
        catch (Exception) { }
    }
}
