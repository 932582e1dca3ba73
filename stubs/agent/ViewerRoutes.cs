// Stand-in for the device's agent service: what the desktop viewer (001) reaches over HTTPS with a
// pinned key (a self-signed certificate made at start): media tickets and the fragmented-MP4 media
// they name (ffmpeg remuxes the relay's stream or a recorded segment; an audio-only ticket gets the camera's
// sound as raw 16 kHz mono s16le; a recording asked in reverse is the 2 s before the offset played backwards, one
// asked faster than 4× is sped up, and one asked with sound carries its segment's sound track when it has one),
// the temporary-code check, and the answer to the viewer's LAN discovery probe.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

namespace Gallenia.Stubs.Agent;

public static class ViewerRoutes
{
    /// <summary>Kept in GALLENIA_STATE_DIR, so the pinned key stays the same across restarts.</summary>
    public static X509Certificate2 Certificate(string serial, string stateDir)
    {
        var file = Path.Combine(stateDir, "agent-tls.pfx");
        if (File.Exists(file)) return X509CertificateLoader.LoadPkcs12FromFile(file, null);
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var req = new CertificateRequest("CN=" + serial, key, HashAlgorithmName.SHA256);
        var san = new SubjectAlternativeNameBuilder();
        san.AddIpAddress(System.Net.IPAddress.Loopback);
        san.AddDnsName("localhost");
        req.CertificateExtensions.Add(san.Build());
        using var cert = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
        File.WriteAllBytes(file, cert.Export(X509ContentType.Pkcs12));
        return X509CertificateLoader.LoadPkcs12FromFile(file, null);
    }

    sealed record Ticket(string Source, double Offset, bool Live, bool AudioOnly, double Speed, bool Reverse, bool Audio);

