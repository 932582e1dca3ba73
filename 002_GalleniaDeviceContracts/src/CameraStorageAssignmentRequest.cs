namespace Gallenia.Device.Contracts;

public sealed record CameraStorageAssignmentRequest();
