/*
 * Reads the video wall state from api/walls as an untyped JSON tree and posts wall commands to
 * api/walls/command as raw JSON text. Both calls pass a failed status to EnsureSuccessAsync, which
 * throws AgentApiException.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    public async Task<JsonNode?> GetWallsAsync(CancellationToken ct = default)
    {
        using var r = await _http.GetAsync("api/walls", ct);
        await EnsureSuccessAsync(r, ct);
        return JsonNode.Parse(
            await r.Content.ReadAsStringAsync(ct));
    }

    public async Task SendWallCommandAsync(
        JsonObject command, CancellationToken ct = default)
    {
        using var body = new StringContent(
            command.ToJsonString(), Encoding.UTF8,
            "application/json");
        using var r = await _http.PostAsync(
            "api/walls/command", body, ct);
        await EnsureSuccessAsync(r, ct);
    }
}
