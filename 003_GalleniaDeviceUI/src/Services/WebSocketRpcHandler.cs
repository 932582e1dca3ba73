/*
 * Sends eligible `/api/` HTTP requests as JSON frames over one shared WebSocket and completes each
 * caller when a reply frame with the same integer id arrives. Ineligible paths, bodies over the
 * inline limit, 413 replies and send or connect failures go to the inner HTTP handler instead, and
 * a channel failure starts a 20-second bypass window. The same socket carries push frames without
 * an id, which become `Changed` events once `SubscribeAsync` has registered for them. `_socket`,
 * `_subscribed` and `_pending` are shared between callers and the one read loop per socket, and
 * that loop fails every pending call when its socket ends.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Headers;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;

namespace Gallenia.Device.UI.Services;

/// <summary>DelegatingHandler که فراخوانی‌های eligible API را روی کانال WebSocket می‌فرستد.</summary>
public sealed class WebSocketRpcHandler : DelegatingHandler
{
    /// <summary>
    /// A request to this path through `SendAsync` gets a 503 reply, so the events subscription can
    /// only be made by `SubscribeAsync` through `Call` on the socket.
    /// </summary>
    public const string EventsPath = "/api/ws/events";
    /// <summary>
    /// 700 * 1024 = 716,800 bytes, so a body of 716,801 bytes or more is sent over HTTP and never
    /// base64-encoded into a frame.
    /// </summary>
    private const int MaxInlineBody = 700 * 1024; // body بالای این → HTTP واقعی
    private readonly Uri _endpoint;
    private readonly Uri _origin;
    /// <summary>
    /// `_connect` serializes reconnects, and `_send` keeps sends to one at a time because a
    /// ClientWebSocket supports only one outstanding send.
    /// </summary>
    private readonly SemaphoreSlim _connect = new(1, 1);
    private readonly SemaphoreSlim _send = new(1, 1);
    /// <summary>
    /// Maps each request id to its waiting caller; `Call` adds the entry, and the reader, a
    /// cancellation or `Call`'s own finally removes it.
    /// </summary>
    private readonly ConcurrentDictionary<int, TaskCompletionSource<Reply>> _pending = new();
    private ClientWebSocket? _socket;
    /// <summary>
    /// Holds the socket on which the server accepted the subscription, and it counts as live only
    /// while it is still `_socket`.
    /// </summary>
    private ClientWebSocket? _subscribed;
    private int _next;
    /// <summary>
    /// While the current time is before this value, `SendAsync` and `SubscribeAsync` skip the
    /// channel entirely.
    /// </summary>
    private DateTimeOffset _retryAfter = DateTimeOffset.MinValue;

    public WebSocketRpcHandler(Uri origin, HttpMessageHandler inner) : base(inner)
    {
        var builder = new UriBuilder(origin) { Scheme = origin.Scheme == "https" ? "wss" : "ws", Path = "/api/ws", Query = "" };
        _endpoint = builder.Uri;
        _origin = origin;
    }

    /// <summary>رویداد تغییر replica — روی ترد شبکه‌ی WebSocket اجرا می‌شود و باید dispatch شود.</summary>
    public event Action<string[]>? Changed;

    /// <summary>کانال باز شد.</summary>
    public event Action? Opened;

    /// <summary>وضعیت Live تغییر کرد.</summary>
    public event Action? LiveChanged;

    /// <summary>اتصال در همان کانالی که تغییرات را می‌گیرد مشترک شده است (نه آدرس قدیمی).</summary>
    public bool Live
    {
        get
        {
            var socket = _subscribed;
            return socket is { State: WebSocketState.Open } && ReferenceEquals(socket, _socket);
        }
    }

    /// <summary>وصل و مشترک‌سازی push. token به قالب RPC (شامل Bearer) ارائه می‌شود.</summary>
    public async Task<bool> SubscribeAsync(AuthenticationHeaderValue? authorization, CancellationToken ct = default)
    {
        if (authorization is null || DateTimeOffset.UtcNow < _retryAfter) return false;
        try
        {
            var socket = await Connected(ct);
            using var request = new HttpRequestMessage(HttpMethod.Post, new Uri(_origin, EventsPath));
            request.Headers.Authorization = authorization;
            var reply = await Call(request, null, ct);
            // A subscription counts as accepted only on status 200 with a JSON object body that
            // has a numeric "v", and only if the socket was not replaced during the call.
            var accepted = reply.Status == 200 && Accepted(reply.Body) && ReferenceEquals(socket, _socket);
            // `Live` is captured before `_subscribed` changes, so `LiveChanged` fires only when
            // the state actually flips.
            var wasLive = Live;
            if (accepted)
                _subscribed = socket;
            else if (ReferenceEquals(_subscribed, socket))
                _subscribed = null;
            if (wasLive != Live) LiveChanged?.Invoke();
            return accepted;
        }
        catch (Exception ex) when ((ex is ChannelUnavailable or HttpRequestException or OperationCanceledException)
            && !ct.IsCancellationRequested)
        {
            // Connect, send and reply failures return false, but if the caller cancelled, the
            // exception propagates.
            return false;
        }
    }

    private static bool Accepted(byte[] body)
    {
        try
        {
            using var document = JsonDocument.Parse(body);
            return document.RootElement.ValueKind == JsonValueKind.Object
                && document.RootElement.TryGetProperty("v", out var version)
                && version.ValueKind == JsonValueKind.Number;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    /// <summary>
    /// Excludes the socket endpoint itself and the media and download paths, which always use plain
    /// HTTP.
    /// </summary>
    private static bool Eligible(HttpRequestMessage request)
    {
        var path = request.RequestUri?.AbsolutePath ?? "";
        return path.StartsWith("/api/", StringComparison.Ordinal)
            && path != "/api/ws"
            && !path.StartsWith("/api/web/media/", StringComparison.Ordinal)
            && !path.StartsWith("/api/web/download/", StringComparison.Ordinal);
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        if (request.RequestUri?.AbsolutePath == EventsPath)
            return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable) { RequestMessage = request };
        if (!Eligible(request) || DateTimeOffset.UtcNow < _retryAfter)
            return await base.SendAsync(request, ct);
        byte[]? body = null;
        if (request.Content is not null)
        {
            // The whole body is buffered in memory both to measure it and to embed it in the
            // frame.
            body = await request.Content.ReadAsByteArrayAsync(ct);
            if (body.Length > MaxInlineBody)
                return await base.SendAsync(request, ct);
        }
        try
        {
            var reply = await Call(request, body, ct);
            // A 413 from the device is retried once over HTTP with the same request.
            if (reply.Status == 413)
                return await base.SendAsync(request, ct);
            var response = new HttpResponseMessage((HttpStatusCode)reply.Status)
            {
                RequestMessage = request,
                Content = new ByteArrayContent(reply.Body)
            };
            if (!string.IsNullOrEmpty(reply.ContentType))
                response.Content.Headers.TryAddWithoutValidation("Content-Type", reply.ContentType);
            return response;
        }
        catch (ChannelUnavailable)
        {
            // After a failure at time T, eligible requests go straight to HTTP until T plus 20
            // seconds.
            _retryAfter = DateTimeOffset.UtcNow.AddSeconds(20);
            return await base.SendAsync(request, ct);
        }
    }

    private async Task<Reply> Call(HttpRequestMessage request, byte[]? body, CancellationToken ct)
    {
        var socket = await Connected(ct);
        var id = Interlocked.Increment(ref _next);
        // `RunContinuationsAsynchronously` keeps the awaiting caller's continuation off the read
        // loop's thread when `TrySetResult` runs.
        var completion = new TaskCompletionSource<Reply>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The entry is registered before sending, so a fast reply already finds its completion.
        _pending[id] = completion;
        // Cancelling removes and cancels the entry; if the reader removed it first, the reply has
        // already won and nothing happens.
        using var registration = ct.Register(() => { if (_pending.TryRemove(id, out var removed)) removed.TrySetCanceled(ct); });
        try
        {
            using var buffer = new MemoryStream();
            await using (var writer = new Utf8JsonWriter(buffer))
            {
                writer.WriteStartObject();
                // Frame keys are `i` for the id, `m` for the method, `p` for the path and query,
                // `a` for authorization, `c` for the content type and `b` for the base64 body.
                writer.WriteNumber("i", id);
                writer.WriteString("m", request.Method.Method);
                writer.WriteString("p", request.RequestUri!.PathAndQuery);
                if (request.Headers.Authorization is { } auth)
                    writer.WriteString("a", auth.ToString());
                if (request.Content?.Headers.ContentType is { } contentType)
                    writer.WriteString("c", contentType.ToString());
                if (body is { Length: > 0 })
                    writer.WriteBase64String("b", body);
                writer.WriteEndObject();
            }
            await _send.WaitAsync(ct);
            try { await socket.SendAsync(new ArraySegment<byte>(buffer.ToArray()), WebSocketMessageType.Text, true, ct); }
            catch (Exception ex) when (ex is WebSocketException or ObjectDisposedException or InvalidOperationException)
            {
                // Dropping the failed socket makes the next `Connected` call open a new one.
                Drop(socket);
                throw new ChannelUnavailable(ex);
            }
            finally { _send.Release(); }

            // A failure reported by the reader arrives as `ChannelUnavailable` and is rethrown as
            // `HttpRequestException`, so only connect and send failures reach `SendAsync`'s HTTP
            // fallback and backoff.
            try { return await completion.Task; }
            catch (ChannelUnavailable ex) { throw new HttpRequestException("اتصال با دستگاه قطع شد؛ دوباره تلاش کنید.", ex); }
        }
        finally { _pending.TryRemove(id, out _); }
    }

    /// <summary>
    /// Uses double-checked locking, with a lock-free fast path for an open socket and a second
    /// check under `_connect` so concurrent callers open only one socket.
    /// </summary>
    private async Task<ClientWebSocket> Connected(CancellationToken ct)
    {
        if (_socket is { State: WebSocketState.Open } ready) return ready;
        await _connect.WaitAsync(ct);
        ClientWebSocket socket;
        try
        {
            if (_socket is { State: WebSocketState.Open } again) return again;
            Drop(_socket);
            socket = new ClientWebSocket();
            try
            {
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
                // The 8-second limit is linked to the caller's token, and the exception filter
                // below treats a timeout as `ChannelUnavailable` but lets a real caller
                // cancellation propagate.
                timeout.CancelAfter(TimeSpan.FromSeconds(8));
                await socket.ConnectAsync(_endpoint, timeout.Token);
            }
            catch (Exception ex) when ((ex is WebSocketException or OperationCanceledException or HttpRequestException or InvalidOperationException)
                && !ct.IsCancellationRequested)
            {
                socket.Dispose();
                throw new ChannelUnavailable(ex);
            }
            _socket = socket;
            // One reader is started for each new socket and owns that socket's teardown.
            _ = Task.Run(() => ReadLoop(socket));
        }
        finally { _connect.Release(); }
        // `Opened` runs outside the lock and only when a new socket was connected, and its handler
        // exceptions are swallowed.
        try { Opened?.Invoke(); }
        catch (Exception) { }
        return socket;
    }

    private async Task ReadLoop(ClientWebSocket socket)
    {
        // Frames are read into a 16 KiB chunk and appended until `EndOfMessage`, so one JSON
        // message may span many frames.
        var chunk = new byte[16 * 1024];
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                using var message = new MemoryStream();
                WebSocketReceiveResult frame;
                do
                {
                    // No token is passed, so the loop ends only on a close frame, an error or the
                    // socket being disposed.
                    frame = await socket.ReceiveAsync(new ArraySegment<byte>(chunk), CancellationToken.None);
                    if (frame.MessageType == WebSocketMessageType.Close) return;
                    message.Write(chunk, 0, frame.Count);
                }
                while (!frame.EndOfMessage);
                // Malformed JSON, or a non-integer id, ends the loop and tears down the
                // channel.
                using var document = JsonDocument.Parse(message.ToArray());
                var root = document.RootElement;
                if (!root.TryGetProperty("i", out var idElement))
                {
                    // A message without an id is a push event, not a reply.
                    RaiseEvent(root);
                    continue;
                }
                var id = idElement.GetInt32();
                // A reply for an id that is no longer pending, for example after a cancellation,
                // is ignored.
                if (!_pending.TryRemove(id, out var completion)) continue; // پاسخ دیرهنگام پس از cancel
                // A missing "b" gives an empty body, and a missing "s" throws and ends the loop.
                var buffer = root.TryGetProperty("b", out var b) ? Convert.FromBase64String(b.GetString() ?? "") : Array.Empty<byte>();
                completion.TrySetResult(new Reply(
                    root.GetProperty("s").GetInt32(),
                    root.TryGetProperty("c", out var c) ? c.GetString() : null,
                    buffer));
            }
        }
        catch (Exception) { /* کانال از بین رفت؛ در finally */ }
        finally
        {
            // Teardown drops the socket, fails every waiting call and clears the subscription if
            // it belonged to this socket.
            Drop(socket);
            // `TryRemove` guards against a concurrent cancellation that removes the same key.
            foreach (var key in _pending.Keys)
                if (_pending.TryRemove(key, out var pending))
                    pending.TrySetException(new ChannelUnavailable());
            if (ReferenceEquals(_subscribed, socket))
            {
                _subscribed = null;
                try { LiveChanged?.Invoke(); } catch (Exception) { }
            }
        }
    }

    private void RaiseEvent(JsonElement root)
    {
        // Only events named "changed" whose "t" is an array are handled, and everything else is
        // ignored.
        if (!root.TryGetProperty("e", out var eventName) || eventName.ValueKind != JsonValueKind.String
            || eventName.GetString() != "changed"
            || !root.TryGetProperty("t", out var tables) || tables.ValueKind != JsonValueKind.Array) return;
        // For example, ["cameras", "", a 70-character name, 5] yields ["cameras"], and at most 32
        // names pass.
        var changed = tables.EnumerateArray()
            .Where(t => t.ValueKind == JsonValueKind.String)
            .Select(t => t.GetString()!)
            .Where(t => t is { Length: > 0 and <= 64 })
            .Take(32)
            .ToArray();
        if (changed.Length == 0) return;
        try { Changed?.Invoke(changed); }
        catch (Exception) { /* رویداد UI نباید reader را نابود کند */ }
    }

    protected override void Dispose(bool disposing)
    {
        // Disposing the socket also ends its read loop, which then fails any pending calls.
        if (disposing) Drop(_socket);
        base.Dispose(disposing);
    }

    private void Drop(ClientWebSocket? socket)
    {
        if (socket is null) return;
        // `_socket` is cleared only if it still points at this socket, so dropping an old socket
        // never discards a newer one.
        if (ReferenceEquals(_socket, socket)) _socket = null;
        try { socket.Dispose(); }
        catch (Exception) { }
    }

    private sealed record Reply(int Status, string? ContentType, byte[] Body);
    /// <summary>
    /// Internal signal for an unusable channel, used by `SendAsync` to fall back to HTTP.
    /// </summary>
    private sealed class ChannelUnavailable : Exception
    {
        public ChannelUnavailable(System.Exception? inner = null) : base("WebSocket channel unavailable", inner) { }
    }
}
