namespace Gallenia.Device.Contracts;

/// <summary>
/// Whether the device's time comes from ixvezo or is entered by hand.
/// Null means no opinion: a device that has never been told reports null, so
/// "choose once" is answerable from what the device says, not from a client flag.
/// </summary>
public sealed record TimeModeSetting(bool? Automatic);
