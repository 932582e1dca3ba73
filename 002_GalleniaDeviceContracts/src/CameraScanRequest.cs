namespace Gallenia.Device.Contracts;

/// <summary>
/// Camera scan body: the subnet to probe plus the credentials to try on every host.
/// kind: dto
/// </summary>
public sealed record CameraScanRequest(string Subnet, string Username, string Password, bool AllowPublic = false);
