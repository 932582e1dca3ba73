/*
 * Immutable record contracts for network hostname, confirmation and exposure settings, pending
 * network changes and discovery status, where every positional parameter has a default so any
 * record can be built with no arguments.
 */
using System;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record NetworkHostnameRequest(string Hostname = "");
public sealed record NetworkConfirmRequest(string Id = "");
public sealed record NetworkExposureSettings(bool Discovery = true, bool Upnp = true);
/// <summary>
/// The defaults describe no pending change: Phase is "idle", ExpiresAt is null and every string is
/// empty.
/// </summary>
public sealed record NetworkPendingChange(
    string Id = "",
    string Adapter = "",
    string Phase = "idle",
    DateTimeOffset? ExpiresAt = null,
    string Message = "",
    string Username = "",
    string Kind = "");

public sealed record DiscoveryStatus(
    bool Enabled = true,
    bool Listening = false,
    bool Mdns = false,
    string Message = "");

/// <summary>
/// The defaults report web on 443 and RTSP on 554 as enabled, and ONVIF on 8080 as disabled.
/// </summary>
public sealed record DiscoveryHealth(
    bool Ok = true,
    string Version = "",
    string Product = "gallenia-nvr",
    string Name = "",
    string Serial = "",
    int WebPort = 443,
    int RtspPort = 554,
    int OnvifPort = 8080,
    bool RtspEnabled = true,
    bool OnvifEnabled = false,
    bool WebEnabled = true);
