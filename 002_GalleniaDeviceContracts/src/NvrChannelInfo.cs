namespace Gallenia.Device.Contracts;

public sealed record NvrChannelInfo(int Channel, bool Connected, string? IpAddress, int? PortNumber, bool IsUsed, string? ExistingCameraName);
