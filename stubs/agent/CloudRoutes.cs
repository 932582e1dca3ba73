// Stand-in for the cloud service the viewer (001) reaches at GALLENIA_CLOUD_URL (here
// http://127.0.0.1:PORT/cloud/): pairing by serial + device login or by the device's temporary
// code or by the info sheet's pairing token (its QR link), each pairing a connected app of the device
// (Store.Apps), the device view, the admin proxy and media relay to this one device (forwarded to this
// agent over loopback), unpairing, and the P2P echo on UDP 127.0.0.1:GALLENIA_P2P_ECHO_PORT (3478).
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using Gallenia.Device.Contracts;

namespace Gallenia.Stubs.Agent;

public static class CloudRoutes
{
    public static void Map(WebApplication app, Store s, int port, int tlsPort, X509Certificate2 cert)
    {
        var self = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}") };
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
        // A link token is good while its app is connected; each use is the app's last contact.
        bool Linked(HttpContext ctx, string serial)
        {
            var auth = ctx.Request.Headers.Authorization.ToString();
            if (serial != s.Serial || !auth.StartsWith("Bearer ")) return false;
            lock (s.Gate)
            {
                if (!s.Apps.TryGetValue(auth[7..], out var app)) return false;
                s.Apps[auth[7..]] = app with { LastSeen = DateTimeOffset.Now };
                return true;
            }
        }

        // Pairing logs in to the device for the viewer and hands back a link token plus that login; the
        // app it pairs (an install pairing again keeps its entry) is listed by the device. A phone that
        // scanned the info sheet's QR link brings its pairing token, which must be the one shown.
        async Task<IResult> Pair(JsonObject body, JsonObject login)
        {
            var token = (string?)body["token"];
            lock (s.Gate)
                if (token is not null && (token != s.PairingToken || s.Pairing is not { State: "waiting" } p || p.ExpiresAt < DateTimeOffset.Now))
                    return Fail(404, "کد جفت‌سازی معتبر نیست یا منقضی شده است.");
            using var r = await self.PostAsJsonAsync("/api/auth/login", login);
            var reply = JsonNode.Parse(await r.Content.ReadAsStringAsync());
            if (!r.IsSuccessStatusCode) return Fail((int)r.StatusCode, (string?)reply?["message"] ?? "ورود به دستگاه انجام نشد.");
            var (link, now, install) = (Store.NewToken(), DateTimeOffset.Now, (string?)body["installId"] ?? "");
            lock (s.Gate)
            {
                var old = s.Apps.FirstOrDefault(a => install.Length > 0 && a.Value.InstallId == install);
                if (old.Key is not null) s.Apps.Remove(old.Key);
                var app = s.Apps[link] = new ConnectedPhone(old.Value?.Id ?? Store.NewToken()[..12], (string?)body["name"], (string?)body["model"] ?? "", install,
                    now, token is not null ? "qr" : body["code"] is not null ? "code" : "login", now, true, (string?)reply?["username"], []);
                s.AppLog.Add(new PhoneLog(now, app.Id, "paired", null, $"{app.Name} · {app.User}"));
                if (token is not null)
                    (s.Pairing, s.PairingToken) = (new PhonePairing("confirmed", s.Pairing.ExpiresAt, now, new PairingPhone(app.Id, app.Name ?? "", install, app.Model)), null);
            }
            return Results.Json(new JsonObject { ["token"] = link, ["login"] = reply, ["device"] = Device() });
        }
        cloud.MapPost("/pair-login", (JsonObject body) => (string?)body["serial"] != s.Serial
            ? Task.FromResult(Fail(404, "دستگاهی با این شناسه پیدا نشد."))
            : Pair(body, new JsonObject { ["username"] = (string?)body["username"], ["password"] = (string?)body["password"] }));
        cloud.MapPost("/pair-code", (JsonObject body) =>
        {
            lock (s.Gate)
                if (!(s.TempCode is { Active: true, Remote: true } tc && tc.Code == (string?)body["code"] && tc.ExpiresAt > DateTimeOffset.Now))
                    return Task.FromResult(Fail(401, "کد دستگاه نادرست یا منقضی است.", "code-or-credentials"));
            return Pair(body, new JsonObject { ["username"] = (string?)body["username"], ["password"] = (string?)body["password"], ["tempCode"] = (string?)body["code"] });
        });
        cloud.MapGet("/devices/{serial}", (HttpContext ctx, string serial) => Linked(ctx, serial) ? Results.Json(Device()) : Fail(401, "پیوند معتبر نیست."));
        cloud.MapDelete("/devices/{serial}", (HttpContext ctx, string serial) =>
        {
            lock (s.Gate) return Linked(ctx, serial) && s.Apps.Remove(ctx.Request.Headers.Authorization.ToString()[7..]) ? Results.Ok() : Fail(401, "پیوند معتبر نیست.");
        });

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
            lock (s.Gate)
                if (s.Apps.GetValueOrDefault(ctx.Request.Headers.Authorization.ToString()[7..]) is { } app)
                    s.AppLog.Add(new PhoneLog(DateTimeOffset.Now, app.Id, ticket["file"] is null ? "live-start" : "playback-start", ch, null));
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
