namespace Gallenia.Device.Contracts;

/// <summary>
/// Identity of a connected camera.
/// </summary>
/// <param name="Manufacturer">Camera brand.</param>
/// <param name="Model">Camera model string.</param>
/// <param name="Firmware">Device firmware version.</param>
/// <param name="Serial">Device serial number.</param>
/// <param name="Mac">MAC address, when reported.</param>
public sealed record CameraDeviceInfo(string Manufacturer, string Model, string Firmware, string Serial, string Mac);
