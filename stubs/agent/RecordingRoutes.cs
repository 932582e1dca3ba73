// Stand-in for the device's agent service: storage figures and log, network disks, recording policy, playback days and
// segments (the MP4 files its recorder writes from the relay with ffmpeg), and exports: the export
// module is not licensed, so making a clip is refused and the exports list stays empty.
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
        app.MapGet("/api/storage/choices", () => s.DiskFolders().Where(Store.Prepared).Select(s.RecordingDisk).ToArray());
        // Gaps of more than 5 s between a channel's segments: the recorder was not writing.
        static IEnumerable<(PlaybackSegment Before, PlaybackSegment After)> Gaps(List<PlaybackSegment> segs) =>
            segs.Zip(segs.Skip(1)).Where(p => (p.Second.Start - p.First.End).TotalSeconds > 5);
        static string DiskOf(PlaybackSegment x) => Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(x.File)))!;
        // The storage log: the disk outages the recorder saw and each recording gap with the range it lost, newest first.
        app.MapGet("/api/storage/incidents", (int? page, int? size) =>
        {
            var gaps = Channels().SelectMany(ch => Gaps(s.Segments(ch)).Select(g => new StorageIncident($"gap-{ch}-{g.Before.End.ToUnixTimeSeconds()}",
                s.RecordingDisk(DiskOf(g.Before)), g.Before.End, g.After.Start, "recorder-stopped", [new StorageRange(IdOf(ch), g.Before.End, g.After.Start)], [])));
            StorageIncident[] all;
            lock (s.Gate) all = [.. s.Incidents.Concat(gaps).OrderByDescending(i => i.Start)];
            if (page is null) return Results.Json(all);
            var (at, per) = (Math.Max(1, page.Value), Math.Clamp(size ?? 20, 1, 200));
            return Results.Json(new StorageIncidentPage(all.Length, at, per, [.. all.Skip((at - 1) * per).Take(per)]));
        });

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
            return Gaps([.. s.Segments(channel).Where(x => x.End > from && x.Start < to)])
                .Select(p => new LostStorageRange(IdOf(channel), p.Before.End, p.After.Start, Store.VolumeId(DiskOf(p.Before)), "Folder disk", "recorder-stopped")).ToArray();
        });
        app.MapPost("/api/playback/cloud/prepare", () => Api.Error(409, "اشتراک فضای ابری برای این دستگاه فعال نیست."));

        // Making a clip is behind the export module, which the device does not have, so it has made none.
        app.MapGet("/api/exports", () => Array.Empty<ExportJob>());
        app.MapPost("/api/exports", (ExportRequest req) => Api.Unlicensed("export"));
        app.MapGet("/api/exports/melbelia-recipients", () => Array.Empty<MelbeliaSubscriber>());

        // Network disks: an FTP share is tried for real (log in, list its folder, write and remove a probe file); an SMB
        // share only by whether its host answers on its port (445), as the stand-in mounts no share. Only loopback hosts
        // are dialled. SMB addresses are kept as "host/share/folder", the form the edit form turns back into "\\host\share".
        var shares = new List<NetworkDiskInfo>();
        var saved = new Dictionary<string, NetworkDiskRequest>();
        NetworkDiskInfo Share(NetworkDiskRequest r, string id, NetworkDiskTestResult t) => new(id, r.Name ?? t.Address, t.Address, r.Username ?? "",
            r.Domain ?? "", t.Ok ? "connected" : "disconnected", t.Error, "lo", "uplink", t.ServerAddress, true, t.Paths.FirstOrDefault()?.ConnectMs, null,
            t.TotalBytes, t.FreeBytes, t.Ok ? DateTimeOffset.Now : null, t.Paths, r.Kind ?? "smb", r.FtpMode,
            0, r.PathMode ?? "auto", r.PrimaryAdapter, r.FailoverAdapter, r.MaxLatencyMs ?? 100, r.Failback ?? true);
        // A request from the edit form with no password keeps the stored one.
        NetworkDiskRequest Stored(NetworkDiskRequest r, string? id)
        {
            lock (s.Gate) return r.Password is not { Length: > 0 } && id is not null && saved.TryGetValue(id, out var old) ? r with { Password = old.Password } : r;
        }
        app.MapGet("/api/disks/network", () => { lock (s.Gate) return shares.ToList(); });
        app.MapPost("/api/disks/network/test", async (NetworkDiskRequest r) => await NetworkDisk.TestAsync(Stored(r, r.VolumeId)));
        app.MapPost("/api/disks/network", async (NetworkDiskRequest r) =>
        {
            if (string.IsNullOrWhiteSpace(r.Address)) return Api.Error(400, "نشانی را وارد کنید.");
            var t = await NetworkDisk.TestAsync(r);
            var d = Share(r, "net-" + Guid.NewGuid().ToString("N")[..8], t);
            lock (s.Gate) { shares.Add(d); saved[d.VolumeId] = r; }
            return Results.Json(d);
        });
        app.MapPut("/api/disks/network/{id}", async (string id, NetworkDiskRequest r) =>
        {
            lock (s.Gate)
                if (!saved.ContainsKey(id)) return Api.Error(404, "هارد شبکه پیدا نشد.");
            r = Stored(r, id);
            var d = Share(r, id, await NetworkDisk.TestAsync(r));
            lock (s.Gate)
            {
                var i = shares.FindIndex(x => x.VolumeId == id);
                if (i < 0) return Api.Error(404, "هارد شبکه پیدا نشد.");
                saved[id] = r;
                return Results.Json(shares[i] = d);
            }
        });
        app.MapPost("/api/disks/network/{id}/reconnect", async (string id) =>
        {
            NetworkDiskRequest? r;
            lock (s.Gate) r = saved.GetValueOrDefault(id);
            if (r is null) return Api.Error(404, "هارد شبکه پیدا نشد.");
            var d = Share(r, id, await NetworkDisk.TestAsync(r));
            lock (s.Gate)
            {
                var i = shares.FindIndex(x => x.VolumeId == id);
                return i < 0 ? Api.Error(404, "هارد شبکه پیدا نشد.") : Results.Json(shares[i] = d);
            }
        });
        app.MapDelete("/api/disks/network/{id}", (string id) =>
        {
            lock (s.Gate) return shares.RemoveAll(x => x.VolumeId == id) > 0 && saved.Remove(id) ? Results.Ok() : Api.Error(404, "هارد شبکه پیدا نشد.");
        });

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
}
