/*
 * Client calls for the messaging bot, alert and alarm settings, alert history and photos, motion
 * settings and network ports. Most writes check the status through EnsureSuccessAsync. The reads
 * built on GetFromJsonAsync or GetByteArrayAsync throw the library's HttpRequestException instead.
 * Alarm state and the live alarm feed return null on any non-success status, so a poller can call
 * them repeatedly without catching. ConfirmPortsAsync posts its id in a NetworkConfirmRequest, the
 * same request shape used to confirm network adapter changes.
 */
using Gallenia.Device.Contracts;
using System.Globalization;
using System.Net.Http.Json;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    // ── MELBELIA ──

    public async Task<MelbeliaBot?> CheckMelbeliaAsync(
        CancellationToken ct = default)
    {
        // Posts with no body and returns the bot description the agent reports, or null when the
        // body is JSON null.
        using var r = await _http.PostAsync("api/melbelia/check", null, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.MelbeliaBot, ct);
    }

    public async Task<MelbeliaSubscriber[]> GetMelbeliaSubscribersAsync(
        CancellationToken ct = default)
    {
        // Reads the subscriber list with POST rather than GET. A JSON null body becomes an empty
        // array.
        using var r = await _http.PostAsync("api/melbelia/subscribers", null, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.MelbeliaSubscriberArray, ct) ?? [];
    }

    // ── هشدارها، آلارم و حرکت ──

    public async Task<AlertSettings> GetAlertsAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
            "api/alerts", AgentJson.Default.AlertSettings, ct) ?? new AlertSettings();

    /// <summary>
    /// Sends the whole alert settings object with PUT and checks only the status. Nothing is read
    /// back.
    /// </summary>
    public async Task SaveAlertsAsync(
        AlertSettings settings, CancellationToken ct = default)
    {
        using var r = await _http.PutAsJsonAsync(
            "api/alerts", settings,
            AgentJson.Default.AlertSettings, ct);
        await EnsureSuccessAsync(r, ct);
    }

    /// <summary>
    /// A non-success status throws HttpRequestException from GetFromJsonAsync, not
    /// AgentApiException. A null body gives an empty array.
    /// </summary>
    public async Task<AlertHistory[]> GetAlertHistoryAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
            "api/alerts/history", AgentJson.Default.AlertHistoryArray, ct) ?? [];

    public async Task<AlarmSettings> GetAlarmsAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
            "api/alarms", AgentJson.Default.AlarmSettings, ct) ?? new AlarmSettings();

    /// <summary>
    /// Returns the settings the agent stored. When the body is JSON null, it falls back to the
    /// settings that were sent.
    /// </summary>
    public async Task<AlarmSettings> SaveAlarmsAsync(
        AlarmSettings settings, CancellationToken ct = default)
    {
        using var r = await _http.PutAsJsonAsync(
            "api/alarms", settings,
            AgentJson.Default.AlarmSettings, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.AlarmSettings, ct) ?? settings;
    }

    public async Task<AlarmArmState?> GetAlarmStateAsync(
        CancellationToken ct = default)
    {
        using var r = await _http.GetAsync("api/alarms/state", ct);
        // Any failure status gives null here instead of an exception, including a 401. A 401 on a
        // request that carried a token has already raised SessionExpired in ExpiryHandler.
        if (!r.IsSuccessStatusCode)
            return null;
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.AlarmArmState, ct);
    }

    public async Task<AlarmLiveFeed?> GetAlarmLiveAsync(
        long after, CancellationToken ct = default)
    {
        // The after value is sent as invariant digits, so 1500 gives ?after=1500.
        using var r = await _http.GetAsync(
            "api/alarms/live?after=" + after.ToString(CultureInfo.InvariantCulture), ct);
        if (!r.IsSuccessStatusCode)
            return null;
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.AlarmLiveFeed, ct);
    }

    public async Task<AlarmArmState?> SetArmedAsync(
        bool armed, CancellationToken ct = default)
    {
        // Wraps the flag in AlarmArmRequest. The arm state the agent returns after the change
        // comes back to the caller.
        using var r = await _http.PostAsJsonAsync(
            "api/alarms/arm", new AlarmArmRequest(armed),
            AgentJson.Default.AlarmArmRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.AlarmArmState, ct);
    }

    public async Task AcknowledgeAlertAsync(
        string historyId, CancellationToken ct = default)
    {
        using var r = await _http.PostAsync(
            "api/alerts/history/ack?id=" + Uri.EscapeDataString(historyId),
            null, ct);
        await EnsureSuccessAsync(r, ct);
    }

    /// <summary>
    /// GetByteArrayAsync throws HttpRequestException on a failed status, so a missing photo
    /// surfaces as an exception rather than as null.
    /// </summary>
    public Task<byte[]> GetAlertPhotoAsync(
        string historyId, CancellationToken ct = default) =>
        _http.GetByteArrayAsync(
            "api/alerts/history/photo?id=" + Uri.EscapeDataString(historyId), ct);

    /// <summary>
    /// A JSON null body becomes MotionSettings built with an empty camera list.
    /// </summary>
    public async Task<MotionSettings> GetMotionAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
            "api/motion", AgentJson.Default.MotionSettings, ct) ?? new MotionSettings([]);

    public async Task SaveMotionCameraAsync(
        MotionCamera camera, CancellationToken ct = default)
    {
        // Takes the channel in the path from the camera record itself, so each PUT updates exactly
        // one camera's motion settings.
        using var r = await _http.PutAsJsonAsync(
            $"api/motion/cameras/{camera.Channel}", camera,
            AgentJson.Default.MotionCamera, ct);
        await EnsureSuccessAsync(r, ct);
    }

    // ── پورت های شبکه ──

    public async Task<PortsResponse> GetPortsAsync(
        CancellationToken ct = default)
    {
        using var r = await _http.GetAsync("api/network/ports", ct);
        await EnsureSuccessAsync(r, ct);
        return (await r.Content.ReadFromJsonAsync(
            AgentJson.Default.PortsResponse, ct))!;
    }

    public async Task<PortChange> SetPortsAsync(
        PortSettings settings, CancellationToken ct = default)
    {
        using var r = await _http.PutAsJsonAsync(
            "api/network/ports", settings,
            AgentJson.Default.PortSettings, ct);
        await EnsureSuccessAsync(r, ct);
        return (await r.Content.ReadFromJsonAsync(
            AgentJson.Default.PortChange, ct))!;
    }

    /// <summary>
    /// Posts the id wrapped in NetworkConfirmRequest. Nothing comes back, so an AgentApiException
    /// is the only sign that the confirmation was refused.
    /// </summary>
    public async Task ConfirmPortsAsync(
        string id, CancellationToken ct = default)
    {
        using var r = await _http.PostAsJsonAsync(
            "api/network/ports/confirm", new NetworkConfirmRequest(id),
            AgentJson.Default.NetworkConfirmRequest, ct);
        await EnsureSuccessAsync(r, ct);
    }
}
