/*
 * Reads the days that have recordings for a channel, and the recorded segments inside a time
 * window. Both calls use GetFromJsonAsync, so a failed status throws HttpRequestException, and a
 * JSON null body becomes an empty list.
 */
using Gallenia.Device.Contracts;
using System.Globalization;
using System.Net.Http.Json;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    public async Task<IReadOnlyList<DateOnly>> GetPlaybackDaysAsync(
        int channel,
        CancellationToken ct = default)
    {
        string query = "api/playback/days?channel=" +
            channel.ToString(CultureInfo.InvariantCulture);
        return await _http.GetFromJsonAsync(
                query,
                AgentJson.Default.DateOnlyArray,
                ct)
            ?? [];
    }

    public async Task<IReadOnlyList<PlaybackSegment>> GetPlaybackSegmentsAsync(
        int channel,
        DateTimeOffset from,
        DateTimeOffset to,
        CancellationToken ct = default)
    {
        // Both bounds use round-trip "O" format with the invariant culture and are escaped. An
        // offset such as +03:30 contains characters that a query string would misread.
        string query =
            "api/playback/segments?channel=" +
            channel.ToString(CultureInfo.InvariantCulture) +
            "&from=" + Uri.EscapeDataString(
                from.ToString("O", CultureInfo.InvariantCulture)) +
            "&to=" + Uri.EscapeDataString(
                to.ToString("O", CultureInfo.InvariantCulture));
        return await _http.GetFromJsonAsync(
                query,
                AgentJson.Default.ListPlaybackSegment,
                ct)
            ?? [];
    }
}
