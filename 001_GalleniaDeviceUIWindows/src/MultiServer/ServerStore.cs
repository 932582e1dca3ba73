/*
 * Keeps a list of saved servers in a JSON file under the viewer's data directory, plus one
 * protected password file per server id in a credentials subfolder. Operations that change the
 * list hold one shared lock, read the whole list with Load, edit it in memory and write it back
 * through Save. Save renumbers Order and keeps the stored active id unless a new one is given.
 * When the servers file does not yet exist, Load builds a one-entry list from the last sign-in
 * kept by ViewerStore and saves it. CompleteMigration later clears that entry's migrated flag and
 * removes the old single password.
 */
namespace Gallenia.Device.UI.Windows.MultiServer;

using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

internal static class ServerStore
{
    /// <summary>
    /// A C# lock is reentrant on one thread, so Upsert or SetActive can call Load and Save while
    /// already holding it without deadlocking.
    /// </summary>
    private static readonly object Gate = new();
    /// <summary>
    /// Web defaults write camelCase property names and read them case-insensitively.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true,
    };

    public static string ServersPath => Path.Combine(ViewerStore.Directory, "servers.json");
    private static string CredentialsDirectory =>
        Path.Combine(ViewerStore.Directory, "credentials");
    private static string CredentialPath(string id) =>
        Path.Combine(CredentialsDirectory, id + ".bin");

    public static List<ServerEntry> Load()
    {
        lock (Gate)
        {
            if (File.Exists(ServersPath))
            {
                try
                {
                    FileModel? model = JsonSerializer.Deserialize<FileModel>(
                        File.ReadAllText(ServersPath), Json);
                    // Entries with an empty Id are dropped and the rest are sorted by the Order
                    // that Save wrote; an unreadable or unparsable file gives an empty list.
                    return (model?.Servers ?? [])
                        .Where(s => s.Id.Length > 0)
                        .OrderBy(s => s.Order)
                        .ToList();
                }
                catch (Exception)
                {
                    return [];
                }
            }
            // Migration runs only when the file is absent, not when it is corrupt.
            return Migrate();
        }
    }

    public static string? ReadActive()
    {
        lock (Gate)
        {
            try
            {
                if (!File.Exists(ServersPath))
                {
                    return null;
                }
                JsonNode? node = JsonNode.Parse(File.ReadAllText(ServersPath));
                // Only the "active" field is read; a missing field gives null, and a non-string
                // value throws and is caught as null.
                return node?["active"]?.GetValue<string>();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public static void Save(IEnumerable<ServerEntry> servers, string? active = null)
    {
        lock (Gate)
        {
            List<ServerEntry> list = servers.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                // Order follows position in the given sequence, so a caller reorders servers by
                // passing them in the new order.
                list[i].Order = i;
            }
            // A null active keeps whatever id is already stored, so Save alone cannot clear it.
            active ??= ReadActive();
            string text = JsonSerializer.Serialize(new FileModel(1, active, list), Json);
            WriteAtomic(ServersPath, text);
        }
    }

    public static ServerEntry Upsert(
        string method, string address, string serial, string username, bool remember,
        string? name = null)
    {
        lock (Gate)
        {
            List<ServerEntry> servers = Load();
            ServerEntry? entry =
                serial.Length > 0
                    ? servers.FirstOrDefault(s =>
                        string.Equals(s.Serial, serial, StringComparison.OrdinalIgnoreCase))
                    : null;
            entry ??=
                address.Length > 0
                    ? servers.FirstOrDefault(s =>
                        string.Equals(s.Address, address, StringComparison.OrdinalIgnoreCase) &&
                        (s.Serial.Length == 0 || serial.Length == 0 ||
                            string.Equals(s.Serial, serial, StringComparison.OrdinalIgnoreCase)))
                    : null;
            if (entry is null)
            {
                HashSet<int> used = servers.Select(s => s.Color).ToHashSet();
                // The color is the lowest of 0–5 not yet used; with all six taken it falls back to
                // count mod 6, so 8 existing servers give color 2.
                entry = new ServerEntry
                {
                    Color = Enumerable.Range(0, 6)
                        .FirstOrDefault(c => !used.Contains(c), servers.Count % 6),
                };
                servers.Add(entry);
            }
            // "serial" and "network" are kept, "code" becomes "serial", and any other method
            // becomes "ip".
            entry.Method = method is "serial" or "network" ? method :
                method == "code" ? "serial" : "ip";
            // Empty address or serial never overwrite stored values, while username and remember
            // are always replaced.
            if (address.Length > 0)
            {
                entry.Address = address;
            }
            if (serial.Length > 0)
            {
                entry.Serial = serial;
            }
            entry.Username = username;
            entry.Remember = remember;
            if (!string.IsNullOrWhiteSpace(name))
            {
                entry.Name = name.Trim();
            }
            Save(servers);
            return entry;
        }
    }

    public static void SetActive(string id)
    {
        lock (Gate)
        {
            Save(Load(), id);
        }
    }

    public static void Update(ServerEntry changed)
    {
        lock (Gate)
        {
            List<ServerEntry> servers = Load();
            int index = servers.FindIndex(s => s.Id == changed.Id);
            if (index < 0)
            {
                return;
            }
            // The whole entry is replaced; its Order is then reset from its position by Save.
            servers[index] = changed;
            Save(servers);
        }
    }

    public static void Remove(string id)
    {
        lock (Gate)
        {
            List<ServerEntry> servers = Load();
            if (servers.RemoveAll(s => s.Id == id) > 0)
            {
                Save(servers);
            }
            // The password file is removed even when no entry had this id.
            DeletePassword(id);
        }
    }

    public static void SavePassword(string id, string password)
    {
        try
        {
            // Protection runs outside the lock; if protecting or writing fails, any existing file
            // for this id is deleted so no stale password remains.
            byte[] wrapped = ViewerStore.ProtectFor(id, password);
            lock (Gate)
            {
                Directory.CreateDirectory(CredentialsDirectory);
                File.WriteAllBytes(CredentialPath(id), wrapped);
            }
        }
        catch (Exception)
        {
            DeletePassword(id);
        }
    }

    public static string? ReadPassword(string id)
    {
        lock (Gate)
        {
            try
            {
                return File.Exists(CredentialPath(id))
                    ? ViewerStore.UnprotectFor(id, File.ReadAllBytes(CredentialPath(id)))
                    : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public static void DeletePassword(string id)
    {
        lock (Gate)
        {
            try
            {
                if (File.Exists(CredentialPath(id)))
                {
                    File.Delete(CredentialPath(id));
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public static void ForgetAllPasswords()
    {
        lock (Gate)
        {
            List<ServerEntry> servers = Load();
            foreach (ServerEntry entry in servers)
            {
                DeletePassword(entry.Id);
                entry.Remember = false;
            }
            Save(servers);
            // Also removes the single password kept by ViewerStore from before multiple servers.
            ViewerStore.DeletePassword();
        }
    }

    private static List<ServerEntry> Migrate()
    {
        ViewerStore.LastSignIn last = ViewerStore.ReadLastSignIn();
        // No previous server address and no serial means there is nothing to migrate.
        if (last.Server.Length == 0 && last.Serial.Length == 0)
        {
            return [];
        }
        var entry = new ServerEntry
        {
            Method = last.Method,
            Address = last.Server,
            Serial = last.Serial,
            Username = last.Username,
            Remember = last.Remember,
            Color = 0,
            Migrated = true,
        };
        var list = new List<ServerEntry> { entry };
        try
        {
            if (last.Remember)
            {
                string? secret = ViewerStore.ReadPassword();
                if (secret is not null)
                {
                    // The password is stored under the new entry's Id, the same id that is saved
                    // as active below.
                    SavePassword(entry.Id, secret);
                }
            }
            // Failures are swallowed, so the list is returned even if nothing was written;
            // Migrated stays true so the old password survives until CompleteMigration.
            Save(list, entry.Id);
        }
        catch (Exception)
        {
        }
        return list;
    }

    public static void CompleteMigration(ServerEntry entry)
    {
        if (!entry.Migrated)
        {
            return;
        }
        // Update writes only if the id is still stored, but the old ViewerStore password is
        // deleted either way.
        entry.Migrated = false;
        Update(entry);
        ViewerStore.DeletePassword();
    }

    private static void WriteAtomic(string path, string text)
    {
        try
        {
            Directory.CreateDirectory(ViewerStore.Directory);
            string temp = path + ".tmp";
            File.WriteAllText(temp, text);
            // Writing a .tmp sibling and moving it over the target means readers see either the
            // old or the complete new file; errors are swallowed, so Save reports no failure.
            File.Move(temp, path, overwrite: true);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Shape of servers.json: a version number, the active server id and the server entries.
    /// </summary>
    private sealed record FileModel(
        [property: JsonPropertyName("version")] int Version,
        [property: JsonPropertyName("active")] string? Active,
        [property: JsonPropertyName("servers")] List<ServerEntry> Servers);
}
