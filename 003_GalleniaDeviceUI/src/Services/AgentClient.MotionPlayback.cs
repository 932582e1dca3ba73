/*
 * Lists motion intervals for one channel between two round-trip timestamps. A 404 or a JSON null
 * body gives an empty array, and other failures throw AgentApiException through
 * EnsureSuccessAsync.
 */
using System.Net;
using System.Net.Http.Json;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    public async Task<MotionInterval[]> GetMotionIntervalsAsync(
        int channel, DateTimeOffset from, DateTimeOffset to, CancellationToken ct = default)
    {
        using HttpResponseMessage response = await _http.GetAsync(
            $"api/playback/motion?channel={channel}&from={Uri.EscapeDataString(from.ToString("O"))}&to={Uri.EscapeDataString(to.ToString("O"))}", ct);
        if (response.StatusCode == HttpStatusCode.NotFound) return [];
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.MotionIntervalArray, ct) ?? [];
    }
}
