namespace Gallenia.Device.Contracts;

/// <summary>
/// System.Text.Json writes a trailing "Z" only for DateTime values of kind Utc. A value of kind
/// Unspecified is serialized without an offset, despite the Utc suffix in the name.
/// </summary>
public sealed record StartOnDeviceCamera(int Channel, DateTime StartedAtUtc);
