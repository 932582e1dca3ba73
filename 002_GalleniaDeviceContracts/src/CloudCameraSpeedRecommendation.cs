namespace Gallenia.Device.Contracts;

public sealed record CloudCameraSpeedRecommendation(Guid CameraId, string CameraName, long AverageUploadBytesPerSecond, long RecordingBytesPerSecond, double? RequiredMbps, string Message);
