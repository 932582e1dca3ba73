/*
 * Models the device's service ports and their on/off switches, with a default for every value.
 * Read loads them from a JSON config (DevicePorts.ConfigPath unless a path is given), and ToJson
 * writes the same keys back. Parse and Validate check user input. VNC counts as disabled whenever
 * ContainerMode is enabled, on both read and write.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Gallenia.Device.Contracts;

public sealed record PortSettings(
    int Http = 80, int Https = 443, int Discovery = 8787, int Rtsp = 554, int Onvif = 8080,
    bool RtspEnabled = true, bool OnvifEnabled = false, bool WebEnabled = true,
    int Vnc = 5900, bool VncEnabled = true
)
{
    /// <summary>
    /// Vnc is not part of DevicePorts, so ToJson adds it separately.
    /// </summary>
    public DevicePorts Ports => new(Http, Https, Discovery, Rtsp, Onvif);

    public static int Parse(string text)
    {
        // Only one to five ASCII digits pass, so "0080" gives 80, while "+80", non-Latin digits or
        // "70000" throw.
        if (text.Length is < 1 or > 5 || text.Any(static c => c is < '0' or > '9') || !int.TryParse(text, out var port) || port is < 1 or > 65535) throw new ArgumentException("پورت را با ارقام لاتین و بین ۱ و ۶۵۵۳۵ وارد کنید.");
        return port;
    }

    /// <summary>
    /// Every service needs its own port, and none may take the port the device keeps for itself
    /// (the camera relay's).
    /// </summary>
    public void Validate(int reserved)
    {
        int[] ports = [Http, Https, Discovery, Rtsp, Onvif, Vnc];
        if (ports.Contains(reserved)) throw new ArgumentException($"پورت {reserved} برای خود دستگاه رزرو است.");
        // All six ports are compared, so for example Http 80 with Onvif 80 fails here.
        if (ports.Distinct().Count() != ports.Length) throw new ArgumentException("هر سرویس باید پورت جداگانه داشته باشد.");
    }

    public static PortSettings Read(string? path = null)
    {
        path ??= DevicePorts.ConfigPath;
        // A missing file yields the record defaults, except that VNC is off in container mode.
        if (!File.Exists(path)) return new(80, 443, 8787, 554, 8080, true, false, true, 5900, !ContainerMode.Enabled);
        var root = JsonNode.Parse(File.ReadAllText(path));
        // The five base ports come from DevicePorts.Read on the same file, while the flags and the
        // vnc key are read here from the parsed tree.
        var ports = DevicePorts.Read(path);
        return new(ports.Http, ports.Https, ports.Discovery, ports.Rtsp, ports.Onvif,
            root!["rtspEnabled"]?.GetValue<bool>() ?? true,
            root["onvifEnabled"]?.GetValue<bool>() ?? false,
            root["webEnabled"]?.GetValue<bool>() ?? true,
            root["vnc"]?.GetValue<int>() ?? 5900,
            !ContainerMode.Enabled && (root["vncEnabled"]?.GetValue<bool>() ?? true));
    }

    public JsonObject ToJson()
    {
        var obj = Ports.ToJson();
        obj["rtspEnabled"] = RtspEnabled;
        obj["onvifEnabled"] = OnvifEnabled;
        obj["webEnabled"] = WebEnabled;
        obj["vnc"] = Vnc;
        obj["vncEnabled"] = !ContainerMode.Enabled && VncEnabled;
        return obj;
    }
}

public sealed record PortChange(string Id, string Username, PortSettings Before, PortSettings After, DateTimeOffset ApplyAt, DateTimeOffset ExpiresAt, string Phase = "applying");
/// <summary>Msdp and Mstp are the two service ports the agent reports and the port settings do not change.</summary>
public sealed record PortsResponse(PortSettings Settings, PortChange? Pending = null, string Message = "", int Msdp = 0, int Mstp = 0);
