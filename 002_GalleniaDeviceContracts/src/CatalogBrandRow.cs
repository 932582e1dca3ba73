namespace Gallenia.Device.Contracts;

public sealed record CatalogBrandRow(
    string Brand,
    int Channel,
    string Driver,
    int Icam,
    string GetmodelurlMethod);
