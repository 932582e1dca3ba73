namespace Gallenia.Device.Contracts;

public sealed record CatalogModelRow(
    string Vendor,
    string Modelname,
    string? Nicename,
    string Brand,
    int Iptype,
    string Driver,
    int Icam,
    string Aliases,
    string Channeldescriptions,
    int Ptzcontrol,
    bool Disabled);
