namespace Gallenia.Device.Contracts;

/// <summary>Ag arayuz ayarlari.</summary>
public sealed record NetworkAdapterSettings(
    bool Dhcp = true, string Address = "", string Mask = "255.255.255.0",
    string Gateway = "", string Dns1 = "", string Dns2 = "");

/// <summary>Tek arayuzun detayı—MAC/link/hız/IP/gateway/DNS + ayarları.</summary>
public sealed record NetworkAdapterDetails(
    string Name = "", string Mac = "", bool LinkUp = false,
    int? SpeedMbps = null,
    string Driver = "",
    string Model = "",
    string[]? Addresses = null, string Gateway = "", string[]? Dns = null,
    bool Primary = false,
    NetworkAdapterSettings? Settings = null,
    string PhysicalPath = "",
    string Kind = "wired",
    string Role = "",
    NetworkWifiStatus? Wifi = null);
