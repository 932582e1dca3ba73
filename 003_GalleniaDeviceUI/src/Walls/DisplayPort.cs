namespace Gallenia.Device.UI.Walls;

/// <summary>One display connector: its id, whether a monitor is attached, the monitor's
/// name, its resolution and the modes it offers.</summary>
public sealed record DisplayPort(
    string Id, bool Connected, string Monitor, int Width, int Height,
    IReadOnlyList<string>? Modes = null)
{
    /// <summary>A connector id in readable form: "HDMI-A-1" becomes "HDMI 1"; unknown
    /// kinds keep their own name.</summary>
    public static string Label(string id)
    {
        var cut = id.LastIndexOf('-');
        // No hyphen, or one only at the start, leaves the whole id as the kind with no index.
        // "eDP-1" gives "Panel 1", and "DP-" gives "DisplayPort".
        var (kind, index) = cut <= 0 ? (id, "") : (id[..cut], id[(cut + 1)..]);
        var family = kind switch
        {
            "HDMI-A" or "HDMI-B" or "HDMI" => "HDMI",
            "DP" => "DisplayPort",
            "LVDS" or "eDP" or "DSI" => "Panel",
            "DVI-I" or "DVI-D" or "DVI-A" => "DVI",
            _ => kind,
        };
        return index.Length > 0 ? $"{family} {index}" : family;
    }
}

/// <summary>What the desktop knows about its displays, and how walls are opened on them.
/// </summary>
public interface IDisplayHost
{
    IReadOnlyList<DisplayPort> Ports { get; }
    string MainPort { get; }
    int MaxOutputs { get; }
    event Action PortsChanged;
    IWallSurface OpenWall(string portId, string mode);
    void RestartOnMain(string reason);
    /// <summary>
    /// Defaults to null, so hosts without GPU walls need not implement it.
    /// </summary>
    GpuWallLink? StartGpuWall(string portId, string mode, int attempt = 0) => null;
}

public static class DisplayHost
{
    /// <summary>
    /// Null until a host assigns it.
    /// </summary>
    public static IDisplayHost? Current { get; set; }
}
