namespace Gallenia.Device.Contracts;

/// <summary>
/// Response to a tempcode ownership check. <c>Serial</c> and <c>Name</c>
/// are optional and default to null.
/// </summary>
public sealed record TempCodeCheckResponse(
    bool Owns,
    string? Serial = null,
    string? Name = null);
