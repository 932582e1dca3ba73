/*
 * Immutable record of a phone pairing's state, with optional expiry, timestamp and phone.
 */
namespace Gallenia.Device.Contracts;

public sealed record PhonePairing(string State, DateTimeOffset? ExpiresAt = null, DateTimeOffset? At = null, PairingPhone? Phone = null);
