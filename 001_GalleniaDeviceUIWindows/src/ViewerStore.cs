/*
 * Keeps viewer state in one per-user folder, all of it in this process. settings.json holds the
 * last sign-in, device addresses, the install id, preferences and protected link tokens.
 * known-servers.json holds certificate pins, and credential.bin holds the protected password.
 * Every settings and pin update reads the whole JSON object, changes its own keys and writes the
 * whole object back under Gate, so members sharing a file don't drop each other's keys. Secrets
 * pass through the nested Dpapi class, which uses Windows DPAPI on Windows and elsewhere AES-GCM
 * under a key file. File errors either give an empty result or are swallowed.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// Per-Windows-user persistence: the last sign-in and a stored password.
/// Files live beside the roaming profile. Credentials use DPAPI, which binds
/// them to the signed-in Windows account.
/// </summary>
internal static class ViewerStore
{
    /// <summary>
    /// A lock only orders threads within this process; another viewer process writing the same
    /// files is not held back by it.
    /// </summary>
    private static readonly object Gate = new();
    /// <summary>
    /// Fixed entropy for the password and link tokens. Blobs made by ProtectFor use a different,
    /// per-server entropy, so the two kinds cannot be opened in place of each other.
    /// </summary>
    private static readonly byte[] Entropy =
        System.Text.Encoding.UTF8.GetBytes("Gallenia Viewer remembered sign-in v1");

    /// <summary>
    /// Evaluated once when the type initializes, so changing the environment variable later in the
    /// process has no effect.
    /// </summary>
    public static string Directory { get; } = ResolveDirectory();

    private static string ResolveDirectory()
    {
        // A non-empty GALLENIA_VIEWER_DATA replaces the whole folder; an unset or empty value falls
        // back to roaming AppData under GalleniaViewer.
        var overridden = Environment.GetEnvironmentVariable("GALLENIA_VIEWER_DATA");
        return string.IsNullOrEmpty(overridden)
            ? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "GalleniaViewer")
            : overridden;
    }

    /// <summary>
    /// Paths are rebuilt from Directory on each access; settings.json is shared by most members
    /// below.
    /// </summary>
    private static string SettingsPath => Path.Combine(Directory, "settings.json");
    private static string CredentialPath => Path.Combine(Directory, "credential.bin");
    private static string KnownServersPath => Path.Combine(Directory, "known-servers.json");

    /// <summary>
    /// A missing file, malformed JSON, or valid JSON whose top level is not an object (for example
    /// an array) all give an empty object. A caller that then saves writes a file containing only
    /// its own keys.
    /// </summary>
    private static JsonObject Read(string path)
    {
        try
        {
            if (!File.Exists(path)) return new JsonObject();
            return JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject();
        }
        catch (Exception)
        {
            // Unreadable preference data must not stop the app from starting.
            return new JsonObject();
        }
    }

    /// <summary>
    /// Writing to path.tmp and then renaming it over the target means an interrupted write leaves
    /// the previous file whole rather than truncated. Errors are swallowed, so callers cannot tell
    /// that a save was lost.
    /// </summary>
    private static void Write(string path, JsonObject value)
    {
        try
        {
            // Written in full because inside this class the name Directory refers to the string
            // property, not System.IO.Directory.
            System.IO.Directory.CreateDirectory(ViewerStore.Directory);
            var temporary = path + ".tmp";
            File.WriteAllText(temporary, value.ToJsonString(
                new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temporary, path, overwrite: true);
        }
        catch (Exception)
        {
            // Preferences are a convenience; never block access to a device.
        }
    }

    /// <summary>The sign-in method remembered from the last successful use.</summary>
    public sealed record LastSignIn(
        string Server,
        string Username,
        bool Remember,
        string Method = "ip",
        string Serial = "");

    /// <summary>
    /// Missing values become "" or false. The method is normalised: only "serial" and "network"
    /// survive, so a missing entry or any other value, such as "usb", reads back as "ip".
    /// </summary>
    public static LastSignIn ReadLastSignIn()
    {
        lock (Gate)
        {
            var root = Read(SettingsPath);
            var method = root["method"]?.GetValue<string>();
            return new LastSignIn(
                root["server"]?.GetValue<string>() ?? "",
                root["username"]?.GetValue<string>() ?? "",
                root["remember"]?.GetValue<bool>() ?? false,
                method is "serial" or "network" ? root["method"]!.GetValue<string>() : "ip",
                root["serial"]?.GetValue<string>() ?? "");
        }
    }

    public static void SaveLastSignIn(
        string server, string username, bool remember, string method, string serial)
    {
        lock (Gate)
        {
            // Reading first keeps devices, links, preferences and installId intact. The method is
            // stored exactly as given and is only normalised on read.
            var root = Read(SettingsPath);
            root["server"] = server;
            root["username"] = username;
            root["remember"] = remember;
            root["method"] = method;
            root["serial"] = serial;
            Write(SettingsPath, root);
        }
    }

    /// <summary>A device address remembered under its serial number.</summary>
    public sealed record DeviceProfile(string Serial, string Address);

    /// <summary>Stores an address under its serial number so it can be reused later.</summary>
    public static void SaveDevice(DeviceProfile device)
    {
        lock (Gate)
        {
            var root = Read(SettingsPath);
            var devices = root["devices"] as JsonObject;
            // Creates the devices map when it is absent or is not an object. Saving the same
            // serial again replaces both its address and its timestamp.
            if (devices is null) root["devices"] = devices = new JsonObject();
            // "seen" is a round-trip ISO 8601 UTC string; ReadDevice reads only the address.
            devices[device.Serial] = new JsonObject
            {
                ["address"] = device.Address,
                ["seen"] = DateTimeOffset.UtcNow.ToString("O"),
            };
            Write(SettingsPath, root);
        }
    }

    /// <summary>A stable identifier for this installation, created on first use.</summary>
    public static string InstallId()
    {
        lock (Gate)
        {
            var root = Read(SettingsPath);
            var id = root["installId"]?.GetValue<string>();
            // Any stored string of at least 16 characters is kept as is. Otherwise a new id is
            // made: "pv-" plus 32 lowercase hex digits from 16 random bytes, 35 characters in all.
            // If Write fails, that id is not kept, and the next call makes another.
            if (id is { Length: >= 16 }) return id;
            id = "pv-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            root["installId"] = id;
            Write(SettingsPath, root);
            return id;
        }
    }

    /// <summary>Stores a device link token, protected for the signed-in account.</summary>
    public static void SaveLink(string serial, string token)
    {
        lock (Gate)
        {
            var root = Read(SettingsPath);
            var links = root["links"] as JsonObject;
            if (links is null) root["links"] = links = new JsonObject();
            // The UTF-8 copy of the token is cleared in the finally once protection has run,
            // whether or not it succeeded.
            var bytes = System.Text.Encoding.UTF8.GetBytes(token);
            try
            {
                // Stored as Base64 of the protected blob under the serial. On failure the early
                // return skips Write, so any link saved earlier for this serial stays on disk.
                links[serial] = Convert.ToBase64String(Dpapi.Protect(bytes, Entropy));
            }
            catch (Exception)
            {
                // Never store the token in plain text when protection fails.
                return;
            }
            finally
            {
                Array.Clear(bytes);
            }
            Write(SettingsPath, root);
        }
    }

    public static string? ReadLink(string serial)
    {
        lock (Gate)
        {
            try
            {
                // A missing entry, bad Base64, a blob from another account or profile, or one
                // changed on disk all end as null through the catch.
                var stored = Read(SettingsPath)["links"]?[serial]?.GetValue<string>();
                if (string.IsNullOrEmpty(stored)) return null;
                var plain = Dpapi.Unprotect(Convert.FromBase64String(stored), Entropy);
                try
                {
                    // Only the decrypted byte array is cleared; the returned string stays in
                    // memory as an ordinary string.
                    return System.Text.Encoding.UTF8.GetString(plain);
                }
                finally
                {
                    Array.Clear(plain);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public static void DeleteLink(string serial)
    {
        lock (Gate)
        {
            var root = Read(SettingsPath);
            // The file is rewritten only when an entry for the serial was actually removed.
            if (root["links"] is JsonObject links && links.Remove(serial))
                Write(SettingsPath, root);
        }
    }

    /// <summary>A address previously remembered for a serial number.</summary>
    public static DeviceProfile? ReadDevice(string serial)
    {
        lock (Gate)
        {
            // Each ?. step gives null when a level is missing, so an unknown serial or an entry
            // without an address reads as null.
            var address = Read(SettingsPath)["devices"]?[serial]?["address"]?.GetValue<string>();
            return string.IsNullOrEmpty(address) ? null : new DeviceProfile(serial, address!);
        }
    }

    /// <summary>A viewer-level preference value.</summary>
    public static string? ReadPreference(string name)
    {
        // Preferences are kept only as strings under the "preferences" object; an unknown name
        // gives null.
        lock (Gate) return Read(SettingsPath)["preferences"]?[name]?.GetValue<string>();
    }

    public static void WritePreference(string name, string value)
    {
        lock (Gate)
        {
            var document = Read(SettingsPath);
            var preferences = document["preferences"] as JsonObject;
            if (preferences is null) document["preferences"] = preferences = new JsonObject();
            preferences[name] = value;
            Write(SettingsPath, document);
        }
    }

    /// <summary>
    /// The password goes to its own file rather than settings.json, and nothing in settings records
    /// whether one is saved.
    /// </summary>
    public static void SavePassword(string password)
    {
        var data = System.Text.Encoding.UTF8.GetBytes(password);
        try
        {
            // Protection runs before Gate is taken; only the file write is done under the lock.
            var encrypted = Dpapi.Protect(data, Entropy);
            lock (Gate)
            {
                System.IO.Directory.CreateDirectory(ViewerStore.Directory);
                File.WriteAllBytes(CredentialPath, encrypted);
            }
        }
        catch (Exception)
        {
            // Never store the password in plain text when protection fails.
            DeletePassword();
        }
        finally
        {
            Array.Clear(data);
        }
    }

    public static string? ReadPassword()
    {
        lock (Gate)
        {
            try
            {
                if (!File.Exists(CredentialPath)) return null;
                // The whole file is the protected blob; unlike the JSON files, it has no framing.
                var plain = Dpapi.Unprotect(File.ReadAllBytes(CredentialPath), Entropy);
                try
                {
                    return System.Text.Encoding.UTF8.GetString(plain);
                }
                finally
                {
                    Array.Clear(plain);
                }
            }
            catch (Exception)
            {
                // Corrupt or account-mismatched data simply means "not saved".
                return null;
            }
        }
    }

    public static void DeletePassword()
    {
        lock (Gate)
        {
            try
            {
                if (File.Exists(CredentialPath)) File.Delete(CredentialPath);
            }
            catch (Exception)
            {
                // Removing a convenience credential must not interrupt sign-in UI.
            }
        }
    }

    /// <summary>
    /// Protects a secret for one server. Another signed-in account or a copied
    /// profile folder cannot decrypt it, and the server entropy rejects a blob
    /// moved to a different server.
    /// </summary>
    internal static byte[] ProtectFor(string serverId, string secret)
    {
        // The caller keeps the returned blob; this method stores nothing.
        var bytes = System.Text.Encoding.UTF8.GetBytes(secret);
        try
        {
            return Dpapi.Protect(bytes, ServerEntropy(serverId));
        }
        finally
        {
            Array.Clear(bytes);
        }
    }

    internal static string? UnprotectFor(string serverId, byte[] blob)
    {
        try
        {
            // Returns null on any failure, including a blob protected for a different serverId.
            var bytes = Dpapi.Unprotect(blob, ServerEntropy(serverId));
            try
            {
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
            finally
            {
                Array.Clear(bytes);
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The server id is appended to a fixed prefix, so server "a1" gives "Gallenia Viewer
    /// remembered sign-in v2|a1"; any difference in the id makes unprotect fail.
    /// </summary>
    private static byte[] ServerEntropy(string serverId) =>
        System.Text.Encoding.UTF8.GetBytes(
            "Gallenia Viewer remembered sign-in v2|" + serverId);

    /// <summary>
    /// A device's certificate fingerprint, remembered per server (trust on first
    /// use). Stored without account binding.
    /// </summary>
    public static string? ReadPin(string server)
    {
        lock (Gate)
        {
            // Pins are plain strings keyed by the server text exactly as passed, with no
            // encryption and no account binding.
            return Read(KnownServersPath)[server]?.GetValue<string>();
        }
    }

    public static void SavePin(string server, string pin)
    {
        lock (Gate)
        {
            var root = Read(KnownServersPath);
            // Overwrites any existing pin without comparison; deciding whether a changed
            // fingerprint is acceptable is left to the caller.
            root[server] = pin;
            Write(KnownServersPath, root);
        }
    }

    /// <summary>
    /// Chooses the platform on each call. A blob made by one path cannot be opened by the other, so
    /// stored secrets do not move between platforms.
    /// </summary>
    private static class Dpapi
    {
        /// <summary>
        /// Mirrors the native DATA_BLOB layout: a 32-bit length followed by a pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DataBlob
        {
            public int Size;
            public nint Data;
        }

        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CryptProtectData(
            ref DataBlob data,
            string? description,
            ref DataBlob entropy,
            nint reserved,
            nint prompt,
            int flags,
            out DataBlob output);

        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CryptUnprotectData(
            ref DataBlob data,
            nint description,
            ref DataBlob entropy,
            nint reserved,
            nint prompt,
            int flags,
            out DataBlob output);

        [DllImport("kernel32.dll")]
        private static extern nint LocalFree(nint memory);

        /// <summary>CRYPTPROTECT_UI_FORBIDDEN: never show a Windows dialog.</summary>
        private const int UiForbidden = 0x1;

        public static byte[] Protect(byte[] plain, byte[] entropy)
        {
            return OperatingSystem.IsWindows() ? Run(plain, entropy, protect: true) : KeyFile.Seal(plain, entropy);
        }

        public static byte[] Unprotect(byte[] cipher, byte[] entropy)
        {
            return OperatingSystem.IsWindows() ? Run(cipher, entropy, protect: false) : KeyFile.Open(cipher, entropy);
        }

        /// <summary>
        /// Where there is no DPAPI: AES-GCM under a random key kept in a file only this user can read, in the
        /// viewer's data folder. The entropy is the associated data, so a blob moved to another server fails.
        /// </summary>
        private static class KeyFile
        {
            /// <summary>
            /// The key is read from disk on every call, with no caching. FileMode.CreateNew means a
            /// file appearing between the Exists check and the open makes this throw rather than
            /// overwrite the existing key, and UnixCreateMode limits the new file to the owner's
            /// read and write.
            /// </summary>
            private static byte[] Key()
            {
                var path = Path.Combine(ViewerStore.Directory, "viewer.key");
                if (File.Exists(path)) return File.ReadAllBytes(path);
                System.IO.Directory.CreateDirectory(ViewerStore.Directory);
                var key = RandomNumberGenerator.GetBytes(32);
                using (var file = new FileStream(path, new FileStreamOptions { Mode = FileMode.CreateNew, Access = FileAccess.Write, UnixCreateMode = UnixFileMode.UserRead | UnixFileMode.UserWrite }))
                    file.Write(key);
                return key;
            }

            public static byte[] Seal(byte[] plain, byte[] entropy)
            {
                // Layout is a 12-byte nonce, a 16-byte tag, then ciphertext the same length as the
                // plaintext. For example, a 10-byte secret becomes a 38-byte blob. A fresh random
                // nonce is drawn for each seal.
                var sealedBlob = new byte[12 + 16 + plain.Length];
                RandomNumberGenerator.Fill(sealedBlob.AsSpan(0, 12));
                using var aes = new AesGcm(Key(), 16);
                aes.Encrypt(sealedBlob.AsSpan(0, 12), plain, sealedBlob.AsSpan(28), sealedBlob.AsSpan(12, 16), entropy);
                return sealedBlob;
            }

            public static byte[] Open(byte[] blob, byte[] entropy)
            {
                // A blob shorter than 28 bytes gives a negative length and throws. A wrong key,
                // wrong entropy or altered bytes make Decrypt throw. The callers' catch blocks
                // turn both into null.
                var plain = new byte[blob.Length - 28];
                using var aes = new AesGcm(Key(), 16);
                aes.Decrypt(blob.AsSpan(0, 12), blob.AsSpan(28), blob.AsSpan(12, 16), plain, entropy);
                return plain;
            }
        }

        private static unsafe byte[] Run(byte[] input, byte[] entropy, bool protect)
        {
            // Both arrays are pinned so the native call sees fixed addresses. The outer finally
            // unpins them even when the call fails or throws.
            var inputHandle = System.Runtime.InteropServices.GCHandle.Alloc(
                input, System.Runtime.InteropServices.GCHandleType.Pinned);
            var entropyHandle = System.Runtime.InteropServices.GCHandle.Alloc(
                entropy, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                var inBlob = new DataBlob
                {
                    Size = input.Length,
                    Data = inputHandle.AddrOfPinnedObject(),
                };
                var entBlob = new DataBlob
                {
                    Size = entropy.Length,
                    Data = entropyHandle.AddrOfPinnedObject(),
                };

                // The description "Gallenia Viewer" is passed only when protecting. UiForbidden
                // makes the call fail instead of showing a prompt.
                var ok = protect
                    ? CryptProtectData(ref inBlob, "Gallenia Viewer", ref entBlob,
                        nint.Zero, nint.Zero, UiForbidden, out var outBlob)
                    : CryptUnprotectData(ref inBlob, nint.Zero, ref entBlob,
                        nint.Zero, nint.Zero, UiForbidden, out outBlob);

                // GetLastWin32Error reads the code that the native call left, which is kept
                // because the imports declare SetLastError = true.
                if (!ok)
                    throw new System.ComponentModel.Win32Exception(
                        System.Runtime.InteropServices.Marshal.GetLastWin32Error());
                try
                {
                    var result = new byte[outBlob.Size];
                    System.Runtime.InteropServices.Marshal.Copy(
                        outBlob.Data, result, 0, outBlob.Size);
                    return result;
                }
                finally
                {
                    // Unprotect output is plaintext, so the native buffer is wiped before
                    // LocalFree releases it. Protect output is ciphertext and is freed as is.
                    if (!protect)
                        new Span<byte>((void*)outBlob.Data, outBlob.Size).Clear();
                    LocalFree(outBlob.Data);
                }
            }
            finally
            {
                inputHandle.Free();
                entropyHandle.Free();
            }
        }
    }
}
