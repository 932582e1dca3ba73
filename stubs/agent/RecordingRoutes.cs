// Stand-in for the device's agent service: storage figures, recording policy, playback days and
// segments (the MP4 files its recorder writes from the relay with ffmpeg), and exports: the export
// module is not licensed, so a new clip is refused (a job's run joins the segments of a range with
// ffmpeg for download or a USB stick, the folders in GALLENIA_STUB_USB; cloud and bot destinations fail).
using Gallenia.Device.Contracts;

namespace Gallenia.Stubs.Agent;

public static class RecordingRoutes
{
    public static void Map(WebApplication app, Store s)
    {
        int[] Channels() { lock (s.Gate) return [.. s.Cameras.Select(c => c.Channel)]; }
        Guid IdOf(int ch) { lock (s.Gate) return s.Cam(ch)?.Id ?? Guid.Empty; }

        app.MapGet("/api/storage", () =>
        {
            var segs = Channels().SelectMany(ch => s.Segments(ch).Select(x => (ch, x))).ToList();
            var volumes = s.DiskFolders().Where(Store.Prepared).Select(f =>
            {
                var d = s.Disk(f);
                var mine = segs.Where(x => x.x.File.StartsWith(f + "/")).ToList();
                return new StorageVolumeInfo(Store.VolumeId(f), f, d.Model, d.SizeBytes, mine.Sum(x => x.x.Bytes), d.FreeBytes,
                    [.. mine.Select(x => x.ch).Distinct().Order()],
                    mine.Count > 0 ? mine.Min(x => x.x.Start) : null, mine.Count > 0 ? mine.Max(x => x.x.End) : null);
            }).ToList();
            // Days left at the rate recorded so far: free space over the bytes all channels write a day.
            var perSecond = segs.GroupBy(x => x.ch).Sum(g => g.Sum(x => (x.x.End - x.x.Start).TotalSeconds) is > 0 and var sec ? g.Sum(x => x.x.Bytes) / sec : 0);
            var bytes = segs.Sum(x => x.x.Bytes);
            var free = volumes.Sum(v => v.Free);
            double? days = perSecond > 0 ? free / (perSecond * 86400) : null;
            return new StorageSummary(volumes, volumes.Sum(v => v.Total), bytes, free, days);
        });
        Api.Document(app, s, "/api/storage/policy", () => s.Policy, echo: false);
        app.MapGet("/api/storage/choices", () => s.DiskFolders().Where(Store.Prepared).Select(f =>
        {
            var d = s.Disk(f);
            return new RecordingDisk(Store.VolumeId(f), d.Model, d.Serial, d.SizeBytes, d.FreeBytes, true) { DeviceSerial = s.Serial };
        }).ToArray());
        app.MapGet("/api/storage/incidents", (int? page, int? size) =>
            page is null ? Results.Json(Array.Empty<StorageIncident>()) : Results.Json(new StorageIncidentPage(0, page.Value, size ?? 20, [])));

        app.MapGet("/api/playback/days", (int channel) =>
            s.Segments(channel).Select(x => DateOnly.FromDateTime(x.Start.ToLocalTime().DateTime)).Distinct().ToArray());
        app.MapGet("/api/playback/segments", (int channel, DateTimeOffset from, DateTimeOffset to) =>
            s.Segments(channel).Where(x => x.End > from && x.Start < to).ToList());
        // Each motion sighting covers the time since the key frame before it (2 s, with slack so sightings in a row join).
        app.MapGet("/api/playback/motion", (int channel, DateTimeOffset from, DateTimeOffset to) =>
        {
            lock (s.Gate)
                return MotionTimeline.Merge(s.MotionSeen.GetValueOrDefault(channel, []).Select(e => new MotionInterval(e.Time.AddSeconds(-2.5), e.Time)), from, to);
        });
        // Gaps inside the recorded span where no segment covers the time.
        app.MapGet("/api/playback/lost", (int channel, DateTimeOffset from, DateTimeOffset to) =>
        {
            var segs = s.Segments(channel).Where(x => x.End > from && x.Start < to).ToList();
            return segs.Zip(segs.Skip(1)).Where(p => (p.Second.Start - p.First.End).TotalSeconds > 5)
                .Select(p => new LostStorageRange(IdOf(channel), p.First.End, p.Second.Start, Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(p.First.File))))!,
                    "Folder disk", "recorder-stopped")).ToArray();
        });
        app.MapPost("/api/playback/cloud/prepare", () => Api.Error(409, "اشتراک فضای ابری برای این دستگاه فعال نیست."));

        app.MapGet("/api/exports", () => { lock (s.Gate) return s.Exports.OrderByDescending(e => e.CreatedAt).ToArray(); });
        // Making a clip is behind the export module, which the device does not have.
        app.MapPost("/api/exports", (ExportRequest req) => Api.Unlicensed("export"));
        app.MapDelete("/api/exports/{id}", (string id) =>
        {
            lock (s.Gate)
            {
                if (s.Exports.RemoveAll(e => e.Id == id) == 0) return Api.Error(404, "خروجی پیدا نشد.");
                File.Delete(Path.Combine(s.ExportDir, id + ".mp4"));
                return Results.Ok();
            }
        });
        app.MapPost("/api/exports/{id}/retry", (string id) =>
        {
            ExportJob? job;
            lock (s.Gate) job = s.Exports.FirstOrDefault(e => e.Id == id);
            if (job is null) return Api.Error(404, "خروجی پیدا نشد.");
            if (job.State is "queued" or "running") return Api.Error(409, "این خروجی در حال ساخت است.");
            Run(s, job);
            return Results.Ok();
        });
        IResult NoCloud(string id) => Api.Error(409, "این خروجی پیوند ابری ندارد.");
        app.MapGet("/api/exports/{id}/cloud-qr", NoCloud);
        app.MapPost("/api/exports/{id}/cloud/revoke", NoCloud);
        app.MapPost("/api/exports/{id}/cloud/regenerate", NoCloud);
        app.MapDelete("/api/exports/{id}/cloud", NoCloud);
        app.MapGet("/api/exports/melbelia-recipients", () => Array.Empty<MelbeliaSubscriber>());
        app.MapGet("/api/web/exports/{id}", (string id) =>
            File.Exists(Path.Combine(s.ExportDir, id + ".mp4")) ? Results.File(Path.Combine(s.ExportDir, id + ".mp4"), "video/mp4", id + ".mp4") : Api.Error(404, "خروجی پیدا نشد."));

        // Network disks: the stand-in mounts no SMB/NFS/FTP share, so a test reports the share
        // unreachable and a saved disk stays disconnected.
        var shares = new List<NetworkDiskInfo>();
        NetworkDiskInfo Share(NetworkDiskRequest r, string id) => new(id, r.Name ?? r.Address, r.Address, r.Username ?? "", r.Domain ?? "", "disconnected",
            "سرور در دسترس نیست.", "lo", "uplink", "127.0.0.1", true, null, null, r.CapacityBytes ?? 0, 0, null, [], r.Kind ?? "smb", r.FtpMode,
            0, r.PathMode ?? "auto", r.PrimaryAdapter, r.FailoverAdapter, r.MaxLatencyMs ?? 100, r.Failback ?? true);
        app.MapGet("/api/disks/network", () => { lock (s.Gate) return shares.ToList(); });
        app.MapPost("/api/disks/network/test", (NetworkDiskRequest r) =>
            new NetworkDiskTestResult(false, "سرور در دسترس نیست.", r.Address, "", [], false, false, 0, 0));
        app.MapPost("/api/disks/network", (NetworkDiskRequest r) =>
        {
            if (string.IsNullOrWhiteSpace(r.Address)) return Api.Error(400, "نشانی را وارد کنید.");
            lock (s.Gate) { var d = Share(r, "net-" + Guid.NewGuid().ToString("N")[..8]); shares.Add(d); return Results.Json(d); }
        });
        app.MapPut("/api/disks/network/{id}", (string id, NetworkDiskRequest r) =>
        {
            lock (s.Gate)
            {
                var i = shares.FindIndex(x => x.VolumeId == id);
                return i < 0 ? Api.Error(404, "هارد شبکه پیدا نشد.") : Results.Json(shares[i] = Share(r, id));
            }
        });
        app.MapPost("/api/disks/network/{id}/reconnect", (string id) =>
        {
            lock (s.Gate) return shares.FirstOrDefault(x => x.VolumeId == id) is { } d ? Results.Json(d with { Error = "سرور در دسترس نیست." }) : Api.Error(404, "هارد شبکه پیدا نشد.");
        });
        app.MapDelete("/api/disks/network/{id}", (string id) => { lock (s.Gate) return shares.RemoveAll(x => x.VolumeId == id) > 0 ? Results.Ok() : Api.Error(404, "هارد شبکه پیدا نشد."); });

        app.MapGet("/api/usb", () =>
        {
            lock (s.Gate)
                return s.UsbSticks().Select(n => (n, d: new DriveInfo(Path.Combine(s.UsbDir, n))))
                    .Select(x => new UsbPartition(x.n, x.n, "vfat", x.d.TotalSize, x.d.AvailableFreeSpace, !s.Ejected.Contains(x.n))).ToArray();
        });
        app.MapPost("/api/usb/{name}/eject", (string name) =>
        {
            lock (s.Gate)
            {
                if (!s.UsbSticks().Contains(name) || !s.Ejected.Add(name)) return Api.Error(404, "فلش پیدا نشد.");
                s.UsbEvents.Add(new UsbEvent(s.UsbEvents.Count + 1, DateTimeOffset.Now, "export", false, name, $"فلش {name} را می‌توانید جدا کنید."));
                return Results.Ok();
            }
        });
        app.MapGet("/api/usb-events", () => { lock (s.Gate) return s.UsbEvents.ToArray(); });
    }

    static ExportDestination Copy(string from, string to, ExportDestination d)
    {
        try { File.Copy(from, to, true); return d with { State = "done", Progress = 100 }; }
        catch (IOException ex) { return d with { State = "failed", Progress = 0, Message = ex.Message }; }
    }

    /// <summary>Joins the range's segments into one MP4 in the state folder, then fills each destination.</summary>
    static void Run(Store s, ExportJob job)
    {
        void Set(ExportJob j) { lock (s.Gate) { var i = s.Exports.FindIndex(e => e.Id == j.Id); if (i >= 0) s.Exports[i] = j; } s.Raise("exports"); }
        _ = Task.Run(async () =>
        {
            job = job with { State = "running", Progress = 5, Message = null };
            Set(job);
            var segs = (job.Channels is { Count: > 0 } chs ? chs : [job.Channel])
                .SelectMany(ch => s.Segments(ch)).Where(x => x.End > job.From && x.Start < job.To).OrderBy(x => x.Start).ToList();
            var output = Path.Combine(s.ExportDir, job.Id + ".mp4");
            var ok = false;
            if (segs.Count > 0)
            {
                var list = Path.Combine(s.ExportDir, job.Id + ".txt");
                File.WriteAllLines(list, segs.Select(x => $"file '{x.File.Replace("'", "'\\''")}'"));
                var offset = Math.Max(0, (job.From - segs[0].Start).TotalSeconds);
                var length = (job.To - job.From).TotalSeconds;
                ok = await Store.FfmpegAsync(["-y", "-v", "error", "-f", "concat", "-safe", "0", "-i", list, "-ss", $"{offset:0.###}",
                    "-t", $"{length:0.###}", "-c", "copy", "-movflags", "+faststart", output], CancellationToken.None);
                File.Delete(list);
            }
            if (!ok)
            {
                Set(job with { State = "failed", Progress = 0, Message = segs.Count == 0 ? "در این بازه فیلمی ضبط نشده است." : "ساخت فایل خروجی ناموفق بود." });
                return;
            }
            var bytes = new FileInfo(output).Length;
            string? Stick(string kind) { lock (s.Gate) return s.UsbSticks().FirstOrDefault(n => !s.Ejected.Contains(n) && (kind == "usb" || kind == "usb:" + n)); }
            var dests = job.Destinations.Select(d => d.Kind.StartsWith("usb") ? Stick(d.Kind) is { } stick
                    ? Copy(output, Path.Combine(s.UsbDir, stick, string.Join("_", $"{job.Title}-{job.Id}.mp4".Split(Path.GetInvalidFileNameChars()))), d)
                    : d with { State = "failed", Progress = 0, Message = "فلش USB وصل نیست." }
                : d.Kind == "cloud" ? d with { State = "failed", Progress = 0, Message = "اشتراک فضای ابری برای این دستگاه فعال نیست." }
                : d.Kind == "download" ? d with { State = "done", Progress = 100, Url = "/api/web/exports/" + job.Id }
                : d with { State = "failed", Progress = 0, Message = "ربات ملبلیا تنظیم نشده است." }).ToList();
            var allOk = dests.All(d => d.State == "done");
            lock (s.Gate) s.Alert("export", s.Cam(job.Channel), $"خروجی {job.Title}");
            Set(job with { State = allOk ? "done" : "failed", Progress = 100, Bytes = bytes, Destinations = dests,
                Message = allOk ? null : dests.First(d => d.State != "done").Message });
        });
    }
}
