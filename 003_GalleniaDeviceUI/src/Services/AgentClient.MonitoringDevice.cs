/*
 * Fetches the web live state and splits it into its streams and status arrays, using an empty
 * array when either is missing. The streams are also stored in the static WebStreams, which every
 * AgentClient instance shares.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    public async Task<(JsonArray Streams, JsonArray Status)>
        GetWebLiveStateAsync(CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.GetAsync("api/web/live-state", ct);
        await EnsureSuccessAsync(response, ct);
        var node = System.Text.Json.Nodes.JsonNode.Parse(
            await response.Content.ReadAsStringAsync(ct));
        var streams = node?["streams"]?.AsArray() ?? new JsonArray();
        WebStreams = streams;
        return (streams, node?["status"]?.AsArray() ?? []);
    }

    public static JsonArray WebStreams { get; private set; } = [];
}
