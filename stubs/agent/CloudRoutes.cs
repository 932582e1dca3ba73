// Stand-in for the cloud service the viewer (001) reaches at GALLENIA_CLOUD_URL (here
// http://127.0.0.1:PORT/cloud/): pairing by serial + device login or by the device's temporary
// code, the device view, the admin proxy and media relay to this one device (forwarded to this
// agent over loopback), unpairing, and the P2P echo on UDP 127.0.0.1:GALLENIA_P2P_ECHO_PORT (3478).
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

namespace Gallenia.Stubs.Agent;

public static class CloudRoutes
{
    public static void Map(WebApplication app, Store s, int port, int tlsPort, X509Certificate2 cert)
    {
        var self = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}") };
        var links = new ConcurrentDictionary<string, string>(); // link token -> install id
        var media = new ConcurrentDictionary<string, (string Url, string Session)>();
        var pin = Convert.ToBase64String(SHA256.HashData(cert.PublicKey.ExportSubjectPublicKeyInfo()));
        var cloud = app.MapGroup("/cloud/api/app/v1");
        // GALLENIA_STUB_CLOUD_LAN=0 reports no LAN route, as for a device behind another network: the viewer then takes the relay.
        var lan = Environment.GetEnvironmentVariable("GALLENIA_STUB_CLOUD_LAN") != "0";
        JsonObject Device() => new()
        {
            ["serial"] = s.Serial, ["online"] = true, ["remote"] = true, ["tunnelConnected"] = true,
            ["localIps"] = lan ? new JsonArray("127.0.0.1") : new JsonArray(),
            ["lan"] = lan ? new JsonObject { ["httpsPort"] = tlsPort, ["pin"] = pin } : null
        };
        IResult Fail(int status, string error, string? code = null) => Results.Json(new JsonObject { ["error"] = error, ["code"] = code }, statusCode: status);
        bool Linked(HttpContext ctx, string serial) =>
            serial == s.Serial && ctx.Request.Headers.Authorization.ToString() is var a && a.StartsWith("Bearer ") && links.ContainsKey(a[7..]);

        // Pairing logs in to the device for the viewer and hands back a link token plus that login.
        async Task<IResult> Pair(JsonObject body, JsonObject login)
        {
            using var r = await self.PostAsJsonAsync("/api/auth/login", login);
            var reply = JsonNode.Parse(await r.Content.ReadAsStringAsync());
            if (!r.IsSuccessStatusCode) return Fail((int)r.StatusCode, (string?)reply?["message"] ?? "ورود به دستگاه انجام نشد.");
            var link = Store.NewToken();
            links[link] = (string?)body["installId"] ?? "";
            return Results.Json(new JsonObject { ["token"] = link, ["login"] = reply, ["device"] = Device() });
        }
        cloud.MapPost("/pair-login", (JsonObject body) => (string?)body["serial"] != s.Serial
            ? Task.FromResult(Fail(404, "دستگاهی با این شناسه پیدا نشد."))
            : Pair(body, new JsonObject { ["username"] = (string?)body["username"], ["password"] = (string?)body["password"] }));
        cloud.MapPost("/pair-code", (JsonObject body) =>
        {
            lock (s.Gate)
                if (!(s.TempCode is { Active: true } tc && tc.Code == (string?)body["code"] && tc.ExpiresAt > DateTimeOffset.Now))
                    return Task.FromResult(Fail(401, "کد دستگاه نادرست یا منقضی است.", "code-or-credentials"));
            return Pair(body, new JsonObject { ["username"] = (string?)body["username"], ["password"] = (string?)body["password"], ["tempCode"] = (string?)body["code"] });
        });
        cloud.MapGet("/devices/{serial}", (HttpContext ctx, string serial) => Linked(ctx, serial) ? Results.Json(Device()) : Fail(401, "پیوند معتبر نیست."));
        cloud.MapDelete("/devices/{serial}", (HttpContext ctx, string serial) =>
            Linked(ctx, serial) && links.TryRemove(ctx.Request.Headers.Authorization.ToString()[7..], out _) ? Results.Ok() : Fail(401, "پیوند معتبر نیست."));

