namespace Gallenia.Device.Contracts;

public sealed class ExportCameraTarget
{
    public Guid CameraId { get; init; }
    public string? CustomName { get; init; }
}
