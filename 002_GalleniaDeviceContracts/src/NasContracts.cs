namespace Gallenia.Device.Contracts;

/// <summary>
/// DefaultPrivileges has no default value, so an omitted key reads as false. The parameters after
/// it take the defaults written here when their keys are absent.
/// </summary>
public record NetworkDiskRequest(
    string Protocol,         // "Smb" or "Nfs"
    string ServerAddress,   // Disk/NAS IP address
    string? ShareName,      // Required for SMB
    string? ExportPath,     // Required for NFS
    string? MountLocation, // Required, string mount path like E:\
    string? Username,       // Optional, SMB only
    string? Password,       // Optional, SMB only
    bool DefaultPrivileges,  // true: standard user mode (no executable, no device access)
    bool PersistMount = false, // mount immediately + auto-mount after reboot
    int TcpPort = 0,            // 0 = protocol default (445/2049)
    IReadOnlyList<string>? Paths = null,     // multi-path: ordered list of SMB paths combined into a single MPIO disk (first connected wins)
    bool RequireProof = false); // true when the user must pass storage proof before saving

// Result of proving a network disk is truly readable (the way ffmpeg consumes it). OK means the
// path has data; ProofSeconds is how long reaching it took (a reconnect resolving shows here).
public record NetworkDiskTestResult(
    bool Ok,
    string Error,
    long ProofSeconds,
    // True when the first direct file read failed but the service-context retry proved data.
    // Configured network storage is managed by the Linux NFS/CIFS kernel mount.
    bool SelfHealRemounted,
    string TargetId,
    IReadOnlyList<string> Roots,
    IReadOnlyList<string> Probes,
    string Error2 = "");

/// <summary>
/// Missing and Invalid are string dictionaries whose keys are written as stored, because the
/// camelCase naming policy renames properties, not dictionary keys. For these three lists, null and
/// an empty list are distinct values.
/// </summary>
public record NetworkDiskInfo(
    string Protocol,
    string ServerAddress,
    string ShareName,
    string ExportPath,
    string MountLocation,
    long TotalBytes,
    long FreeBytes,
    // True when a reboot dependency in network-disks.json requests this path's mount.
    // The Linux kernel mount service performs the mount; it is not tied to a desktop account.
    bool Persistent = false,
    string TargetId = "",
    bool Active = false,
    // Reconnect retries MountNetworkDiskAsync paid getting Active (0 = one first-pass mount)
    int ActivationAttempts = 0,
    // Empty when the last connection succeeded; otherwise names what blocked it last
    string LastActivationError = "",
    // Roots that did not serve this reconnect: [{"path":"E:\SMB\SHARE","error":"..."}]
    IReadOnlyList<IReadOnlyDictionary<string, string>>? Missing = null,
    // Roots giving actionable Linux credential diagnostics
    IReadOnlyList<IReadOnlyDictionary<string, string>>? Invalid = null,
    // Multi-path SMB entries: the configured (UNC) roots of the same share group, in order.
    // Empty/absent for simple SMB and NFS entries, which have a single path.
    IReadOnlyList<string>? Paths = null);

/// <summary>
/// Every member is a required constructor parameter, so a JSON body missing one yields false, 0 or
/// null.
/// </summary>
public record NetworkInterfaceInfo(
    int Index,
    string Name,
    bool CanEnableDhcp,      // True if it's a physical ethernet NIC (excludes virtual, Wi-Fi, vEthernet, etc.)
    bool DhcpEnabled,
    bool IsConnected,
    string IpAddress);       // Empty if not connected or DHCP-only without static IP
