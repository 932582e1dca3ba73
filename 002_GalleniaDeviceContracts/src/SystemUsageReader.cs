/*
 * Takes one snapshot of host usage counters from Linux proc files and drive information, adds a
 * GPU reading, and returns it as a SystemUsageSample. Read drives this by parsing the aggregate
 * CPU line of /proc/stat and the memory figures of /proc/meminfo, then calling ReadDisk,
 * ReadNetwork and GpuUsageReader. When a source fails with an error that IsReadFailure accepts,
 * that part of the sample is zero or null and the rest still completes. CPU values are cumulative
 * counters, so a percentage needs two successive CpuTimes passed to CalculateCpuPercent.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Gallenia.Device.Contracts;

/// <summary>Liest CPU-, RAM-, Disk- und Netzwerk-Zählerstände.</summary>
public static class SystemUsageReader
{
    public static SystemUsageSample Read()
    {
        // Stays zero when the file cannot be read or the line is rejected, because TryParseCpuStat
        // sets its out value to default before parsing.
        CpuTimes cpu = default;
        try
        {
            using var stream = new StreamReader("/proc/stat");
            // An empty file gives a null line, which becomes an empty span, and the parse then
            // returns false.
            TryParseCpuStat(stream.ReadLine().AsSpan(), out cpu);
        }
        catch (Exception ex) when (IsReadFailure(ex)) { }
        MemoryUsage? memory = null;
        // On failure memory stays null, so both memory fields of the sample are null.
        try { if (TryParseMemInfo(File.ReadAllText("/proc/meminfo").AsSpan(), out var mem)) memory = mem; }
        catch (Exception ex) when (IsReadFailure(ex)) { }
        var (disk, diskRootFallback) = ReadDisk();
        var net = ReadNetwork();
        var gpu = GpuUsageReader.Read();
        return new SystemUsageSample(
            cpu.Total, cpu.Idle,
            memory?.UsedBytes, memory?.TotalBytes,
            disk?.UsedBytes, disk?.TotalBytes, diskRootFallback,
            net.RxBytes, net.TxBytes,
            gpu?.RenderNs, gpu?.VideoNs, gpu?.AtMs ?? 0);
    }

    /// <summary>Rx/Tx-Zählerstände der physischen Links, Summe je Richtung.</summary>
    public static NetworkBytes ReadNetwork()
    {
        // Returns zero counters on non-Linux hosts.
        if (!OperatingSystem.IsLinux()) return default;
        // The lambda returns true for interfaces to drop. In container mode it drops every
        // interface that gets this far. Otherwise it drops bond members (their master has a
        // bonding directory) and interfaces with neither a device nor a bonding directory. So with
        // eth0 enslaved to bond0, only bond0 is counted.
        try { return ParseNetDev(File.ReadAllText("/proc/net/dev").AsSpan(), name => !ContainerMode.Enabled && (Directory.Exists($"/sys/class/net/{name}/master/bonding") || (!Directory.Exists($"/sys/class/net/{name}/device") && !Directory.Exists($"/sys/class/net/{name}/bonding")))); }
        catch (Exception ex) when (IsReadFailure(ex)) { return default; }
    }

    private static readonly string[] VirtualPrefixes = ["docker", "veth", "br-", "virbr", "tun", "tap", "wg", "vnet", "dummy"];

    /// <summary>Trennt das Parsen von /proc/net/dev vom Geräte-Check.</summary>
    public static NetworkBytes ParseNetDev(ReadOnlySpan<char> text, Func<string, bool>? excludeInterface = null)
    {
        long rx = 0, tx = 0;
        foreach (var raw in text.EnumerateLines())
        {
            // The header lines of /proc/net/dev have no colon and are skipped here.
            int colon = raw.IndexOf(':');
            if (colon < 0) continue;
            var name = raw[..colon].Trim().ToString();
            // Names are dropped if they are empty, are loopback, contain a dot or slash, or start
            // with a listed prefix (ordinal, case-sensitive). They are also dropped if the
            // optional filter rejects them.
            if (name.Length == 0 || name == "lo" || name.Contains('.') || name.Contains('/') || VirtualPrefixes.Any(p => name.StartsWith(p, StringComparison.Ordinal)) || excludeInterface?.Invoke(name) == true) continue;
            // Field 0 is received bytes and field 8 is transmitted bytes in the 16-column layout.
            var fields = raw[(colon + 1)..].ToString().Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
            // If either addition would overflow, the whole device is skipped, so rx and tx always
            // come from the same set of interfaces.
            if (fields.Length < 16
                || !long.TryParse(fields[0], NumberStyles.None, CultureInfo.InvariantCulture, out long deviceRx)
                || !long.TryParse(fields[8], NumberStyles.None, CultureInfo.InvariantCulture, out long deviceTx)
                || deviceRx > long.MaxValue - rx
                || deviceTx > long.MaxValue - tx)
                continue;
            rx += deviceRx; tx += deviceTx;
        }
        return new NetworkBytes(rx, tx);
    }

    public readonly record struct NetworkBytes(long RxBytes, long TxBytes);

    /// <summary>Wertet genau diese Fehlerklassen als Sampler-Miss; kein breites `catch`.</summary>
    public static bool IsReadFailure(Exception ex) =>
        ex is IOException or UnauthorizedAccessException or System.Security.SecurityException or ArgumentException or NotSupportedException;

    /// <summary>Aufnahme-Volumes, falls vorhanden; sonst die Root-Disk.</summary>
    public static (MemoryUsage? Disk, bool RootFallback) ReadDisk()
    {
        try
        {
            long recordingUsed = 0, recordingTotal = 0;
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (!IsRecordingMount(drive.Name)) continue;
                try
                {
                    // Each drive is checked on its own, so one unready or failing mount does not
                    // drop the others.
                    if (!drive.IsReady || drive.TotalSize <= 0) continue;
                    recordingTotal += drive.TotalSize;
                    // The clamp keeps used within 0..total; for example, with total 100 and free
                    // 120, used becomes 0.
                    recordingUsed += Math.Clamp(drive.TotalSize - drive.TotalFreeSpace, 0L, drive.TotalSize);
                }
                catch (Exception ex) when (IsReadFailure(ex)) { }
            }
            // Once any recording mount is counted, the root disk is ignored and RootFallback is
            // false.
            if (recordingTotal > 0)
                return (new MemoryUsage(recordingUsed, recordingTotal), false);

            var root = new DriveInfo("/");
            if (root.IsReady && root.TotalSize > 0)
                return (new MemoryUsage(Math.Clamp(root.TotalSize - root.TotalFreeSpace, 0L, root.TotalSize), root.TotalSize), true);
        }
        catch (Exception ex) when (IsReadFailure(ex)) { }
        // Reached when drive enumeration fails or the root disk is unready or has no size.
        return (null, true);
    }

    /// <summary>Direkte Unterordner des Volume-Verzeichnisses gelten als Aufnahme-Mounts.</summary>
    public static bool IsRecordingMount(string name)
    {
        var mount = name.AsSpan().TrimEnd('/');
        const string root = "/var/lib/gallenia/volumes/";
        // "/var/lib/gallenia/volumes/cam1/" counts; the volumes directory itself and "…/cam1/sub" do
        // not.
        return mount.StartsWith(root, StringComparison.Ordinal) && mount.Length > root.Length && !mount[root.Length..].Contains('/');
    }

    public readonly record struct CpuTimes(ulong Total, ulong Idle);

    public readonly record struct MemoryUsage(long UsedBytes, long TotalBytes);

    /// <summary>Erste Zeile der <c>/proc/stat</c>-Form <c>cpu  user nice system idle iowait irq…</c> (Idle = idle + iowait). Leer/kaputt → false, der Caller überspringt.</summary>
    public static bool TryParseCpuStat(ReadOnlySpan<char> text, out CpuTimes result)
    {
        result = default;
        foreach (var raw in text.EnumerateLines())
        {
            var line = raw.Trim();
            // Requiring a space or tab after "cpu" selects the aggregate line and skips per-core
            // lines such as "cpu0".
            if (!(line.StartsWith("cpu ", StringComparison.Ordinal) || line.StartsWith("cpu\t", StringComparison.Ordinal))) continue;
            line = line[3..];
            ulong total = 0, idle = 0;
            int field = 0;
            // At most eight numeric fields are summed; any later ones are ignored.
            while (!(line = line.TrimStart()).IsEmpty && field < 8)
            {
                int end = line.IndexOfAny([' ', '\t']);
                // A single unparsable token or an overflow of total rejects the whole line.
                if (!ulong.TryParse(end < 0 ? line : line[..end], NumberStyles.None, CultureInfo.InvariantCulture, out var value) || ulong.MaxValue - total < value) return false;
                total += value;
                // Fields 3 and 4 are idle and iowait; for example, "cpu 10 0 5 80 5" gives total
                // 100 and idle 85.
                if (field is 3 or 4) idle += value;
                field++;
                line = end < 0 ? default : line[end..];
            }
            // With fewer than four fields the idle value is missing.
            if (field < 4 || total == 0) return false;
            result = new CpuTimes(total, idle);
            return true;
        }
        return false;
    }

    /// <summary>Auslastung zwischen zwei Zählerständen in Prozent; null bei keinem oder negativem Verbrauch.</summary>
    public static double? CalculateCpuPercent(CpuTimes previous, CpuTimes current)
    {
        // Returns null when the total did not advance or idle went backwards. For example,
        // previous (1000, 800) and current (1200, 850) give delta 200 and idle 50, so 75%.
        if (current.Total <= previous.Total || current.Idle < previous.Idle) return null;
        ulong delta = current.Total - previous.Total;
        ulong idle = current.Idle - previous.Idle;
        return idle > delta ? null : 100.0 * (delta - idle) / delta;
    }

    /// <summary>Belegt = <c>MemTotal</c> − <c>MemAvailable</c>; fehlt ein Wert oder ist er unplausibel → false.</summary>
    public static bool TryParseMemInfo(ReadOnlySpan<char> text, out MemoryUsage result)
    {
        result = default;
        // The value -1 marks a key that has not been seen yet.
        long total = -1, available = -1;
        foreach (var line in text.EnumerateLines())
        {
            int colon = line.IndexOf(':');
            if (colon < 0) continue;
            var key = line[..colon].Trim();
            if (!key.SequenceEqual("MemTotal".AsSpan()) && !key.SequenceEqual("MemAvailable".AsSpan())) continue;
            // Werte in Kilobytes mit "kB" am Zeilenende.
            var value = line[(colon + 1)..].Trim();
            // A matched key without the kB suffix fails the whole parse.
            if (!value.EndsWith("kB", StringComparison.Ordinal)) return false;
            // The cap is 2^53−1 kB, and times 1024 that is 2^63−1024, so the byte conversion
            // cannot overflow long.
            if (!long.TryParse(value[..^2].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var kilobytes) || kilobytes > 9_007_199_254_740_991) return false;
            // If a key appears twice, the later value wins.
            if (key.SequenceEqual("MemTotal".AsSpan())) total = kilobytes * 1024; else available = kilobytes * 1024;
        }
        // For example, MemTotal 8000000 kB and MemAvailable 6000000 kB give used 2000000 × 1024
        // bytes.
        if (total <= 0 || available < 0 || available > total) return false;
        result = new MemoryUsage(total - available, total);
        return true;
    }
}
