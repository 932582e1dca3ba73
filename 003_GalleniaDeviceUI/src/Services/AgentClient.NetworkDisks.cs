/*
 * Manages network disks: listing them, testing a connection request, adding, updating,
 * reconnecting and removing a volume. Disks are addressed by volumeId, escaped into one path
 * segment. The add, update and reconnect calls return the disk as the agent now reports it. The
 * list call throws HttpRequestException on failure, and the others throw AgentApiException through
 * EnsureSuccessAsync.
 */
using System.Collections.Generic;
using Gallenia.Device.Contracts;
using System.Net.Http.Json;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    public async Task<IReadOnlyList<NetworkDiskInfo>> GetNetworkDisksAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
                "api/disks/network",
                AgentJson.Default.ListNetworkDiskInfo,
                ct) ??
        [];

    /// <summary>
    /// Posts the same NetworkDiskRequest used by add and update to the test endpoint. It returns a
    /// NetworkDiskTestResult rather than a disk record.
    /// </summary>
    public async Task<NetworkDiskTestResult?> TestNetworkDiskAsync(
        NetworkDiskRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/disks/network/test", request, AgentJson.Default.NetworkDiskRequest,
            ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.NetworkDiskTestResult, ct);
    }

    public async Task<NetworkDiskInfo?> AddNetworkDiskAsync(
        NetworkDiskRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/disks/network", request, AgentJson.Default.NetworkDiskRequest,
            ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.NetworkDiskInfo, ct);
    }

    /// <summary>
    /// Sends the same request body as AddNetworkDiskAsync, but with PUT to the volume's own path.
    /// </summary>
    public async Task<NetworkDiskInfo?> UpdateNetworkDiskAsync(
        string volumeId,
        NetworkDiskRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PutAsJsonAsync(
            "api/disks/network/" + Uri.EscapeDataString(volumeId),
            request, AgentJson.Default.NetworkDiskRequest, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.NetworkDiskInfo, ct);
    }

    public async Task<NetworkDiskInfo?> ReconnectNetworkDiskAsync(
        string volumeId,
        CancellationToken ct = default)
    {
        // Posts with no body. The response is the disk record after the reconnect attempt, or null
        // for a JSON null body.
        using var response = await _http.PostAsync(
            "api/disks/network/" + Uri.EscapeDataString(volumeId) + "/reconnect",
            null, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.NetworkDiskInfo, ct);
    }

    public async Task RemoveNetworkDiskAsync(
        string volumeId,
        CancellationToken ct = default)
    {
        // Removes the volume with DELETE and checks only the status.
        using var response = await _http.DeleteAsync(
            "api/disks/network/" + Uri.EscapeDataString(volumeId),
            ct);
        await EnsureSuccessAsync(response, ct);
    }
}
