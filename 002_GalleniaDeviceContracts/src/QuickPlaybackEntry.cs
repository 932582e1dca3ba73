namespace Gallenia.Device.Contracts;

public sealed record QuickPlaybackEntry(Guid CameraId, Guid? ParentCameraId, string CameraName, string CameraIp, string? RelatedNvr, string VolumeId, string DiskName, string RecordedOn);
