/*
 * Record for one path to a network disk; timings may be null, and Error defaults to null.
 */
namespace Gallenia.Device.Contracts;
public sealed record NetworkDiskPath(
    string Adapter,
    string Role,
    string Kind,
    string SourceAddress,
    bool Direct,
    bool Reachable,
    double? ConnectMs,
    double? PingMs,
    bool Selected,
    string Error = null);
