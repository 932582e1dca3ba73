using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Windows.Remote;

/// <summary>A recorder that answered the LAN probe: where its web endpoints are, who it is and the key it pins.</summary>
internal sealed record DiscoveredDevice(string Address, string Serial, string Pin, bool WebEnabled,
    IReadOnlyList<ServerAddress> Endpoints, string Name, string Detail)
{
    public string DisplayName => Name.Length > 0 ? Name : Serial;
    public string NetworkAddress => Address;
}

/// <summary>
/// Multicast discovery of recorders on the local network. One probe goes to the discovery group; each recorder
/// answers with a small JSON document (<c>serial</c>, <c>name</c>, <c>httpsPort</c>, <c>pin</c>, <c>web</c>,
/// <c>addresses</c>). <c>GALLENIA_VIEWER_DISCOVERY</c> (host:port) points the probe elsewhere.
/// </summary>
internal static class LanDiscovery
{
    private static readonly IPEndPoint Group = ParseTarget(Environment.GetEnvironmentVariable("GALLENIA_VIEWER_DISCOVERY"))
        ?? new IPEndPoint(IPAddress.Parse("239.255.71.71"), 5354);

    /// <summary>How long answers are collected after the probe.</summary>
    private static readonly TimeSpan Listen = TimeSpan.FromSeconds(2);

    private static IPEndPoint? ParseTarget(string? text) =>
        text is { Length: > 0 } && IPEndPoint.TryParse(text, out var endpoint) && endpoint.Port > 0 ? endpoint : null;

    public static async Task<IReadOnlyList<DiscoveredDevice>> ScanAsync(CancellationToken ct)
    {
        using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        socket.Bind(new IPEndPoint(IPAddress.Any, 0));
        var probe = Encoding.UTF8.GetBytes("PTKD?");
        await socket.SendToAsync(probe, SocketFlags.None, Group, ct);
        var found = new Dictionary<string, DiscoveredDevice>(StringComparer.OrdinalIgnoreCase);
        var buffer = new byte[4096];
        using var window = CancellationTokenSource.CreateLinkedTokenSource(ct);
        window.CancelAfter(Listen);
        try
        {
            while (true)
            {
                var received = await socket.ReceiveFromAsync(buffer, SocketFlags.None, new IPEndPoint(IPAddress.Any, 0), window.Token);
                var device = Parse(Encoding.UTF8.GetString(buffer, 0, received.ReceivedBytes), ((IPEndPoint)received.RemoteEndPoint).Address);
                // One serial seen on two interfaces (cable and Wi-Fi) is one device.
                if (device is not null && !found.ContainsKey(device.Serial)) found[device.Serial] = device;
            }
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested) { }
        catch (SocketException) { }
        return found.Values.ToArray();
    }

    internal static DiscoveredDevice? Parse(string json, IPAddress from)
    {
        try
        {
            var node = JsonNode.Parse(json);
            if (!DeviceSerial.TryNormalize(node?["serial"]?.GetValue<string>(), out var serial)) return null;
            var port = node!["httpsPort"]?.GetValue<int>() is int p and > 0 and < 65536 ? p : ServerAddress.DefaultPort;
            var hosts = (node["addresses"]?.AsArray().Select(a => a?.GetValue<string>()).OfType<string>() ?? [])
                .Prepend(from.ToString()).Distinct();
            var endpoints = hosts.Select(h => ServerAddress.TryParse($"{(h.Contains(':') ? $"[{h}]" : h)}:{port}", out var a) ? a : null)
                .OfType<ServerAddress>().ToArray();
            if (endpoints.Length == 0) return null;
            var name = node["name"]?.GetValue<string>() ?? "";
            return new DiscoveredDevice(endpoints[0].Display, serial, node["pin"]?.GetValue<string>() ?? "",
                node["web"]?.GetValue<bool>() ?? true, endpoints, name, $"{endpoints[0].Display} · {serial}");
        }
        catch (Exception) { return null; }
    }
}
