/*
 * Reads network interfaces and settings and submits adapter, hostname and exposure changes.
 * Adapter and hostname changes return a NetworkPendingChange, and ConfirmNetworkAsync posts an id
 * to confirm a change. GetNetworkAsync uses GetFromJsonAsync, so its failures throw
 * HttpRequestException; the other calls throw AgentApiException.
 */
using Gallenia.Device.Contracts;
using System.Net.Http.Json;

namespace Gallenia.Device.UI.Services;

// ─── شبکه ───
public sealed partial class AgentClient
{
    public async Task<IReadOnlyList<NetworkInterfaceInfo>> GetNetworkAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
                "api/network",
                AgentJson.Default.ListNetworkInterfaceInfo,
                ct) ??
        [];

    public async Task<NetworkSettingsResponse?> GetNetworkSettingsAsync(
        CancellationToken ct = default)
    {
        using var r = await _http.GetAsync("api/network/settings", ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.NetworkSettingsResponse, ct);
    }

    public async Task<NetworkPendingChange?> SetNetworkAdapterAsync(
        string name, NetworkAdapterSettings body,
        CancellationToken ct = default)
    {
        // Escapes the adapter name as a single path segment, so a name containing spaces or
        // slashes stays inside that segment.
        using var r = await _http.PutAsJsonAsync(
            $"api/network/adapters/{Uri.EscapeDataString(name)}",
            body, AgentJson.Default.NetworkAdapterSettings, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.NetworkPendingChange, ct);
    }

    public async Task<NetworkPendingChange?> SetNetworkHostnameAsync(
        string hostname, CancellationToken ct = default)
    {
        using var r = await _http.PutAsJsonAsync(
            "api/network/hostname",
            new NetworkHostnameRequest(hostname),
            AgentJson.Default.NetworkHostnameRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.NetworkPendingChange, ct);
    }

    public async Task ConfirmNetworkAsync(
        string id, CancellationToken ct = default)
    {
        // Wraps the id in NetworkConfirmRequest. Nothing is returned, so a thrown
        // AgentApiException is the only sign that the confirmation failed.
        using var r = await _http.PostAsJsonAsync(
            "api/network/confirm",
            new NetworkConfirmRequest(id),
            AgentJson.Default.NetworkConfirmRequest, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task SetNetworkExposureAsync(
        NetworkExposureSettings body,
        CancellationToken ct = default)
    {
        // Unlike the adapter and hostname calls, an exposure change returns no pending change and
        // only its status is checked.
        using var r = await _http.PutAsJsonAsync(
            "api/network/exposure",
            body, AgentJson.Default.NetworkExposureSettings,
            ct);
        await EnsureSuccessAsync(r, ct);
    }
}
