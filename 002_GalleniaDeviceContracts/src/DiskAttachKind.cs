namespace Gallenia.Device.Contracts;

/// <summary>
/// The numbering differs from ConnectionProtocol: Smb is 1 here but 0 there, so values must be
/// mapped by name and never cast between the two enums.
/// </summary>
public enum DiskAttachKind
{
    Local,
    Smb,
    Nfs,
    Iscsi
}
