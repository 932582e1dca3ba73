using System.Security.Cryptography;
using System.Text;

namespace Gallenia.Device.Contracts;

/// <summary>One data disk recorded onto in appliance container mode.</summary>
public sealed record ContainerDisk(string VolumeId, string Name, string MountPath, long QuotaBytes, long ReserveBytes, bool IsDefault);

/// <summary>
/// Appliance (container) build switches, resolved from the environment.
/// </summary>
public static class ContainerMode
{
    /// <summary>Stable identity of the bundled recordings disk: the managed default, and the legacy single-disk volume.</summary>
    public const string VolumeId = "7a71c0de-0000-4000-8000-0000000000a1";

    /// <summary>Blocks features that are unavailable in the container deployment.</summary>
    public static void RequireAppliance()
    {
        if (Enabled) throw new InvalidOperationException("این قابلیت در نسخهٔ کانتینری در دسترس نیست.");
    }

    /// <summary>Appliance deployment.</summary>
    public static bool Enabled => Environment.GetEnvironmentVariable("GALLENIA_CONTAINER") == "1";

    /// <summary>
    /// An empty variable counts as unset.
    /// </summary>
    static string StateDir => Environment.GetEnvironmentVariable("GALLENIA_STATE_DIR") is { Length: > 0 } d ? d : "/var/lib/gallenia";

    /// <summary>Appliance-side volume directory of one disk.</summary>
    public static string VolumeDirectory(string volumeId) => Path.Combine(StateDir, "volumes", volumeId);

    /// <summary>Every data disk in appliance container mode: the operator's attached disks in config order, or only the managed default when none are configured. Cached while the spec is unchanged.</summary>
    public static IReadOnlyList<ContainerDisk> Disks => Load().Disks;
    /// <summary>True when the managed default is the recordings disk (no operator disks).</summary>
    public static bool DefaultIsRecordingDisk => Disks.Any(d => d.IsDefault);
    /// <summary>Appliance-side default recordings directory.</summary>
    public static string DefaultVolumeDirectory => VolumeDirectory(VolumeId);
    /// <summary>Human readable problems with the configured disks (bad path, duplicate, wrong options).</summary>
    public static IReadOnlyList<string> DiskConfigErrors => Load().Errors;

