using System.Net.Http.Headers;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Windows.Remote;

/// <summary>
/// A viewer conversation over the server relay, which needs no port on the
/// device to be reachable.
/// </summary>
/// <remarks>
/// Never replaces the direct path — <see cref="SupportedAsync"/> probes first, so a
/// build without the handler falls back instead of failing every channel.
/// </remarks>
internal sealed class RelayConnection
{
    public enum Support { Yes, NeedsUpdate, No }

    private readonly RelayHandler _handler;

    public ViewerConnection Connection { get; }

    private RelayConnection(ViewerConnection connection, RelayHandler handler)
    {
        Connection = connection;
        _handler = handler;
    }

    /// <remarks>No I/O: cheap to construct, even when the probe says no.</remarks>
    public static RelayConnection Create(ViewerCloud cloud, string serial, string link, string session)
    {
        var handler = new RelayHandler(cloud, serial, link);
        var connection = ViewerConnection.OverRelay(handler, serial, link, cloud);
        connection.Token = session;
        return new RelayConnection(connection, handler);
    }

    /// <remarks>
    /// Probed rather than inferred from the server version: a 404 means the
    /// server lacks the handler and must not be mistaken for a working relay.
    /// </remarks>
    public async Task<(Support Support, string? Message)> SupportedAsync(CancellationToken ct)
    {
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, "api/web/live-state");
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Connection.Token);
            using var budget = CancellationTokenSource.CreateLinkedTokenSource(ct);
            budget.CancelAfter(TimeSpan.FromSeconds(10));
            using var response = await Connection.Media.SendAsync(request, budget.Token);
            if (response.IsSuccessStatusCode) return (Support.Yes, null);
            if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
            {
                // The reason comes from "message", falling back to "error". A body that isn't JSON
                // leaves the reason null rather than failing the probe.
                string? message = null;
                try
                {
                    var body = JsonNode.Parse(await response.Content.ReadAsStringAsync(ct));
                    message = body?["message"]?.GetValue<string>()
                              ?? body?["error"]?.GetValue<string>();
                }
                catch (Exception) { }
                return (Support.No, message);
            }
            // A 404 means the handler is missing, so an update can enable it. Any other
            // non-success status is a plain No.
            return (response.StatusCode == System.Net.HttpStatusCode.NotFound
                    ? Support.NeedsUpdate : Support.No, null);
        }
        catch (Exception exception) when (exception is HttpRequestException or OperationCanceledException && !ct.IsCancellationRequested)
        {
            return (Support.No, null);
        }
    }

    /// <summary>
    /// Maps a playback offset within a recorded file to an absolute time range,
    /// at most 30 minutes long, that the relay can fetch.
    /// </summary>
    public static bool TryRange(string file, double offset, out System.DateTimeOffset from, out System.DateTimeOffset to)
    {
        // A file with no known segment fails with both times left at their defaults.
        if (!RelayHandler.Segments.TryGetValue(file, out var range)) return Fail(out from, out to);
        return Clip(range, offset, out from, out to);
    }

    private static bool Clip((System.DateTimeOffset Start, System.DateTimeOffset End) range, double offset, out System.DateTimeOffset from, out System.DateTimeOffset to)
    {
        // A negative offset is clamped to zero, so it plays from the segment start.
        from = range.Start.AddSeconds(Math.Max(0, offset));
        // The range ends 30 minutes after the start point or at the segment's end, whichever is
        // earlier. For a segment from 10:00 to 11:00, an offset of 90 gives 10:01:30 to 10:31:30.
        // An offset of 3700 puts the start past the end, so this returns false.
        to = range.End > from.AddMinutes(30) ? from.AddMinutes(30) : range.End;
        return to > from;
    }

    private static bool Fail(out System.DateTimeOffset from, out System.DateTimeOffset to)
    {
        to = from = default;
        return false;
    }
}
