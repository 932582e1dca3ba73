/*
 * Wraps the cloud endpoints for upload queue status, connection settings, speed test, account
 * login and logout, cloud playback preparation and relay status. Each call passes the response to
 * EnsureSuccessAsync, so a non-success status throws AgentApiException with the agent's message
 * and status code. A null result means the body was JSON null. Login, logout and gap
 * acknowledgement return the agent's state after the change, so the caller needs no second read.
 */
using Gallenia.Device.Contracts;
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    public async Task<CloudQueueStatus?> GetCloudQueueAsync(
        CancellationToken ct = default)
    {
        using var r = await _http.GetAsync("api/cloud/queue", ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.CloudQueueStatus, ct);
    }

    public async Task PrepareCloudPlaybackAsync(
        int channel, DateTimeOffset at, CancellationToken ct = default)
    {
        // The time is written in round-trip "O" format and then escaped. Its offset can contain
        // "+", which a query string would otherwise read as a space.
        using var r = await _http.PostAsync(
            $"api/playback/cloud/prepare?channel={channel}&at={Uri.EscapeDataString(at.ToString("O"))}",
            null, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task<CloudConnectionSettings?> GetCloudConnectionAsync(
        CancellationToken ct = default)
    {
        using var r = await _http.GetAsync("api/cloud/connection", ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.CloudConnectionSettings, ct);
    }

    public async Task SetCloudConnectionAsync(
        CloudConnectionSettings settings, CancellationToken ct = default)
    {
        // Sends the full settings object with PUT and returns nothing. GetCloudConnectionAsync is
        // how to see the stored values.
        using var r = await _http.PutAsJsonAsync(
            "api/cloud/connection", settings,
            AgentJson.Default.CloudConnectionSettings, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task<CloudSpeedRecommendation?> TestCloudSpeedAsync(
        CancellationToken ct = default)
    {
        using var r = await _http.PostAsync("api/cloud/speed-test", null, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.CloudSpeedRecommendation, ct);
    }

    public async Task<CloudStatus?> LoginCloudAccountAsync(
        CloudAccountLoginRequest request, CancellationToken ct = default)
    {
        using var r = await _http.PostAsJsonAsync(
            "api/cloud/account/login", request,
            AgentJson.Default.CloudAccountLoginRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.CloudStatus, ct);
    }

    public async Task<CloudStatus?> LogoutCloudAccountAsync(
        CancellationToken ct = default)
    {
        using var r = await _http.PostAsync("api/cloud/account/logout", null, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.CloudStatus, ct);
    }

    public async Task<CloudQueueStatus?> AcknowledgeCloudGapAsync(
        CancellationToken ct = default)
    {
        // Clears the gap with DELETE, and the response body is the queue status after the gap is
        // cleared.
        using var r = await _http.DeleteAsync("api/cloud/queue/gap", ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.CloudQueueStatus, ct);
    }

    /// <summary>
    /// Returns the raw JSON tree and leaves field access to the caller. A body that is not valid
    /// JSON makes JsonNode.Parse throw.
    /// </summary>
    public async Task<JsonNode?> GetRelayStatusAsync(
        CancellationToken ct = default)
    {
        using var r = await _http.GetAsync("api/relay/status", ct);
        await EnsureSuccessAsync(r, ct);
        return JsonNode.Parse(
            await r.Content.ReadAsStringAsync(ct));
    }
}
