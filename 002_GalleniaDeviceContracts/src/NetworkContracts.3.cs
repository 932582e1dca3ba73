/*
 * Wi-Fi profile and scanned-network records used by the network plan and scan responses.
 */
using System.Net.NetworkInformation;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Security type defaults to "wpa2-personal".
/// </summary>
public sealed record NetworkWifiProfile(string SecurityType = "wpa2-personal");

public sealed record NetworkWifiNetwork(string Ssid, int SignalPercent, string Authentication,
    bool Saved, bool Open);
