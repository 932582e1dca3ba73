/*
 * Calls the report, live view, startup settings and language endpoints. Quality reports and
 * details share RangeQuery, which adds explicit from and to only for the "custom" range. Tamper
 * pictures and actions take a path appended without escaping, so the path can span several
 * segments. Topology switches are saved with POST and removed by address, and saved live views are
 * created with POST and deleted by Guid. Report reads go through GetOptionalAsync, so a 404 gives
 * null or an empty array.
 */
using Gallenia.Device.Contracts;
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    /// <summary>
    /// For example, range "week" gives api/reports/quality?range=week, and any from or to passed in
    /// is dropped.
    /// </summary>
    public async Task<QualityReport?> GetQualityReportAsync(
        string range,
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        CancellationToken ct = default) =>
        await GetOptionalAsync(
            $"api/reports/quality?{RangeQuery(range, from, to)}",
            ReportJson.Default.QualityReport,
            ct);

    public async Task<TamperReport?> GetTamperReportAsync(
        CancellationToken ct = default) =>
        await GetOptionalAsync(
            "api/reports/tamper",
            ReportJson.Default.TamperReport,
            ct);

    /// <summary>
    /// A 404 gives null, other failures throw AgentApiException, and success returns the raw
    /// picture bytes.
    /// </summary>
    public async Task<byte[]?> GetTamperPictureAsync(
        string path,
        CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.GetAsync(
                $"api/reports/tamper/{path}",
                ct);
        if (response.StatusCode ==
            System.Net.HttpStatusCode.NotFound)
            return null;
        await EnsureSuccessAsync(response, ct);
        return await response.Content
            .ReadAsByteArrayAsync(ct);
    }

    /// <summary>
    /// Posts with no body to the same path form that GetTamperPictureAsync reads, and checks only
    /// the status.
    /// </summary>
    public async Task TamperActionAsync(
        string path,
        CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.PostAsync(
                $"api/reports/tamper/{path}",
                null,
                ct);
        await EnsureSuccessAsync(response, ct);
    }

    public async Task<TopologyReport?> GetTopologyAsync(
        CancellationToken ct = default) =>
        await GetOptionalAsync(
            "api/reports/topology",
            ReportJson.Default.TopologyReport,
            ct);

    /// <summary>
    /// A 404 or a JSON null body gives an empty array, so callers can iterate the result directly.
    /// </summary>
    public async Task<TopologySwitchSetting[]>
        GetTopologySwitchesAsync(CancellationToken ct = default) =>
        await GetOptionalAsync(
            "api/reports/topology/switches",
            ReportJson.Default.TopologySwitchSettingArray,
            ct) ?? [];

    public async Task SaveTopologySwitchAsync(
        TopologySwitchSetting setting,
        CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.PostAsJsonAsync(
                "api/reports/topology/switches",
                setting,
                ReportJson.Default.TopologySwitchSetting,
                ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// Escapes the address into one segment, so characters such as ':' or '/' in it stay part of
    /// that segment.
    /// </summary>
    public async Task RemoveTopologySwitchAsync(
        string address,
        CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.DeleteAsync(
                "api/reports/topology/switches/" +
                    Uri.EscapeDataString(address),
                ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// Starts a scan with an empty POST and checks only the status. No scan result is returned by
    /// this call.
    /// </summary>
    public async Task ScanTopologyAsync(
        CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.PostAsync(
                "api/reports/topology/scan",
                null,
                ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// Wraps the kind string in CameraKindRequest and posts it under the channel's topology path.
    /// </summary>
    public async Task SetCameraKindAsync(
        int channel,
        string kind,
        CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.PostAsJsonAsync(
                $"api/reports/topology/cameras/{channel}/kind",
                new CameraKindRequest(kind),
                ReportJson.Default.CameraKindRequest,
                ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// Follows the same RangeQuery rules as GetQualityReportAsync, with the channel added as a path
    /// segment.
    /// </summary>
    public async Task<QualityDetail?> GetQualityDetailAsync(
        int channel,
        string range,
        DateTimeOffset? from = null,
        DateTimeOffset? to = null,
        CancellationToken ct = default) =>
        await GetOptionalAsync(
            $"api/reports/quality/{channel}?{RangeQuery(range, from, to)}",
            ReportJson.Default.QualityDetail,
            ct);

    /// <summary>
    /// The range is always escaped and compared ordinally, so "Custom" does not count as custom.
    /// For example, "custom" with from set and to null gives range=custom&amp;from=&lt;escaped O
    /// time&gt;. Any other range ignores both bounds.
    /// </summary>
    private static string RangeQuery(
        string range,
        DateTimeOffset? from,
        DateTimeOffset? to) =>
        "range=" + Uri.EscapeDataString(range) +
        (range == "custom" && from is not null
            ? "&from=" + Uri.EscapeDataString(
                from.Value.ToString("O", CultureInfo.InvariantCulture))
            : "") +
        (range == "custom" && to is not null
            ? "&to=" + Uri.EscapeDataString(
                to.Value.ToString("O", CultureInfo.InvariantCulture))
            : "");

    /// <summary>
    /// A JSON null body gives an empty array. A failure throws AgentApiException through
    /// EnsureSuccessAsync.
    /// </summary>
    public async Task<SavedLiveView[]> GetSavedLiveViewsAsync(
        CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.GetAsync("api/live/views", ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.SavedLiveViewArray,
            ct) ?? [];
    }

    /// <summary>
    /// Returns the agent's stored copy of the view, or null for a JSON null body.
    /// </summary>
    public async Task<SavedLiveView?> SaveLiveViewAsync(
        SavedLiveView view,
        CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.PostAsJsonAsync(
                "api/live/views",
                view,
                AgentJson.Default.SavedLiveView,
                ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
                   AgentJson.Default.SavedLiveView,
                   ct);
    }

    /// <summary>
    /// Writes the Guid in hyphenated "D" form, without braces, under the invariant culture.
    /// </summary>
    public async Task DeleteLiveViewAsync(
        Guid id,
        CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.DeleteAsync(
                FormattableString.Invariant(
                    $"api/live/views/{id:D}"),
                ct);
        await EnsureSuccessAsync(response, ct);
    }

    public async Task<StartupSettings?>
        GetStartupSettingsAsync(CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.GetAsync(
                "api/settings/startup",
                ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content
            .ReadFromJsonAsync(
                AgentJson.Default.StartupSettings,
                ct);
    }

    /// <summary>
    /// Returns the startup settings as the agent stored them after the PUT.
    /// </summary>
    public async Task<StartupSettings?>
        SetStartupSettingsAsync(
            StartupSettings settings,
            CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.PutAsJsonAsync(
                "api/settings/startup",
                settings,
                AgentJson.Default.StartupSettings,
                ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content
            .ReadFromJsonAsync(
                AgentJson.Default.StartupSettings,
                ct);
    }

    /// <summary>
    /// A null body or a null Language both yield "fa", so the caller always gets a non-null
    /// language code.
    /// </summary>
    public async Task<string> GetLanguageAsync(
        CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.GetAsync(
                "api/settings/language",
                ct);
        await EnsureSuccessAsync(response, ct);
        var setting =
            await response.Content
                .ReadFromJsonAsync(
                    AgentJson.Default.LanguageSetting,
                    ct);
        return setting?.Language ?? "fa";
    }

    /// <summary>
    /// Wraps the code in LanguageSetting and sends it with PUT. Only the status is checked.
    /// </summary>
    public async Task SetLanguageAsync(
        string language,
        CancellationToken ct = default)
    {
        using HttpResponseMessage response =
            await _http.PutAsJsonAsync(
                "api/settings/language",
                new LanguageSetting(language),
                AgentJson.Default.LanguageSetting,
                ct);
        await EnsureSuccessAsync(response, ct);
    }
}
