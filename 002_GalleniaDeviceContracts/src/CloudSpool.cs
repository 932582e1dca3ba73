/*
 * Queues recordings for cloud upload as a JSON record plus an MKV copy per id, in a spool on each
 * volume and on the cloud-only volume beside the volumes directory. Enqueue places the MKV before
 * writing the record, and DropOldest deletes records by start time to free space. Both hold the
 * in-process Gate; Enqueue also holds an exclusive lock file under the volumes directory.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// Local queue of recordings awaiting cloud upload. Each entry is an &lt;id&gt;.json record next to
/// its &lt;id&gt;.mkv copy, under .gallenia/cloud-spool on a volume.
/// </summary>
public static class CloudSpool
{
    /// <summary>
    /// Hashing the camera id with the UTC round-trip start gives the same id for the same
    /// recording, so a repeated enqueue finds its earlier files.
    /// </summary>
    public static string Id(Guid camera, DateTimeOffset start) =>
        Convert.ToHexStringLower(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(camera.ToString("N") + ":" + start.ToUniversalTime().ToString("O"))));
    /// <summary>
    /// Trimming first stops a trailing separator from making the parent the volumes directory
    /// itself. "/var/lib/gallenia/volumes/" gives "/var/lib/gallenia/cloud-only".
    /// </summary>
    public static string CloudOnlyVolume(string volumes) => Path.Combine(Path.GetDirectoryName(volumes.TrimEnd('/', '\\'))!, "cloud-only");
    /// <summary>
    /// Spool directories that do not exist are left out.
    /// </summary>
    public static IEnumerable<string> Directories(string volumes) =>
        (Directory.Exists(volumes) ? Directory.EnumerateDirectories(volumes).Select(v => Path.Combine(v, ".gallenia", "cloud-spool")) : Array.Empty<string>())
            .Append(Path.Combine(CloudOnlyVolume(volumes), ".gallenia", "cloud-spool"))
            .Where(Directory.Exists);
    public static int DropOldest(string volumes, long bytes)
    {
        lock (Gate)
        {
            var dropped = 0;
            long freed = 0;
            // Unreadable records are skipped; ordering by Start removes the oldest first.
            var entries = Entries(volumes).Select(path => (Path: path, Entry: TryRead(path))).Where(x => x.Entry is not null).OrderBy(x => x.Entry!.Start).ToArray();
            foreach (var item in entries)
            {
                // A bytes of zero or less drops nothing.
                if (freed >= bytes) break;
                var file = Path.ChangeExtension(item.Path, ".mkv");
                try { freed += File.Exists(file) ? new FileInfo(file).Length : 0; File.Delete(file); File.Delete(item.Path); dropped++; } catch (IOException) { }
            }
            return dropped;
        }
    }
    /// <summary>
    /// Returns null on read or parse errors so one damaged record does not stop a scan.
    /// </summary>
    private static CloudSpoolEntry? TryRead(string path) { try { return System.Text.Json.JsonSerializer.Deserialize<CloudSpoolEntry>(File.ReadAllText(path), AgentJson.Default.CloudSpoolEntry); } catch (Exception ex) when (ex is IOException or System.Text.Json.JsonException) { return null; } }
    public static IEnumerable<string> Entries(string volumes) => Directories(volumes).SelectMany(d => Directory.EnumerateFiles(d, "*.json"));
    /// <summary>
    /// Only MKV copies count toward spool usage.
    /// </summary>
    public static long Bytes(string volumes) => Directories(volumes).SelectMany(d => Directory.EnumerateFiles(d, "*.mkv")).Sum(f => new FileInfo(f).Length);
    static readonly object Gate = new();
    public static bool Enqueue(string volumes, string volume, CloudSpoolEntry entry, long limit) => Enqueue(volumes, volume, entry, limit, false, out _);
    public static bool Enqueue(string volumes, string volume, CloudSpoolEntry entry, long limit, bool move, out string file)
    {
        lock (Gate)
        {
            file = entry.File;
            Directory.CreateDirectory(volumes);
            using var guard = new FileStream(Path.Combine(volumes, ".cloud-spool.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            var directory = Path.Combine(volume, ".gallenia", "cloud-spool");
            Directory.CreateDirectory(directory);
            var item = Path.Combine(directory, entry.Id + ".json");
            var copy = Path.Combine(directory, entry.Id + ".mkv");
            // An existing record means the id is already queued.
            if (File.Exists(item)) { if (File.Exists(copy)) file = copy; return true; }
            // A full-length copy without a record is completed by writing just the record.
            if (File.Exists(copy) && new FileInfo(copy).Length == entry.Bytes)
            {
                StorageFiles.Write(item, entry with { File = copy }, AgentJson.Default.CloudSpoolEntry);
                file = copy;
                return true;
            }
            // With a 10 GiB limit and 9 GiB spooled, a 2 GiB entry is refused because 2 exceeds 1.
            // Copying also needs 256 MiB free beyond the entry.
            if (entry.Bytes > limit - Bytes(volumes) || (!move && VolumeSpace.Free(volume) < entry.Bytes + 256L * 1024 * 1024)) return false;
            var temp = copy + ".tmp";
            try
            {
                if (move)
                {
                    // If the move throws IOException, the recording is copied and the source
                    // deleted instead.
                    try { File.Move(entry.File, copy, true); }
                    catch (IOException) { Copy(entry.File, temp, copy); File.Delete(entry.File); }
                }
                else Copy(entry.File, temp, copy);
                StorageFiles.Write(item, entry with { File = copy }, AgentJson.Default.CloudSpoolEntry);
                file = copy;
                return true;
            }
            finally { File.Delete(temp); }
        }
    }
    static void Copy(string source, string temp, string target)
    {
        using (var input = File.OpenRead(source))
        using (var output = new FileStream(temp, FileMode.Create, FileAccess.Write, FileShare.None, 65536))
        {
            input.CopyTo(output, 65536);
            // Flushing to disk before the rename means the target name only ever holds a complete
            // file.
            output.Flush(true);
        }
        File.Move(temp, target, true);
    }
}
