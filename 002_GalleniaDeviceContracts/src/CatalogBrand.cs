namespace Gallenia.Device.Contracts;

/// <summary>One vendor in the published camera catalog. Key is
/// the identity the rest of the system uses; Name is for display.</summary>
public sealed record CatalogBrand(string Key, string Name, int ModelCount);
