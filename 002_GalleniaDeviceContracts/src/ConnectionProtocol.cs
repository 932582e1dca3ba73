namespace Gallenia.Device.Contracts;

/// <summary>
/// No enum in this file carries a string converter, so each one travels as its numeric value.
/// Append new members at the end, because inserting or reordering one changes what existing readers
/// decode.
/// </summary>
public enum ConnectionProtocol
{
    Smb,
    Nfs
}
