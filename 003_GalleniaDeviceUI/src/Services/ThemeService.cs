/*
 * Keeps the light/dark choice in one shared instance. Initialize reads the stored "theme" value,
 * from the host preference in a browser or from ui.json otherwise. The Toggle command flips the
 * choice, reapplies it and persists it. Read failures fall back to dark, and write failures are
 * ignored.
 */
using System.Text.Json.Nodes;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Gallenia.Device.UI.Services;

public sealed partial class ThemeService : ObservableObject
{
    public static ThemeService Instance { get; } = new();
    private static readonly string SettingsPath = Path.Combine(UiSettings.DirectoryPath, "ui.json");

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ToggleLabel))]
    private bool _isLight;

    public string ToggleLabel => IsLight ? "حالت شب" : "حالت روز";

    public void Initialize()
    {
        // Only the exact string "light" selects light. A missing key gives dark, and malformed
        // JSON or a non-string value throws into the catch.
        try { IsLight = (JsonNode.Parse(UiPlatform.IsBrowser ? UiPlatform.Current.ReadPreference("ui") ?? "{}" : File.ReadAllText(SettingsPath))?["theme"]?.GetValue<string>()) == "light"; }
        catch (Exception) { IsLight = false; }
        Apply();
    }

    [RelayCommand]
    private void Toggle()
    {
        IsLight = !IsLight;
        Apply();
        try
        {
            if (UiPlatform.IsBrowser) UiPlatform.Current.WritePreference("ui", new JsonObject { ["theme"] = IsLight ? "light" : "dark" }.ToJsonString());
            else SavePreference();
        }
        catch (Exception) { }
    }

    private void SavePreference()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
        // Other keys already in the file are kept, and a root that isn't an object starts fresh.
        var settings = (File.Exists(SettingsPath) ? JsonNode.Parse(File.ReadAllText(SettingsPath)) as JsonObject : null) ?? new JsonObject();
        settings["theme"] = IsLight ? "light" : "dark";
        // Writing a sibling temp file and then moving it over the target replaces the settings
        // file whole.
        var temporary = SettingsPath + ".tmp";
        File.WriteAllText(temporary, settings.ToJsonString());
        File.Move(temporary, SettingsPath, true);
    }

    private void Apply() { var app = Application.Current; if (app is not null) app.RequestedThemeVariant = IsLight ? Avalonia.Styling.ThemeVariant.Light : Avalonia.Styling.ThemeVariant.Dark; }
}
