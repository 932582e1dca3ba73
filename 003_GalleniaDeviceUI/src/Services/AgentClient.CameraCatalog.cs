/*
 * Pages through the camera brand and model catalog and asks the agent to identify the brand of a
 * connected camera. Both searches go through GetOptionalAsync, so a 404 from the catalog gives an
 * empty array instead of an error.
 */
using System.Globalization;
using System.Net.Http.Json;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    /// <summary>
    /// A null query is sent as an empty q, and limit and offset use the invariant culture. For
    /// example, limit 30, offset 60 and query "ab c" give ?limit=30&amp;offset=60&amp;q=ab%20c.
    /// </summary>
    public async Task<CatalogBrand[]> SearchCameraBrandsAsync(
        string query, int limit = 30, int offset = 0,
        CancellationToken ct = default) =>
        await GetOptionalAsync(
            $"api/camera-catalog/brands?limit={limit.ToString(CultureInfo.InvariantCulture)}&offset={offset.ToString(CultureInfo.InvariantCulture)}&q={Uri.EscapeDataString(query ?? "")}",
            AgentJson.Default.CatalogBrandArray, ct) ?? [];

    public async Task<CatalogModel[]> SearchCameraModelsAsync(
        string brandKey, string query, int limit = 30, int offset = 0,
        CancellationToken ct = default) =>
        await GetOptionalAsync(
            $"api/camera-catalog/brands/{Uri.EscapeDataString(brandKey)}/models?limit={limit.ToString(CultureInfo.InvariantCulture)}&offset={offset.ToString(CultureInfo.InvariantCulture)}&q={Uri.EscapeDataString(query ?? "")}",
            AgentJson.Default.CatalogModelArray, ct) ?? [];

    /// <summary>
    /// Posts with no body and checks only the status. The identified brand is not returned by this
    /// call.
    /// </summary>
    public async Task DetectCameraBrandAsync(
        int channel, CancellationToken ct = default)
    {
        using HttpResponseMessage response = await _http.PostAsync(
            "api/cameras/" + channel.ToString(CultureInfo.InvariantCulture) + "/identify",
            null, ct);
        await EnsureSuccessAsync(response, ct);
    }
}
