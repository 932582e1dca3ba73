namespace Gallenia.Device.Contracts;

/// <summary>
/// Timestamped cloud request for a temporary code.
/// </summary>
public sealed record TempCodeCloudRequest(string? Code, DateTimeOffset Timestamp);
