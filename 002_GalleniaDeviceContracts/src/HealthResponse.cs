namespace Gallenia.Device.Contracts;

/// <summary>
/// Positional record parameters double as JSON keys, so renaming one renames the camel-case key on
/// the wire ("Now" becomes "now"). DateTimeOffset values are written as ISO 8601 text with their
/// offset.
/// </summary>
public sealed record HealthResponse(string Service, string Version, bool Ready, DateTimeOffset Now);
