namespace Gallenia.Device.Contracts;

/// <summary>Request to check a code against the local device.</summary>
public sealed record TempCodeCheckRequest(string? Code);
