using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.Media;

/// <summary>
/// Client for the local camera relay. The relay is driven over an owner-only
/// Unix socket; each exchange is one request and one reply.
/// </summary>
public static class RelayClient
{
    // One HttpClient bound to the relay socket. Each exchange disposes its
    // response; the client itself lives for the session.
    private static readonly HttpClient Http = CreateHttp();

    private static HttpClient CreateHttp() => new(
        new SocketsHttpHandler
        {
            UseProxy = false,
            ConnectCallback = static async (_, ct) =>
            {
                // The connect callback ignores the request's host and port. Every connection goes
                // to the relay's Unix socket, so ProtocolType.Unspecified is used for the stream
                // socket.
                var socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
                try
                {
                    // The socket path is read on each new connection. When the variable is unset,
                    // the fixed default path is used.
                    await socket.ConnectAsync(new UnixDomainSocketEndPoint(
                        Environment.GetEnvironmentVariable("GALLENIA_RELAY_SOCKET") ?? "/run/gallenia/relay.sock"), ct);
                    // The stream owns the socket, so disposing the connection also closes the
                    // socket.
                    return new NetworkStream(socket, ownsSocket: true);
                }
                catch
                {
                    // Until the stream is created nothing else owns the socket. A failed connect
                    // would otherwise leak it.
                    socket.Dispose();
                    throw;
                }
            },
        })
    {
        // This host is never resolved, because the connect callback always dials the socket. It
        // only lets callers pass relative paths.
        BaseAddress = new Uri("http://relay"),
        Timeout = TimeSpan.FromSeconds(30),
    };

    /// <summary>Relay stream port; taken from the environment when set.</summary>
    public static int Port =>
        int.TryParse(Environment.GetEnvironmentVariable("GALLENIA_RELAY_PORT"), out var p) ? p : 8554;

    /// <summary>Preview URL for <paramref name="channel"/> on the loopback relay.</summary>
    public static string Url(int channel, string stream = "live", string consumer = "ui") =>
        $"rtsp://127.0.0.1:{Port}/{channel}/{Uri.EscapeDataString(stream)}?consumer={consumer}";

    /// <summary>
    /// Preview URL for camera <paramref name="cameraId"/> on the loopback relay,
    /// addressed by the camera's identifier.
    /// </summary>
    public static string Url(Guid cameraId, string stream = "live", string consumer = "ui") =>
        $"rtsp://127.0.0.1:{Port}/{cameraId:D}/{Uri.EscapeDataString(stream)}?consumer={consumer}";

    /// <summary>
    /// Returns <paramref name="source"/> addressed as a distinct relay consumer so
    /// that one player does not displace another's stream.
    /// </summary>
    public static string ForConsumer(string source, string consumer)
    {
        // Only the loopback relay is addressed this way: appending the identity
        // to any other source would hand it to an external endpoint.
        if (!Uri.TryCreate(source, UriKind.Absolute, out var uri) ||
            uri.Scheme != "rtsp" ||
            uri.Host != "127.0.0.1" ||
            uri.Port != Port ||
            uri.UserInfo.Length != 0)
        {
            throw new InvalidOperationException("جریان محلی دوربین در دسترس نیست.");
        }

        // The whole query is replaced, so any other parameters on the source are dropped. Only the
        // escaped consumer remains.
        var builder = new UriBuilder(uri) { Query = "consumer=" + Uri.EscapeDataString(consumer) };
        return builder.Uri.AbsoluteUri;
    }

    public static async Task<JsonNode> GetAsync(string path, CancellationToken ct)
    {
        using var response = await Http.GetAsync(path, ct);
        if (!response.IsSuccessStatusCode)
        {
            // If the error body cannot be read or parsed, the reason stays null and the request
            // exception is still thrown.
            string? reason = null;
            try
            {
                var body = await response.Content.ReadAsStringAsync(ct);
                reason = JsonNode.Parse(body)?["reason"]?.GetValue<string>();
            }
            catch (Exception)
            {
                // Keep the transport failure. A malformed reply must not mask it.
            }

            throw new RelayRequestException(reason);
        }

        var text = await response.Content.ReadAsStringAsync(ct);
        // A body of the JSON literal null parses to null, which is reported as an invalid reply.
        return JsonNode.Parse(text) ?? throw new IOException("Invalid relay response");
    }

    public static async Task<JsonNode> DeleteAsync(string path, CancellationToken ct)
    {
        using var response = await Http.DeleteAsync(path, ct);
        await RequireSuccessAsync(response, ct);
        var text = await response.Content.ReadAsStringAsync(ct);
        return JsonNode.Parse(text) ?? throw new IOException("Invalid relay response");
    }

    /// <summary>
    /// Posts a typed control request to the owner-only socket and reads the typed
    /// reply.
    /// </summary>
    public static async Task<T> PostAsync<T>(string path, object request, CancellationToken ct)
    {
        // Serialization failures, failed statuses and a null reply all end up as exceptions. A
        // failed status or null reply is always an IOException.
        using var response = await Http.PostAsJsonAsync(path, request, ct);
        await RequireSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync<T>(ct)
            ?? throw new IOException("Invalid relay response");
    }

    /// <summary>A still frame from <paramref name="source"/>.</summary>
    public static async Task<byte[]> SnapshotAsync(Uri source, CancellationToken ct)
    {
        // The anonymous object is sent as a JSON object with a single "source" property.
        using var response = await Http.PostAsJsonAsync("/probe/snapshot", new { source }, ct);
        await RequireSuccessAsync(response, ct);
        return await response.Content.ReadAsByteArrayAsync(ct);
    }

    /// <summary>A preview still for <paramref name="request"/>.</summary>
    public static async Task<byte[]> SnapshotPreviewAsync(ScanPreviewRequest request, CancellationToken ct)
    {
        using var response = await Http.PostAsJsonAsync("/probe/preview", request, ct);
        await RequireSuccessAsync(response, ct);
        return await response.Content.ReadAsByteArrayAsync(ct);
    }

    /// <summary>
    /// A reply body that is not JSON leaves the reason null rather than replacing the relay
    /// failure.
    /// </summary>
    private static async Task RequireSuccessAsync(HttpResponseMessage response, CancellationToken ct)
    {
        if (response.IsSuccessStatusCode)
        {
            return;
        }

        string? reason = null;
        try
        {
            var body = await response.Content.ReadAsStringAsync(ct);
            reason = JsonNode.Parse(body)?["reason"]?.GetValue<string>();
        }
        catch (JsonException)
        {
            // The transport failure is the one to report.
        }

        throw new RelayRequestException(reason);
    }
}

/// <summary>
/// A failure reported by the local relay, carried with its reason.
/// </summary>
public sealed class RelayRequestException : IOException
{
    /// <summary>
    /// The message is fixed for every failure. The relay's own text is kept separately in Reason.
    /// </summary>
    public RelayRequestException(string? reason)
        : base("جریان محلی دوربین در دسترس نیست.")
    {
        Reason = reason;
    }

    /// <summary>The reason the relay reported for this failure.</summary>
    public string? Reason { get; }
}
