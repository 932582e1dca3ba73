/*
 * Immutable record for a paired phone: its model and install id, when and how it was paired, when
 * it was last seen, whether it is online, and optional activity entries.
 */
namespace Gallenia.Device.Contracts;

public sealed record ConnectedPhone(
    string Id,
    string? Name,
    string Model,
    string InstallId,
    DateTimeOffset? PairedAt,
    string? PairedVia,
    DateTimeOffset? LastSeen,
    bool Online,
    string? User,
    PhoneActivity[]? Activity);
