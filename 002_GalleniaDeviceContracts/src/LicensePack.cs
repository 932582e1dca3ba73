/*
 * Immutable license pack record; Feature, UsbSerial and ExpiresAt default to null if omitted.
 */
using System;

namespace Gallenia.Device.Contracts;

public sealed record LicensePack(
    string PackId,
    int Channels,
    string Source,
    DateTimeOffset AddedAt,
    string Status,
    string? Feature = null,
    string? UsbSerial = null,
    DateTimeOffset? ExpiresAt = null);
