namespace Gallenia.Device.Contracts;

public sealed record CameraQualityReport(CameraInfo Camera, QualityCheckStatus Live, QualityCheckStatus Main, QualityCheckStatus Sub);
