using System;
using System.Collections.Generic;
using System.Linq;

namespace Gallenia.Device.UI.Walls;

public sealed record DisplayPlan(string? Main, IReadOnlyList<string> Walls)
{
    /// <summary>Elect main: pinned role → current → lastMain → first Auto port → first off port.
    /// Walls: numbered pinned ports in wall order, then Auto ports, capped by <paramref name="maxOutputs"/>.</summary>
    public static DisplayPlan Resolve(DisplaySettings settings, IReadOnlyList<DisplayPort> ports,
        int maxOutputs, string? current = null)
    {
        var connected = ports.Where(p => p.Connected).Select(p => p.Id).ToArray();
        string? preferred = current ?? settings.LastMain;
        // A port pinned Wall or Off never becomes main through current or LastMain. The first
        // connected port is forced to main only when every port is Off.
        string? main = connected.FirstOrDefault(p => settings.RoleOf(p) == DisplayRole.Main)
            ?? (preferred != null && connected.Contains(preferred) && settings.RoleOf(preferred) == DisplayRole.Auto ? preferred : null)
            ?? connected.FirstOrDefault(p => settings.RoleOf(p) == DisplayRole.Auto)
            ?? (connected.Length > 0 && connected.All(p => settings.RoleOf(p) == DisplayRole.Off) ? connected[0] : null);
        // Main uses one output, e.g. maxOutputs 4 leaves 3 wall slots.
        int budget = Math.Max(0, maxOutputs - (main != null ? 1 : 0));
        // Pinned walls come first by number, with ties in connection order. Auto ports follow in
        // connection order until the budget runs out; an Off port shows nothing.
        var walls = connected
            .Where(p => p != main && settings.RoleOf(p) == DisplayRole.Wall)
            .OrderBy(settings.NumberOf)
            .Concat(connected.Where(p => p != main && settings.RoleOf(p) == DisplayRole.Auto))
            .Take(budget).ToArray();
        return new DisplayPlan(main, walls);
    }
}