    // Cached per raw spec, state directory and sizes: the combined string doubles as the cache key,
    // parsing runs once per config change.
    static (string Spec, IReadOnlyList<ContainerDisk> Disks, IReadOnlyList<string> Errors)? _disks;
    static (string Spec, IReadOnlyList<ContainerDisk> Disks, IReadOnlyList<string> Errors) Load()
    {
        var spec = Environment.GetEnvironmentVariable("GALLENIA_RECORDING_PATHS") ?? "";
        // The state directory, quota and reserve are part of the key because they shape the
        // default disk. A change to any of them forces a reparse.
        var key = spec + "\n" + StateDir + "\n" + QuotaBytes + "\n" + ReserveBytes;
        if (_disks is { } cached && cached.Spec == key) return cached;
        var disks = ParseDisks(spec, StateDir, QuotaBytes, ReserveBytes, out var errors);
        // The default disk is kept only when no operator disk parsed. Once one does, the list
        // holds the operator disks alone. Errors are kept either way.
        _disks = (key, disks.Count > 1 ? disks.Skip(1).ToList() : disks, errors);
        return _disks.Value;
    }
    /// <summary>Stable volume id of an operator disk, derived from its mount path (hash form).</summary>
    public static string DiskIdFor(string mountPath) => new Guid(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes("gallenia-container-disk:" + mountPath)).AsSpan(0, 16)).ToString();

    /// <summary>Parses GALLENIA_RECORDING_PATHS: disks separated by ; or ,, each mount path optionally followed by | name=X | quota=N | reserve=N (GiB floats). Pure so it tests without the environment: the managed default disk first, then operator disks in order, malformed or colliding entries become readable errors and are skipped.</summary>
    public static IReadOnlyList<ContainerDisk> ParseDisks(string spec, string stateDir, long defaultQuota, long defaultReserve, out List<string> errors)
    {
        errors = [];
        // The default disk goes first so the duplicate check also covers its id.
        var disks = new List<ContainerDisk> { new(VolumeId, "Container volume", Path.Combine(stateDir, "volumes", VolumeId), defaultQuota, defaultReserve, true) };
        // For example, a state directory of "/var/lib/gallenia/" gives "/var/lib/gallenia/volumes/".
        var internalBase = stateDir.Replace('\\', '/').TrimEnd('/') + "/volumes/";
        foreach (var raw in spec.Split([';', ','], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var parts = raw.Split('|', StringSplitOptions.TrimEntries);
            // A bare "/" trims to empty and is rejected below.
            var path = parts[0].TrimEnd('/');
            // Only absolute paths without "." or ".." segments are accepted, so the hashed id
            // matches the path as written.
            if (path.Length == 0 || !path.StartsWith('/') || path.Contains("/../") || path.EndsWith("/..") || path.Contains("/./"))
            {
                errors.Add("مسیر نامعتبر: " + raw);
                continue;
            }
            // This rejects paths inside the internal volumes directory and also its ancestors,
            // such as "/var/lib" or "/var/lib/gallenia/volumes" itself.
            if ((path + "/").StartsWith(internalBase, StringComparison.Ordinal) || internalBase.StartsWith(path + "/", StringComparison.Ordinal))
            {
                errors.Add("مسیر داخل پوشهٔ داخلی برنامه است: " + raw);
                continue;
            }
            // The id depends on the exact string, so the trailing-slash trim makes "/mnt/a/" and
            // "/mnt/a" the same disk.
            var id = DiskIdFor(path);
            if (disks.Any(d => d.VolumeId == id))
            {
                errors.Add("مسیر تکراری: " + raw);
                continue;
            }
            var name = path[(path.LastIndexOf('/') + 1)..];
            long quota = 0, reserve = 0;
            var bad = false;
            foreach (var option in parts.Skip(1))
            {
                var eq = option.IndexOf('=');
                // A missing '=' or an empty key makes the entry invalid.
                if (eq <= 0) { bad = true; break; }
                var key = option[..eq].Trim().ToLowerInvariant();
                var value = option[(eq + 1)..].Trim();
                switch (key)
                {
                    case "name" when value.Length is > 0 and <= 40: name = value; break;
                    // An out-of-range name, or a quota or reserve that is not a number from 0 up
                    // to 1,000,000 GiB, falls to default and invalidates the whole entry. The
                    // upper bound keeps the byte count inside a long.
                    case "quota" or "reserve" when double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var gib) && gib >= 0 && gib < 1_000_000:
                        // The value is truncated to whole bytes, so "1.5" gives 1610612736. Zero
                        // means no limit.
                        if (key == "quota") quota = (long)(gib * 1024 * 1024 * 1024); else reserve = (long)(gib * 1024 * 1024 * 1024);
                        break;
                    default: bad = true; break;
                }
                if (bad) break;
            }
            if (bad)
            {
                errors.Add("گزینهٔ نامعتبر: " + raw);
                continue;
            }
            disks.Add(new(id, name.Length == 0 ? "Disk" : name, path, quota, reserve, false));
        }
        return disks;
    }
    /// <summary>True in container mode when the directory is exactly the volume directory of one of the configured disks.</summary>
    public static bool IsContainerVolume(string directory)
    {
        if (!Enabled) return false;
        var full = Path.GetFullPath(directory).TrimEnd('/');
        // The comparison is ordinal and exact after the trailing slash is trimmed, so
        // subdirectories do not match.
        return Disks.Any(d => string.Equals(Path.GetFullPath(VolumeDirectory(d.VolumeId)).TrimEnd('/'), full, StringComparison.Ordinal));
    }
    /// <summary>The configured data disk whose volume directory contains this path, or null when none does.</summary>
    public static ContainerDisk? DiskFor(string path)
    {
        var full = Path.GetFullPath(path).TrimEnd('/');
        return Disks.FirstOrDefault(d =>
        {
            var vol = Path.GetFullPath(VolumeDirectory(d.VolumeId)).TrimEnd('/');
            // Requiring the "/" separator keeps "/x/ab" from matching a disk at "/x/a".
            return full == vol || full.StartsWith(vol + "/", StringComparison.Ordinal);
        });
    }
    /// <summary>The disk under the path is currently a real mount point, always true for the default disk and for paths outside any disk.</summary>
    public static bool IsMounted(string directory)
    {
        var disk = DiskFor(directory);
        // The default disk lives inside the state directory rather than on its own mount, so it
        // needs no check.
        return disk is null || disk.IsDefault || ContainerMounts.Check(disk.MountPath).mounted;
    }
    /// <summary>The disk under the path is mounted read only. Never true for the default disk or paths outside any disk.</summary>
    public static bool IsReadOnly(string directory)
    {
        var disk = DiskFor(directory);
        return disk is not null && !disk.IsDefault && ContainerMounts.Check(disk.MountPath).readOnly;
    }
    /// <summary>Shared volume soft quota in bytes, 0 when unset or not positive.</summary>
    public static long QuotaBytes => GigaBytes("GALLENIA_RECORDING_QUOTA_GB");
    /// <summary>Shared volume free reserve in bytes, 0 when unset or not positive.</summary>
    public static long ReserveBytes => GigaBytes("GALLENIA_RECORDING_RESERVE_GB");
    /// <summary>
    /// Zero, negative and unparsable values all give 0, which means unset. For example, "2" gives
    /// 2147483648.
    /// </summary>
    static long GigaBytes(string name) => double.TryParse(Environment.GetEnvironmentVariable(name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var gib) && gib > 0 ? (long)(gib * 1024 * 1024 * 1024) : 0;
}

