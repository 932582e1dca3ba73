namespace Gallenia.Device.Contracts;

public sealed record PairingRequest(Guid Id, string Username, string Role, Guid? CameraId, int Channel, string Action);
