/*
 * Camera identity and capability details, all strings except the two audio flags.
 */
namespace Gallenia.Device.Contracts;
public sealed record CameraDeviceInfo(
    string Manufacturer,
    string Model,
    string FirmwareVersion,
    string SerialNumber,
    string HardwareId,
    string Scopes,
    string Services,
    string Outputs,
    string State,
    bool AudioOutput,
    bool AudioInput);
