namespace Gallenia.Device.Contracts;

public sealed record AvailableInterfaceInfo(
    string Ip,
    string AdapterName,
    string? MacAddress,
    bool Ethernet,
    bool Wireless,
    bool Virtual,
    bool Recommended = false,
    bool Active = false);
