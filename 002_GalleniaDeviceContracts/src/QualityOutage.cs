/*
 * Immutable record for an outage span whose End may be absent.
 */
using System;

namespace Gallenia.Device.Contracts;

public sealed record QualityOutage(
    DateTimeOffset Start,
    DateTimeOffset? End,
    string Kind,
    double Seconds);