/// <summary>
/// Whether a configured disk path is an actual mount point: some mountinfo line lists it (mount
/// point unescaped), preferring the most specific listing, with its mount options (Docker ro).
/// False off Linux or when mountinfo is unreadable.
/// </summary>
public static class ContainerMounts
{
    /// <summary>Test switch: overrides the real mountinfo check with a fixed (mounted, readOnly) answer, null restores the real check.</summary>
    public static Func<string, (bool mounted, bool readOnly)>? TestOverride { get; set; }

    /// <summary>
    /// When mount lines are passed in, the test override, the development switch and /proc are all
    /// bypassed.
    /// </summary>
    public static (bool mounted, bool readOnly) Check(string path, IEnumerable<string>? mountInfo = null)
    {
        if (mountInfo is null)
        {
            if (TestOverride is { } o) return o(path);
            // Development switch: treats every disk as mounted and writable.
            if (Environment.GetEnvironmentVariable("GALLENIA_RECORDING_ALLOW_UNMOUNTED") == "1") return (true, false);
            if (!OperatingSystem.IsLinux() || !File.Exists("/proc/self/mountinfo")) return (false, false);
            try { mountInfo = File.ReadAllLines("/proc/self/mountinfo"); } catch (IOException) { return (false, false); }
        }
        var trimmed = path.TrimEnd('/');
        var best = "";
        var opts = "";
        foreach (var line in mountInfo)
        {
            // In mountinfo lines, index 4 is the mount point and index 5 its per-mount options.
            var fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length < 6) continue;
            // Only escaped spaces are decoded. The trim turns the root mount into an empty string,
            // which is skipped, so the root filesystem never counts as a mount.
            var mount = fields[4].Replace("\\040", " ", StringComparison.Ordinal).TrimEnd('/');
            if (mount.Length == 0) continue;
            // With ">=", a later line for the same mount point wins, matching a mount stacked on
            // top of an earlier one.
            if ((trimmed == mount || trimmed.StartsWith(mount + "/", StringComparison.Ordinal)) && mount.Length >= best.Length)
            {
                best = mount;
                opts = fields[5];
            }
        }
        // "ro" must be a whole option, not a substring.
        return best.Length == 0 ? (false, false) : (true, opts.Split(',').Contains("ro"));
    }
}

