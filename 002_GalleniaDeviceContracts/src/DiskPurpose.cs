namespace Gallenia.Device.Contracts;

/// <summary>
/// Recordings is 0, the default, so a NetworkDiskInfo whose JSON omits purpose reads back as
/// Recordings.
/// </summary>
public enum DiskPurpose
{
    Recordings,
    NvrDatabase,
    Appliance
}
