namespace Gallenia.Device.Contracts;

/// <summary>
/// With a single member, Ext4 is both 0 and default(DiskFilesystem), so an absent value cannot be
/// told apart from an explicit Ext4.
/// </summary>
public enum DiskFilesystem
{
    Ext4
}
