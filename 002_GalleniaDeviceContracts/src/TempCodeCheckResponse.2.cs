namespace Gallenia.Device.Contracts;

/// <summary>Result of a temporary code check.</summary>
public sealed record TempCodeCheckResponse(bool Owns, string? Serial = null, string? Name = null);
