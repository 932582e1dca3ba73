namespace Gallenia.Device.Contracts;

/// <summary>
/// Both members are required constructor values with no defaults.
/// </summary>
public sealed record MelbeliaSettings(string Token, string[] Subscribers);
/// <summary>Camera identification over ONVIF GetDeviceInformation — serials and
/// firmware, free to read, apply nothing (100% safe info per the deep-dive rule).</summary>
public sealed record CameraDeviceInfo(string Manufacturer, string Model, string FirmwareVersion, string SerialNumber, string HardwareId);
