namespace Gallenia.Device.Contracts;

/// <summary>
/// A supported camera model in the service catalog.
/// </summary>
/// <param name="Name">Model identifier as it appears in discovery results.</param>
/// <param name="Resolution">Resolution label, e.g. <c>1280x720</c>.</param>
public sealed record CatalogModel(string Name, string Resolution);
