namespace Gallenia.Device.Contracts;

public static class GpuUsageReader
{
    /// <summary>The GPU's own units, read from the driver's DRM fdinfo files: rendering+compute draw,
    /// and the video (codec) unit. NULL per device where the driver reports nothing.</summary>
    public readonly record struct GpuTimes(long RenderNs, long VideoNs, long AtMs);

    private static readonly object Gate = new();
    private static Dictionary<string, (long Render, long Video)> _clients = new();
    private static List<string> _files = new();
    /// <summary>
    /// Half of MinValue makes the first call rescan without overflowing the subtraction.
    /// </summary>
    private static long _scannedAt = long.MinValue / 2;
    private static long _render, _video;
    private static bool _any;

    public static GpuUsageReader.GpuTimes? Read()
    {
        if (!OperatingSystem.IsLinux()) return null;
        lock (Gate)
        {
            var now = Environment.TickCount64;
            // Walking /proc every sample is the rover's own footprint here — the process scan is the
            // same path rule on a slower cadence, and the clients re-appear within seconds.
            if (now - _scannedAt > 10_000) { _files = Scan(); _scannedAt = now; }

            var clients = new Dictionary<string, (long Render, long Video)>(StringComparer.Ordinal);
            foreach (var file in _files)
            {
                try
                {
                    // Files found at the last scan may have closed since; such read failures are
                    // skipped.
                    if (ParseFdInfo(File.ReadAllText(file)) is (var id, var render, var video))
                        clients[id] = (render, video);
                }
                catch (Exception ex) when (SystemUsageReader.IsReadFailure(ex)) { }
            }
            // A client still holding the device but no longer printing engine time is idle.
            foreach (var (id, usage) in clients)
                if (_clients.TryGetValue(id, out var before))
                {
                    // Negative deltas are dropped so a reused id or reset counter never lowers the
                    // running totals, which Percent treats as invalid.
                    _render += Math.Max(0, usage.Render - before.Render);
                    _video += Math.Max(0, usage.Video - before.Video);
                }
            // Replacing the map forgets departed clients; a new client's first reading is only a
            // baseline and adds nothing until its next sample.
            _clients = clients;
            // Once any client has been seen, later reads return totals even with no clients, so
            // idle shows as zero rather than as no data.
            if (clients.Count > 0) _any = true;
            return _any ? new GpuUsageReader.GpuTimes(_render, _video, now) : null;
        }
    }

    private static List<string> Scan()
    {
        var drm = new List<string>();
        try
        {
            foreach (var pid in Directory.EnumerateDirectories("/proc"))
            {
                var name = Path.GetFileName(pid);
                // Only numeric /proc entries are processes.
                if (name.Length == 0 || !char.IsAsciiDigit(name[0])) continue;
                try
                {
                    foreach (var fd in Directory.EnumerateFileSystemEntries(Path.Combine(pid, "fd")))
                    {
                        var target = new FileInfo(fd).LinkTarget;
                        if (target is not null && target.StartsWith("/dev/dri/", StringComparison.Ordinal))
                            drm.Add(Path.Combine(pid, "fdinfo", Path.GetFileName(fd)));
                    }
                }
                catch (Exception ex) when (SystemUsageReader.IsReadFailure(ex)) { }
            }
        }
        catch (Exception ex) when (SystemUsageReader.IsReadFailure(ex)) { }
        return drm;
    }

    /// <summary>One client's GPU busy time, keyed by DRM client id plus send-device pdev: counters
    /// are per device file, and ids alone are only per driver instance (two GPUs both count from 1).
    /// Engine names follow the DRM standard: rendering+compute form one rate, video is the codec.</summary>
    public static (string Client, long RenderNs, long VideoNs)? ParseFdInfo(ReadOnlySpan<char> text)
    {
        string? id = null, pdev = null;
        long render = 0, video = 0;
        var any = false;
        foreach (var raw in text.EnumerateLines())
        {
            var colon = raw.IndexOf(':');
            if (colon <= 0 || !raw.StartsWith("drm-", StringComparison.Ordinal)) continue;
            var key = raw[..colon];
            var value = raw[(colon + 1)..].Trim();
            if (key.SequenceEqual("drm-client-id")) id = value.ToString();
            else if (key.SequenceEqual("drm-pdev")) pdev = value.ToString();
            else if (key.StartsWith("drm-engine-", StringComparison.Ordinal)
                     && !key.StartsWith("drm-engine-capacity-", StringComparison.Ordinal))
            {
                var space = value.IndexOf(' ');
                // Values may carry a unit after a space; NumberStyles.None rejects signs and
                // padding.
                if (!long.TryParse(space < 0 ? value : value[..space], System.Globalization.NumberStyles.None,
                        System.Globalization.CultureInfo.InvariantCulture, out var ns)) continue;
                // Only a parsed engine value counts, so an fdinfo with an id but no engine time
                // yields no client.
                any = true;
                var engine = key["drm-engine-".Length..];
                if (engine.SequenceEqual("render") || engine.SequenceEqual("gfx") || engine.SequenceEqual("compute"))
                    render += ns;
                else if (engine.StartsWith("video", StringComparison.Ordinal)
                         || engine.StartsWith("dec", StringComparison.Ordinal)
                         || engine.StartsWith("enc", StringComparison.Ordinal)
                         || engine.StartsWith("vcn", StringComparison.Ordinal)
                         || engine.StartsWith("jpeg", StringComparison.Ordinal))
                    video += ns;
            }
        }
        // A missing pdev concatenates as empty, giving a key of "/" plus the id.
        return any && id is not null ? (pdev + "/" + id, render, video) : null;
    }

    /// <summary>Busy shares from two samples: rendering and video, independently clamped to 0..100.
    /// No rate below 200 ms (two back-to-back samples are noise) and none across a gap this
    /// approximates down to stillness — the per-process rule.</summary>
    public static (double Render, double Video)? Percent(GpuUsageReader.GpuTimes previous, GpuUsageReader.GpuTimes current)
    {
        var dt = current.AtMs - previous.AtMs;
        // Decreasing totals or a window outside 200 ms to 60 s give no rate.
        if (dt < 200 || dt > 60_000 || current.RenderNs < previous.RenderNs || current.VideoNs < previous.VideoNs)
            return null;
        // Milliseconds times 10,000 turns nanoseconds into percent: 250,000,000 ns busy over a 500
        // ms window gives 250e6 / 5e6 = 50.
        double Share(long ns) => Math.Clamp(ns / (dt * 10_000.0), 0, 100);
        return (Share(current.RenderNs - previous.RenderNs), Share(current.VideoNs - previous.VideoNs));
    }
}
