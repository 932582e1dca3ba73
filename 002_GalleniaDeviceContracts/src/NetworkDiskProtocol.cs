namespace Gallenia.Device.Contracts;

/// <summary>
/// Written as a number, so Smb is 0 and Nfs is 1. Reordering the members swaps the protocol that
/// existing values select.
/// </summary>
public enum NetworkDiskProtocol
{
    Smb,
    Nfs
}
