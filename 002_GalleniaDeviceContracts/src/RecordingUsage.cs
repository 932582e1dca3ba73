namespace Gallenia.Device.Contracts;

public sealed class RecordingUsage
{
    public List<CameraRecordingStats> Cameras { get; set; } = [];
}
