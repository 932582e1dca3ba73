namespace Gallenia.Device.Contracts;

public sealed record CameraRecorderResponse(CameraOrientation Orientation, CameraRecordingStats Stats);
