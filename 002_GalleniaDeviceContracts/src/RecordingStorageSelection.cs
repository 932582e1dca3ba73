/*
 * Picks a recording volume for a camera among healthy disks, and loads or stores JSON files
 * through typed serializer metadata, returning a default on read failure and writing through a
 * temporary file.
 */
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace Gallenia.Device.Contracts;

public static class RecordingStorageSelection
{
    public static string? Choose(CameraStorageAssignment assignment, IEnumerable<RecordingDisk> disks,
        string? current = null)
    {
        // Two healthy disks with the same VolumeId make ToDictionary throw.
        Dictionary<string, RecordingDisk> healthy = disks.Where(d => d.Healthy)
            .ToDictionary(d => d.VolumeId, StringComparer.Ordinal);

        string? primary = assignment.VolumeId;
        if (primary is not null && healthy.ContainsKey(primary))
            return primary;

        string[]? fallbacks = assignment.FallbackVolumeIds;
        if (fallbacks is not null)
            return fallbacks.FirstOrDefault(healthy.ContainsKey);

        if (current is not null && healthy.ContainsKey(current))
            return current;

        // Example: healthy A (Free 50) and B (Free 80) gives B; ties go to the ordinally smaller
        // VolumeId.
        return healthy.Values
            .OrderByDescending(d => d.Free)
            .ThenBy(d => d.VolumeId, StringComparer.Ordinal)
            .FirstOrDefault()?.VolumeId;
    }
}

public static class StorageFiles
{
    public static T Read<T>(string path, JsonTypeInfo<T> type, T fallback)
    {
        try
        {
            T? value = JsonSerializer.Deserialize(File.ReadAllText(path), type);
            // A null result, or an I/O or JSON error, yields fallback; other exceptions propagate.
            return value ?? fallback;
        }
        catch (Exception ex) when (ex is IOException or JsonException)
        {
            return fallback;
        }
    }

    public static void Write<T>(string path, T value, JsonTypeInfo<T> type)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        string temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
        try
        {
            using (FileStream stream = new(temp, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                JsonSerializer.Serialize(stream, value, type);
                stream.Flush(true);
            }
            // The target is replaced only after the temporary file is fully written and flushed to
            // disk.
            File.Move(temp, path, true);
            CameraDirectoryDurability.Flush(Path.GetDirectoryName(path));
        }
        finally { if (File.Exists(temp)) File.Delete(temp); }
    }
}
