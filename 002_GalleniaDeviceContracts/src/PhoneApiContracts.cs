/*
 * Connected-phone response: per-device pairings with a pair PIN, and log entries holding result,
 * IP address and type.
 */
namespace Gallenia.Device.Contracts;

public record ConnectedPhonesResponse(
    PhonePairing[] Pairings,
    PhoneLog[] Logs);

public record PhonePairing(
    string Device,
    string DeviceName,
    string PairPin);

public record PhoneLog(
    string Device,
    string DeviceName,
    string Occurred,
    string Result,
    string IpAddress,
    string Type);