    /// <summary>The LAN discovery answer: "PTKD?" on UDP 127.0.0.1:GALLENIA_STUB_DISCOVERY_PORT (5354) gets who this device is.</summary>
    public static void Discovery(WebApplication app, Store s, int tlsPort, X509Certificate2 cert)
    {
        if (Environment.GetEnvironmentVariable("GALLENIA_STUB_CLOUD_LAN") == "0") return; // a device behind another network is not heard
        var port = int.TryParse(Environment.GetEnvironmentVariable("GALLENIA_STUB_DISCOVERY_PORT"), out var p) ? p : 5354;
        var answer = System.Text.Encoding.UTF8.GetBytes(new JsonObject
        {
            ["serial"] = s.Serial, ["name"] = s.Hostname, ["httpsPort"] = tlsPort, ["web"] = true, ["addresses"] = new JsonArray("127.0.0.1"),
            ["pin"] = Convert.ToBase64String(SHA256.HashData(cert.PublicKey.ExportSubjectPublicKeyInfo()))
        }.ToJsonString());
        _ = Task.Run(async () =>
        {
            using var udp = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, port));
            while (!app.Lifetime.ApplicationStopping.IsCancellationRequested)
            {
                var r = await udp.ReceiveAsync(app.Lifetime.ApplicationStopping);
                if (r.Buffer.AsSpan().SequenceEqual("PTKD?"u8)) await udp.SendAsync(answer, r.RemoteEndPoint);
            }
        });
    }

    public static void Map(WebApplication app, Store s)
    {
        var tickets = new ConcurrentDictionary<string, Ticket>();
        app.MapPost("/api/web/ticket", async (HttpContext ctx, JsonObject body) =>
        {
            var ch = (int?)body["channel"] ?? 0;
            var file = (string?)body["file"];
            var audioOnly = (bool?)body["audioOnly"] == true; // the camera's sound rides on its main stream
            string source;
            lock (s.Gate)
            {
                if (s.Cam(ch) is not { } c || (Api.UserOf(ctx) is { Role: not "admin" } u && !u.Channels.Contains(ch)))
                    return Api.Error(404, "دوربین پیدا نشد.");
                if (file is null)
                {
                    if (!s.Streaming(c)) return Api.Error(503, "تصویر زندهٔ این دوربین در دسترس نیست.");
                    source = s.RelayPath(c) + ((bool?)body["main"] == true || audioOnly ? "/main" : "/live") + "?consumer=web";
                }
                else source = "";
            }
            if (file is not null)
            {
                if (!s.Segments(ch).Any(x => x.File == file)) return Api.Error(404, "این بخش ضبط پیدا نشد.");
                source = file;
            }
            var speed = (double?)body["speed"] ?? 1;
            // Sound is not sped up: past 4× the viewer plays the stream at rate 1, so it gets none.
            var audio = audioOnly || file is not null && (bool?)body["audio"] == true && speed <= 4
                && await Store.FfmpegAsync(["-v", "error", "-i", file, "-map", "0:a:0", "-frames:a", "1", "-f", "null", "-"], ctx.RequestAborted);
            var id = Store.NewToken()[..24];
            tickets[id] = new Ticket(source, (double?)body["offset"] ?? 0, file is null, audioOnly, speed, (bool?)body["reverse"] == true, audio);
            return Results.Json(new JsonObject { ["url"] = $"/api/web/media/{id}{(audioOnly ? ".pcm" : ".mp4")}", ["codec"] = "h264", ["transcoding"] = false, ["audio"] = audio });
        });
        app.MapGet("/api/web/media/{name}", async (HttpContext ctx, string name) =>
        {
            if (!tickets.TryRemove(Path.GetFileNameWithoutExtension(name), out var t))
            {
                await Api.Error(404, "بلیت تصویر معتبر نیست.").ExecuteAsync(ctx);
                return;
            }
            var psi = new ProcessStartInfo("ffmpeg") { RedirectStandardOutput = true, RedirectStandardError = true };
            var args = new List<string> { "-nostdin", "-v", "error" };
            args.AddRange(t.Live ? ["-rtsp_transport", "tcp", "-i", t.Source] : t.Reverse
                ? ["-ss", Math.Max(0, t.Offset - 2).ToString("0.###"), "-t", Math.Min(2, t.Offset).ToString("0.###"), "-i", t.Source]
                : ["-ss", t.Offset.ToString("0.###"), "-i", t.Source]);
            var vf = string.Join(",", new[] { t.Reverse ? "reverse" : null, t.Speed > 4 ? $"setpts=PTS/{t.Speed:0.###}" : null }.OfType<string>());
            args.AddRange(t.AudioOnly ? ["-map", "0:a:0", "-ac", "1", "-ar", "16000", "-f", "s16le", "pipe:1"]
                : ["-map", "0:v:0", .. t.Audio ? ["-map", "0:a:0"] : Array.Empty<string>(),
                   .. vf.Length == 0 ? new[] { "-c", "copy" } : ["-vf", vf, "-c:v", "libx264", "-preset", "ultrafast", .. t.Audio ? ["-af", "areverse"] : Array.Empty<string>()],
                   "-f", "mp4", "-movflags", "frag_keyframe+empty_moov+default_base_moof", "pipe:1"]);
            args.ForEach(psi.ArgumentList.Add);
            using var p = Process.Start(psi)!;
            _ = p.StandardError.ReadToEndAsync();
            ctx.Response.ContentType = t.AudioOnly ? "application/octet-stream" : "video/mp4";
            try { await p.StandardOutput.BaseStream.CopyToAsync(ctx.Response.Body, ctx.RequestAborted); }
            catch (Exception) { }
            finally { if (!p.HasExited) p.Kill(); }
        });
        // A viewer on the LAN asks each device which temporary code it shows.
        app.MapGet("/api/auth/code-check", () =>
        {
            lock (s.Gate)
                return s.TempCode is { Active: true } tc && tc.ExpiresAt > DateTimeOffset.Now
                    ? Results.Json(new JsonObject { ["code"] = tc.Code, ["serial"] = s.Serial }) : Results.Json(new JsonObject());
        });
    }
}
