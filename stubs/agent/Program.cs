// Stand-in for the device's agent service (the host 003's AgentClient talks to through
// GALLENIA_AGENT=http://127.0.0.1:PORT): an in-memory recorder that starts fresh and not set up,
// with bearer-token auth, camelCase JSON from the contracts' AgentJson context, jobs polled to
// completion, the /api/ws request/reply/change feed, and streams.json / recorder.json in
// GALLENIA_RUN_DIR. The viewer's routes are also served over HTTPS, and the cloud stand-in lives
// under /cloud/. Settings: GALLENIA_STUB_AGENT_PORT (5080), GALLENIA_STUB_AGENT_TLS_PORT (5443),
// GALLENIA_RELAY_PORT (8554), GALLENIA_P2P_ECHO_PORT (3478), GALLENIA_STUB_DISCOVERY_PORT (5354),
// GALLENIA_STUB_DISKS (folders standing in for disks), GALLENIA_STUB_USB (folders standing in for
// USB sticks), GALLENIA_STUB_SCAN_CHANNELS (8), GALLENIA_STUB_BASE_CHANNELS (4),
// GALLENIA_STUB_SEGMENT_SECONDS (60).
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using Gallenia.Device.Contracts;
using Gallenia.Stubs.Agent;

var port = int.TryParse(Environment.GetEnvironmentVariable("GALLENIA_STUB_AGENT_PORT"), out var p) ? p : 5080;
var tlsPort = int.TryParse(Environment.GetEnvironmentVariable("GALLENIA_STUB_AGENT_TLS_PORT"), out p) ? p : 5443;
var s = new Store();
var cert = ViewerRoutes.Certificate(s.Serial, s.StateDir);
var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k =>
{
    k.Listen(IPAddress.Loopback, port);
    k.Listen(IPAddress.Loopback, tlsPort, o => o.UseHttps(cert));
});
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.TypeInfoResolverChain.Insert(0, AgentJson.Default));
var app = builder.Build();
app.UseWebSockets();

// Errors are {"message": ...}; a bad bearer token is a 401 everywhere; before setup every route is
// open (the wizard runs with no account), after it only the routes the UI calls before login are.
string[] anonymous = ["GET /api/system", "GET /api/settings/", "GET /api/cameras", "GET /api/alarms/live", "POST /api/auth/login",
    "POST /api/recovery/", "GET /api/ws", "GET /api/device/info/pairing/qr.png", "GET /api/auth/code-check"];
app.Use(async (ctx, next) =>
{
    // Streams and feeds end when the agent stops (SIGTERM), so shutdown waits for none of them.
    using var stopping = CancellationTokenSource.CreateLinkedTokenSource(ctx.RequestAborted, app.Lifetime.ApplicationStopping);
    ctx.RequestAborted = stopping.Token;
    var path = ctx.Request.Path.Value ?? "";
    if (path.StartsWith("/cloud/"))
    {
        await next();
        return;
    }
    var key = ctx.Request.Method + " " + path;
    if (ctx.Request.Headers.Authorization.ToString() is { Length: > 0 } auth && !key.StartsWith("POST /api/auth/login"))
    {
        lock (s.Gate)
            if (auth.StartsWith("Bearer ") && s.Tokens.TryGetValue(auth[7..].Trim(), out var name) && s.Users.TryGetValue(name, out var u) && u.Enabled)
                ctx.Items["user"] = u;
        if (ctx.Items["user"] is null)
        {
            await Api.Error(401, "نشست معتبر نیست؛ دوباره وارد شوید.").ExecuteAsync(ctx);
            return;
        }
    }
    else if (s.SetupCompleted && path.StartsWith("/api/") && !anonymous.Any(a => key == a || (a.EndsWith('/') && key.StartsWith(a))))
    {
        await Api.Error(401, "ابتدا وارد شوید.").ExecuteAsync(ctx);
        return;
    }
    try { await next(); }
    catch (BadHttpRequestException ex) { if (!ctx.Response.HasStarted) await Api.Error(400, ex.Message).ExecuteAsync(ctx); }
    catch (Exception ex) when (ex is ArgumentException or FormatException or InvalidOperationException or System.Text.Json.JsonException)
    { if (!ctx.Response.HasStarted) await Api.Error(400, ex.Message).ExecuteAsync(ctx); }
    catch (NullReferenceException) { if (!ctx.Response.HasStarted) await Api.Error(400, "درخواست ناقص است.").ExecuteAsync(ctx); }
    catch (Exception ex) { if (!ctx.Response.HasStarted) await Api.Error(500, ex.Message).ExecuteAsync(ctx); }
    // A change stored by a write is announced on the feed under its area: /api/exports/... -> "exports".
    if (!HttpMethods.IsGet(ctx.Request.Method) && ctx.Response.StatusCode < 400 && path.Split('/') is [_, "api", var area, ..] && area != "ws")
        s.Raise(area);
});

