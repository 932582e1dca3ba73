namespace Gallenia.Device.Contracts;

/// <summary>
/// A Gallenia-formatted volume discovered on a mounted disk.
/// </summary>
public sealed record GalleniaVolumeInfo(
    string PartitionPath,
    string VolumeId,
    string DeviceSerial,
    bool Unlockable);
