/*
 * Stores each port's display role, wall number and preferred mode, plus the last main port, as
 * JSON in displays.json under the UI settings directory. A port with no entry counts as Auto, so
 * Auto is never stored: Set removes the entry and Parse skips it. Load decodes the file through
 * Parse and falls back to empty settings. Save writes ToJson's output through a temporary file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Walls;

public sealed class DisplaySettings
{
    public static string FilePath => Path.Combine(UiSettings.DirectoryPath, "displays.json");
    public static bool Exists
    {
        get
        {
            try { return File.Exists(FilePath); }
            catch (Exception) { return false; }
        }
    }

    /// <summary>
    /// Role and wall number per port, keyed by exact ordinal port id; the number is 0 for every
    /// role except Wall.
    /// </summary>
    readonly Dictionary<string, (DisplayRole Role, int Number)> _ports = new(StringComparer.Ordinal);
    readonly Dictionary<string, string> _modes = new(StringComparer.Ordinal);
    public string? LastMain { get; set; }

    public DisplayRole RoleOf(string port) => _ports.TryGetValue(port, out var e) ? e.Role : DisplayRole.Auto;
    /// <summary>
    /// Returns 0 for any port that is not a pinned wall, which Set takes to mean the port still
    /// needs a number.
    /// </summary>
    public int NumberOf(string port) => _ports.TryGetValue(port, out var e) && e.Role == DisplayRole.Wall ? e.Number : 0;
    public IEnumerable<string> Known => _ports.Keys;

    /// <summary><paramref name="shown"/>: the number a wall not pinned yet is shown with, which it keeps when free.</summary>
    public void Set(string port, DisplayRole role, int shown = 0)
    {
        // Only one port stays pinned as Main: choosing a new one removes the other Main entries,
        // which turns those ports back to Auto.
        if (role == DisplayRole.Main)
            foreach (string other in _ports.Where(p => p.Value.Role == DisplayRole.Main && p.Key != port)
                .Select(p => p.Key).ToArray())
                _ports.Remove(other);
        // A port that is already a wall keeps its number, and any role other than Wall stores 0.
        int number = role == DisplayRole.Wall ? NumberOf(port) : 0;
        if (role == DisplayRole.Wall && number == 0)
        {
            var used = _ports.Values.Where(v => v.Role == DisplayRole.Wall).Select(v => v.Number).ToHashSet();
            // Keeps the number it is shown with when free; otherwise takes the lowest free number
            // from 1 to 64, e.g. walls 1, 2 and 4 give 3. If all 64 are taken, First throws.
            number = shown > 0 && !used.Contains(shown) ? shown : Enumerable.Range(1, 64).First(n => !used.Contains(n));
        }
        if (role == DisplayRole.Auto) _ports.Remove(port); else _ports[port] = (role, number);
    }

    // --- mode preferences (port → "WxH") ---
    public string? ModeOf(string port) => _modes.GetValueOrDefault(port);
    public void SetMode(string port, string mode)
    {
        if (string.IsNullOrEmpty(mode)) _modes.Remove(port); else _modes[port] = mode;
    }
    public static DisplaySettings Load()
    {
        // A missing, unreadable or malformed file gives empty settings, with every port Auto.
        try { return Parse(JsonNode.Parse(File.ReadAllText(FilePath))); }
        catch { return new DisplaySettings(); }
    }

    // Defensive decode: random/hostile JSON yields defaults, never a throw.
    public static DisplaySettings Parse(JsonNode? root)
    {
        var s = new DisplaySettings();
        try
        {
            // Only a non-empty string becomes LastMain; a non-string value throws into the catch
            // below.
            s.LastMain = root?["lastMain"]?.GetValue<string>() is { Length: > 0 } m ? m : null;
            // A mode is kept only if it is width x height with 3 to 5 digits each. For example,
            // "1920x1080" is kept and "640x48" is skipped, and bad entries are skipped one by one.
            if (root?["modes"] is JsonObject md)
                foreach (var (port, mv) in md)
                    if (mv is { } mj && mj.GetValueKind() == JsonValueKind.String &&
                        System.Text.RegularExpressions.Regex.IsMatch(mj.GetValue<string>(), @"^\d{3,5}x\d{3,5}$"))
                        s._modes[port] = mj.GetValue<string>();
            if (root?["ports"] is not JsonObject ports) return s;
            foreach (var (port, node) in ports)
            {
                string? role = node?["role"]?.GetValue<string>();
                DisplayRole d = role switch { "main" => DisplayRole.Main, "wall" => DisplayRole.Wall, "off" => DisplayRole.Off, _ => DisplayRole.Auto };
                // A wall number that is missing or below 1 loads as 1, e.g. 0 or -3 becomes 1.
                if (d != DisplayRole.Auto)
                    s._ports[port] = (d, d == DisplayRole.Wall ? Math.Max(1, node?["number"]?.GetValue<int>() ?? 1) : 0);
            }
        }
        catch (Exception) { }
        // If decoding throws partway, the entries read before the throw are kept.
        return s;
    }

    public JsonObject ToJson()
    {
        var ports = new JsonObject();
        // Ports and modes are written in ordinal key order, so the same settings always serialise
        // to the same text.
        foreach (var (port, e) in _ports.OrderBy(p => p.Key, StringComparer.Ordinal))
        {
            var entry = new JsonObject { ["role"] = e.Role == DisplayRole.Main ? "main" : e.Role == DisplayRole.Wall ? "wall" : "off" };
            if (e.Role == DisplayRole.Wall) entry["number"] = e.Number;
            ports[port] = entry;
        }
        var root = new JsonObject { ["ports"] = ports };
        if (LastMain is { }) root["lastMain"] = LastMain;
        if (_modes.Count > 0)
            root["modes"] = new JsonObject(_modes.OrderBy(m => m.Key, StringComparer.Ordinal)
                .Select(m => KeyValuePair.Create(m.Key, (JsonNode?)m.Value)));
        return root;
    }

    public void Save()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            // The temporary file is written first and then moved over displays.json, so a failed
            // write leaves the previous file untouched. I/O and permission errors are swallowed
            // and the settings simply go unsaved.
            File.WriteAllText(FilePath + ".tmp", ToJson().ToJsonString());
            File.Move(FilePath + ".tmp", FilePath, overwrite: true);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException) { }
    }
}
