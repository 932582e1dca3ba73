/*
 * List of phones plus an optional current pairing; the Phones array itself is non-nullable.
 */
namespace Gallenia.Device.Contracts;
public sealed record ConnectedPhonesResponse(PhonePairing? Pairing, PhoneLog[] Phones);
