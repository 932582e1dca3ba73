/*
 * Immutable record describing one license USB key; Kind defaults to "offline".
 */
using System;

namespace Gallenia.Device.Contracts;

public sealed record LicenseUsbKey(
    string Serial,
    string? Model,
    bool Valid,
    string? Message = null,
    DateTimeOffset? IssuedAt = null,
    string Kind = "offline");
