/*
 * Discovers cameras on an NVR, imports a chosen set and fetches preview images keyed by a ticket
 * Guid and a channel. Discovery and import check the status through EnsureSuccessAsync. The
 * preview uses GetByteArrayAsync, which throws HttpRequestException on failure.
 */
using Gallenia.Device.Contracts;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    public async Task<NvrDiscoverResponse?> DiscoverNvrAsync(
        NvrDiscoverRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/cameras/nvr/discover", request,
            AgentJson.Default.NvrDiscoverRequest, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.NvrDiscoverResponse, ct);
    }

    public async Task ImportNvrAsync(
        NvrImportRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/cameras/nvr/import", request,
            AgentJson.Default.NvrImportRequest, ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// Writes the ticket in hyphenated "D" form and formats the channel with the invariant culture,
    /// so channel 4 ends the path with /4. The cancellation token has no default here and must be
    /// passed.
    /// </summary>
    public Task<byte[]> GetNvrPreviewAsync(
        Guid ticket, int channel, CancellationToken ct) =>
        _http.GetByteArrayAsync(
            FormattableString.Invariant(
                $"api/cameras/nvr/previews/{ticket:D}/{channel}"),
            ct);
}
