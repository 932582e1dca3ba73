/*
 * Immutable record describing one session: identity, route, activity, channels, stream, rate, byte
 * total and start time.
 */
using System;

namespace Gallenia.Device.Contracts;

public sealed record BandwidthSession(
    string Id,
    string Kind,
    string Name,
    string Detail,
    string User,
    string Route,
    string Activity,
    int[] Channels,
    string Stream,
    double Bps,
    long Bytes,
    DateTimeOffset Since);
