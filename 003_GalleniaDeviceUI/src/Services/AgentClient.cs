/*
 * HTTP client for the device agent, used by the UI for cameras, storage, exports, users, licences,
 * analytics, network and system control. Each instance owns one HttpClient whose handler chain has
 * ExpiryHandler on top; it raises SessionExpired on a 401 to a request that carried a token.
 * SetSessionToken installs the bearer token that every later call sends. In the browser build, a
 * WebSocketRpcHandler also supplies a change feed: its events are posted to the UI thread, a
 * subscription is made with the current token, and Changed receives the topics that changed.
 * Failures mostly surface as AgentApiException from EnsureSuccessAsync, while GetOptionalAsync
 * turns a 404 into null.
 */
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    /// <summary>
    /// Wildcard topic raised through Changed when the feed becomes live. It tells listeners to
    /// treat every topic as changed.
    /// </summary>
    public const string AllTopics = "*";
    /// <summary>
    /// The Unix socket used when GALLENIA_AGENT is unset or empty.
    /// </summary>
    public const string DefaultSocket = "/run/gallenia/agent.sock";

    /// <summary>
    /// The single HttpClient behind every request. Its BaseAddress holds the agent address and its
    /// DefaultRequestHeaders.Authorization holds the session token.
    /// </summary>
    private readonly HttpClient _http;
    /// <summary>
    /// Set only by AttachChanges, which only CreateBrowser calls. It is null for other clients,
    /// which disables the change feed and keeps ChangesLive false.
    /// </summary>
    private WebSocketRpcHandler? _rpc;
    /// <summary>
    /// True while SubscribeChangesAsync runs. RequestChanges checks it so that only one
    /// subscription loop runs at a time.
    /// </summary>
    private bool _subscribing;
    /// <summary>
    /// Set when a subscription is requested while a loop is already running. The running loop then
    /// makes another pass with the latest token.
    /// </summary>
    private bool _subscribeAgain;

    /// <summary>
    /// The constructor is private. Instances come from the Create factories through WithExpiry,
    /// which links the expiry handler back to the new client.
    /// </summary>
    private AgentClient(HttpClient http)
    {
        _http = http;
    }

    /// <summary>
    /// Invoked from ExpiryHandler on whatever thread completed the request. It is not posted to the
    /// UI thread.
    /// </summary>
    public event Action? SessionExpired;
    /// <summary>
    /// Invoked through Raise, only with a non-empty set of topic names.
    /// </summary>
    public event Action<IReadOnlySet<string>>? Changed;

    /// <summary>
    /// False when there is no rpc handler. Otherwise it reflects whether the rpc handler reports
    /// its feed as live.
    /// </summary>
    public bool ChangesLive => _rpc?.Live ?? false;

    /// <summary>
    /// Sits between HttpClient and the transport handler. Owner is assigned after the client
    /// exists, because the client can only be built once this handler exists.
    /// </summary>
    private sealed class ExpiryHandler(HttpMessageHandler inner) : DelegatingHandler(inner)
    {
        public AgentClient? Owner { get; set; }
        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request, CancellationToken ct)
        {
            var r = await base.SendAsync(request, ct);
            // HttpClient copies DefaultRequestHeaders onto each request before the handler chain
            // runs, so a token set by SetSessionToken is visible here. A 401 on a request sent
            // without a token, such as a login before any session, passes through without the
            // event. The response is returned unchanged either way.
            if (r.StatusCode == HttpStatusCode.Unauthorized
                && request.Headers.Authorization is not null)
                Owner?.SessionExpired?.Invoke();
            return r;
        }
    }

    private static AgentClient WithExpiry(HttpMessageHandler inner, Uri baseAddress)
    {
        var handler = new ExpiryHandler(inner);
        // Every request through this client has a 30 second limit, after which HttpClient cancels
        // it.
        var client = new AgentClient(new HttpClient(handler) { BaseAddress = baseAddress, Timeout = TimeSpan.FromSeconds(30) });
        // Closes the loop between handler and client. Until this assignment Owner is null, and a
        // 401 seen then raises nothing.
        handler.Owner = client;
        return client;
    }

    private void AttachChanges(WebSocketRpcHandler rpc)
    {
        _rpc = rpc;
        // Both events are posted to the UI thread, so Changed handlers and the subscription flags
        // run there. Every Opened event starts a fresh subscription attempt.
        rpc.Changed += topics =>
            Dispatcher.UIThread.Post(() => Raise(topics));
        rpc.Opened += () =>
            Dispatcher.UIThread.Post(RequestChanges);
    }

    private void Raise(IEnumerable<string> topics)
    {
        // Duplicates collapse under ordinal comparison, so ["cameras","cameras","Cameras"] gives
        // two topics. An empty batch raises nothing.
        HashSet<string> set = topics.ToHashSet(StringComparer.Ordinal);
        if (set.Count > 0)
            Changed?.Invoke(set);
    }

    private void RequestChanges()
    {
        // Without a feed or a token there is nothing to subscribe with. The next SetSessionToken
        // or Opened event will try again.
        if (_rpc is null || _http.DefaultRequestHeaders.Authorization is null)
            return;
        // A request that arrives during a running loop is recorded, not started as a second loop.
        if (_subscribing)
        {
            _subscribeAgain = true;
            return;
        }
        // The task is discarded on purpose. SubscribeChangesAsync catches its own exceptions, so
        // the discarded task does not fault.
        _ = SubscribeChangesAsync();
    }

    private async Task SubscribeChangesAsync()
    {
        _subscribing = true;
        try
        {
            do
            {
                // Cleared before the token is read, so a request that arrives during the await
                // below sets it again and forces another pass.
                _subscribeAgain = false;
                // When the token was removed, for example by SetSessionToken(null), the loop ends
                // without subscribing.
                if (_rpc is null ||
                    _http.DefaultRequestHeaders.Authorization is not { } authorization)
                    return;
                // Captured before subscribing, so AllTopics is raised only on a change from not
                // live to live. Listeners can then reload anything they missed while the feed was
                // down.
                bool was = ChangesLive;
                bool subscribed = await _rpc.SubscribeAsync(authorization, CancellationToken.None);
                if (subscribed && !was)
                    Raise([AllTopics]);
                // A repeat request is dropped when this pass succeeded, the feed is live and the
                // header is the very same object. If SetSessionToken installed a new header
                // meanwhile, ReferenceEquals fails and the loop runs again. For example,
                // subscribing with token A while token B is installed leads to a second pass that
                // subscribes with B.
                if (_subscribeAgain && subscribed && ChangesLive &&
                    ReferenceEquals(_http.DefaultRequestHeaders.Authorization, authorization))
                    _subscribeAgain = false;
            } while (_subscribeAgain);
        }
        catch (Exception)
        {
        }
        finally
        {
            // Cleared in finally, so a failure or an early return never leaves RequestChanges
            // believing a loop is still running.
            _subscribing = false;
        }
    }

    /// <summary>
    /// The order matters. The platform hears of the session change first, the browser's wall list
    /// is emptied, and then the header is replaced and RequestChanges subscribes with it. A null,
    /// empty or whitespace token removes the header, which also makes RequestChanges return without
    /// subscribing.
    /// </summary>
    public void SetSessionToken(string? token)
    {
        UiPlatform.Current.SessionChanged(this, token);
        if (UiPlatform.IsBrowser)
            // SessionChanged keeps the LAST stream list for a streamless
            // session, but the right tile layout is per USER — a lower
            // role receives an empty list, which must EMPTY the wall, not
            // leave the previous operator's cameras on screen (its frames
            // are a 403).
            WebStreams = [];
        _http.DefaultRequestHeaders.Authorization = string.IsNullOrWhiteSpace(token)
            ? null : new AuthenticationHeaderValue("Bearer",
                token);
        RequestChanges();
    }

    /// <summary>
    /// Delegates to the current UI platform, which decides how the client is built.
    /// </summary>
    public static AgentClient CreateDefault() =>
        UiPlatform.Current.CreateAgent();

    public static AgentClient CreateBrowser(Uri origin)
    {
        // Builds the chain from the bottom up: HttpClientHandler, then WebSocketRpcHandler above
        // it, then ExpiryHandler on top from WithExpiry. The same rpc handler is then attached as
        // the change feed.
        var inner = new WebSocketRpcHandler(
            origin,
            new HttpClientHandler());
        var client = WithExpiry(inner, origin);
        client.AttachChanges(inner);
        return client;
    }

    public static AgentClient CreateLocal()
    {
        // The environment variable selects the transport. A value starting with "http" in any
        // case, so "https" as well, is used as a base URL over TCP. Any other non-empty value is a
        // Unix socket path, and an unset or empty value uses DefaultSocket. For example,
        // "/tmp/agent.sock" dials that socket.
        string? hook = Environment.GetEnvironmentVariable("GALLENIA_AGENT");
        if (!string.IsNullOrEmpty(hook) &&
            hook.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            return WithExpiry(new SocketsHttpHandler(), new Uri(hook));

        string socketPath = string.IsNullOrEmpty(hook)
            ? DefaultSocket
            : hook;
        // Every connection dials the Unix socket. ConnectCallback ignores its context argument, so
        // the host in the base address below is never resolved.
        return WithExpiry(new SocketsHttpHandler
        {
            ConnectCallback = async (_, ct) =>
            {
                var socket = new Socket(
                    AddressFamily.Unix,
                    SocketType.Stream,
                    ProtocolType.IP);
                try
                {
                    await socket.ConnectAsync(
                        new UnixDomainSocketEndPoint(socketPath),
                        ct);
                    // The stream owns the socket, so disposing the connection also closes the
                    // socket.
                    return new NetworkStream(
                        socket,
                        ownsSocket: true);
                }
                catch
                {
                    // On a failed connect the socket is disposed before the exception is rethrown,
                    // because no stream has taken ownership of it yet.
                    socket.Dispose();
                    throw;
                }
            }
        }, new Uri("http://agent"));
    }

    /// <summary>
    /// GetFromJsonAsync throws HttpRequestException on a non-success status rather than
    /// AgentApiException. The same holds for every method here built directly on it.
    /// </summary>
    public Task<DeviceInfoSnapshot?> GetDeviceInfoSnapshotAsync(
        CancellationToken ct = default) =>
        _http.GetFromJsonAsync(
            "api/device/info",
            AgentJson.Default.DeviceInfoSnapshot,
            ct);

    public Task<SystemInfo?> GetSystemAsync(
        CancellationToken ct = default) =>
        _http.GetFromJsonAsync(
            "api/system",
            AgentJson.Default.SystemInfo,
            ct);

    public async Task<CameraStreamsResponse?> GetCameraStreamsAsync(
        int channel,
        CancellationToken ct = default)
    {
        using var response = await _http.GetAsync(
            $"api/cameras/{channel}/streams",
            ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content
            .ReadFromJsonAsync(
                AgentJson.Default.CameraStreamsResponse,
                ct);
    }

    /// <summary>
    /// Returns the stream selection as the agent sends it back after the PUT, or null for a JSON
    /// null body.
    /// </summary>
    public async Task<CameraStreamsRequest?> SaveCameraStreamsAsync(
        int channel,
        CameraStreamsRequest selection,
        CancellationToken ct = default)
    {
        using var response = await _http.PutAsJsonAsync(
            $"api/cameras/{channel}/streams",
            selection,
            AgentJson.Default.CameraStreamsRequest,
            ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content
            .ReadFromJsonAsync(
                AgentJson.Default.CameraStreamsRequest,
                ct);
    }

    /// <summary>
    /// Reads the graphics report. A failure throws AgentApiException with the agent's message.
    /// </summary>
    public async Task<GraphicsReport?> GetGraphicsAsync(
        CancellationToken ct = default)
    {
        using var response = await _http.GetAsync(
            "api/system/graphics", ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.GraphicsReport, ct);
    }

    /// <summary>
    /// Posts with no body and checks only the status.
    /// </summary>
    public async Task SendSupportLogsAsync(
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsync(
            "api/system/logs/send", null, ct);
        await EnsureSuccessAsync(response, ct);
    }

    public async Task<byte[]?> PreviewDiscoveredCameraAsync(
        ScanPreviewRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/cameras/scan/preview",
            request,
            AgentJson.Default.ScanPreviewRequest,
            ct);
        // A 204 No Content gives null. Other failures throw AgentApiException, and success returns
        // the raw image bytes.
        if (response.StatusCode == HttpStatusCode.NoContent) return null;
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadAsByteArrayAsync(ct);
    }

    public async Task PowerAsync(
        PowerRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/system/power",
            request,
            AgentJson.Default.PowerRequest,
            ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// Wraps the request in its own JSON contract and checks only the status. No result body is
    /// read.
    /// </summary>
    public async Task FactoryResetAsync(
        FactoryResetRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/system/factory-reset",
            request,
            AgentJson.Default.FactoryResetRequest,
            ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// A 204 means there is no operation error and gives null. Otherwise the ApiMessage text is
    /// returned, or null when the body or its Message is null.
    /// </summary>
    public async Task<string?> GetSystemOperationErrorAsync(
        CancellationToken ct = default)
    {
        using var response = await _http.GetAsync(
            "api/system/operation",
            ct);
        if (response.StatusCode == HttpStatusCode.NoContent)
            return null;
        await EnsureSuccessAsync(response, ct);
        var message = await response.Content
            .ReadFromJsonAsync(
                AgentJson.Default.ApiMessage,
                ct);
        return message?.Message;
    }

    /// <summary>
    /// Channels are filtered to positive values, de-duplicated and capped at 200 before joining.
    /// For example, [3, 0, 3, 5, -1] gives channels=3,5, and an empty input sends channels= with no
    /// value.
    /// </summary>
    public async Task<MotionEvent[]> GetMotionOverlaysAsync(
        IEnumerable<int> channels,
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
            "api/motion/overlays?channels=" + string.Join(
                ",",
                channels.Where(c => c > 0).Distinct().Take(200)),
            AgentJson.Default.MotionEventArray,
            ct) ?? [];

    public Task<NativeMotionStatus?> GetNativeMotionStatusAsync(
        int channel,
        CancellationToken ct = default) =>
        _http.GetFromJsonAsync(
            $"api/motion/native/{channel}",
            AgentJson.Default.NativeMotionStatus,
            ct);

    public async Task<CloudNotice[]> GetNoticesAsync(CancellationToken ct = default) =>
        await _http.GetFromJsonAsync("api/notices", AgentJson.Default.CloudNoticeArray, ct) ?? [];

    public Task<CloudStatus?> GetCloudAsync(CancellationToken ct = default) =>
        _http.GetFromJsonAsync("api/cloud", AgentJson.Default.CloudStatus, ct);

    /// <summary>
    /// A 404 or a JSON null body gives an empty array.
    /// </summary>
    public async Task<ExportJob[]> GetExportsAsync(CancellationToken ct = default) =>
        await GetOptionalAsync(
            "api/exports",
            AgentJson.Default.ExportJobArray,
            ct) ?? [];

    public async Task<MelbeliaSubscriber[]> GetExportMelbeliaRecipientsAsync(
        CancellationToken ct = default) =>
        await GetOptionalAsync(
            "api/exports/melbelia-recipients",
            AgentJson.Default.MelbeliaSubscriberArray,
            ct) ?? [];

    /// <summary>
    /// The chat id is escaped into one path segment. A failure throws HttpRequestException from
    /// GetByteArrayAsync.
    /// </summary>
    public Task<byte[]> GetMelbeliaAvatarAsync(
        string chatId, CancellationToken ct = default) =>
        _http.GetByteArrayAsync(
            "api/melbelia-avatars/" + Uri.EscapeDataString(chatId), ct);

    public async Task<UsbPartition[]> GetUsbAsync(CancellationToken ct = default) =>
        await GetOptionalAsync("api/usb", AgentJson.Default.UsbPartitionArray, ct) ?? [];

    public Task<MelbeliaSettings?> GetMelbeliaAsync(CancellationToken ct = default) =>
        GetOptionalAsync("api/melbelia", AgentJson.Default.MelbeliaSettings, ct);

    /// <summary>
    /// Returns the export job the agent created, or null for a JSON null body.
    /// </summary>
    public async Task<ExportJob?> CreateExportAsync(ExportRequest body, CancellationToken ct = default)
    {
        using var r = await _http.PostAsJsonAsync(
            "api/exports",
            body,
            AgentJson.Default.ExportRequest,
            ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(AgentJson.Default.ExportJob, ct);
    }

    public async Task DeleteExportAsync(string id, CancellationToken ct = default)
    {
        using var r = await _http.DeleteAsync("api/exports/" + Uri.EscapeDataString(id), ct);
        await EnsureSuccessAsync(r, ct);
    }

    /// <summary>
    /// Posts with no body to the export's retry path and checks only the status.
    /// </summary>
    public async Task RetryExportAsync(
        string id, CancellationToken ct = default)
    {
        using var r = await _http.PostAsync(
            "api/exports/" + Uri.EscapeDataString(id) + "/retry",
            null, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task EjectUsbAsync(
        string name, CancellationToken ct = default)
    {
        using var r = await _http.PostAsync("api/usb/" + Uri.EscapeDataString(name) + "/eject", null, ct);
        await EnsureSuccessAsync(r, ct);
    }

    /// <summary>
    /// Returns the settings as the agent stored them after the PUT.
    /// </summary>
    public async Task<MelbeliaSettings?> SaveMelbeliaAsync(
        MelbeliaSettings settings,
        CancellationToken ct = default)
    {
        using var response = await _http.PutAsJsonAsync(
            "api/melbelia",
            settings,
            AgentJson.Default.MelbeliaSettings,
            ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.MelbeliaSettings,
            ct);
    }

    public async Task TestMelbeliaAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsync("api/melbelia/test", null, ct);
        await EnsureSuccessAsync(response, ct);
    }

    public async Task<CloudPairingResponse?> CreateCloudPairingAsync(
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsync("api/cloud/pairing", null, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.CloudPairingResponse,
            ct);
    }

    /// <summary>
    /// Returns the PNG bytes. A failure throws HttpRequestException, not AgentApiException.
    /// </summary>
    public Task<byte[]> GetCloudPairingQrAsync(CancellationToken ct = default) =>
        _http.GetByteArrayAsync("api/cloud/pairing/qr.png", ct);

    public async Task<IReadOnlyList<DiskInfo>> GetDisksAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
                "api/disks",
                AgentJson.Default.ListDiskInfo,
                ct) ??
        [];

    /// <summary>
    /// Returns the initial job status, which WaitForDiskJobAsync takes as its starting point.
    /// </summary>
    public async Task<DiskJobStatus?> PrepareDisksAsync(
        PrepareDisksRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/disks/prepare",
            request,
            AgentJson.Default.PrepareDisksRequest,
            ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.DiskJobStatus,
            ct);
    }

    /// <summary>
    /// A non-success status throws HttpRequestException, which WaitForDiskJobAsync treats the same
    /// as a lost connection.
    /// </summary>
    public Task<DiskJobStatus?> GetDiskJobAsync(
        string jobId, CancellationToken ct = default) =>
        _http.GetFromJsonAsync("api/disks/jobs/" + jobId,
            AgentJson.Default.DiskJobStatus, ct);

    /// <summary>
    /// Polls a disk job once a second until it leaves the queued/running states and returns its
    /// last status. A failed poll calls connectionLost and keeps polling.
    /// </summary>
    public async Task<DiskJobStatus> WaitForDiskJobAsync(
        DiskJobStatus? job, Action<DiskJobStatus>? progress = null,
        CancellationToken ct = default, Action? connectionLost = null)
    {
        // A null job means the start call returned nothing. It throws InvalidOperationException
        // with a fixed message before any polling.
        var current = job ?? throw new InvalidOperationException("کار آماده‌سازی هارد شروع نشد.");
        // The starting status is reported once before the first wait.
        progress?.Invoke(current);
        // Only "queued" and "running" keep the loop going. Any other state, including an
        // unrecognised one, ends the loop and is returned.
        while (current.State is "queued" or "running")
        {
            // Cancellation during the delay or the request ends the wait with an exception, not
            // with the last status.
            await Task.Delay(1000, ct);
            // A JSON null reply keeps the previous status. After a failed poll, progress is not
            // reported for that round, and the loop only ends on a final state or cancellation.
            try { current = await GetDiskJobAsync(current.JobId, ct) ?? current; }
            catch (HttpRequestException) { connectionLost?.Invoke(); continue; }
            progress?.Invoke(current);
        }
        return current;
    }

    /// <summary>
    /// A JSON null body throws InvalidOperationException with a fixed message instead of returning
    /// null.
    /// </summary>
    public async Task<SystemTimeStatus> GetSystemTimeAsync(CancellationToken ct) =>
        await _http.GetFromJsonAsync(
                "api/system/time",
                AgentJson.Default.SystemTimeStatus,
                ct) ??
        throw new InvalidOperationException("وضعیت ساعت دستگاه خالی است.");

    /// <summary>
    /// Returns the clock status after the change. A null body throws the same
    /// InvalidOperationException as GetSystemTimeAsync.
    /// </summary>
    public async Task<SystemTimeStatus> SaveSystemTimeAsync(
        SystemTimeRequest update, CancellationToken ct)
    {
        using var response = await _http.PutAsJsonAsync(
            "api/system/time",
            update,
            AgentJson.Default.SystemTimeRequest,
            ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
                AgentJson.Default.SystemTimeStatus,
                ct) ??
            throw new InvalidOperationException("وضعیت ساعت دستگاه خالی است.");
    }

    public async Task<SystemUpdateStatus> GetSystemUpdateAsync(CancellationToken ct)
    {
        using var response = await _http.GetAsync("api/system/update", ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
                AgentJson.Default.SystemUpdateStatus,
                ct) ??
            throw new InvalidOperationException("وضعیت به\u200Cروزرسانی دستگاه خالی است.");
    }

    /// <summary>
    /// install true posts to the install path and false only to the check path. Progress is not
    /// returned here; GetSystemUpdateAsync reads the status.
    /// </summary>
    public async Task StartSystemUpdateAsync(bool install, CancellationToken ct)
    {
        using var response = await _http.PostAsync(
            install ? "api/system/update/install" : "api/system/update/check",
            null,
            ct);
        await EnsureSuccessAsync(response, ct);
    }

    public Task<byte[]> GetExportCloudQrAsync(string exportId, CancellationToken ct = default) =>
        _http.GetByteArrayAsync("api/exports/" + Uri.EscapeDataString(exportId) + "/cloud-qr", ct);

    /// <summary>
    /// Revoke and regenerate post to sub-paths of the export's cloud link, while
    /// DeleteExportCloudAsync uses DELETE on the link itself. All three check only the status.
    /// </summary>
    public async Task RevokeExportLinkAsync(string exportId, CancellationToken ct = default)
    {
        using var r = await _http.PostAsync(
            "api/exports/" + Uri.EscapeDataString(exportId) + "/cloud/revoke",
            null, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task RegenerateExportLinkAsync(string exportId, CancellationToken ct = default)
    {
        using var r = await _http.PostAsync(
            "api/exports/" + Uri.EscapeDataString(exportId) + "/cloud/regenerate",
            null, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task DeleteExportCloudAsync(string exportId, CancellationToken ct = default)
    {
        using var r = await _http.DeleteAsync(
            "api/exports/" + Uri.EscapeDataString(exportId) + "/cloud", ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task<CameraTestResult?> TestCameraAsync(
        AddCameraRequest request, CancellationToken ct = default)
    {
        // The request body uses the reflection-based overload with default web options instead of
        // the AgentJson context. The result is still read with AgentJson.
        using var response = await _http.PostAsJsonAsync(
            "api/cameras/test", request, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.CameraTestResult, ct);
    }

    public async Task<CameraScanStatus?> StartCameraScanAsync(
        CameraScanRequest request, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/cameras/scan",
            request,
            AgentJson.Default.CameraScanRequest,
            ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.CameraScanStatus,
            ct);
    }

    /// <summary>
    /// The scan id goes into the path unescaped. A failure throws HttpRequestException from
    /// GetFromJsonAsync.
    /// </summary>
    public Task<CameraScanStatus?> GetCameraScanAsync(
        string scanId, CancellationToken ct = default) =>
        _http.GetFromJsonAsync(
            "api/cameras/scan/" + scanId,
            AgentJson.Default.CameraScanStatus,
            ct);

    public async Task CancelCameraScanAsync(
        string scanId, CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync(
            "api/cameras/scan/" + scanId, ct);
        // A 404 is accepted silently, so cancelling a scan the agent no longer knows is not an
        // error. Other failures throw AgentApiException.
        if (response.StatusCode != HttpStatusCode.NotFound)
            await EnsureSuccessAsync(response, ct);
    }

    public Task<LicenseSummary?> GetLicenseAsync(
        CancellationToken ct = default) =>
        _http.GetFromJsonAsync(
            "api/license",
            AgentJson.Default.LicenseSummary,
            ct);

    public async Task CompleteSetupAsync(
        CompleteSetupRequest request, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/setup/complete", request,
            AgentJson.Default.CompleteSetupRequest, ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// This call does not set the session token. Later calls stay anonymous until the caller passes
    /// a token to SetSessionToken.
    /// </summary>
    public async Task<LoginResponse?> LoginAsync(
        LoginRequest request, CancellationToken ct = default)
    {
        using var r = await _http.PostAsJsonAsync(
            "api/auth/login", request,
            AgentJson.Default.LoginRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.LoginResponse, ct);
    }

    /// <summary>
    /// This call does not clear the header either; SetSessionToken(null) does that.
    /// </summary>
    public async Task LogoutAsync(CancellationToken ct = default)
    {
        using var r = await _http.PostAsync("api/auth/logout", null, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task<IReadOnlyList<UserInfo>> GetUsersAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
            "api/users",
            AgentJson.Default.ListUserInfo,
            ct) ?? [];

    public async Task<UserInfo?> CreateUserAsync(CreateUserRequest request,
        CancellationToken ct = default)
    {
        using var r = await _http.PostAsJsonAsync("api/users",
            request, AgentJson.Default.CreateUserRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.UserInfo, ct);
    }

    public async Task<UserInfo?> UpdateUserAsync(string username,
        UpdateUserRequest request, CancellationToken ct = default)
    {
        // The username is escaped into one path segment, and the updated user record is returned.
        using var r = await _http.PutAsJsonAsync(
            "api/users/" + Uri.EscapeDataString(username),
            request, AgentJson.Default.UpdateUserRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.UserInfo, ct);
    }

    public async Task DeleteUserAsync(string username, CancellationToken ct = default)
    {
        using var r = await _http.DeleteAsync(
            "api/users/" + Uri.EscapeDataString(username), ct);
        await EnsureSuccessAsync(r, ct);
    }

    /// <summary>
    /// Posts the request to the user's password path and checks only the status.
    /// </summary>
    public async Task ChangePasswordAsync(string username,
        ChangePasswordRequest request, CancellationToken ct = default)
    {
        using var r = await _http.PostAsJsonAsync(
            "api/users/" + Uri.EscapeDataString(username) + "/password",
            request, AgentJson.Default.ChangePasswordRequest, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task<RecoveryChallengeResponse?> GetRecoveryChallengeAsync(
        CancellationToken ct = default)
    {
        // Posts with no body. The challenge is the response body, or null for JSON null.
        using var r = await _http.PostAsync(
            "api/recovery/challenge", null, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.RecoveryChallengeResponse, ct);
    }

    public async Task<OnlineRecoveryResponse?> RequestOnlineRecoveryAsync(
        OnlineRecoveryRequest request, CancellationToken ct = default)
    {
        using var r = await _http.PostAsJsonAsync(
            "api/recovery/request-online", request,
            AgentJson.Default.OnlineRecoveryRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.OnlineRecoveryResponse, ct);
    }

    public async Task<ApiMessage?> ResetPasswordAsync(
        RecoveryResetRequest request, CancellationToken ct = default)
    {
        using var r = await _http.PostAsJsonAsync(
            "api/recovery/reset", request,
            AgentJson.Default.RecoveryResetRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.ApiMessage, ct);
    }

    /// <summary>
    /// Returns the camera list after reordering, or an empty list for a null body.
    /// </summary>
    public async Task<IReadOnlyList<CameraInfo>> ReorderCamerasAsync(
        CameraOrderRequest order, CancellationToken ct = default)
    {
        using var r = await _http.PutAsJsonAsync(
            "api/cameras/order", order,
            AgentJson.Default.CameraOrderRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(
            AgentJson.Default.ListCameraInfo, ct
        ) ?? [];
    }

    public async Task<IReadOnlyList<CameraInfo>> GetCamerasAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
            "api/cameras",
            AgentJson.Default.ListCameraInfo,
            ct) ??
        [];

    /// <summary>
    /// A 404 or a null body gives an empty list.
    /// </summary>
    public async Task<IReadOnlyList<CameraRecordingStats>> GetCameraStatsAsync(
        CancellationToken ct = default) =>
        await GetOptionalAsync(
            "api/cameras/stats",
            AgentJson.Default.CameraRecordingStatsArray,
            ct) ?? [];

    /// <summary>
    /// A 404 gives null, so a channel without device details reads as absent rather than as an
    /// error.
    /// </summary>
    public Task<CameraDeviceInfo?> GetCameraDeviceAsync(
        int channel, CancellationToken ct = default) =>
        GetOptionalAsync(
            $"api/cameras/{channel}/device",
            AgentJson.Default.CameraDeviceInfo,
            ct);

    public Task<CameraOrientation?> GetCameraOrientationAsync(
        int channel, CancellationToken ct = default) =>
        GetOptionalAsync(
            $"api/cameras/{channel}/orientation",
            AgentJson.Default.CameraOrientation,
            ct);

    public async Task<CameraOrientation?> SetCameraOrientationAsync(
        int channel, CameraOrientation body,
        CancellationToken ct = default)
    {
        using var response = await _http.PutAsJsonAsync(
            $"api/cameras/{channel}/orientation",
            body,
            AgentJson.Default.CameraOrientation,
            ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.CameraOrientation,
            ct);
    }

    public Task<CameraPtzInfo?> GetCameraPtzAsync(int channel, CancellationToken ct = default) =>
        GetOptionalAsync($"api/cameras/{channel}/ptz", AgentJson.Default.CameraPtzInfo, ct);

    public Task<CameraAudioInfo?> GetCameraAudioAsync(int channel, CancellationToken ct = default) =>
        GetOptionalAsync($"api/cameras/{channel}/audio", AgentJson.Default.CameraAudioInfo, ct);

    /// <summary>
    /// Posts the move body for one channel and checks only the status. StopCameraPtzAsync sends the
    /// separate stop.
    /// </summary>
    public async Task MoveCameraPtzAsync(
        int channel, CameraPtzMove body, CancellationToken ct = default)
    {
        using var r = await _http.PostAsJsonAsync(
            $"api/cameras/{channel}/ptz/move",
            body, AgentJson.Default.CameraPtzMove, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task StopCameraPtzAsync(int channel, CancellationToken ct = default)
    {
        using var r = await _http.PostAsync(
            $"api/cameras/{channel}/ptz/stop", null, ct);
        await EnsureSuccessAsync(r, ct);
    }

    /// <summary>
    /// A 404 or a null body gives an empty list.
    /// </summary>
    public async Task<List<CameraPtzPreset>> GetCameraPtzPresetsAsync(
        int channel, CancellationToken ct = default) =>
        await GetOptionalAsync(
            $"api/cameras/{channel}/ptz/presets",
            AgentJson.Default.ListCameraPtzPreset, ct) ?? [];

    /// <summary>
    /// Wraps the preset name in CameraPtzPresetRequest and posts it under the channel. The new
    /// preset is not returned.
    /// </summary>
    public async Task SaveCameraPtzPresetAsync(
        int channel, string name, CancellationToken ct = default)
    {
        using var r = await _http.PostAsJsonAsync(
            $"api/cameras/{channel}/ptz/presets",
            new CameraPtzPresetRequest(name),
            AgentJson.Default.CameraPtzPresetRequest, ct);
        await EnsureSuccessAsync(r, ct);
    }

    /// <summary>
    /// The preset token is escaped into one segment. The same token form is used by
    /// GotoCameraPtzPresetAsync.
    /// </summary>
    public async Task DeleteCameraPtzPresetAsync(
        int channel, string token, CancellationToken ct = default)
    {
        using var r = await _http.DeleteAsync(
            $"api/cameras/{channel}/ptz/presets/{Uri.EscapeDataString(token)}", ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task GotoCameraPtzPresetAsync(
        int channel, string token, CancellationToken ct = default)
    {
        using var r = await _http.PostAsync(
            $"api/cameras/{channel}/ptz/presets/{Uri.EscapeDataString(token)}/goto",
            null, ct);
        await EnsureSuccessAsync(r, ct);
    }

    /// <summary>
    /// SetCameraPtzHomeAsync posts to set-home and HomeCameraPtzAsync posts to home. Both send no
    /// body and check only the status.
    /// </summary>
    public async Task SetCameraPtzHomeAsync(int channel, CancellationToken ct = default)
    {
        using var r = await _http.PostAsync(
            $"api/cameras/{channel}/ptz/set-home", null, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task HomeCameraPtzAsync(int channel, CancellationToken ct = default)
    {
        using var r = await _http.PostAsync(
            $"api/cameras/{channel}/ptz/home", null, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public Task<AnalyticsStatus?> GetAnalyticsStatusAsync(
        CancellationToken ct = default) =>
        GetOptionalAsync(
            "api/analytics/status",
            AgentJson.Default.AnalyticsStatus,
            ct);

    /// <summary>
    /// A 404 returns false instead of throwing. Other failures throw AgentApiException, and success
    /// returns true.
    /// </summary>
    public async Task<bool> SetAnalyticsChannelsAsync(
        AnalyticsChannelsRequest request, CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/analytics/channels",
            request,
            AgentJson.Default.AnalyticsChannelsRequest,
            ct);
        if (response.StatusCode == HttpStatusCode.NotFound)
            return false;
        await EnsureSuccessAsync(response, ct);
        return true;
    }

    // false when the agent has no retention endpoint.
    public async Task<bool> SetAnalyticsRetentionAsync(
        int days, CancellationToken ct = default)
    {
        // The body is built by hand with invariant formatting, so days 30 gives {"days":30}. The
        // doubled braces in the interpolated string produce literal braces.
        using var body = new StringContent(
            FormattableString.Invariant($"{{\"days\":{days}}}"),
            Encoding.UTF8, "application/json");
        using var response =
            await _http.PostAsync("api/analytics/retention", body, ct);
        if (response.StatusCode is HttpStatusCode.NotFound
            or HttpStatusCode.MethodNotAllowed)
            return false;
        await EnsureSuccessAsync(response, ct);
        return true;
    }

    public async Task<IReadOnlyList<AnalyticsEvent>> GetAnalyticsEventsAsync(
        int channel,
        string kind,
        int hours = 24,
        int limit = 60,
        CancellationToken ct = default)
    {
        // Only "face" and "plate" are accepted. The check runs before any request, so any other
        // kind throws ArgumentOutOfRangeException locally.
        if (kind is not ("face" or "plate"))
            throw new ArgumentOutOfRangeException(nameof(kind));
        // For example, channel 2, kind "plate" and the defaults give
        // ?channel=2&kind=plate&hours=24&limit=60.
        string url = FormattableString.Invariant(
            $"api/analytics/events?channel={channel}&kind={kind}&hours={hours}&limit={limit}");
        return await GetOptionalAsync(
                   url,
                   AgentJson.Default.AnalyticsEventArray,
                   ct) ?? [];
    }

    /// <summary>
    /// A 404 gives null. Other failures throw AgentApiException, and success returns the raw image
    /// bytes.
    /// </summary>
    public async Task<byte[]?> GetAnalyticsImageAsync(
        string id,
        CancellationToken ct = default)
    {
        using var response = await _http.GetAsync(
            "api/analytics/events/" + Uri.EscapeDataString(id) + "/image",
            ct);
        if (response.StatusCode == HttpStatusCode.NotFound)
            return null;
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadAsByteArrayAsync(ct);
    }

    public Task<AnalyticsEventDetail?> GetAnalyticsEventDetailAsync(
        string id, CancellationToken ct = default) =>
        GetOptionalAsync(
            "api/analytics/events/" + Uri.EscapeDataString(id) + "/detail",
            AgentJson.Default.AnalyticsEventDetail,
            ct);

    /// <summary>
    /// The time is written in round-trip "O" form and escaped, and the channel is formatted with
    /// the invariant culture. A 404 gives null.
    /// </summary>
    public Task<AnalyticsEventPlayback?> GetAnalyticsEventPlaybackAsync(
        int channel, DateTimeOffset time, CancellationToken ct = default) =>
        GetOptionalAsync(
            FormattableString.Invariant(
                $"api/analytics/playback?channel={channel}&time={Uri.EscapeDataString(time.ToString("O"))}"),
            AgentJson.Default.AnalyticsEventPlayback,
            ct);

    /// <summary>
    /// Follows the same rules as GetAnalyticsImageAsync, but for the event's frame path.
    /// </summary>
    public async Task<byte[]?> GetAnalyticsEventFrameAsync(
        string id, CancellationToken ct = default)
    {
        using var response = await _http.GetAsync(
            "api/analytics/events/" + Uri.EscapeDataString(id) + "/frame", ct);
        if (response.StatusCode == HttpStatusCode.NotFound) return null;
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadAsByteArrayAsync(ct);
    }

    /// <summary>
    /// Shared helper for optional reads. A 404 returns null, other failures throw
    /// AgentApiException, and success deserializes with the given source-generated type info. T is
    /// restricted to reference types so that null can mean absent.
    /// </summary>
    private async Task<T?> GetOptionalAsync<T>(
        string uri,
        System.Text.Json.Serialization.Metadata.JsonTypeInfo<T> type,
        CancellationToken ct) where T : class
    {
        using var response = await _http.GetAsync(uri, ct);
        if (response.StatusCode == HttpStatusCode.NotFound) return null;
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(type, ct);
    }

    public async Task<AnalyticsPerson[]> GetAnalyticsPeopleAsync(
        CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/analytics/people", ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.AnalyticsPersonArray,
            ct) ?? [];
    }

    // id null → create; otherwise update by the stable id.
    public async Task<AnalyticsPerson?> SaveAnalyticsPersonAsync(
        string? id, AnalyticsPersonRequest body,
        CancellationToken ct = default)
    {
        // Only a null id creates. An empty string takes the PUT branch, unlike SaveStreamAsync,
        // which treats an empty id as new.
        using var response = id is null
            ? await _http.PostAsJsonAsync(
                "api/analytics/people", body,
                AgentJson.Default.AnalyticsPersonRequest, ct)
            : await _http.PutAsJsonAsync(
                "api/analytics/people/" + Uri.EscapeDataString(id), body,
                AgentJson.Default.AnalyticsPersonRequest, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.AnalyticsPerson, ct);
    }

    public async Task DeleteAnalyticsPersonAsync(
        string id, CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync(
            "api/analytics/people/" + Uri.EscapeDataString(id), ct);
        await EnsureSuccessAsync(response, ct);
    }

    public async Task<AnalyticsPerson?> EnrollAnalyticsFaceAsync(
        string personId, string eventId,
        CancellationToken ct = default)
    {
        // Wraps the event id in AnalyticsEnrollRequest and posts it under the escaped person id.
        // The person record comes back.
        using var response = await _http.PostAsJsonAsync(
            "api/analytics/people/" + Uri.EscapeDataString(personId) + "/faces",
            new AnalyticsEnrollRequest(eventId),
            AgentJson.Default.AnalyticsEnrollRequest, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.AnalyticsPerson, ct);
    }

    public async Task DeleteAnalyticsFaceAsync(
        string personId, string sampleId,
        CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync(
            "api/analytics/people/" + Uri.EscapeDataString(personId) +
            "/faces/" + Uri.EscapeDataString(sampleId), ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// Both ids are escaped into their own segments. A failure throws HttpRequestException from
    /// GetByteArrayAsync.
    /// </summary>
    public Task<byte[]> GetAnalyticsFaceImageAsync(
        string personId, string sampleId,
        CancellationToken ct = default) =>
        _http.GetByteArrayAsync(
            $"api/analytics/people/{Uri.EscapeDataString(personId)}" +
            $"/faces/{Uri.EscapeDataString(sampleId)}/image", ct);

    /// <summary>
    /// Uses AttendanceUri without the .csv suffix. A null body gives an empty array.
    /// </summary>
    public async Task<AttendanceRow[]> GetAnalyticsAttendanceAsync(
        DateOnly date, string? group = null, CancellationToken ct = default)
    {
        using var response = await _http.GetAsync(
            AttendanceUri(date, group, false), ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.AttendanceRowArray, ct) ?? [];
    }

    public async Task<byte[]> GetAnalyticsAttendanceCsvAsync(
        DateOnly date, string? group = null, CancellationToken ct = default)
    {
        using var response = await _http.GetAsync(
            AttendanceUri(date, group, true), ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadAsByteArrayAsync(ct);
    }

    /// <summary>
    /// Adds ".csv" for the export form and writes the date as yyyy-MM-dd in the invariant culture.
    /// group is added only when it is not blank; for example, csv true with group "night" gives
    /// api/analytics/attendance.csv?date=&lt;yyyy-MM-dd&gt;&amp;group=night.
    /// </summary>
    private static string AttendanceUri(
        DateOnly date, string? group, bool csv) =>
        "api/analytics/attendance" + (csv ? ".csv" : "") + "?date=" +
        date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) +
        (string.IsNullOrWhiteSpace(group)
            ? ""
            : "&group=" + Uri.EscapeDataString(group));

    public async Task<CameraInfo?> AddCameraAsync(
        AddCameraRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/cameras",
            request,
            AgentJson.Default.AddCameraRequest,
            ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.CameraInfo,
            ct);
    }

    public async Task<CameraInfo?> UpdateCameraAsync(
        int channel,
        UpdateCameraRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PutAsJsonAsync(
            "api/cameras/" +
            channel.ToString(CultureInfo.InvariantCulture),
            request,
            AgentJson.Default.UpdateCameraRequest,
            ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.CameraInfo,
            ct);
    }

    public async Task DeleteCameraAsync(
        int channel,
        CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync(
            "api/cameras/" +
            channel.ToString(CultureInfo.InvariantCulture),
            ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// Returns the agent's ApiMessage for the bulk operation, or null for a JSON null body.
    /// </summary>
    public async Task<ApiMessage?> BulkCamerasAsync(
        BulkCameraRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/cameras/bulk", request, AgentJson.Default.BulkCameraRequest, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(
            AgentJson.Default.ApiMessage,
            ct);
    }

    public async Task ChangeCameraIpAsync(
        int channel,
        CameraIpRequest request,
        CancellationToken ct = default)
    {
        using var response = await _http.PostAsJsonAsync(
            "api/cameras/" +
            channel.ToString(CultureInfo.InvariantCulture) + "/ip",
            request,
            AgentJson.Default.CameraIpRequest,
            ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// Returns the snapshot bytes. A failure throws HttpRequestException from GetByteArrayAsync.
    /// </summary>
    public Task<byte[]> GetCameraSnapshotAsync(
        int channel,
        CancellationToken ct = default) =>
        _http.GetByteArrayAsync(
            "api/cameras/" +
            channel.ToString(CultureInfo.InvariantCulture) +
            "/snapshot",
            ct);

    public Task<StorageSummary?> GetStorageAsync(
        CancellationToken ct = default) =>
        _http.GetFromJsonAsync(
            "api/storage",
            AgentJson.Default.StorageSummary,
            ct);

    /// <summary>
    /// A JSON null body falls back to RecordingPolicy("overwrite", null). Failures still throw
    /// HttpRequestException.
    /// </summary>
    public async Task<RecordingPolicy?> GetRecordingPolicyAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
            "api/storage/policy",
            AgentJson.Default.RecordingPolicy,
            ct) ?? new RecordingPolicy("overwrite", null);

    public async Task SetRecordingPolicyAsync(
        RecordingPolicy policy, CancellationToken ct = default)
    {
        using var response = await _http.PutAsJsonAsync(
            "api/storage/policy", policy, AgentJson.Default.RecordingPolicy, ct);
        await EnsureSuccessAsync(response, ct);
    }

    public async Task<UsbEvent[]> GetUsbEventsAsync(
        CancellationToken ct = default) =>
        await _http.GetFromJsonAsync(
            "api/usb-events",
            AgentJson.Default.UsbEventArray,
            ct) ?? [];

    /// <summary>
    /// Sends the pack as plain text with StringContent's default media type and returns the raw
    /// response body text.
    /// </summary>
    public async Task<string> InstallLicensePackAsync(
        string licenseText, CancellationToken ct = default)
    {
        using var response = await _http.PostAsync(
            "api/license/packs",
            new StringContent(licenseText), ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadAsStringAsync(ct);
    }

    public async Task ActivateDemoLicenseAsync(CancellationToken ct = default)
    {
        // Sends an empty text body rather than no content.
        using var response = await _http.PostAsync("api/license/demo",
            new StringContent(""), ct);
        await EnsureSuccessAsync(response, ct);
    }

    public async Task SyncLicenseAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsync("api/license/sync",
            new StringContent(""), ct);
        await EnsureSuccessAsync(response, ct);
    }

    public async Task RefreshLicenseAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsync("api/license/refresh",
            new StringContent(""), ct);
        await EnsureSuccessAsync(response, ct);
    }

    public async Task RequestLicenseAsync(
        string customer, string mobile, int channels, string mode,
        CancellationToken ct = default)
    {
        // The anonymous object is serialized with default web options, so its JSON properties are
        // customer, mobile, channels and preferredMode.
        using var response = await _http.PostAsJsonAsync(
            "api/license/request",
            new { customer, mobile, channels, preferredMode = mode }, ct);
        await EnsureSuccessAsync(response, ct);
    }

    /// <summary>
    /// Central error path for most calls. A success status returns at once; otherwise the body is
    /// read as ApiMessage if possible, and AgentApiException is thrown with its text or a fixed
    /// fallback, plus the numeric status. For example, a 409 with a readable ApiMessage throws with
    /// that text and 409. A 502 with an HTML body throws the fallback with 502.
    /// </summary>
    private static async Task EnsureSuccessAsync(
        HttpResponseMessage response,
        CancellationToken ct)
    {
        if (response.IsSuccessStatusCode) return;
        ApiMessage? message = null;
        try
        {
            message = await response.Content.ReadFromJsonAsync(
                AgentJson.Default.ApiMessage,
                ct);
        }
        // Never let the message parsing hide the HTTP status.
        catch (Exception)
        {
        }
        throw new AgentApiException(
            message?.Message ?? "درخواست از سوی سرویس دستگاه پذیرفته نشد.",
            (int)response.StatusCode);
    }

    // ---- گروه های دوربین ----

    public async Task<CameraGroup[]> GetCameraGroupsAsync(CancellationToken ct = default) =>
        await GetOptionalAsync("api/camera-groups", AgentJson.Default.CameraGroupArray, ct) ?? [];

    /// <summary>
    /// A null id creates with POST. Otherwise the request is a PUT to the group's path, where the
    /// Guid's default ToString gives the hyphenated form.
    /// </summary>
    public async Task SaveCameraGroupAsync(Guid? id, CameraGroupRequest body, CancellationToken ct = default)
    {
        using var r = id is null
            ? await _http.PostAsJsonAsync("api/camera-groups", body,
                AgentJson.Default.CameraGroupRequest, ct)
            : await _http.PutAsJsonAsync("api/camera-groups/" + id, body,
                AgentJson.Default.CameraGroupRequest, ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task DeleteCameraGroupAsync(Guid id, CancellationToken ct = default)
    {
        // The query always carries confirm=true with the delete.
        using var r = await _http.DeleteAsync("api/camera-groups/" + id + "?confirm=true", ct);
        await EnsureSuccessAsync(r, ct);
    }

    public async Task MoveCameraGroupAsync(
        int channel, Guid? group, CancellationToken ct = default)
    {
        // The group, which may be null, is sent wrapped in CameraGroupAssignment for that channel.
        using var r = await _http.PutAsJsonAsync(
            $"api/cameras/{channel}/group",
            new CameraGroupAssignment(group),
            AgentJson.Default.CameraGroupAssignment, ct);
        await EnsureSuccessAsync(r, ct);
    }

    // ---- عملکرد دستگاه و دستگاه متصل ----

    public Task<SystemUsageSample?> GetSystemUsageAsync(CancellationToken ct = default) =>
        GetOptionalAsync("api/system/usage", AgentJson.Default.SystemUsageSample, ct);

    public Task<DeviceResources?> GetDeviceResourcesAsync(CancellationToken ct = default) =>
        GetOptionalAsync("api/system/resources", AgentJson.Default.DeviceResources, ct);

    public async Task<ConnectedPhonesResponse?> GetConnectedPhonesAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/apps", ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(AgentJson.Default.ConnectedPhonesResponse, ct);
    }

    public async Task<PhonePairing?> GetPhonePairingAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/apps/pairing", ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(AgentJson.Default.PhonePairing, ct);
    }

    public async Task<PhoneLog[]> GetPhoneLogAsync(string id, CancellationToken ct = default)
    {
        // Requests the log with a fixed limit of 2000 entries. A null body gives an empty array.
        using var r = await _http.GetAsync("api/apps/" + Uri.EscapeDataString(id) + "/log?limit=2000", ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(AgentJson.Default.PhoneLogArray, ct) ?? [];
    }

    public async Task RevokePhoneAsync(string id, CancellationToken ct = default)
    {
        using var response = await _http.DeleteAsync("api/apps/" + Uri.EscapeDataString(id), ct);
        await EnsureSuccessAsync(response, ct);
    }

    public Task<GpuInfo?> GetGpuAsync(CancellationToken ct = default) =>
        GetOptionalAsync("api/system/gpu", AgentJson.Default.GpuInfo, ct);

    /// <summary>
    /// Reuses the CloudPairingResponse contract for local info pairing.
    /// </summary>
    public async Task<CloudPairingResponse?> CreateLocalInfoPairingAsync(CancellationToken ct = default)
    {
        using var response = await _http.PostAsync("api/device/info/pairing", null, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(AgentJson.Default.CloudPairingResponse, ct);
    }

    public async Task<byte[]?> GetLocalInfoPairingQrAsync(string token, CancellationToken ct = default)
    {
        // Sends the pairing token in a request header instead of the URL. A non-success status
        // throws AgentApiException.
        using var request = new HttpRequestMessage(HttpMethod.Get, "api/device/info/pairing/qr.png");
        request.Headers.Add("X-Gallenia-Pairing-Token", token);
        using var response = await _http.SendAsync(request, ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadAsByteArrayAsync(ct);
    }

    public async Task<PhonePairing?> GetLocalInfoPairingStatusAsync(CancellationToken ct = default)
    {
        using var response = await _http.GetAsync("api/device/info/pairing/status", ct);
        await EnsureSuccessAsync(response, ct);
        return await response.Content.ReadFromJsonAsync(AgentJson.Default.PhonePairing, ct);
    }

    /// <summary>
    /// The range defaults to "live" and is escaped. A 404 gives null.
    /// </summary>
    public Task<Contracts.BandwidthSnapshot?> GetBandwidthAsync(
        string range = "live", CancellationToken ct = default) =>
        GetOptionalAsync("api/monitoring/bandwidth?range=" + Uri.EscapeDataString(range),
            Contracts.BandwidthJson.Default.BandwidthSnapshot, ct);

    public Task<Contracts.DiskMonitorSnapshot?> GetDiskMonitorAsync(string range = "live",
        CancellationToken ct = default) =>
        GetOptionalAsync("api/monitoring/disks?range=" + Uri.EscapeDataString(range),
            Contracts.BandwidthJson.Default.DiskMonitorSnapshot, ct);

    /// <summary>
    /// Roles, routes and Wi-Fi changes all return a NetworkPendingChange, like the adapter and
    /// hostname calls.
    /// </summary>
    public async Task<NetworkPendingChange?> SetNetworkRolesAsync(
        NetworkRolesRequest body, CancellationToken ct = default)
    {
        using var r = await _http.PutAsJsonAsync(
            "api/network/roles", body, AgentJson.Default.NetworkRolesRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(AgentJson.Default.NetworkPendingChange, ct);
    }

    public async Task<NetworkPendingChange?> SetNetworkRoutesAsync(
        NetworkRoute[] routes, CancellationToken ct = default)
    {
        using var r = await _http.PutAsJsonAsync("api/network/routes",
            new NetworkRoutesRequest(routes), AgentJson.Default.NetworkRoutesRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(AgentJson.Default.NetworkPendingChange, ct);
    }

    public async Task<NetworkWifiNetwork[]> ScanWifiAsync(
        string adapter, CancellationToken ct = default)
    {
        using var r = await _http.PostAsync(
            "api/network/adapters/" + Uri.EscapeDataString(adapter) + "/wifi/scan", null, ct);
        await EnsureSuccessAsync(r, ct);
        // Unwraps the scan response to its Networks array. A null body or a null Networks gives an
        // empty array.
        return (await r.Content.ReadFromJsonAsync(AgentJson.Default.NetworkWifiScanResponse, ct))?.Networks ?? [];
    }

    public async Task<NetworkPendingChange?> ConnectWifiAsync(
        string adapter, NetworkWifiConnectRequest body, CancellationToken ct = default)
    {
        using var r = await _http.PutAsJsonAsync(
            "api/network/adapters/" + Uri.EscapeDataString(adapter) + "/wifi",
            body, AgentJson.Default.NetworkWifiConnectRequest, ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(AgentJson.Default.NetworkPendingChange, ct);
    }

    /// <summary>
    /// Removes the adapter's Wi-Fi settings with DELETE and returns the pending change.
    /// </summary>
    public async Task<NetworkPendingChange?> ForgetWifiAsync(
        string adapter, CancellationToken ct = default)
    {
        using var r = await _http.DeleteAsync(
            "api/network/adapters/" + Uri.EscapeDataString(adapter) + "/wifi", ct);
        await EnsureSuccessAsync(r, ct);
        return await r.Content.ReadFromJsonAsync(AgentJson.Default.NetworkPendingChange, ct);
    }

    /// <summary>
    /// Returns the base address given at creation; for the Unix socket client this is the fixed
    /// address set in CreateLocal.
    /// </summary>
    public Uri? ServiceAddress => _http.BaseAddress;
}
