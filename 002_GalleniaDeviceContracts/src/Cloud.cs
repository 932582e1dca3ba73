/*
 * Immutable records that carry a device's cloud connection status and the result of a pairing
 * request.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Only Enabled and ServerUrl are required; every other member defaults to null or false, so a
/// status can exist before any check-in.
/// </summary>
public sealed record CloudStatus(
    bool Enabled,
    string ServerUrl,
    DateTimeOffset? LastCheckinAt = null,
    string? LastError = null,
    bool Online = false,
    bool Registered = false,
    CloudOwner? Owner = null,
    CloudPlan? Plan = null,
    string? RemotePlaybackState = null,
    double? LatencyMs = null);

public sealed record CloudPairingResponse(
    string DeviceSerial,
    string Token,
    DateTimeOffset ExpiresAt,
    string QrPayload);
