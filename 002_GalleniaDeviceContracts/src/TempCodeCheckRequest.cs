namespace Gallenia.Device.Contracts;

/// <summary>
/// Request body for a temp code ownership check.
/// </summary>
public sealed record TempCodeCheckRequest(
    string Code);
