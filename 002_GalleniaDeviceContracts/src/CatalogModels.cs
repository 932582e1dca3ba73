/*
 * Carries camera catalogue data: a brand with its aliases and listing flag, and a model's
 * protocols and paths.
 */
namespace Gallenia.Device.Contracts;

public sealed record CatalogBrand(string DisplayName, string Key, string[] Aliases, bool Listed);
public sealed record CatalogModel(string Model, string DisplayName, int[] Protocols, string DefaultPath, string? Path, string? Note);
