namespace Gallenia.Device.Contracts;

/// <summary>
/// Settings is nullable, so a request with null settings still deserializes.
/// </summary>
public sealed record NetworkExposureRequest(NetworkExposureSettings? Settings);
