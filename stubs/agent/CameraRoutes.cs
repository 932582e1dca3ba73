// Stand-in for the device's agent service: cameras and their sub-resources, groups, saved live
// views, snapshots grabbed from the relay with ffmpeg, the discovery scan, which probes the relay's
// channels on 127.0.0.1 over RTSP, and NVR import, with the relay standing in for the recorder.
using Gallenia.Device.Contracts;

namespace Gallenia.Stubs.Agent;

public static class CameraRoutes
{
    public static void Map(WebApplication app, Store s)
    {
        IResult NoCamera() => Api.Error(404, "دوربین پیدا نشد.");
        IResult With(int ch, Func<Cam, IResult> f) { lock (s.Gate) return s.Cam(ch) is { } c ? f(c) : NoCamera(); }
        List<CameraInfo> All(HttpContext ctx)
        {
            var u = Api.UserOf(ctx);
            lock (s.Gate)
                return s.Cameras.Where(c => u is null || u.Role == "admin" || u.Channels.Contains(c.Channel))
                    .OrderBy(c => c.Channel).Select(s.Info).ToList();
        }
        async Task<IResult> Changed(IResult r) { await s.RefreshAsync(); return r; }

        app.MapGet("/api/cameras", All);
        app.MapPost("/api/cameras", async (HttpContext ctx, AddCameraRequest req) =>
        {
            if (!Api.Admin(ctx, s)) return Api.Forbidden();
            if (string.IsNullOrWhiteSpace(req.Host)) return Api.Error(400, "نشانی دوربین را وارد کنید.");
            Cam c;
            lock (s.Gate)
            {
                if (s.Cameras.Any(x => x.Host == req.Host)) return Api.Error(409, "این دوربین پیش‌تر افزوده شده است.");
                var ch = Enumerable.Range(1, 1024).First(n => s.Cam(n) is null);
                c = new Cam
                {
                    Channel = ch, Host = req.Host.Trim(), Username = req.Username ?? "", Password = req.Password ?? "",
                    Name = string.IsNullOrWhiteSpace(req.Name) ? $"دوربین {ch}" : req.Name, RequestedEnabled = req.RequestedEnabled,
                    AudioEnabled = req.AudioEnabled, SourceUrl = req.RtspUrl, GroupId = req.GroupId, Storage = req.Storage ?? new(),
                    Manufacturer = req.Manufacturer ?? "", Model = req.Model ?? "", BrandKey = req.BrandKey ?? "", BrandAuto = req.BrandAuto,
                    Recording = req.Recording
                };
                s.Cameras.Add(c);
            }
            await s.RefreshAsync();
            lock (s.Gate) return Results.Json(s.Info(c));
        });
        app.MapPut("/api/cameras/{ch:int}", async (HttpContext ctx, int ch, UpdateCameraRequest req) =>
        {
            if (!Api.Admin(ctx, s)) return Api.Forbidden();
            var r = With(ch, c =>
            {
                c.Name = req.Name ?? c.Name; c.Host = req.Host ?? c.Host; c.Username = req.Username ?? c.Username;
                c.Password = req.Password ?? c.Password; c.RequestedEnabled = req.RequestedEnabled ?? c.RequestedEnabled;
                c.AudioEnabled = req.AudioEnabled ?? c.AudioEnabled; c.Active = req.Active ?? c.Active; c.BrandAuto = req.BrandAuto ?? c.BrandAuto;
                c.Manufacturer = req.Manufacturer ?? c.Manufacturer; c.Model = req.Model ?? c.Model; c.BrandKey = req.BrandKey ?? c.BrandKey;
                if (req.Recording is { } rec)
                    c.Recording = new(rec.Mode ?? c.Recording?.Mode ?? "continuous", rec.Schedule ?? c.Recording?.Schedule, rec.RetentionDays ?? c.Recording?.RetentionDays);
                return Results.Ok();
            });
            if (r is not Microsoft.AspNetCore.Http.HttpResults.Ok) return r;
            await s.RefreshAsync();
            lock (s.Gate) return Results.Json(s.Info(s.Cam(ch)!));
        });
        app.MapDelete("/api/cameras/{ch:int}", async (HttpContext ctx, int ch) =>
            !Api.Admin(ctx, s) ? Api.Forbidden() : await Changed(With(ch, c => { s.Cameras.Remove(c); return Results.Ok(); })));
        app.MapPut("/api/cameras/order", async (HttpContext ctx, CameraOrderRequest req) =>
        {
            if (!Api.Admin(ctx, s)) return Api.Forbidden();
            lock (s.Gate)
            {
                if (req.ExpectedPositions is { } expected && expected.Any(e => s.Cam(e.Channel)?.Id != e.CameraId))
                    return Api.Error(409, "فهرست دوربین‌ها در این میان تغییر کرده است؛ دوباره بارگذاری کنید.");
                var moves = req.Positions.Select(p => (p.Channel, Cam: s.Cameras.FirstOrDefault(c => c.Id == p.CameraId))).ToList();
                if (moves.Any(m => m.Cam is null) || moves.Select(m => m.Channel).Distinct().Count() != moves.Count)
                    return Api.Error(400, "چینش دوربین‌ها معتبر نیست.");
                foreach (var (channel, cam) in moves) cam!.Channel = channel;
            }
            await s.RefreshAsync();
            return Results.Json(All(ctx));
        });
        app.MapPost("/api/cameras/bulk", async (HttpContext ctx, BulkCameraRequest req) =>
        {
            if (!Api.Admin(ctx, s)) return Api.Forbidden();
            var done = 0;
            lock (s.Gate)
                foreach (var c in req.Channels.Select(s.Cam).OfType<Cam>().ToList())
                {
                    done++;
                    switch (req.Action)
                    {
                        case "delete": s.Cameras.Remove(c); break;
                        case "enable": c.RequestedEnabled = true; break;
                        case "disable": c.RequestedEnabled = false; break;
                        case "activate": c.Active = true; break;
                        case "deactivate": c.Active = false; break;
                        case "set-credentials": c.Username = req.Username ?? ""; c.Password = req.Password ?? ""; break;
                        default: return Api.Error(400, "کار ناشناخته: " + req.Action);
                    }
                }
            await s.RefreshAsync();
            return Results.Json(new ApiMessage($"{done} دوربین به‌روز شد."));
        });
        app.MapGet("/api/cameras/stats", () =>
        {
            Cam[] cams;
            lock (s.Gate) cams = [.. s.Cameras];
            return cams.Select(c =>
            {
                var seg = s.Segments(c.Channel);
                var seconds = seg.Sum(x => (x.End - x.Start).TotalSeconds);
                var bytes = seg.Sum(x => x.Bytes);
                return new CameraRecordingStats(c.Channel, bytes, seconds / 3600, seg.Select(x => x.Start.ToLocalTime().Date).Distinct().Count(),
                    seg.FirstOrDefault()?.Start, seg.LastOrDefault()?.End, seg.Count > 0 ? "h264" : null, seg.Count > 0 ? "1280x720" : null,
                    seconds > 0 ? bytes * 8 / seconds / 1000 : null, s.Recording(c.Channel));
            }).ToArray();
        });
        app.MapPost("/api/cameras/test", async (AddCameraRequest req) =>
        {
            var cam = new Cam { Host = req.Host ?? "", SourceUrl = req.RtspUrl };
            return await Store.RtspAlive(cam.Source)
                ? new CameraTestResult(true, "stream", "جریان تصویر دریافت شد.", cam.Source, "GStreamer", "RTSP test source")
                : new CameraTestResult(false, "connect", "دوربین پاسخ نداد.", cam.Source);
        });
        // The new address is stored on the camera; a relay channel's port and path ("127.0.0.1:8554/1") stay unless given.
        app.MapPost("/api/cameras/{ch:int}/ip", async (HttpContext ctx, int ch, CameraIpRequest req) =>
        {
            if (!Api.Admin(ctx, s)) return Api.Forbidden();
            var ip = req.Ip?.Trim() ?? "";
            if (!System.Net.IPAddress.TryParse(ip.Split(':', '/')[0], out _)) return Api.Error(400, "نشانی IP معتبر نیست.");
            var r = With(ch, c =>
            {
                var host = ip.IndexOfAny([':', '/']) >= 0 ? ip : ip + (c.Host.IndexOfAny([':', '/']) is var i and >= 0 ? c.Host[i..] : "");
                if (s.Cameras.Any(x => x != c && x.Host == host)) return Api.Error(409, "دوربین دیگری همین نشانی را دارد.");
                c.Host = host;
                return Results.Ok();
            });
            return r is Microsoft.AspNetCore.Http.HttpResults.Ok ? await Changed(r) : r;
        });
        app.MapGet("/api/cameras/{ch:int}/snapshot", async (int ch) =>
        {
            string? source;
            lock (s.Gate) source = s.Cam(ch) is { } c && s.Streaming(c) ? s.RelayPath(c) + "/main?consumer=snapshot" : null;
            if (source is null) return Api.Error(404, "تصویر زندهٔ این دوربین در دسترس نیست.");
            return await Store.GrabJpegAsync(source) is { } jpeg ? Results.Bytes(jpeg, "image/jpeg") : Api.Error(502, "گرفتن تصویر ناموفق بود.");
        });
        app.MapPost("/api/cameras/{ch:int}/identify", (int ch) => With(ch, c => Results.Ok()));
        app.MapGet("/api/cameras/{ch:int}/device", (int ch) => With(ch, c => s.RelayPath(c) is null ? Api.Error(404, "اطلاعات دستگاه در دسترس نیست.")
            : Results.Json(new CameraDeviceInfo("GStreamer", "RTSP test source", "1.22", "RELAY-" + c.Host.Split('/').Last(), Store.Mac(c.Host)))));
        app.MapGet("/api/cameras/{ch:int}/orientation", (int ch) => With(ch, c => Results.Json(c.Orientation)));
        app.MapPut("/api/cameras/{ch:int}/orientation", (int ch, CameraOrientation o) =>
            o.Rotation is not (0 or 90 or 180 or 270) ? Api.Error(400, "چرخش معتبر نیست.") : With(ch, c => Results.Json(c.Orientation = o)));
        app.MapGet("/api/cameras/{ch:int}/streams", (int ch) => With(ch, c => s.RelayPath(c) is not { } path
            ? Results.Json(new CameraStreamsResponse([], c.RecordStream, c.DisplayStream, "دوربین در دسترس نیست."))
            : Results.Json(new CameraStreamsResponse([
                new("main", "Main", "H264", 1280, 720, 15, 1152, path + "/main", true, false),
                new("live", "Sub", "H264", 640, 360, 15, 288, path + "/live", false, true)], c.RecordStream, c.DisplayStream))));
        app.MapPut("/api/cameras/{ch:int}/streams", (int ch, CameraStreamsRequest req) =>
        {
            if (req.RecordStream is not (null or "main" or "live") || req.DisplayStream is not (null or "main" or "live"))
                return Api.Error(400, "جریان انتخاب‌شده وجود ندارد.");
            return With(ch, c =>
            {
                c.RecordStream = req.RecordStream ?? c.RecordStream;
                c.DisplayStream = req.DisplayStream ?? c.DisplayStream;
                return Results.Json(new CameraStreamsRequest(c.RecordStream, c.DisplayStream));
            });
        });
        app.MapGet("/api/cameras/{ch:int}/storage", (int ch) => With(ch, c =>
            Results.Json(new CameraStorageStatus(c.Storage, c.Storage.VolumeId ?? s.RecordingFolders().Select(Store.VolumeId).FirstOrDefault(),
                s.RecordingFolders().Any() ? "ok" : "no-disk"))));
        app.MapPut("/api/cameras/{ch:int}/storage", (int ch, CameraStorageAssignment a) =>
        {
            if (a.VolumeId is { } v && !s.DiskFolders().Any(f => Store.VolumeId(f) == v && Store.Prepared(f))) return Api.Error(400, "هارد پیدا نشد.");
            return With(ch, c => { c.Storage = a; return Results.Ok(); });
        });
        app.MapPut("/api/cameras/{ch:int}/group", (int ch, CameraGroupAssignment a) =>
        {
            lock (s.Gate)
                if (a.GroupId is { } g && s.Groups.All(x => x.Id != g)) return Api.Error(400, "پوشه پیدا نشد.");
            return With(ch, c => { c.GroupId = a.GroupId; return Results.Ok(); });
        });
        app.MapGet("/api/cameras/{ch:int}/audio", (int ch) => With(ch, c => Results.Json(
            s.RelayPath(c) is null ? new CameraAudioInfo(false, "none") : new CameraAudioInfo(true, "PCMA", Main: true))));
        // A relay channel stands in for a PTZ camera: a head position that moves, presets and home.
        IResult Moved((double, double, double) _) => Results.Ok();
        IResult Ptz(int ch, Func<Cam, IResult> f, string? verb = null) => With(ch, c => s.RelayPath(c) is null ? Api.Error(404, "این دوربین چرخش و زوم ندارد.") : Logged(c, verb, f(c)));
        // Each head command is logged with the position it leaves (the agent's log, agent.log under stubs/run).
        static IResult Logged(Cam c, string? verb, IResult r)
        {
            if (verb is not null) Console.WriteLine($"agent: ptz ch{c.Channel} {verb}: pan {c.Head.Pan:0.00} tilt {c.Head.Tilt:0.00} zoom {c.Head.Zoom:0.00}");
            return r;
        }
        app.MapGet("/api/cameras/{ch:int}/ptz", (int ch) => Ptz(ch, c => Results.Json(new CameraPtzInfo(true, true, true) { Presets = true, SetHome = true })));
        app.MapPost("/api/cameras/{ch:int}/ptz/move", (int ch, CameraPtzMove m) => Ptz(ch, c =>
        {
            c.Head = (Math.Clamp(c.Head.Pan + m.Pan * 0.1, -1, 1), Math.Clamp(c.Head.Tilt + m.Tilt * 0.1, -1, 1), Math.Clamp(c.Head.Zoom + m.Zoom * 0.1, 0, 1));
            return Results.Ok();
        }, $"move {m.Pan:0.##},{m.Tilt:0.##},{m.Zoom:0.##}"));
        app.MapPost("/api/cameras/{ch:int}/ptz/stop", (int ch) => Ptz(ch, c => Results.Ok(), "stop"));
        app.MapGet("/api/cameras/{ch:int}/ptz/presets", (int ch) => Ptz(ch, c => Results.Json(c.Presets.Select(p => new CameraPtzPreset(p.Key, p.Value.Name)).ToList())));
        app.MapPost("/api/cameras/{ch:int}/ptz/presets", (int ch, CameraPtzPresetRequest r) => Ptz(ch, c =>
        {
            if (string.IsNullOrWhiteSpace(r.Name)) return Api.Error(400, "نام نقطه را وارد کنید.");
            c.Presets["p" + (c.Presets.Count == 0 ? 1 : c.Presets.Keys.Max(k => int.Parse(k[1..])) + 1)] = (r.Name.Trim(), c.Head);
            return Results.Ok();
        }));
        app.MapDelete("/api/cameras/{ch:int}/ptz/presets/{token}", (int ch, string token) =>
            Ptz(ch, c => c.Presets.Remove(token) ? Results.Ok() : Api.Error(404, "نقطه پیدا نشد.")));
        app.MapPost("/api/cameras/{ch:int}/ptz/presets/{token}/goto", (int ch, string token) =>
            Ptz(ch, c => c.Presets.TryGetValue(token, out var p) ? Moved(c.Head = p.At) : Api.Error(404, "نقطه پیدا نشد."), "preset " + token));
        app.MapPost("/api/cameras/{ch:int}/ptz/set-home", (int ch) => Ptz(ch, c => Moved(c.Home = c.Head), "set-home"));
        app.MapPost("/api/cameras/{ch:int}/ptz/home", (int ch) => Ptz(ch, c => Moved(c.Head = c.Home), "home"));

        // Groups (folders) and saved live views.
        app.MapGet("/api/camera-groups", () => { lock (s.Gate) return s.Groups.OrderBy(g => g.Order).ToArray(); });
        app.MapPost("/api/camera-groups", (CameraGroupRequest r) =>
        {
            if (string.IsNullOrWhiteSpace(r.Name)) return Api.Error(400, "نام پوشه را وارد کنید.");
            lock (s.Gate)
            {
                var g = new CameraGroup(Guid.NewGuid(), r.Name.Trim(), r.ParentId, r.Order);
                s.Groups.Add(g);
                return Results.Json(g);
            }
        });
        app.MapPut("/api/camera-groups/{id:guid}", (Guid id, CameraGroupRequest r) =>
        {
            lock (s.Gate)
            {
                var i = s.Groups.FindIndex(g => g.Id == id);
                if (i < 0) return Api.Error(404, "پوشه پیدا نشد.");
                if (r.ParentId == id) return Api.Error(400, "پوشه نمی‌تواند زیرپوشهٔ خودش باشد.");
                return Results.Json(s.Groups[i] = new CameraGroup(id, r.Name, r.ParentId, r.Order));
            }
        });
        app.MapDelete("/api/camera-groups/{id:guid}", (Guid id, bool? confirm) =>
        {
            lock (s.Gate)
            {
                if (s.Groups.RemoveAll(g => g.Id == id) == 0) return Api.Error(404, "پوشه پیدا نشد.");
                foreach (var c in s.Cameras.Where(c => c.GroupId == id)) c.GroupId = null;
                for (var i = 0; i < s.Groups.Count; i++) if (s.Groups[i].ParentId == id) s.Groups[i] = s.Groups[i] with { ParentId = null };
                return Results.Ok();
            }
        });
        app.MapGet("/api/camera-catalog/brands", (string? q, int? limit, int? offset) =>
            Catalog.Where(b => q is null || b.Name.Contains(q, StringComparison.OrdinalIgnoreCase)).Skip(offset ?? 0).Take(limit ?? 50)
                .Select(b => new CatalogBrand(b.Key, b.Name, b.Models.Length)).ToArray());
        app.MapGet("/api/camera-catalog/brands/{key}/models", (string key, string? q, int? limit, int? offset) =>
            Catalog.FirstOrDefault(b => b.Key == key) is { } brand
                ? Results.Json(brand.Models.Where(m => q is null || m.Name.Contains(q, StringComparison.OrdinalIgnoreCase)).Skip(offset ?? 0).Take(limit ?? 50).ToArray())
                : Api.Error(404, "برند پیدا نشد."));

        app.MapGet("/api/live/views", () => { lock (s.Gate) return s.Views.ToArray(); });
        app.MapPost("/api/live/views", (SavedLiveView v) =>
        {
            if (string.IsNullOrWhiteSpace(v.Name)) return Api.Error(400, "نام چیدمان را وارد کنید.");
            lock (s.Gate)
            {
                v = v.Id == Guid.Empty ? v with { Id = Guid.NewGuid() } : v;
                s.Views.RemoveAll(x => x.Id == v.Id);
                s.Views.Add(v);
                return Results.Json(v);
            }
        });
        app.MapDelete("/api/live/views/{id:guid}", (Guid id) => { lock (s.Gate) return s.Views.RemoveAll(v => v.Id == id) > 0 ? Results.Ok() : Api.Error(404, "چیدمان پیدا نشد."); });

        // Discovery: each relay channel 1..N on 127.0.0.1 is a candidate "host" probed by RTSP DESCRIBE.
        app.MapPost("/api/cameras/scan", (CameraScanRequest req) =>
        {
            var job = new Job();
            var range = $"127.0.0.1:{s.RelayPort}/1-{s.ScanChannels}";
            job.Status = new CameraScanStatus(job.Id, false, 0, s.ScanChannels, [], false, range);
            lock (s.Gate) s.Jobs[job.Id] = job;
            _ = Task.Run(async () =>
            {
                var found = new List<DiscoveredCamera>();
                for (var n = 1; n <= s.ScanChannels && !job.Cancel.IsCancellationRequested; n++)
                {
                    var host = $"127.0.0.1:{s.RelayPort}/{n}";
                    if (await Store.RtspAlive($"rtsp://{host}/main"))
                        found.Add(new DiscoveredCamera(host, Store.Mac(host), "GStreamer", "RTSP test source", "1.22", false, false,
                            [s.RelayPort.ToString()], false, [s.RelayPort.ToString()]));
                    job.Status = new CameraScanStatus(job.Id, false, n, s.ScanChannels, [.. found], false, range);
                    await Task.Delay(150);
                }
                job.Status = (job.Status as CameraScanStatus)! with { Completed = true, Cancelled = job.Cancel.IsCancellationRequested };
            });
            return Results.Json(job.Status);
        });
        app.MapGet("/api/cameras/scan/{id}", (string id) =>
        {
            lock (s.Gate) return s.Jobs.TryGetValue(id, out var j) && j.Status is CameraScanStatus st ? Results.Json(st) : Api.Error(404, "جستجو پیدا نشد.");
        });
        app.MapDelete("/api/cameras/scan/{id}", (string id) =>
        {
            lock (s.Gate)
            {
                if (!s.Jobs.TryGetValue(id, out var j) || j.Status is not CameraScanStatus) return Api.Error(404, "جستجو پیدا نشد.");
                j.Cancel.Cancel();
                return Results.Ok();
            }
        });
        app.MapPost("/api/cameras/scan/preview", async (ScanPreviewRequest req) =>
            req.Host.Contains('/') && await Store.GrabJpegAsync($"rtsp://{req.Host}/live?consumer=preview") is { } jpeg
                ? Results.Bytes(jpeg, "image/jpeg") : Results.NoContent());
        // NVR import: the relay (127.0.0.1:PORT) stands in for a recorder whose inputs are its channels.
        var previews = new Dictionary<Guid, string>();
        async Task<int[]> Inputs(NvrDiscoverRequest r)
        {
            if (r.Host.Trim() != $"127.0.0.1:{s.RelayPort}") return [];
            var found = new List<int>();
            for (var n = 1; n <= s.ScanChannels; n++) if (await Store.RtspAlive($"rtsp://{r.Host.Trim()}/{n}/main")) found.Add(n);
            return [.. found];
        }
        app.MapPost("/api/cameras/nvr/discover", async (NvrDiscoverRequest r) =>
        {
            var inputs = await Inputs(r);
            if (inputs.Length == 0) return Api.Error(404, "دستگاه ضبط دیگری در این نشانی پیدا نشد.");
            var ticket = Guid.NewGuid();
            lock (s.Gate) previews[ticket] = r.Host.Trim();
            return Results.Json(new NvrDiscoverResponse("GStreamer", "RTSP relay", [.. inputs.Select(n => new NvrInput(n, $"Channel {n}"))], ticket.ToString("D")));
        });
        app.MapPost("/api/cameras/nvr/import", async (HttpContext ctx, NvrImportRequest r) =>
        {
            if (!Api.Admin(ctx, s)) return Api.Forbidden();
            var inputs = await Inputs(r.Device);
            if (r.Inputs.Except(inputs).Any()) return Api.Error(400, "ورودی انتخاب‌شده در دستگاه ضبط نیست.");
            lock (s.Gate)
                foreach (var n in r.Inputs)
                {
                    var host = $"{r.Device.Host.Trim()}/{n}";
                    if (s.Cameras.Any(c => c.Host == host)) continue;
                    var ch = Enumerable.Range(1, 1024).First(x => s.Cam(x) is null);
                    s.Cameras.Add(new Cam
                    {
                        Channel = ch, Host = host, Name = $"Channel {n}", Username = r.Device.Username ?? "", Password = r.Device.Password ?? "",
                        RequestedEnabled = r.RequestedEnabled, AudioEnabled = r.AudioEnabled, GroupId = r.GroupId, Storage = r.Storage ?? new(),
                        Recording = r.Recording, Manufacturer = "GStreamer", Model = "RTSP test source"
                    });
                }
            await s.RefreshAsync();
            return Results.Ok();
        });
        app.MapGet("/api/cameras/nvr/previews/{ticket:guid}/{ch:int}", async (Guid ticket, int ch) =>
        {
            string? host;
            lock (s.Gate) host = previews.GetValueOrDefault(ticket);
            return host is not null && await Store.GrabJpegAsync($"rtsp://{host}/{ch}/live?consumer=preview") is { } jpeg
                ? Results.Bytes(jpeg, "image/jpeg") : Api.Error(404, "پیش‌نمایش پیدا نشد.");
        });
    }

    sealed record Brand(string Key, string Name, CatalogModel[] Models);
    static readonly Brand[] Catalog =
    [
        new("gstreamer", "GStreamer", [new("RTSP test source", "1280x720")]),
        new("generic-onvif", "ONVIF (generic)", [new("Profile S camera", "1920x1080"), new("Profile T camera", "2560x1440")]),
    ];
}
