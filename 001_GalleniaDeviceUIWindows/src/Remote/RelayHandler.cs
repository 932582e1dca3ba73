using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Windows.Remote;

/// <summary>
/// Sends every agent request through the cloud's admin proxy for one paired device: the path goes under
/// <c>devices/{serial}/api/</c>, the link token authorises it and the device session rides in
/// <c>X-Gallenia-Session</c>. Recording segments seen on the way are remembered, so a recorded file can later be
/// asked of the relay as a time range.
/// </summary>
internal sealed class RelayHandler : HttpMessageHandler
{
    /// <summary>The base address relayed clients are built on; it never reaches the network.</summary>
    public static readonly Uri Base = new("https://relay.gallenia/");

    /// <summary>Recorded files by name, with the time range each covers.</summary>
    public static readonly ConcurrentDictionary<string, (DateTimeOffset Start, DateTimeOffset End)> Segments = new(StringComparer.Ordinal);

    private readonly ViewerCloud _cloud;
    private readonly string _serial;
    private readonly string _link;

    public RelayHandler(ViewerCloud cloud, string serial, string link)
    {
        _cloud = cloud;
        _serial = serial;
        _link = link;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        var path = request.RequestUri is { IsAbsoluteUri: true } uri ? uri.PathAndQuery : request.RequestUri?.OriginalString ?? "";
        path = path.TrimStart('/');
        if (path.StartsWith("api/", StringComparison.Ordinal)) path = path[4..];
        var session = request.Headers.Authorization?.Parameter;
        using var forward = _cloud.Forward(_serial, _link, session, request.Method, path, request.Content);
        var response = await _cloud.Http.SendAsync(forward, HttpCompletionOption.ResponseHeadersRead, ct);
        if (response.IsSuccessStatusCode && path.StartsWith("playback/segments", StringComparison.Ordinal))
        {
            var text = await response.Content.ReadAsStringAsync(ct);
            Remember(text);
            var copy = new StringContent(text, System.Text.Encoding.UTF8, "application/json");
            response.Content = copy;
        }
        return response;
    }

    private static void Remember(string json)
    {
        try
        {
            if (JsonNode.Parse(json) is not JsonArray items) return;
            foreach (var item in items)
                if (item?["file"]?.GetValue<string>() is { Length: > 0 } file
                    && item["start"]?.GetValue<DateTimeOffset>() is { } start && item["end"]?.GetValue<DateTimeOffset>() is { } end)
                    Segments[file] = (start, end);
        }
        catch (Exception) { }
    }
}
