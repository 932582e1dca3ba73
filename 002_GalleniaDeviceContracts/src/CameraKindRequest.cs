namespace Gallenia.Device.Contracts;

/// <summary>
/// Selects a camera kind for discovery.
/// </summary>
public sealed record CameraKindRequest(string Kind);
