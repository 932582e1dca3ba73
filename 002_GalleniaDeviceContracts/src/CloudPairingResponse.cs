/*
 * Pairing code with its expiry, a website URL and whether the device is linked.
 */
namespace Gallenia.Device.Contracts;
public sealed record CloudPairingResponse(Guid Id, DateTimeOffset ExpiresAt, string Code, string WebsiteUrl, bool Linked);