        // Admin proxy: the device session rides in X-Gallenia-Session and becomes the bearer token.
        cloud.Map("/devices/{serial}/api/{**path}", async (HttpContext ctx, string serial, string path) =>
        {
            if (!Linked(ctx, serial)) { await Fail(401, "پیوند معتبر نیست.").ExecuteAsync(ctx); return; }
            using var req = new HttpRequestMessage(new HttpMethod(ctx.Request.Method), "/api/" + path + ctx.Request.QueryString);
            if (ctx.Request.ContentLength > 0 || ctx.Request.Headers.TransferEncoding.Count > 0)
            {
                req.Content = new StreamContent(ctx.Request.Body);
                if (ctx.Request.ContentType is { } type) req.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            if (ctx.Request.Headers["X-Gallenia-Session"].ToString() is { Length: > 0 } session) req.Headers.TryAddWithoutValidation("Authorization", "Bearer " + session);
            using var res = await self.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ctx.RequestAborted);
            ctx.Response.StatusCode = (int)res.StatusCode;
            if (res.Content.Headers.ContentType is { } ct) ctx.Response.ContentType = ct.ToString();
            await res.Content.CopyToAsync(ctx.Response.Body, ctx.RequestAborted);
        });

        // Media relay: a live stream or the recording that holds `from`, through this agent's tickets.
        cloud.MapPost("/devices/{serial}/media", async (HttpContext ctx, string serial, JsonObject body) =>
        {
            if (!Linked(ctx, serial)) return Fail(401, "پیوند معتبر نیست.");
            var session = ctx.Request.Headers["X-Gallenia-Session"].ToString();
            var ch = (int?)body["channel"] ?? 0;
            var ticket = new JsonObject { ["channel"] = ch, ["main"] = (string?)body["quality"] == "main" };
            if ((string?)body["kind"] == "playback")
            {
                var from = DateTimeOffset.Parse((string)body["from"]!);
                if (s.Segments(ch).FirstOrDefault(x => x.Start <= from && x.End > from) is not { } seg) return Fail(404, "در این زمان فیلمی ضبط نشده است.");
                ticket["file"] = seg.File;
                ticket["offset"] = (from - seg.Start).TotalSeconds;
            }
            using var req = new HttpRequestMessage(HttpMethod.Post, "/api/web/ticket") { Content = JsonContent.Create(ticket) };
            req.Headers.TryAddWithoutValidation("Authorization", "Bearer " + session);
            using var res = await self.SendAsync(req);
            var reply = JsonNode.Parse(await res.Content.ReadAsStringAsync());
            if (!res.IsSuccessStatusCode) return Fail((int)res.StatusCode, (string?)reply?["message"] ?? "تصویر در دسترس نیست.");
            var id = Store.NewToken()[..24];
            media[id] = ((string)reply!["url"]!, session);
            return Results.Json(new JsonObject { ["url"] = $"/api/app/v1/media/{id}" });
        });
        cloud.MapGet("/media/{id}", async (HttpContext ctx, string id) =>
        {
            if (!media.TryRemove(id, out var m)) { await Fail(404, "پخش پیدا نشد.").ExecuteAsync(ctx); return; }
            using var req = new HttpRequestMessage(HttpMethod.Get, m.Url);
            req.Headers.TryAddWithoutValidation("Authorization", "Bearer " + m.Session);
            using var res = await self.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, ctx.RequestAborted);
            ctx.Response.StatusCode = (int)res.StatusCode;
            ctx.Response.ContentType = res.Content.Headers.ContentType?.ToString() ?? "video/mp4";
            try { await res.Content.CopyToAsync(ctx.Response.Body, ctx.RequestAborted); } catch (Exception) { }
        });

        // P2P echo: "PTKE" + 12-byte nonce -> "PTKR" + nonce + family 4 + port (BE) + IPv4 as seen.
        var echoPort = int.TryParse(Environment.GetEnvironmentVariable("GALLENIA_P2P_ECHO_PORT"), out var e) ? e : 3478;
        _ = Task.Run(async () =>
        {
            using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, echoPort));
            while (!app.Lifetime.ApplicationStopping.IsCancellationRequested)
            {
                var r = await udp.ReceiveAsync(app.Lifetime.ApplicationStopping);
                if (r.Buffer.Length < 16 || !r.Buffer.AsSpan(0, 4).SequenceEqual("PTKE"u8)) continue;
                var reply = new byte[4 + 12 + 19];
                "PTKR"u8.CopyTo(reply);
                r.Buffer.AsSpan(4, 12).CopyTo(reply.AsSpan(4));
                reply[16] = 4;
                BinaryPrimitives.WriteUInt16BigEndian(reply.AsSpan(17), (ushort)r.RemoteEndPoint.Port);
                r.RemoteEndPoint.Address.MapToIPv4().GetAddressBytes().CopyTo(reply, 19);
                await udp.SendAsync(reply, r.RemoteEndPoint);
            }
        });
    }
}
