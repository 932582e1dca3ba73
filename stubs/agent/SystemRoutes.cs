// Stand-in for the device's agent service: the system tabs (device info, time, update, network
// from the machine's own interfaces, ports, monitoring, restreaming), alerts, the module-licensed
// reports, alarm arming and analytics (not licensed: refused), device notices, the cloud link
// (registered; the owner account GALLENIA_STUB_CLOUD_ACCOUNT, no plan), phone apps and the Melbelia bot (not configured).
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Gallenia.Device.Contracts;

namespace Gallenia.Stubs.Agent;

public static class SystemRoutes
{
    public static void Map(WebApplication app, Store s)
    {
        var started = DateTimeOffset.Now;
        Cam[] Cams() { lock (s.Gate) return [.. s.Cameras.OrderBy(c => c.Channel)]; }
        double Bps(Cam c) => s.Segments(c.Channel).LastOrDefault() is { } x && (x.End - x.Start).TotalSeconds is > 0 and var sec ? x.Bytes * 8 / sec : 0;

        // Network: the machine's own interfaces as the OS reports them; settings and roles are kept here, never applied.
        var nets = new Dictionary<string, NetworkAdapterSettings>();
        string uplink = "", camera = "";
        static string[] V4(IEnumerable<IPAddress> a) => [.. a.Where(x => x.AddressFamily == AddressFamily.InterNetwork).Select(x => x.ToString())];
        static NetworkInterface[] Nics() => NetworkInterface.GetAllNetworkInterfaces();
        NetworkAdapterDetails Adapter(NetworkInterface n)
        {
            var ip = n.GetIPProperties();
            var v4 = ip.UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).ToArray();
            var (gw, dns) = (V4(ip.GatewayAddresses.Select(g => g.Address)).FirstOrDefault() ?? "", V4(ip.DnsAddresses));
            var os = new NetworkAdapterSettings(false, v4.FirstOrDefault()?.Address.ToString() ?? "", v4.FirstOrDefault()?.IPv4Mask.ToString() ?? "",
                gw, dns.FirstOrDefault() ?? "", dns.ElementAtOrDefault(1) ?? "");
            return new(n.Name, string.Join(":", n.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("x2"))), n.OperationalStatus == OperationalStatus.Up,
                n.Speed / 1_000_000 is > 0 and < 1_000_000 and var mbps ? (int)mbps : null, "", "", [.. v4.Select(a => $"{a.Address}/{a.PrefixLength}")], gw, dns, gw.Length > 0,
                nets.GetValueOrDefault(n.Name) ?? os, "", n.NetworkInterfaceType switch
                {
                    NetworkInterfaceType.Wireless80211 => "wireless", NetworkInterfaceType.Loopback => "loopback", _ => "wired"
                }, n.Name == uplink ? "uplink" : n.Name == camera ? "camera" : "");
        }

        // Device, time, update, power.
        NetworkSettingsResponse Network() => new(s.Hostname, [.. Nics().Select(Adapter)],
            new(Exposure.Discovery, false, false, "discovery is not served by the stand-in"), new(Exposure.Upnp, false, "", [], "no gateway"),
            Pending, uplink, camera, Routes);
        DeviceResources Resources()
        {
            var drive = new DriveInfo(s.StateDir);
            var mem = GC.GetGCMemoryInfo();
            return new((long)(DateTimeOffset.Now - started).TotalSeconds, Environment.ProcessorCount, mem.TotalAvailableMemoryBytes, null, drive.TotalSize, drive.AvailableFreeSpace);
        }
        app.MapGet("/api/system/resources", Resources);
        app.MapGet("/api/system/usage", () =>
        {
            var drive = new DriveInfo(s.StateDir);
            var cpu = File.ReadLines("/proc/stat").First().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(ulong.Parse).ToArray();
            return new SystemUsageSample(cpu.Aggregate(0UL, (a, b) => a + b), cpu[3], Environment.WorkingSet, GC.GetGCMemoryInfo().TotalAvailableMemoryBytes,
                drive.TotalSize - drive.AvailableFreeSpace, drive.TotalSize, true);
        });
        app.MapGet("/api/system/graphics", () => new GraphicsReport("software", "none", false, false, false, false, false, [], [], "No GPU on the stand-in; video is decoded in software."));
        app.MapGet("/api/system/gpu", () => Api.Error(404, "GPU پیدا نشد."));
        string? operationError = null;
        app.MapPost("/api/system/power", (PowerRequest r) => r.Action is "reboot" or "poweroff"
            ? Results.Json(new ApiMessage("دستور پذیرفته شد.")) : Api.Error(400, "دستور ناشناخته."));
        app.MapPost("/api/system/factory-reset", (HttpContext ctx, FactoryResetRequest r) =>
        {
            lock (s.Gate)
            {
                if (Api.UserOf(ctx) is not { Role: "admin" } u || u.Password != r.Password) return Api.Error(403, "رمز مدیر نادرست است.");
                s.Cameras.Clear(); s.Groups.Clear(); s.Views.Clear(); s.Users.Clear(); s.Tokens.Clear(); s.Documents.Clear(); s.RecordingDisks.Clear();
                s.SetupCompleted = false;
                if (r.EraseRecordings) foreach (var f in s.DiskFolders()) { Directory.Delete(f, true); Directory.CreateDirectory(f); }
            }
            _ = s.RefreshAsync();
            return Results.Ok();
        });
        app.MapGet("/api/system/operation", () => operationError is null ? Results.NoContent() : Results.Json(new ApiMessage(operationError)));
        string ntp = "pool.ntp.org", timeMode = "ntp";
        TimeSpan offset = TimeSpan.Zero;
        // Time sync is the host's: in NTP mode the clock is the machine's own, kept by its OS; a manual time is an offset from it.
        SystemTimeStatus Time() => new(TimeZoneInfo.ConvertTime(DateTimeOffset.Now + offset, TimeZoneInfo.TryFindSystemTimeZoneById(s.TimeZone, out var z) ? z : TimeZoneInfo.Utc), s.TimeZone, true, timeMode == "ntp", timeMode == "ntp", ntp, null, offset.TotalSeconds, true);
        app.MapGet("/api/system/time", Time);
        // The info sheet's facts: an install serial made once for the state folder, uptime and clock as text, the live RTSP
        // pattern of the relay, no graphics card, and device settings for an admin.
        var installFile = Path.Combine(s.StateDir, "install-serial");
        if (!File.Exists(installFile)) File.WriteAllText(installFile, "INS-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(5)));
        app.MapGet("/api/device/info", (HttpContext ctx) => new DeviceInfoSnapshot(new SystemInfo(s.Serial, "Gallenia NVR (stand-in)", "1.0.0", s.Hostname, s.TimeZone,
            s.SetupCompleted, InstallSerial: File.ReadAllText(installFile), Uptime: (DateTimeOffset.Now - started).ToString(@"d\.hh\:mm\:ss"),
            Time: Time().Now.ToString("yyyy-MM-dd HH:mm:ss")), Network(), Ports, Resources() with
            {
                LiveRtsp = $"rtsp://127.0.0.1:{s.RelayPort}/<channel>/live|main",
                Features = new(GraphicsCard: false, DeviceSettings: Api.UserOf(ctx) is { Role: "admin" })
            }));
        app.MapPut("/api/system/time", (SystemTimeRequest r) =>
        {
            if (r.Mode == "manual") { if (r.ManualTime is not { } t) return Api.Error(400, "زمان را وارد کنید."); offset = t - DateTimeOffset.Now; }
            else if (r.Mode == "ntp") { offset = TimeSpan.Zero; ntp = string.IsNullOrWhiteSpace(r.NtpServer) ? ntp : r.NtpServer; }
            else return Api.Error(400, "حالت ساعت معتبر نیست.");
            timeMode = r.Mode;
            return Results.Json(Time());
        });
        // The stand-in's release feed holds only the installed version: a check runs and finds it current.
        var update = new SystemUpdateStatus("current", "1.0.0", BuiltInVersion: "1.0.0");
        app.MapGet("/api/system/update", () => update);
        app.MapPost("/api/system/update/check", () =>
        {
            update = update with { Phase = "checking", Error = null };
            _ = Task.Delay(1500).ContinueWith(_ => update = update with { Phase = "current", AvailableVersion = null });
            return Results.Ok();
        });
        app.MapPost("/api/system/update/install", () => update.AvailableVersion is null ? Api.Error(409, "نسخهٔ تازه‌ای برای نصب نیست.") : Results.Ok());

        // Network changes wait for the requester's confirmation.
        app.MapGet("/api/network", () => Nics().Select(Adapter)
            .Select(a => new NetworkInterfaceInfo(a.Name, a.Mac, a.LinkUp, a.SpeedMbps, [.. a.Addresses!.Select(x => x.Split('/')[0])], a.Gateway, a.Settings!.Dhcp)).ToList());
        // A change left unconfirmed past its window is rolled back: the settings stay as they were.
        app.MapGet("/api/network/settings", () =>
        {
            if (Pending is { Phase: "awaiting-confirmation" } p && p.ExpiresAt < DateTimeOffset.Now)
                (Pending, PendingApply) = (p with { Phase = "rolled-back", Message = "تأیید نشد؛ تنظیمات قبلی برگشت." }, null);
            return Network();
        });
        IResult Change(HttpContext ctx, string adapter, string kind, Action apply)
        {
            Pending = new NetworkPendingChange(Guid.NewGuid().ToString("N")[..8], adapter, "awaiting-confirmation", DateTimeOffset.Now.AddSeconds(60), "تغییر را تأیید کنید.",
                Api.UserOf(ctx)?.Name ?? "", kind);
            PendingApply = apply;
            return Results.Json(Pending);
        }
        app.MapPut("/api/network/adapters/{name}", (HttpContext ctx, string name, NetworkAdapterSettings r) =>
            !Nics().Any(n => n.Name == name) ? Api.Error(404, "کارت شبکه پیدا نشد.") : Change(ctx, name, "adapter", () => nets[name] = r));
        app.MapPut("/api/network/hostname", (HttpContext ctx, NetworkHostnameRequest r) =>
            string.IsNullOrWhiteSpace(r.Hostname) ? Api.Error(400, "نام دستگاه را وارد کنید.") : Change(ctx, "", "hostname", () => s.Hostname = r.Hostname));
        app.MapPut("/api/network/roles", (HttpContext ctx, NetworkRolesRequest r) => Change(ctx, "", "roles", () => (uplink, camera) = (r.Uplink ?? "", r.Camera ?? "")));
        app.MapPut("/api/network/routes", (HttpContext ctx, NetworkRoutesRequest r) => Change(ctx, "", "routes", () => Routes = r.Routes ?? []));
        app.MapPost("/api/network/confirm", (NetworkConfirmRequest r) =>
        {
            if (Pending is not { Phase: "awaiting-confirmation" } p || p.Id != r.Id) return Api.Error(404, "تغییری در انتظار تأیید نیست.");
            PendingApply?.Invoke();
            Pending = p with { Phase = "confirmed", Message = "تغییر تأیید و ذخیره شد." };
            return Results.Ok();
        });
        app.MapPut("/api/network/exposure", (NetworkExposureSettings r) => { Exposure = r; return Results.Ok(); });
        app.MapPost("/api/network/adapters/{name}/wifi/scan", (string name) => Api.Error(404, "کارت بی‌سیم پیدا نشد."));
        app.MapPut("/api/network/adapters/{name}/wifi", (string name, NetworkWifiConnectRequest r) => Api.Error(404, "کارت بی‌سیم پیدا نشد."));
        app.MapDelete("/api/network/adapters/{name}/wifi", (string name) => Api.Error(404, "کارت بی‌سیم پیدا نشد."));
        PortChange? portChange = null;
        // The two service ports the settings do not change: the viewer's HTTPS sign-in and its LAN discovery.
        int Env(string name, int fallback) => int.TryParse(Environment.GetEnvironmentVariable(name), out var v) ? v : fallback;
        int tlsPort = Env("GALLENIA_STUB_AGENT_TLS_PORT", 5443), discoveryPort = Env("GALLENIA_STUB_DISCOVERY_PORT", 5354);
        app.MapGet("/api/network/ports", () =>
        {
            if (portChange is { } c && c.ExpiresAt < DateTimeOffset.Now) portChange = null;
            return new PortsResponse(Ports, portChange, Msdp: tlsPort, Mstp: discoveryPort);
        });
        app.MapPut("/api/network/ports", (HttpContext ctx, PortSettings r) =>
        {
            int[] used = [r.Http, r.Https, r.Discovery, r.Rtsp, r.Onvif, r.Vnc];
            if (used.Distinct().Count() != used.Length || used.Any(x => x is < 1 or > 65535)) return Api.Error(400, "پورت‌ها باید یکتا و بین ۱ و ۶۵۵۳۵ باشند.");
            return Results.Json(portChange = new PortChange(Guid.NewGuid().ToString("N")[..8], Api.UserOf(ctx)?.Name ?? "", Ports, r, DateTimeOffset.Now, DateTimeOffset.Now.AddSeconds(60), "awaiting-confirmation"));
        });
        app.MapPost("/api/network/ports/confirm", (NetworkConfirmRequest r) =>
        {
            if (portChange?.Id != r.Id) return Api.Error(404, "تغییری در انتظار تأیید نیست.");
            Ports = portChange.After;
            portChange = null;
            return Results.Ok();
        });

        // Monitoring, from the cameras, their recordings and the disks.
        // Histories: 90 points over the range, each what the recorder wrote in that step (a segment's
        // bytes spread evenly over its span); rates in bits/s as the UI shows them, the hour arrays are today's local hours.
        static (DateTimeOffset At, int Step) Window(string? range) =>
            (DateTimeOffset.Now, (range switch { "1h" => 3600, "24h" => 86400, "7d" => 604800, "30d" => 2592000, _ => 180 }) / 90);
        static double[] Spread(IEnumerable<PlaybackSegment> segs, DateTimeOffset end, int step, int count)
        {
            var b = new double[count];
            var from = end.AddSeconds(-(double)step * count);
            foreach (var x in segs.Where(x => x.End > from && x.Start < end && x.End > x.Start))
                for (var i = Math.Max(0, (int)((x.Start - from).TotalSeconds / step)); i < count && from.AddSeconds((double)i * step) < x.End; i++)
                {
                    var (lo, hi) = (from.AddSeconds((double)i * step), from.AddSeconds((double)(i + 1) * step));
                    b[i] += x.Bytes * Math.Max(0, ((x.End < hi ? x.End : hi) - (x.Start > lo ? x.Start : lo)).TotalSeconds) / (x.End - x.Start).TotalSeconds;
                }
            return b;
        }
        static long[] Hours(IEnumerable<PlaybackSegment> segs) => [.. Spread(segs, new DateTimeOffset(DateTime.Today).AddDays(1), 3600, 24).Select(b => (long)b)];
        static double[] Sum(IEnumerable<double[]> rows) => [.. Enumerable.Range(0, 90).Select(i => rows.Sum(r => r[i]))];
        app.MapGet("/api/monitoring/bandwidth", (string? range) =>
        {
            var (at, step) = Window(range);
            var cams = Cams().Select(c => (c, segs: s.Segments(c.Channel), hours: Hours(s.Segments(c.Channel)))).Select(x => new BandwidthCamera(x.c.Channel,
                x.c.Id, x.c.Name, s.StateOf(x.c), s.Recording(x.c.Channel), Bps(x.c), 0, 15, "h264", 1280, 720,
                [.. Spread(x.segs, at, step, 90).Select(b => b * 8 / step)], new double[90], x.hours.Sum(), 0, x.hours, new long[24])).ToArray();
            var rx = Sum(cams.Select(c => c.InHistory));
            return new BandwidthSnapshot(at, cams.Sum(c => c.InBps), 0, range ?? "live", step, rx, new double[90], cams.Sum(c => c.TodayInBytes), 0,
                rx.Max(), 0, started, cams, []);
        });
        app.MapGet("/api/monitoring/disks", (string? range) =>
        {
            var (at, step) = Window(range);
            var segs = Cams().SelectMany(c => s.Segments(c.Channel)).ToList();
            var disks = s.DiskFolders().Select(f =>
            {
                var (d, mine) = (s.Disk(f), segs.Where(x => x.File.StartsWith(f + "/")).ToList());
                var hours = Hours(mine);
                DiskWriter[] writers = [.. Cams().Where(c => s.Recording(c.Channel) && s.Segments(c.Channel).LastOrDefault()?.File.StartsWith(f + "/") == true)
                    .Select(c => new DiskWriter(c.Channel, c.Name, Bps(c)))];
                return new DiskEntry(Store.VolumeId(f), d.Serial, "folder", d.Role.ToString().ToLowerInvariant(), d.Model, f, "ok", false,
                    d.SizeBytes, mine.Sum(x => x.Bytes), 0, writers.Sum(w => w.Bps), null, null, d.Health?.Percent, d.Health?.Level ?? "unknown", d.Health?.PowerOnHours,
                    new double[90], [.. Spread(mine, at, step, 90).Select(b => b * 8 / step)], 0, hours.Sum(), new long[24], hours, writers);
            }).ToArray();
            var write = Sum(disks.Select(d => d.WriteHistory));
            return new DiskMonitorSnapshot(at, 0, disks.Sum(d => d.WriteBps), range ?? "live", step, new double[90], write,
                0, disks.Sum(d => d.TodayWriteBytes), 0, write.Max(), started, disks);
        });
        // Reports (stream quality, tamper, topology) are licensed modules the device does not have.
        app.Map("/api/reports/{**rest}", (string rest) => Api.Unlicensed(rest.StartsWith("topology") ? "topology" : rest.StartsWith("tamper") ? "tamper" : "netquality"));

        // Restreaming is a licensed module: targets can be kept but not started.
        var targets = new List<StreamTarget>();
        StreamStatus Stopped(StreamTarget t) => new(t.Id, "stopped", null, 0, 0, 0, "none", [], null, null, 0, null);
        app.MapGet("/api/streams", () => new StreamOverview([.. targets.Select(t => t with { Key = "", HasKey = t.Key.Length > 0 })],
            [.. targets.Select(Stopped)], "libx264", false, 4, 0, 4, false));
        app.MapGet("/api/streams/status", () => targets.Select(Stopped).ToArray());
        app.MapGet("/api/streams/history", (int? limit) => Array.Empty<StreamHistoryEntry>());
        app.MapPost("/api/streams", (StreamTarget t) => { t = t with { Id = Guid.NewGuid().ToString("N")[..8] }; targets.Add(t); return t with { Key = "", HasKey = t.Key.Length > 0 }; });
        app.MapPut("/api/streams/{id}", (string id, StreamTarget t) =>
        {
            var i = targets.FindIndex(x => x.Id == id);
            if (i < 0) return Api.Error(404, "مقصد پیدا نشد.");
            targets[i] = t with { Id = id, Key = t.Key is { Length: > 0 } ? t.Key : targets[i].Key };
            return Results.Json(targets[i] with { Key = "", HasKey = targets[i].Key.Length > 0 });
        });
        app.MapDelete("/api/streams/{id}", (string id) => targets.RemoveAll(x => x.Id == id) > 0 ? Results.Ok() : Api.Error(404, "مقصد پیدا نشد."));
        app.MapPost("/api/streams/{id}/start", (string id) => Api.Error(403, "مجوز پخش زنده روی دستگاه نصب نیست."));
        app.MapPost("/api/streams/{id}/stop", (string id) => targets.Select(Stopped).ToArray());
        // A target test checks the settings, then stops at the restreaming licence.
        var tests = new Dictionary<string, StreamTestResult>();
        app.MapPost("/api/streams/test", (StreamTestRequest r) =>
        {
            var id = Guid.NewGuid().ToString("N")[..8];
            var urlOk = Uri.TryCreate(r.Target.ServerUrl, UriKind.Absolute, out var u) && u.Scheme is "rtmp" or "rtmps" or "srt" or "rtsp";
            var problem = urlOk ? new StreamProblem("unlicensed", "license", "مجوز پخش زنده روی دستگاه نصب نیست.", "بستهٔ پخش زنده را نصب کنید.", [])
                : new StreamProblem("bad-url", "settings", "نشانی سرور معتبر نیست.", "نشانی را با rtmp:// یا rtmps:// بنویسید.", []);
            tests[id] = new StreamTestResult(id, true, false,
                [new("settings", "تنظیمات", urlOk ? "ok" : "failed"), new("license", "مجوز", urlOk ? "failed" : "skipped")], problem, 0, 0, problem.Message);
            return new StreamTestStarted(id);
        });
        app.MapGet("/api/streams/test/{id}", (string id) => tests.TryGetValue(id, out var t) ? Results.Json(t) : Api.Error(404, "آزمون پیدا نشد."));
        app.MapGet("/api/relay/status", () => new JsonObject
        {
            ["port"] = s.RelayPort,
            ["paths"] = new JsonArray([.. Cams().Where(s.Streaming).Select(c => JsonValue.Create(s.RelayPath(c)))])
        });
        app.MapGet("/api/walls", () => Api.Error(404, "نمایشگر دیگری وصل نیست."));
        app.MapPost("/api/walls/command", (JsonObject o) => Api.Error(404, "نمایشگر دیگری وصل نیست."));
        app.MapGet("/api/web/live-state", () =>
        {
            var run = (string f) => File.Exists(Path.Combine(s.RunDir, f)) ? JsonNode.Parse(File.ReadAllText(Path.Combine(s.RunDir, f))) : new JsonArray();
            return new JsonObject { ["streams"] = run("streams.json"), ["status"] = run("recorder.json") };
        });

        // Alarms, alerts and motion.
        Api.Document(app, s, "/api/alarms", () => new AlarmSettings { Armed = s.Armed });
        Api.Document(app, s, "/api/alerts", () => new AlertSettings(), echo: false);
        // Arming is behind the alarm module, which the device does not have: it is unavailable and refused.
        app.MapGet("/api/alarms/state", () => new AlarmArmState(s.Armed, false));
        app.MapPost("/api/alarms/arm", (AlarmArmRequest r) => Api.Unlicensed("alarm"));
        app.MapGet("/api/alarms/live", (long? after) => new AlarmLiveFeed(after ?? 0, false, []));
        app.MapGet("/api/alerts/history", () => { lock (s.Gate) return s.Alerts.ToArray(); });
        app.MapPost("/api/alerts/history/ack", (HttpContext ctx, string id) =>
        {
            lock (s.Gate)
            {
                var i = s.Alerts.FindIndex(a => a.Id == id);
                if (i < 0) return Api.Error(404, "هشدار پیدا نشد.");
                s.Alerts[i] = s.Alerts[i] with { State = "acked", AckBy = Api.UserOf(ctx)?.Name ?? "", AckAt = DateTimeOffset.Now };
                return Results.Ok();
            }
        });
        app.MapGet("/api/alerts/history/photo", (string id) => Api.Error(404, "تصویری ثبت نشده است."));
        app.MapGet("/api/motion", () => new MotionSettings([.. Cams().Select(c => c.Motion ?? new MotionCamera(c.Channel) { CameraId = c.Id })]));
        app.MapPut("/api/motion/cameras/{ch:int}", (int ch, MotionCamera m) =>
        {
            lock (s.Gate) return s.Cam(ch) is { } c ? Results.Ok(c.Motion = m with { Channel = ch, CameraId = c.Id }) : Api.Error(404, "دوربین پیدا نشد.");
        });
        app.MapGet("/api/motion/native/{ch:int}", (int ch) => new NativeMotionStatus(ch, "این دوربین رویداد حرکت نمی‌فرستد."));
        // The live overlay is each channel's latest motion box while it is fresh (key frames come every 2 s).
        app.MapGet("/api/motion/overlays", (string? channels) =>
        {
            lock (s.Gate)
                return (channels ?? "").Split(',').Select(x => int.TryParse(x, out var ch) && s.MotionSeen.TryGetValue(ch, out var l) ? l.LastOrDefault() : null)
                    .Where(e => e?.Time > DateTimeOffset.Now.AddSeconds(-3)).ToArray();
        });

        // Analytics is behind a module licence that the device does not have.
        app.MapGet("/api/analytics/status", () => new AnalyticsStatus(false, false, "unlicensed", "مجوز پردازش تصویر نصب نیست.", 0, []));
        app.Map("/api/analytics/{**rest}", () => Api.Error(403, "مجوز پردازش تصویر نصب نیست."));

        // Cloud: the device is registered with the cloud stand-in (CloudRoutes), online while its saved
        // connection setting is on. The cloud knows the account GALLENIA_STUB_CLOUD_ACCOUNT (phone:password:name)
        // and those made by registering; a linked account has no storage plan, so cloud storage and the speed test are refused.
        var cloudUrl = Environment.GetEnvironmentVariable("GALLENIA_CLOUD_URL") ?? "";
        var accounts = new Dictionary<string, (string Password, string Name)>();
        if ((Environment.GetEnvironmentVariable("GALLENIA_STUB_CLOUD_ACCOUNT") ?? "").Split(':', 3) is [var phone, var password, .. var name])
            accounts[phone] = (password, name is [var n] ? n : phone);
        CloudOwner? owner = null;
        var checkin = DateTimeOffset.Now;
        CloudStatus Cloud()
        {
            lock (s.Gate)
            {
                var on = (bool?)s.Documents.GetValueOrDefault("/api/cloud/connection")?["enabled"] ?? true;
                if (on) checkin = DateTimeOffset.Now;
                return new CloudStatus(on, cloudUrl, checkin, null, on, true, owner);
            }
        }
        app.MapGet("/api/cloud", Cloud);
        Api.Document(app, s, "/api/cloud/connection", () => new CloudConnectionSettings(), echo: false);
        app.MapPost("/api/cloud/pairing", () => Api.Error(409, "حساب کاربری ابری به دستگاه وصل نیست."));
        app.MapGet("/api/cloud/pairing/qr.png", () => Api.Error(404, "کد جفت‌سازی ساخته نشده است."));
        app.MapPost("/api/cloud/speed-test", () => Api.Error(409, "اشتراک فضای ابری برای این دستگاه فعال نیست."));
        app.MapPost("/api/cloud/account/login", (CloudAccountLoginRequest r) =>
        {
            if (!Cloud().Online) return Api.Error(409, "ارتباط ابری غیرفعال است.");
            lock (s.Gate)
            {
                if (r.Register && !accounts.TryAdd(r.Phone, (r.Password, r.Name ?? r.Phone))) return Api.Error(409, "این شماره حساب دارد؛ وارد شوید.");
                if (!accounts.TryGetValue(r.Phone, out var a) || a.Password != r.Password) return Api.Error(403, "شماره یا گذرواژهٔ حساب ابری نادرست است.");
                owner = new CloudOwner(a.Name, r.Phone, DateTimeOffset.Now);
            }
            return Results.Json(Cloud());
        });
        app.MapPost("/api/cloud/account/logout", () => { lock (s.Gate) owner = null; return Cloud(); });
        app.MapGet("/api/cloud/queue", () => new CloudQueueStatus(0, 0, 0, "idle", null, "صفی برای بارگذاری نیست."));
        app.MapDelete("/api/cloud/queue/gap", () => new CloudQueueStatus(0, 0, 0, "idle", null, "صفی برای بارگذاری نیست."));
        // Support logs go to the cloud while the cloud connection is on.
        app.MapPost("/api/system/logs/send", () => Cloud().Online ? Results.Ok() : Api.Error(409, "دستگاه به فضای ابری وصل نیست."));
        // Device notices from the state: a camera the relay stopped serving (one notice per outage), a recording disk whose folder is gone.
        app.MapGet("/api/notices", () =>
        {
            lock (s.Gate)
                return s.Cameras.Where(c => c.Active && s.Licensed(c) && c.State == "unreachable").Select(c => new CloudNotice($"camera-{c.Id}-{c.LastSeen?.ToUnixTimeSeconds()}",
                        $"{c.Name} (کانال {c.Channel}) تصویری نمی‌فرستد.", true, c.LastSeen ?? started))
                    .Concat(s.RecordingDisks.Where(d => !Directory.Exists(Path.Combine(s.DisksDir, d))).Select(d => new CloudNotice($"disk-{d}",
                        $"هارد ضبط {d} پیدا نشد؛ روی آن ضبط نمی‌شود.", false, DateTimeOffset.Now))).ToArray();
        });
        app.MapGet("/api/melbelia", () => Api.Error(404, "ربات تنظیم نشده است."));
        app.MapPut("/api/melbelia", (MelbeliaSettings m) => Api.Error(502, "سرور ربات در دسترس نیست."));
        app.MapPost("/api/melbelia/{verb}", (string verb) => Api.Error(409, "ربات تنظیم نشده است."));
        app.MapGet("/api/melbelia-avatars/{chatId}", (string chatId) => Api.Error(404, "تصویر پیدا نشد."));

        // Phone apps (paired at the cloud stand-in, online while seen in the last minute) and device pairing.
        app.MapGet("/api/apps", () =>
        {
            lock (s.Gate) return new ConnectedPhonesResponse([.. s.Apps.Values.Select(a => a with { Online = a.LastSeen > DateTimeOffset.Now.AddMinutes(-1) })], s.Pairing);
        });
        app.MapGet("/api/apps/pairing", () => s.Pairing);
        app.MapGet("/api/apps/{id}/log", (string id, int? limit) =>
        {
            lock (s.Gate)
                return s.Apps.Values.Any(a => a.Id == id) ? Results.Json(s.AppLog.Where(l => l.AppId == id).TakeLast(limit ?? 2000).ToArray()) : Api.Error(404, "برنامه پیدا نشد.");
        });
        app.MapDelete("/api/apps/{id}", (string id) =>
        {
            lock (s.Gate) return s.Apps.Where(a => a.Value.Id == id).ToList() is [var (link, _)] && s.Apps.Remove(link) ? Results.Ok() : Api.Error(404, "برنامه پیدا نشد.");
        });
        app.MapPost("/api/device/info/pairing", () =>
        {
            lock (s.Gate)
            {
                s.PairingToken = Store.NewToken();
                s.Pairing = new PhonePairing("waiting", DateTimeOffset.Now.AddMinutes(10));
                return new CloudPairingResponse(s.Serial, s.PairingToken, s.Pairing.ExpiresAt!.Value, $"gallenia://pair?serial={s.Serial}&token={s.PairingToken}");
            }
        });
        app.MapGet("/api/device/info/pairing/status", () =>
        {
            lock (s.Gate) return s.Pairing is { State: "waiting" } p && p.ExpiresAt < DateTimeOffset.Now ? s.Pairing = new PhonePairing("expired") : s.Pairing;
        });
        app.MapGet("/api/device/info/pairing/qr.png", (HttpContext ctx) =>
            s.PairingToken is not { } token || ctx.Request.Headers["X-Gallenia-Pairing-Token"] != token ? Api.Error(403, "کد جفت‌سازی معتبر نیست.")
                : Results.Bytes(new QRCoder.PngByteQRCode(QRCoder.QRCodeGenerator.GenerateQrCode($"gallenia://pair?serial={s.Serial}&token={token}", QRCoder.QRCodeGenerator.ECCLevel.M)).GetGraphic(8), "image/png"));
        app.MapGet("/api/device/info/temp-code", () =>
        {
            lock (s.Gate)
                return s.TempCode.Active && s.TempCode.ExpiresAt < DateTimeOffset.Now ? s.TempCode = new TempCodeState(false)
                    : s.TempCode with { SecondsLeft = s.TempCode.ExpiresAt is { } e ? (int)Math.Max(0, (e - DateTimeOffset.Now).TotalSeconds) : 0 };
        });
        // A code is registered with the cloud (usable from afar) while the cloud connection is on.
        app.MapPost("/api/device/info/temp-code", () =>
        {
            var on = Cloud().Online;
            lock (s.Gate)
                return s.TempCode = new TempCodeState(true, RandomNumberGenerator.GetInt32(100000, 1000000).ToString(), 300, DateTimeOffset.Now.AddMinutes(5), on, on ? null : "cloud-disabled");
        });
    }

    static NetworkExposureSettings Exposure = new();
    static NetworkPendingChange? Pending;
    static Action? PendingApply;
    static NetworkRoute[] Routes = [];
    static PortSettings Ports = new(Http: 5080, VncEnabled: false);
}
