/*
 * Covers recording disk choices and storage incidents, per-camera storage assignment and lost
 * recording ranges. It also covers stream forwarding targets with their tests, and temporary
 * device codes. Stream calls deserialize with the StreamJson context and temporary codes with
 * TempCodeJson; the rest use AgentJson. Stream overview, history and test results go through
 * GetOptionalAsync, so a 404 gives null or an empty array. Stream status uses GetFromJsonAsync and
 * throws HttpRequestException on failure.
 */
using System.Globalization;
using System.Net.Http.Json;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    // ─── ذخیره سازی: دیسک های ضبط، رخدادها و جایگاه دوربین ───
    public async Task<RecordingDisk[]> GetRecordingDisksAsync(
        CancellationToken ct = default)
    {
        using var r = await _http.GetAsync("api/storage/choices", ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.RecordingDiskArray, ct) ?? [];
    }

    public async Task<StorageIncident[]> GetStorageIncidentsAsync(
        CancellationToken ct = default)
    {
        using var r = await _http.GetAsync("api/storage/incidents", ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.StorageIncidentArray, ct) ?? [];
    }

    /// <summary>
    /// Sends page and size as given. A JSON null body falls back to an empty page built with the
    /// requested size, so paging controls still get a valid size.
    /// </summary>
    public async Task<StorageIncidentPage> GetStorageIncidentPageAsync(
        int page, int size, CancellationToken ct = default)
    {
        using HttpResponseMessage r = await _http.GetAsync(
            $"api/storage/incidents?page={page}&size={size}", ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.StorageIncidentPage, ct) ??
            new StorageIncidentPage(0, 1, size, []);
    }

    public async Task<CameraStorageStatus?> GetCameraStorageAsync(
        int channel, CancellationToken ct = default)
    {
        using var r = await _http.GetAsync($"api/cameras/{channel}/storage", ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.CameraStorageStatus, ct);
    }

    /// <summary>
    /// Sends the storage assignment for a single channel with PUT and checks only the status. The
    /// stored result can be read back with GetCameraStorageAsync.
    /// </summary>
    public async Task SetCameraStorageAsync(
        int channel, CameraStorageAssignment assignment,
        CancellationToken ct = default)
    {
        using var r = await _http.PutAsJsonAsync(
            $"api/cameras/{channel}/storage", assignment,
            AgentJson.Default.CameraStorageAssignment, ct);
        await EnsureSuccessAsync(r, ct);
    }

    /// <summary>
    /// Both bounds are round-trip strings escaped for the query. The result is the array of lost
    /// ranges the agent reports for that window, or an empty array for a null body.
    /// </summary>
    public async Task<LostStorageRange[]> GetLostStorageRangesAsync(
        int channel, DateTimeOffset from, DateTimeOffset to,
        CancellationToken ct = default)
    {
        using HttpResponseMessage r = await _http.GetAsync(
            $"api/playback/lost?channel={channel}" +
            $"&from={Uri.EscapeDataString(from.ToString("O"))}" +
            $"&to={Uri.EscapeDataString(to.ToString("O"))}", ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.LostStorageRangeArray, ct) ?? [];
    }

    // ---- stream forwarding -----------------------------

    public Task<StreamOverview?> GetStreamsAsync(
        CancellationToken ct = default) =>
        GetOptionalAsync("api/streams", StreamJson.Default.StreamOverview, ct);

    /// <summary>
    /// The limit defaults to 100 and is written with the invariant culture. A 404 or a null body
    /// gives an empty array.
    /// </summary>
    public async Task<StreamHistoryEntry[]> GetStreamHistoryAsync(
        int limit = 100, CancellationToken ct = default) =>
        await GetOptionalAsync(
            $"api/streams/history?limit={limit.ToString(CultureInfo.InvariantCulture)}",
            StreamJson.Default.StreamHistoryEntryArray,
            ct) ?? [];

    /// <summary>
    /// Unlike the other stream reads, a non-success status here throws HttpRequestException instead
    /// of returning empty.
    /// </summary>
    public async Task<StreamStatus[]> GetStreamStatusAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
            "api/streams/status",
            StreamJson.Default.StreamStatusArray, ct) ?? [];

    /// <summary>
    /// A null or empty Id means a new target, which is posted to the collection. Any other Id is
    /// sent with PUT to that target's escaped path. The target as the agent stored it comes back.
    /// </summary>
    public async Task<StreamTarget?> SaveStreamAsync(
        StreamTarget target, CancellationToken ct = default)
    {
        using HttpResponseMessage response = string.IsNullOrEmpty(target.Id)
            ? await _http.PostAsJsonAsync(
                "api/streams", target, StreamJson.Default.StreamTarget, ct)
            : await _http.PutAsJsonAsync(
                "api/streams/" + Uri.EscapeDataString(target.Id), target,
                StreamJson.Default.StreamTarget, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            StreamJson.Default.StreamTarget, ct);
    }

    public async Task DeleteStreamAsync(string id,
        CancellationToken ct = default)
    {
        using HttpResponseMessage response = await _http.DeleteAsync(
            "api/streams/" + Uri.EscapeDataString(id), ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// One call covers both actions: start true posts to /start and false posts to /stop. The reply
    /// is a StreamStatus array, or an empty array for a null body.
    /// </summary>
    public async Task<StreamStatus[]> StartStreamAsync(
        string id, bool start, CancellationToken ct = default)
    {
        using HttpResponseMessage response = await _http.PostAsync(
            "api/streams/" + Uri.EscapeDataString(id)
                + (start ? "/start" : "/stop"), null, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            StreamJson.Default.StreamStatusArray, ct) ?? [];
    }

    /// <summary>
    /// Starting a test returns a StreamTestStarted. Results are read separately with
    /// GetStreamTestAsync, where a 404 gives null.
    /// </summary>
    public async Task<StreamTestStarted?> StartStreamTestAsync(
        StreamTestRequest request, CancellationToken ct = default)
    {
        using HttpResponseMessage response = await _http.PostAsJsonAsync(
            "api/streams/test", request,
            StreamJson.Default.StreamTestRequest, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            StreamJson.Default.StreamTestStarted, ct);
    }

    public Task<StreamTestResult?> GetStreamTestAsync(
        string id, CancellationToken ct = default) =>
        GetOptionalAsync("api/streams/test/" + Uri.EscapeDataString(id),
            StreamJson.Default.StreamTestResult, ct);

    // ---- کد موقت ----------------------------------------------------

    public async Task<TempCodeState?> CreateTempCodeAsync(
        CancellationToken ct = default)
    {
        using HttpResponseMessage response = await _http.PostAsync(
            "api/device/info/temp-code", null, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            TempCodeJson.Default.TempCodeState, ct);
    }

    /// <summary>
    /// Uses the same path as CreateTempCodeAsync, but with GET instead of POST.
    /// </summary>
    public async Task<TempCodeState?> GetTempCodeAsync(
        CancellationToken ct = default)
    {
        using HttpResponseMessage response = await _http.GetAsync(
            "api/device/info/temp-code", ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            TempCodeJson.Default.TempCodeState, ct);
    }
}
