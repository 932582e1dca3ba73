namespace Gallenia.Device.Contracts;

/// <summary>
/// DevicePort is a nullable string, not a number, so a port arrives as text.
/// </summary>
public record NetworkDiagnosticDeviceGroup(
    string Name,
    string ModelName,
    string Category,
    string DeviceStack,
    string RemoteHost,
    string Secure,
    string EndPoint,
    string? DevicePort,
    int DeviceCount,
    IReadOnlyList<IReadOnlyDictionary<string, string>> Descriptions,
    IReadOnlyList<IReadOnlyDictionary<string, string>> LastResults);
