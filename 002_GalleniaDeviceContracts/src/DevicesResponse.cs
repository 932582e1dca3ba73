namespace Gallenia.Device.Contracts;

public sealed record DevicesResponse(CameraInfo[] Cameras);
