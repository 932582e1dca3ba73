namespace Gallenia.Device.Contracts;

/// <summary>
/// Protected MelbeLia settings. Supabase URL/key/master are generated at first start, persisted to `secure/melbelia-<machine>.toml` when `MELBELIA_RUNTIME_TOML` is set (or a seed TOML next to the binary), and override wisay.toml. The runtime reads only the persisted melbelia-*.toml/seed on disk; SupabaseUrl/SupabaseKey/EdgeSyncUrl are obsolete environment fallbacks that are normally unused. Changing MelbeliaTenantKey, MelbeliaMasterKey, or EdgeSyncBotToken together with OutboxDbPath requires an explicit migration; automatic persisted-lock upgrades are not supported.
/// </summary>
public sealed record MelbeliaSettings(bool Enabled, string SupabaseUrl, string SupabaseKeyStatus, string SupabaseKeySource, string MelbeliaTenantKey, string MelbeliaMasterKey, string EdgeSyncUrl, string EdgeSyncBotTokenStatus, int EdgeSyncPollSec, string OutboxDbPath, string LastEdgeError);
/// <summary>
/// Implements IClientCommand; every field is a non-nullable string, yet an absent one deserializes
/// as null unless nullability is enforced.
/// </summary>
public sealed record MelbeliaBot(string Ssid, string Psk, string ApCountry, string Identity, string NodeInfo, string Version, string Capabilities, string HiLog, string Radio, string Mesh) : IClientCommand;
/// <summary>
/// ConnectedAt is a string, not a timestamp; IdentityId and Hostname may be null.
/// </summary>
public sealed record MelbeliaSubscriber(Guid? IdentityId, string? Hostname, string MeshMac, string ConnectedAt, int Devices);
