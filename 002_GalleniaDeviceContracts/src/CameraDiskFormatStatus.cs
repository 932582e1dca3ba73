namespace Gallenia.Device.Contracts;

public sealed record CameraDiskFormatStatus(Guid CameraId, Guid DiskId, int? FormatJobId, string State, string? MountUnit, bool Ready, string? Error);
