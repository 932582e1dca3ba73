/*
 * A playback segment record with its time span, size, hash and verification flags; Corrupt
 * defaults to false.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record PlaybackSegment(
    Guid Id,
    string Kind,
    string Container,
    DateTimeOffset StartUtc,
    DateTimeOffset EndUtc,
    long SizeBytes,
    string Sha256,
    bool Verified,
    bool Corrupt = false);
