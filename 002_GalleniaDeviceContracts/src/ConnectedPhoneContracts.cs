using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Gallenia.Device.Contracts;

/// <summary>Phone activity record.</summary>
public sealed record PhoneActivity(
    string Kind,
    int Channel,
    string Quality,
    DateTimeOffset? From,
    DateTimeOffset? To,
    DateTimeOffset? StartedAt);

/// <summary>Phone identity.</summary>
public sealed record PairingPhone(string Id, string Name, string InstallId, string Model);

/// <summary>Pairing state of the nearby phone.</summary>
public sealed record PhonePairing(
    string State,
    DateTimeOffset? ExpiresAt = null,
    DateTimeOffset? At = null,
    PairingPhone? Phone = null);

/// <summary>
/// Connected phones response: the phone apps and the current pairing state.
/// </summary>
public sealed record ConnectedPhonesResponse(ConnectedPhone[] Apps, PhonePairing Pairing);

/// <summary>One entry of the pairing event log.</summary>
public sealed record PhoneLog(DateTimeOffset At, string AppId, string Event, int? Channel, string? Detail);

/// <summary>Effective IP listener ports.</summary>
public sealed record DevicePorts(int Http = 80, int Https = 443, int Discovery = 8787, int Rtsp = 554, int Onvif = 8000)
{
    /// <summary>The port config path: $GALLENIA_CONFIG_DIR/ports.json, default /etc/gallenia.</summary>
    public static string ConfigPath =>
        Path.Combine(Environment.GetEnvironmentVariable("GALLENIA_CONFIG_DIR") ?? "/etc/gallenia", "ports.json");

    /// <summary>Reads the port config with default fallbacks; throws on invalid/duplicate ports.</summary>
    public static DevicePorts Read(string? path = null)
    {
        path ??= ConfigPath;
        // A missing file yields all defaults, which are distinct and in range.
        if (!File.Exists(path)) return new DevicePorts();
        // A file containing only the JSON literal null parses to null and is rejected here.
        // Malformed text throws from Parse itself.
        var node = JsonNode.Parse(File.ReadAllText(path)) ?? throw new InvalidDataException("Invalid port configuration");
        // Each absent or null key falls back to its own default, so a file that sets only "http":
        // 443 collides with the default HTTPS port and fails validation. A non-integer value makes
        // GetValue throw.
        var config = new DevicePorts(
            node["http"]?.GetValue<int>() ?? 80,
            node["https"]?.GetValue<int>() ?? 443,
            node["discovery"]?.GetValue<int>() ?? 8787,
            node["rtsp"]?.GetValue<int>() ?? 554,
            node["onvif"]?.GetValue<int>() ?? 8000);
        config.Validate();
        return config;
    }

    /// <summary>Throws InvalidDataException on an out-of-range or duplicate port.</summary>
    public void Validate()
    {
        var ports = new[] { Http, Https, Discovery, Rtsp, Onvif };
        // Each role needs its own port in 1–65535; Distinct catches two roles sharing one.
        if (ports.Any(p => p is < 1 or > 65535) || ports.Distinct().Count() != ports.Length)
            throw new InvalidDataException("Invalid or duplicate listener ports");
    }

    /// <summary>Serializes the ports config.</summary>
    public JsonObject ToJson() => new()
    {
        ["http"] = Http,
        ["https"] = Https,
        ["discovery"] = Discovery,
        ["rtsp"] = Rtsp,
        ["onvif"] = Onvif,
    };
}
