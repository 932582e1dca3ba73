namespace Gallenia.Device.Contracts;

/// <summary>
/// A body without the enabled field binds Enabled as false under System.Text.Json.
/// </summary>
public sealed record CloudUploadRequest(bool Enabled);