SetupRoutes.Map(app, s);
CameraRoutes.Map(app, s);
RecordingRoutes.Map(app, s);
SystemRoutes.Map(app, s);
ViewerRoutes.Map(app, s);
CloudRoutes.Map(app, s, port, tlsPort, cert);
ViewerRoutes.Discovery(app, s, tlsPort, cert);
MapFeed(app, s, port);
app.MapFallback((HttpContext ctx) => Api.Error(404, "مسیر پیدا نشد: " + ctx.Request.Path));

var recorder = Task.Run(() => s.RunRecorderAsync(app.Lifetime.ApplicationStopping));
app.Lifetime.ApplicationStopping.Register(() => recorder.Wait(5000));
Console.WriteLine($"agent: http://127.0.0.1:{port} https://127.0.0.1:{tlsPort} run={s.RunDir} disks={s.DisksDir}");
app.Run();

// /api/ws: request frames {i,m,p,a,c,b} are replayed against this server over loopback HTTP and
// answered {i,s,c,b}; "POST /api/ws/events" with a valid token subscribes the socket to
// {"e":"changed","t":[...]} frames.
static void MapFeed(WebApplication app, Store s, int port)
{
    var self = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}") };
    app.Map("/api/ws", async (HttpContext ctx) =>
    {
        if (!ctx.WebSockets.IsWebSocketRequest) return Api.Error(400, "WebSocket expected");
        using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
        var sendLock = new SemaphoreSlim(1);
        async Task Send(JsonNode frame)
        {
            await sendLock.WaitAsync();
            try { await ws.SendAsync(Encoding.UTF8.GetBytes(frame.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None); }
            catch (Exception) { }
            finally { sendLock.Release(); }
        }
        Action<string[]>? feed = null;
        var buffer = new byte[1 << 20];
        try
        {
            while (ws.State == WebSocketState.Open)
            {
                using var ms = new MemoryStream();
                WebSocketReceiveResult r;
                do { r = await ws.ReceiveAsync(buffer, ctx.RequestAborted); ms.Write(buffer, 0, r.Count); } while (!r.EndOfMessage);
                if (r.MessageType == WebSocketMessageType.Close) break;
                if (JsonNode.Parse(ms.ToArray()) is not JsonObject f || f["i"] is null) continue;
                var id = f["i"]!.GetValue<int>();
                string method = (string?)f["m"] ?? "GET", path = (string?)f["p"] ?? "/", auth = (string?)f["a"] ?? "";
                if (method == "POST" && path == "/api/ws/events")
                {
                    bool ok;
                    lock (s.Gate) ok = auth.StartsWith("Bearer ") && s.Tokens.ContainsKey(auth[7..]);
                    if (ok && feed is null)
                    {
                        feed = topics => _ = Send(new JsonObject { ["e"] = "changed", ["t"] = new JsonArray([.. topics.Select(t => JsonValue.Create(t))]) });
                        s.Changed += feed;
                    }
                    await Send(ok ? new JsonObject { ["i"] = id, ["s"] = 200, ["c"] = "application/json", ["b"] = Convert.ToBase64String("{\"v\":1}"u8.ToArray()) }
                        : new JsonObject { ["i"] = id, ["s"] = 401 });
                    continue;
                }
                _ = Task.Run(async () =>
                {
                    using var req = new HttpRequestMessage(new HttpMethod(method), path.StartsWith('/') ? path : "/" + path);
                    if (f["b"] is { } b)
                    {
                        req.Content = new ByteArrayContent(Convert.FromBase64String((string)b!));
                        if ((string?)f["c"] is { } ct) req.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                    }
                    if (auth.Length > 0) req.Headers.TryAddWithoutValidation("Authorization", auth);
                    using var res = await self.SendAsync(req);
                    var body = await res.Content.ReadAsByteArrayAsync();
                    var reply = new JsonObject { ["i"] = id, ["s"] = (int)res.StatusCode };
                    if (res.Content.Headers.ContentType is { } type) reply["c"] = type.ToString();
                    if (body.Length > 0) reply["b"] = Convert.ToBase64String(body);
                    await Send(reply);
                });
            }
        }
        catch (Exception) { }
        finally { if (feed is not null) s.Changed -= feed; }
        return Results.Empty;
    });
}
