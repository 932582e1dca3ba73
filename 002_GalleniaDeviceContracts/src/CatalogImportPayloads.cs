/*
 * Checks two import manifests read from JSON bytes: a sequence manifest against a catalog
 * recording ID and database hash, and a package manifest against an expected checksum. Each
 * validator returns true on success, or false with a message in the out error. Checks run in
 * order, and the first failure ends the call. NormalizeSha makes hash comparisons ignore a
 * "sha256:" prefix, outer whitespace and letter case. A JsonException becomes an error result
 * rather than escaping.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public static class CatalogImportPayloads
{
    /// <summary>
    /// Web defaults give camelCase names with case-insensitive matching when reading.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// Returns true only if the manifest parses, matches the recording ID, matches the database
    /// hash when one is given, and has every chunk in order and complete.
    /// </summary>
    public static bool ValidateSequenceManifest(byte[] bytes, string catalogRecordingId, string databaseSha256, out string error)
    {
        error = null;
        try
        {
            var manifest = JsonSerializer.Deserialize<SequenceManifest>(bytes, JsonOptions);
            if (manifest is null)
            {
                error = "manifest.json boş.";
                return false;
            }

            // Compared exactly and ordinally, so case or whitespace differences fail.
            if (manifest.CatalogRecordingId != catalogRecordingId)
            {
                error = "manifest.json kayıt kimliği katalogla eşleşmiyor.";
                return false;
            }

            // A blank manifest hash skips this check entirely; otherwise both sides go through
            // NormalizeSha, so "sha256:ABC" matches "abc".
            if (!string.IsNullOrWhiteSpace(manifest.DatabaseSha256) &&
                !string.Equals(NormalizeSha(manifest.DatabaseSha256), NormalizeSha(databaseSha256), StringComparison.OrdinalIgnoreCase))
            {
                error = "manifest.json veri tabanı imzası eşleşmiyor.";
                return false;
            }

            for (var index = 0; index < manifest.Chunks.Count; index++)
            {
                var chunk = manifest.Chunks[index];
                // Each chunk must carry its own position, so indexes 0, 1, 2 pass, while 0, 2
                // fails at the second chunk.
                if (chunk.Index != index)
                {
                    error = "Bölüm sırası tutarsız.";
                    return false;
                }

                // Rejects a chunk whose end is not after its start, including equal times, or
                // whose path or hash is blank.
                if (chunk.EndUtc <= chunk.StartUtc || string.IsNullOrWhiteSpace(chunk.Path) || string.IsNullOrWhiteSpace(chunk.Sha256))
                {
                    error = "Bölüm bilgileri eksik.";
                    return false;
                }
            }

            return true;
        }
        catch (JsonException ex)
        {
            error = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Checks run in order: format version, package ID, expected checksum present, hash match,
    /// non-empty file list, then each file entry.
    /// </summary>
    public static bool ValidateCatalogPackageManifest(byte[] bytes, string expectedChecksum, out string error)
    {
        error = null;
        try
        {
            var manifest = JsonSerializer.Deserialize<CatalogPackageManifest>(bytes, JsonOptions);
            if (manifest is null)
            {
                error = "package-manifest.json boş.";
                return false;
            }

            // Only format version 1 is accepted.
            if (manifest.PackageFormatVersion != 1)
            {
                error = "Katalog paket sürümü desteklenmiyor.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(manifest.PackageId))
            {
                error = "Katalog paket kimliği eksik.";
                return false;
            }

            // A blank expected checksum fails even when the manifest has a hash.
            if (string.IsNullOrWhiteSpace(expectedChecksum))
            {
                error = "Kataloglanabilir paket sağlama imzası zorunlu.";
                return false;
            }

            if (!string.Equals(NormalizeSha(manifest.PackageSha256), NormalizeSha(expectedChecksum), StringComparison.OrdinalIgnoreCase))
            {
                error = "Katalog paket imzası eşleşmiyor.";
                return false;
            }

            if (manifest.Files.Count == 0)
            {
                error = "Katalog paket dosya listesi boş.";
                return false;
            }

            // Ordinal set, so paths differing only in case count as distinct.
            var seen = new HashSet<string>(StringComparer.Ordinal);
            foreach (var file in manifest.Files)
            {
                // Rejects blank, rooted, ".."-containing or colon-containing paths, negative sizes
                // and blank hashes. It also rejects duplicates after backslashes become slashes
                // and leading slashes are dropped: "a\\b" and "/a/b" both give "a/b" and clash.
                if (string.IsNullOrWhiteSpace(file.RelativePath) ||
                    Path.IsPathRooted(file.RelativePath) ||
                    file.RelativePath.Contains("..", StringComparison.Ordinal) ||
                    file.RelativePath.Contains(':', StringComparison.Ordinal) ||
                    file.SizeBytes < 0 ||
                    string.IsNullOrWhiteSpace(file.Sha256) ||
                    !seen.Add(file.RelativePath.Replace('\\', '/').TrimStart('/')))
                {
                    error = "Katalog paket dosya girdisi geçersiz: " + file.RelativePath;
                    return false;
                }
            }

            return true;
        }
        catch (JsonException ex)
        {
            error = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Null becomes empty, then the value is trimmed and a case-insensitive "sha256:" prefix
    /// removed: " SHA256:ab " gives "ab". Case is left for callers to ignore.
    /// </summary>
    public static string NormalizeSha(string value)
    {
        var trimmed = (value ?? string.Empty).Trim();
        return trimmed.StartsWith("sha256:", StringComparison.OrdinalIgnoreCase)
            ? trimmed[7..]
            : trimmed;
    }
}