/// <summary>
/// Disk free space and total size for the status display. Outside appliance container mode this is
/// the whole volume, the host's own disk accounting. In appliance container mode the reserve is
/// shaved off free space and total first, then the soft recordings quota caps both free and total,
/// recomputed from actual file usage. Each disk is shaped by its own reserve and quota; paths
/// outside any disk use the global GALLENIA_RECORDING_RESERVE_GB and GALLENIA_RECORDING_QUOTA_GB.
/// </summary>
public static class VolumeSpace
{
    /// <summary>(total bytes the operator may use, free bytes they may use)</summary>
    public static (long total, long free) Get(string path)
    {
        // Example: total 500 GiB and free 100 GiB with a 10 GiB reserve give 490 and 90. A 200 GiB
        // quota with 150 GiB used then gives total 200 and free 50.
        var d = new DriveInfo(Path.GetFullPath(path));
        long total = d.TotalSize, free = d.AvailableFreeSpace;
        if (!ContainerMode.Enabled) return (total, free);
        var disk = ContainerMode.DiskFor(path);
        var reserve = disk?.ReserveBytes ?? ContainerMode.ReserveBytes;
        var quota = disk?.QuotaBytes ?? ContainerMode.QuotaBytes;
        if (reserve > 0)
        {
            free = Math.Max(0, free - reserve);
            total = Math.Max(0, total - reserve);
        }
        if (quota > 0)
        {
            // Usage is measured over the disk's volume directory. A path outside any disk is
            // measured over itself.
            var used = Used(disk is null ? path : ContainerMode.VolumeDirectory(disk.VolumeId));
            total = Math.Min(total, quota);
            free = Math.Min(free, Math.Max(0, quota - used));
        }
        return (total, free);
    }

    public static long Free(string path) => Get(path).free;

    static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Usage> Cache = new(StringComparer.Ordinal);
    static readonly TimeSpan Ttl = TimeSpan.FromSeconds(20);
    sealed class Usage { public long Bytes; public DateTime At = DateTime.MinValue; public readonly object Gate = new(); }
    static string Key(string path) => Path.GetFullPath(path).TrimEnd('/');

    /// <summary>Subtracts a removed file's bytes from the cached usage so free space reflects the removal immediately instead of after the cache expires.</summary>
    public static void NoteRemoved(string path, long bytes)
    {
        var disk = ContainerMode.Enabled ? ContainerMode.DiskFor(path) : null;
        // The key must resolve the same way as in Get, or the adjustment lands on an unused entry.
        // Without a cached entry nothing changes.
        if (Cache.TryGetValue(Key(disk is null ? path : ContainerMode.VolumeDirectory(disk.VolumeId)), out var u)) lock (u.Gate) u.Bytes = Math.Max(0, u.Bytes - bytes);
    }

    static long Used(string path)
    {
        var usage = Cache.GetOrAdd(Key(path), _ => new Usage());
        lock (usage.Gate)
        {
            // Within 20 seconds of the last scan the cached total is returned. The per-path lock
            // keeps concurrent callers from scanning the same tree twice.
            if (DateTime.UtcNow - usage.At < Ttl) return usage.Bytes;
            long bytes = 0;
            try
            {
                foreach (var file in new DirectoryInfo(path).EnumerateFiles("*", new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true })) bytes += file.Length;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
            usage.Bytes = bytes;
            usage.At = DateTime.UtcNow;
            return bytes;
        }
    }
}
